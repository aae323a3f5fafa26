/*
 * Updates a sales order. Attach prepares a SettingsFacade from the context and hands it to
 * buildUpdateRequest. buildUpdateRequest refreshes the order by id and chooses between a new
 * customer's addresses and the order's own. It sets billing and shipping addresses, request fields
 * and line-item changes, logs, and calls Flush. It then adds custom fields and processes the
 * output. Both methods wrap exceptions in QbxmlException, so a failure in buildUpdateRequest is
 * wrapped twice.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Provides a method to build a QuickBooks sales order update request
    /// </summary>
    internal class UpdateSalesOrderRequest : SalesOrderMapper, ISessionContext
    {
        /// <summary>
        /// Builds a QuickBooks update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            SettingsFacade request = new SettingsFacade();

            try
            {
                buildQueryRequestBegin(context, request);

                buildUpdateRequest(context, request);
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }

        /// <summary>
        /// Gets the command info.
        /// </summary>
        /// <returns>the command info</returns>
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            // Descriptor order: namespace, connection inputs, id, customername, customerid,
            // outputitem, deleteabsentlines, the mapper's input descriptions, custom fields, then
            // output descriptions.
            infoBuffer.append("<mirorel:info                 desc='Updates a Sales Order in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id            desc='The sales order ID. The sales order must exist in QuickBooks.' required=true/>");
            infoBuffer.append("<input name=customername  desc='New customer name this Sales Order is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            infoBuffer.append("<input name=customerid    desc='New customer id this Sales Order is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            infoBuffer.append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            infoBuffer.append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: SalesOrderLineItems.' />");
            infoBuffer.append(GetInputDescriptions());
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(SalesOrderMapper.OutputDescriptions);
            infoBuffer.append("</mirorel:info>");
            string info = infoBuffer.ToString();
            return info;
        }
        #region Private Methods

        /// <summary>
        /// Builds the update request
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="request">The sales order</param>
        private void buildUpdateRequest(IDocumentModel context, SettingsFacade request)
        {
            // Separate proxy used only to look up a new customer's addresses, prepared from the
            // same context in the try block.
            SessionProxy billAddr = new SessionProxy();

            try
            {
                buildQueryRequestBegin(context, billAddr);
                bool isNull;
                string billingAddress;
                string shippingAddress;

                // A null or empty id throws before any customer or address work.
                isNull = StringUtil.isNullOrEmpty(context.property("id"));
                if (!isNull)
                {
                    request.Refresh(context.property("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the Sales Order you want to update.");
                }
                string customername = context.property("customername");
                string customerid = context.property("customerid");
                // isNull is true only when both customername and customerid are null or empty.
                // Then the order keeps its customer, and its current values are the base
                // addresses.
                isNull = StringUtil.isNullOrEmpty(customername) && StringUtil.isNullOrEmpty(customerid);
                if (!isNull)
                {
                    // customername wins when both are given. The name path uses Execute and
                    // SetAuthor, and the id path uses Open and SetOwner.
                    isNull = StringUtil.isNullOrEmpty(customername);
                    if (!isNull)
                    {
                        billAddr.Execute(customername);
                        request.SetAuthor(customername);
                    }
                    else
                    {
                        billAddr.Open(customerid);
                        request.SetOwner(customerid);
                    }
                    // From a looked-up customer, GetPath gives the base billing address and
                    // GetRoot the base shipping address.
                    billingAddress = billAddr.GetPath();
                    shippingAddress = billAddr.GetRoot();
                }
                else
                {
                    // Without a new customer, the base addresses are read from the refreshed
                    // order: GetDescription for billing and GetCaption for shipping.
                    billingAddress = request.GetDescription();
                    shippingAddress = request.GetCaption();
                }
                // Both addresses are always set, each from its base passed to ComposeAddress with
                // the billing or shipping prefix. SetCaption overwrites the value read by
                // GetCaption above.
                request.SetTitle(ComposeAddress(context, "billing", billingAddress));
                request.SetCaption(ComposeAddress(context, "shipping", shippingAddress));
                // Request fields and line-item changes are applied after the addresses.
                ApplyRequestFields(context, request);
                ApplyLineItemChanges(context, request);
                // Logged before Flush, so logging still happens if Flush throws.
                LogRequest(context, request);
                request.Flush();
                // Custom fields and the output are processed only after Flush returns.
                AddCustomFields(context, request);
                ProcessSalesOrders(context, request);
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }
        #endregion Private Methods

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
