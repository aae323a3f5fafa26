namespace QuickBooksRequests {
using System;

    // Operation: GetSingle
    // Handles "getsingle" operations against the "SalesReceipt" QuickBooks object. Standard QuickBooks payload includes
    // search criteria, if any, and "outputitem" which restricts the output to just the transaction or just the
    // line items, if specified. Native support is provided for both outputs, returning records into either
    // the "transaction" table or the "lineitem" table.
    internal class SalesReceiptGet : SalesReceiptWriter, ISessionContext {

        /// <summary>
        /// A non-empty id input is required. An error recognized as not-found is swallowed, so a
        /// missing receipt produces no output and no exception.
        /// </summary>
        public void Attach(IDocumentModel connection) {
            ProfileFacade cmd = new ProfileFacade();
            try {
                // **********************************************************
                // PHASE1: OPERATION-SPECIFIC INPUT
                // **********************************************************
                // Accept Input Parameters
                ConfigureSalesReceiptSession(connection, cmd);
                // **********************************************************
                // PHASE2: QBXML DEPENDENT ACTIONS PREPARATION
                // **********************************************************
                // To get a sales receipt based on its unique ID assigned by QuickBooks.
                // Construct QBXML
                if (!StringUtil.wG(connection.Yh(("id")))) {
                    LogRequest(connection, cmd);
                    cmd.ApplyLegacy(connection.Yh(("id")));
                    this.Process(connection, cmd);
                }
                else {
                    // Thrown inside the try, so this message is wrapped again in a new
                    // QbxmlException by the handler below.
                    throw new QbxmlException("Please enter the ID of the Sales Receipt you want to retrieve.");
                }
            }
            // **********************************************************
            // PHASE5: HANDLING EXCEPTIONS
            // **********************************************************
            catch (System.Exception ex) {
                // Any other failure is wrapped as QbxmlException.
                if (!IsNotFoundError(ex)) {
                    throw new QbxmlException(ex);
                }
            }
        }

        public string GetSessionId() {
            TextBuilder sb = new TextBuilder();

            sb.PL("<mirorel:info                   desc='Gets a single Sales Receipt in QuickBooks by ID.'>");
            sb.PL(QbRequestWriter.NamespaceDeclaration);
            sb.PL(QbRequestWriter.ConnectionInputSpecs);

            // The id is the only search input. Without it, Attach throws before any request is
            // built.
            sb.PL("<input name=id              desc='Sales Receipt ID.' required=true/>");
            sb.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
            sb.PL(SalesReceiptWriter.OutputSchema);

            sb.PL("</mirorel:info>");

            string ret = sb.ToString();
            return ret;
        }

        public SalesReceiptGet() {

        }
    }
}
