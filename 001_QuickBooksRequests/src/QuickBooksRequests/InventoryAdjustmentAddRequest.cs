/*
 * Builds an inventory adjustment add request and either sends it or saves its full text to a file.
 * Attach runs ConfigureDeleteSession and then AddInventoryAdjustment on one DeleteRequest.
 * GetSessionId returns a spec made from the input and output schemas of InventoryAdjustmentBase.
 * The account name or id is required. After that, the base class helpers add the reference fields
 * and line items, log the request and write the result.
 */
using System;


namespace QuickBooksRequests
{
    class InventoryAdjustmentAddRequest : InventoryAdjustmentBase, ISessionContext
    {
        #region ISessionContext Members

        public void Attach(IDocumentModel cmdProps)
        {
            // Both configuration and the add step work on this one request, and any exception from
            // either is wrapped in a new QbxmlException.
            DeleteRequest request = new DeleteRequest();

            try
            {
                ConfigureDeleteSession(cmdProps, request);

                // Make the request to the API
                AddInventoryAdjustment(cmdProps, request);
            }
            catch (System.Exception e)
            {
                throw new QbxmlException(e);
            }
        }

        public string GetSessionId()
        {
            TextBuilder specBuilder = new TextBuilder();
            specBuilder.PL("<mirorel:info               desc='Adds an inventory adjustment in QuickBooks.'>");
            specBuilder.PL(QbRequestWriter.NamespaceDeclaration);
            specBuilder.PL(QbRequestWriter.ConnectionInputSpecs);
            specBuilder.PL(QbRequestWriter.WriteToFileInputSpec);
            specBuilder.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
            specBuilder.PL(InventoryAdjustmentBase.InputSchema);
            specBuilder.PL(InventoryAdjustmentBase.OutputSchema);
            specBuilder.PL("</mirorel:info>");

            string ret = specBuilder.ToString();

            return ret;
        }

        #endregion

        /// <summary>
        /// Issues an add request to quickbooks with the given request data.
        /// </summary>
        private void AddInventoryAdjustment(IDocumentModel cmdProps, DeleteRequest request)
        {
            AccountData buildAdjustment = new AccountData();

            // Build the adjustment
            UL(cmdProps, buildAdjustment);

            string accountName = cmdProps.Yh("account");
            string accountId = cmdProps.Yh("accountid");

            // At least one of account or accountid must pass HasRequestValue. If the name passes,
            // it is used through J and Q even when an id is also present.
            bool error = !(HasRequestValue(accountName) || HasRequestValue(accountId));

            if (error)
            {
                throw new QbxmlException("Account name or id is missing.");
            }

            error = !(HasRequestValue(accountName));
            if (!error)
            {
                buildAdjustment.J(accountName);
                request.Q(accountName);
            }
            else
            {
                buildAdjustment.v(accountId);
                request.R(accountId);
            }

            // Other common fields
            AddReferenceFields(cmdProps, request);

            // Items
            AddLineItems(cmdProps, request);

            // Log the request
            this.LogRequest(cmdProps, request);

            // Should we write the request to a file ?
            error = !(StringUtil.wG(cmdProps.Yh("writetofile")));

            // When StringUtil.wG is true for writetofile, v() runs and AppendDefaultResult writes
            // the output. Otherwise FullRequest=True is set and the text from U() is saved to the
            // file.
            if (!error)
            {
                request.v();
                AppendDefaultResult(cmdProps, request);
            }
            else
            {
                request.RL("FullRequest=True");

                SaveRequestToFile(cmdProps, request.U());
            }
        }

        protected internal override int GetQbXmlMode()
        {
            // Returning 0 makes the base class LogRequest write the "Add request:" text followed
            // by request.U() instead of the short "request sent" line.
            int ret = 0;

            return ret;
        }
    }
}
