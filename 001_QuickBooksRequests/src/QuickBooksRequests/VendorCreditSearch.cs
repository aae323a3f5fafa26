namespace QuickBooksRequests {
using System;

    // Operation: GetSingle
    // Handles "getSingle" operations against the "VendorCredit" QuickBooks object. QBXML "getSingle" help to search vendorCredit based on VendorCredit ID (mandatory). Standard QuickBooks payload includes
    // search criteria, if any, and "outputitem" which restricts the output to just the transaction or just the
    // line items, if specified. Native support is provided for both outputs, returning records into either
    // the "transaction" table or the "lineitem" table.
    internal class VendorCreditSearch : VendorCreditRequestBuilder, ISessionContext {
        /// <summary>
        /// Looks up one VendorCredit by ID. The ID check runs after the session is configured and
        /// the entry-list flag is set, but before anything is logged or sent.
        /// </summary>
        public void Attach(IDocumentModel connection) {
            VendorCreditRequest cmd = new VendorCreditRequest();

            // **********************************************************
            // PHASE1: OPERATION-SPECIFIC INPUT
            // **********************************************************
            // Accept Input Parameters
            ConfigureVendorCreditSession(connection, cmd);
            // **********************************************************
            // PHASE2: QBXML DEPENDENT ACTIONS PREPARATION
            // **********************************************************
            // Construct QBXML
            cmd.SetEntryListFlag(true);
            string str_Id = connection.Yh(("id"));

            // Null and "" are both rejected. A whitespace-only ID is not caught here and goes on
            // to cmd.ny.
            if (str_Id == null || str_Id.Equals("")) {
                throw new QbxmlException("Please enter the ID of the VendorCredit you want to retrieve.");
            }
            // Construct QBXML
            this.LogRequest(connection, cmd);
            cmd.ny(str_Id);
            WriteOutputs(connection, cmd);
        }

        public string GetSessionId() {
            TextBuilder sb = new TextBuilder();

            sb.PL("<mirorel:info              desc='Searches VendorCredit in QuickBooks by id.'>");

            sb.PL(QbRequestWriter.NamespaceDeclaration);
            sb.PL(QbRequestWriter.ConnectionInputSpecs);

            // req='true' only declares the rule; the check in Attach is what enforces it.
            sb.PL("<input name=id      \t\tdesc='The VendorCredit ID.'  req='true' />");
            sb.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
            sb.PL(VendorCreditRequestBuilder.HeaderOutputSpec);
            sb.PL(VendorCreditRequestBuilder.ExpenseOutputSpec);
            sb.PL(VendorCreditRequestBuilder.ItemOutputSpec);
            sb.PL(VendorCreditRequestBuilder.LinkedTxnOutputSpec);

            sb.PL("</mirorel:info>");

            string ret = sb.ToString();
            return ret;
        }

        public VendorCreditSearch() {

        }
    }
}
