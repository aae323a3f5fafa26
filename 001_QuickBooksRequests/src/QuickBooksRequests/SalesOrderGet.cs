namespace QuickBooksRequests {
using System;

    // Operation: GetSingle
    // Handles "getsingle" operations against the "SalesOrder" QuickBooks object. Standard QuickBooks payload includes
    // search criteria, if any, and "outputitem" which restricts the output to just the transaction or just the
    // line items, if specified. Native support is provided for both outputs, returning records into either
    // the "transaction" table or the "lineitem" table.
    internal class SalesOrderGet : SalesOrderMapper, ISessionContext {
        /// <summary>
        /// The id input is required. An empty id raises QbxmlException. Like every other failure,
        /// it is rethrown wrapped unless IsNotFoundError recognises it.
        /// </summary>
        public void Attach(IDocumentModel connection) {
            SettingsFacade cmd = new SettingsFacade();

            try {
                // **********************************************************
                // PHASE1: OPERATION-SPECIFIC INPUT
                // **********************************************************
                // Accept Input Parameters
                ConfigureSalesOrderSession(connection, cmd);
                // **********************************************************
                // PHASE2: QBXML DEPENDENT ACTIONS PREPARATION
                // **********************************************************
                // To get a sales order based on its unique ID assigned by QuickBooks.
                cmd.SetEnabled(true);
                // Linked transactions are always enabled above, so includelinkedtxns is reported
                // as true for this operation.
                if (!StringUtil.wG(connection.Yh(("id")))) {
                    // Construct QBXML
                    this.LogRequest(connection, cmd);
                    cmd.Refresh(connection.Yh(("id")));
                    this.ProcessSalesOrders(connection, cmd);
                }
                else {
                    throw new QbxmlException("Please enter the ID of the Sales Order you want to retrieve.");
                }
            }
            // **********************************************************
            // PHASE5: HANDLING EXCEPTIONS
            // **********************************************************
            catch (System.Exception ex) {
                // A not-found error ends the call quietly with no row added instead of failing.
                if (!IsNotFoundError(ex)) {
                    throw new QbxmlException(ex);
                }
            }
        }

        /// <summary>
        /// Describes this operation's inputs and outputs. outputitem defaults to transaction when
        /// it is not given.
        /// </summary>
        public string GetSessionId() {
            TextBuilder sb = new TextBuilder();

            sb.PL("<mirorel:info             desc='Gets a single Sales Order in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            sb.PL(QbRequestWriter.NamespaceDeclaration);
            sb.PL(QbRequestWriter.ConnectionInputSpecs);

            sb.PL("<input name=id        desc='Sales Order ID.' required=true/>");
            sb.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            sb.PL(SalesOrderMapper.OutputDescriptions);

            sb.PL("</mirorel:info>");

            string ret = sb.ToString();
            return ret;
        }

        public SalesOrderGet() {

        }
    }
}
