/*
 * Updates a sales receipt. Attach prepares a ProfileFacade from the context and checks that an id
 * is present before calling update. update checks the id again, applies it, and chooses between a
 * new customer's addresses and the receipt's own. It sets the billing and shipping addresses,
 * transaction fields and line-item updates, logs, and calls Persist. It then adds custom fields
 * and runs Process. Both methods wrap exceptions in QbxmlException, so failures inside update are
 * wrapped twice.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Provides a method to build a QuickBooks sales receipt update request
    /// </summary>
    internal class UpdateSalesReceiptRequest : SalesReceiptWriter, ISessionContext
    {
        /// <summary>
        /// The id is checked here first. An empty id throws the message shown in the else branch,
        /// and update is never reached.
        /// </summary>
        public void Attach(IDocumentModel context)
        {

            ProfileFacade request = new ProfileFacade();

            try
            {
                buildQueryRequestBegin(context, request);

                bool isNull = StringUtil.isNullOrEmpty(context.property("id"));
                if (!isNull)
                {
                    update(context, request);
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the Sales Receipt you want to retrieve.");
                }
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }



        #region Private Methods

        /// <summary>
        /// Builds the update request
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="request">The sales receipt</param>
        private void update(IDocumentModel context, ProfileFacade request)
        {
            SessionProxy billAddr = new SessionProxy();

            try
            {
                // Prepared from the same context and used only for a new customer's address
                // lookup.
                buildQueryRequestBegin(context, billAddr);
                bool isNull;
                string billingAddress;
                string shippingAddress;

                // Repeats the id check inside update, with its own message; reached only after
                // Attach's check has passed.
                isNull = StringUtil.isNullOrEmpty(context.property("id"));
                if (!isNull)
                {
                    request.ApplyLegacy(context.property("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the Sales Receipt you want to update.");
                }
                string customername = context.property("customername");
                string customerid = context.property("customerid");
                // isNull is true only when both customername and customerid are null or empty. In
                // that case the receipt's current values serve as the base addresses.
                isNull = StringUtil.isNullOrEmpty(customername) && StringUtil.isNullOrEmpty(customerid);
                if (!isNull)
                {
                    // customername takes precedence. The name path uses Execute and SetLanguage,
                    // and the id path uses Open and SetDescription.
                    isNull = StringUtil.isNullOrEmpty(customername);
                    if (!isNull)
                    {
                        billAddr.Execute(customername);
                        request.SetLanguage(customername);
                    }
                    else
                    {
                        billAddr.Open(customerid);
                        request.SetDescription(customerid);
                    }
                    // From a looked-up customer, GetPath is the base billing address and GetRoot
                    // the base shipping address.
                    billingAddress = billAddr.GetPath();
                    shippingAddress = billAddr.GetRoot();
                }
                else
                {
                    // Without a new customer, GetName and GetManifest supply the base billing and
                    // shipping addresses. The setters below then overwrite them.
                    billingAddress = request.GetName();
                    shippingAddress = request.GetManifest();
                }
                // Both addresses are always set through ComposeAddress with the billing and
                // shipping prefixes.
                request.SetName(ComposeAddress(context, "billing", billingAddress));
                request.SetManifest(ComposeAddress(context, "shipping", shippingAddress));
                ReadTransactionFields(context, request);
                ReadLineItemUpdates(context, request);
                // Logged before Persist, so logging still happens if Persist throws.
                LogRequest(context, request);
                request.Persist();
                // Custom fields and Process run only after Persist returns.
                AddCustomFields(context, request);
                Process(context, request);
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }
        #endregion Private Methods

        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            // Descriptor order: namespace, connection inputs, id, customername, outputitem,
            // deleteabsentlines, the writer's input fields, custom fields, then the output schema.
            infoBuffer.append("<mirorel:info                       desc='Updates a Sales Receipt in QuickBooks.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id              desc='The sales receipt ID. The sales receipt must exist in QuickBooks.' required=true/>");
            infoBuffer.append("<input name=customername    desc='New customer name this Sales Receipt is to be recorded under.'/>");
            infoBuffer.append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
            infoBuffer.append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: SalesReceiptLineItems.' />");
            infoBuffer.append(BuildInputFields());
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(SalesReceiptWriter.OutputSchema);
            infoBuffer.append("</mirorel:info>");
            string info = infoBuffer.ToString();
            return info;
        }

        /// <summary>
        /// Fixed mode value 1, as in the other update requests.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int soType = 1;
            return soType;
        }
    }
}
