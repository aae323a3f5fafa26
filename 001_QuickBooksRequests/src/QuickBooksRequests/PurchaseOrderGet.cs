namespace QuickBooksRequests {
using System;

    // Operation: GetSingle
    // Handles "getsingle" operations against the "PurchaseOrder" QuickBooks object. Standard QuickBooks payload includes
    // the unique ID of the purchase order and "outputitem" which restricts the output to just the transaction or just the
    // line items, if specified. Native support is provided for both outputs, returning records into either
    // the "transaction" table or the "lineitem" table.
    internal class PurchaseOrderGet : PurchaseOrderQbxmlAdapter, ISessionContext {
        public void Attach(IDocumentModel connection) {
            SessionBridge cmd = new SessionBridge();
            try {
                // **********************************************************
                // PHASE1: OPERATION-SPECIFIC INPUT
                // **********************************************************
                // Accept Input Parameters
                ConfigurePurchaseOrderSession(connection, cmd);
                // **********************************************************
                // PHASE2: QBXML DEPENDENT ACTIONS PREPARATION
                // **********************************************************
                // To get a purchase order based on its unique ID assigned by QuickBooks.
                // Construct QBXML
                cmd.SetLogging(true);
                if (!StringUtil.wG(connection.Yh(("id")))) {
                    // Construct QBXML
                    this.LogRequest(connection, cmd);
                    cmd.ApplyText(connection.Yh(("id")));
                    BuildRequest(connection, cmd);
                }
                else {
                    throw new QbxmlException("Please enter either referencenumber or ID of the Purchase Order you want to delete.");
                }
            }
            // **********************************************************
            // PHASE5: HANDLING EXCEPTIONS
            // **********************************************************
            catch (System.Exception ex) {
                if (!IsNotFoundError(ex)) {
                    throw new QbxmlException(ex);
                }
            }
        }

        public string GetSessionId() {
            TextBuilder sb = new TextBuilder();

            sb.PL("<mirorel:info                   desc='Gets a single Purchase Order in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            sb.PL(QbRequestWriter.NamespaceDeclaration);
            sb.PL(QbRequestWriter.ConnectionInputSpecs);
            sb.PL("<input name=id              desc='Purchase Order ID.' required=true/>");
            sb.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            sb.PL(PurchaseOrderQbxmlAdapter.OutputSchema);
            sb.PL("</mirorel:info>");

            string ret = sb.ToString();
            return ret;
        }
        public PurchaseOrderGet() {

        }
    }
}
