/*
 * Updates an invoice. Attach creates an ExtendedItemRecordWrapper, prepares it from the context
 * and passes it to update. update loads the invoice by id, then either takes a new customer and
 * that customer's addresses or keeps the invoice's own. It sets billing and shipping addresses, an
 * optional template, header fields and line items, logs, and calls ModifyRequest. Finally it
 * applies custom fields and translates the response. Attach rethrows most exceptions wrapped in
 * QbxmlException.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Updates Invoice
    /// </summary>
    internal class UpdateInvoiceRequest : InvoiceRequestAdapter, ISessionContext
    {
        #region Public Methods

        /// <summary>
        /// Builds a QuickBooks invoice update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            ExtendedItemRecordWrapper request = new ExtendedItemRecordWrapper();
            try
            {
                buildQueryRequestBegin(context, request);

                update(context, request);

            }
            catch (Exception e)
            {

                // An exception whose message contains the IsTaxIncluded not-supported text is
                // dropped, and Attach returns normally. Any steps of update after the throw point
                // are then skipped. Every other exception, including the missing-id
                // QbxmlException, is wrapped and rethrown.
                if (e.Message.Contains("The field \"IsTaxIncluded\" is not supported by this implementation."))
                {

                }
                else
                    throw new QbxmlException(e);
            }

        }

        /// <summary>
        /// Gets the info
        /// </summary>
        /// <returns>the info</returns>
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            // Descriptor order: namespace, connection inputs, the invoice-specific inputs, the
            // adapter's input spec, custom field spec, then the output spec.
            infoBuffer.append("<mirorel:info               desc='Updates an Invoice in QuickBooks.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id          desc='The invoice ID. The invoice must exist in QuickBooks.' required=true/>");
            infoBuffer.append("<input name=customername  desc='New customer name this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            infoBuffer.append("<input name=customerid  desc='New customer id this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            infoBuffer.append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: InvoiceLineItems.' />");
            infoBuffer.append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            infoBuffer.append(BuildInputSpec());
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(InvoiceRequestAdapter.OutputSpec);
            infoBuffer.append("</mirorel:info>");
            string info = infoBuffer.ToString();
            return info;
        }

        #endregion Public Methods

        #region Private Methods


        private void update(IDocumentModel context, ExtendedItemRecordWrapper request)
        {
            // Used only to look up the addresses of a new customer. It is prepared from the same
            // context as the main request.
            SessionProxy address = new SessionProxy();
            buildQueryRequestBegin(context, address);

            bool isNull;
            string billingAddress, shippingAddress;

            // A null or empty id throws before any address work.
            isNull = StringUtil.isNullOrEmpty(context.property("id"));
            if (!isNull)
            {
                request.GetRequest(context.property("id"));

            }
            else
            {
                throw new QbxmlException("Please enter the ID of the Invoice you want to update.");
            }

            // True only when both customername and customerid are null or empty. In that case the
            // invoice's existing addresses serve as the base.
            isNull = StringUtil.isNullOrEmpty(context.property("customername")) &&
                     StringUtil.isNullOrEmpty(context.property("customerid"));

            if (!isNull)
            {
                // customername takes precedence when both are given. Each branch looks up the
                // customer through a different SessionProxy call and sets the customer on the
                // invoice through a different setter.
                if (!StringUtil.isNullOrEmpty(context.property("customername")))
                {
                    address.Execute(context.property("customername"));
                    request.SetCustomerListId(context.property("customername"));
                }
                else
                {
                    address.Open(context.property("customerid"));
                    request.SetCustomerFullName(context.property("customerid"));
                }

                // GetPath supplies the base billing address and GetRoot the base shipping address
                // of the looked-up customer.
                billingAddress = address.GetPath();

                shippingAddress = address.GetRoot();

            }
            else
            {
                // Without a new customer, the base addresses come from the invoice as loaded by
                // GetRequest.
                billingAddress = request.GetBillAddress();
                shippingAddress = request.RejectWebExport();
            }


            // The optional template input is applied only when it is non-empty.
            isNull = StringUtil.isNullOrEmpty(context.property("template"));

            if (!isNull)
            {
                request.BuildInvoiceGetRequest(context.property("template"));
            }

            // Both addresses are always set, each from its base passed to ComposeAddress with the
            // matching billing or shipping prefix.
            request.FindFieldIndex(ComposeAddress(context, "billing", billingAddress));
            request.SetShipAddress(ComposeAddress(context, "shipping", shippingAddress));

            ApplyHeaderFields(context, request);

            ApplyLineItems(context, request);

            // Logged before ModifyRequest, so logging still happens when ModifyRequest throws.
            LogRequest(context, request);

            request.ModifyRequest();


            // Custom fields and the response translation run only after ModifyRequest returns.
            ApplyCustomFields(context, request);


            TranslateResponse(context, request);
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
