namespace QuickBooksRequests {

using System;

    // Operation: GetSingle
    // Handles "getsingle" operations against the "JournalEntry" QuickBooks object. Standard QuickBooks payload includes
    // search criteria, if any, and "outputitem" which restricts the output to just the transaction or just the
    // line items, if specified. Native support is provided for both outputs, returning records into either
    // the "transaction" table or the "lineitem" table.
    internal class JournalEntryGet : JournalEntryBase, ISessionContext {
        /// <summary>
        /// Looks up one journal entry by its QuickBooks ID. Output-item settings are applied first
        /// so they are in place when the result is written. If the id check below fails, nothing is
        /// requested and no rows are produced.
        /// </summary>
        public void Attach(IDocumentModel connection) {
            ItemProxy cmd = new ItemProxy();
            try {
                // **********************************************************
                // PHASE1: OPERATION-SPECIFIC INPUT
                // **********************************************************
                // Process "output item" related settings
                this.ConfigureDepositSession(connection, cmd);
                // **********************************************************
                // PHASE2: QBXML DEPENDENT ACTIONS PREPARATION
                // **********************************************************
                if (!StringUtil.wG(connection.Yh(("id")))) {
                    // To get a journal entry based on its unique ID assigned by QuickBooks
                    // Construct QBXML
                    this.LogRequest(connection, cmd);
                    cmd.Apply(connection.Yh(("id")));
                    WriteOutput(connection, cmd);
                }
            }
            // **********************************************************
            // PHASE5: HANDLING EXCEPTIONS
            // **********************************************************
            catch (System.Exception ex) {
                // Errors that IsNotFoundError accepts are swallowed, so an unknown ID ends with no
                // output instead of a failure. Every other error is rethrown wrapped in
                // QbxmlException.
                if (!IsNotFoundError(ex)) {
                    throw new QbxmlException(ex);
                }
            }
        }

        /// <summary>
        /// Input names declared here must match the keys read in Attach, such as id.
        /// </summary>
        public string GetSessionId() {
            TextBuilder sb = new TextBuilder();

            sb.PL("<mirorel:info                   desc='Gets a single Journal Entry in QuickBooks by ID.'>");
            sb.PL(QbRequestWriter.NamespaceDeclaration);
            sb.PL(QbRequestWriter.ConnectionInputSpecs);
            sb.PL("<input name=id              desc='Journal Entry ID.' required=true/>");
            sb.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
            sb.PL(JournalEntryBase.OutputSpec);
            sb.PL("</mirorel:info>");

            string ret = sb.ToString();
            return ret;
        }
        public JournalEntryGet() {

        }
    }
}
