namespace QuickBooksRequests {
using System;

    // Operation: GetSingle
    // Handles "getsingle" operations against the "ReceivePayment" QuickBooks object. QuickBooks payload includes
    // the unique ID of the ReceivePayment object.
    // Native support is provided for returning the ReceivePayment related information into either
    // the "transaction" table or the "applyto" table.
    internal class ReceivePaymentGet : ReceivePaymentBase, ISessionContext {
        /// <summary>
        /// Returns the operation's description markup, not a session value. id is the only input
        /// marked required, and outputitem picks the transaction or applyto output.
        /// </summary>
        public string GetSessionId() {
            TextBuilder sb = new TextBuilder();

            sb.PL("<mirorel:info             desc='Gets a single ReceivePayment in QuickBooks by ID.'>");
            sb.PL(QbRequestWriter.NamespaceDeclaration);
            sb.PL(QbRequestWriter.ConnectionInputSpecs);

            sb.PL("<input name=id        desc='ReceivePayment ID.' required=true/>");
            sb.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,applyto'/>");
            sb.PL(ReceivePaymentBase.OutputSpecs);
            sb.PL("</mirorel:info>");

            string ret = sb.ToString();
            return ret;
        }

        public void Attach(IDocumentModel connection) {
            RecordBridge cmd = new RecordBridge();

            try {
                // **********************************************************
                // PHASE1: OPERATION-SPECIFIC INPUT
                // **********************************************************
                // Accept Input Parameters
                ConfigureReportSession(connection, cmd);
                // **********************************************************
                // PHASE2: QBXML DEPENDENT ACTIONS PREPARATION
                // **********************************************************
                // To get a single ReceivePayment, it requires unique ID assigned by QuickBooks.
                // Construct QBXML
                if (!StringUtil.wG(connection.Yh(("id")))) {
                    // Only reached when the id input fails the StringUtil.wG test. The request is
                    // logged before the id is placed on cmd and before the response is processed.
                    LogRequest(connection, cmd);
                    cmd.ResetText(connection.Yh(("id")));
                    ProcessResponse(connection, cmd, "Get ReceivePayment Success.");
                }
                else {
                    // This throw is inside the try, so it reaches the catch below and is wrapped
                    // in a second QbxmlException unless IsNotFoundError accepts it.
                    throw new QbxmlException("Please enter the ID of the Invoice you want to retrieve.");
                }
            }
            // **********************************************************
            // PHASE5: HANDLING EXCEPTIONS
            // **********************************************************
            catch (System.Exception ex) {
                // Errors that IsNotFoundError accepts are swallowed, so Attach returns normally
                // with no response processed. Every other error is rethrown wrapped.
                if (!IsNotFoundError(ex)) {
                    throw new QbxmlException(ex);
                }
            }
        }

        public ReceivePaymentGet() {

        }
    }
}
