/*
 * Updates an estimate. Attach creates an ItemRecordWrapper, prepares it from the context and hands
 * it to WriteEstimateResponse. That method hides the inherited one of the same name and calls the
 * base version at its end to write output. Before that it loads the estimate by id and picks a
 * customer and base addresses. It then sets the addresses, header fields and line items, logs,
 * calls ModifyRequest and applies custom fields. A second SessionProxy, prepared from the same
 * context, looks up a new customer's addresses. Attach wraps any exception in QbxmlException.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Provides a method to build a QuickBooks estimate update request
    /// </summary>
    internal class UpdateEstimateRequest : EstimateQbxmlHandler, ISessionContext
    {
        /// <summary>
        /// Builds a QuickBooks update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            ItemRecordWrapper request = new ItemRecordWrapper();
            try
            {
                buildQueryRequestBegin(context, request);

                // Calls this class's hiding method, not the base method, because the variable's
                // static type is this class.
                WriteEstimateResponse(context, request);
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }

        /// <summary>
        /// Gets the command info
        /// </summary>
        /// <returns>the command info</returns>
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            infoBuffer.append("<mirorel:info                 desc='Updates an Estimate in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id            desc='The estimate ID. The estimate must exist in QuickBooks.' required=true/>");
            infoBuffer.append("<input name=customername  desc='New customer name this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            infoBuffer.append("<input name=customerid    desc='New customer id this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            infoBuffer.append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: EstimateLineItems.' />");
            infoBuffer.append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            infoBuffer.append(GetInputSpec());
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(EstimateQbxmlHandler.OutputSpec);
            infoBuffer.append("</mirorel:info>");
            string info = infoBuffer.ToString();
            return info;
        }

        /// <summary>
        /// Builds the estimate update request
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="request">The estimate request</param>
        internal new void WriteEstimateResponse(IDocumentModel context, ItemRecordWrapper request)
        {
            // Separate proxy used only to look up a new customer's addresses. It is prepared from
            // the same context as the main request.
            SessionProxy billAddr = new SessionProxy();
            buildQueryRequestBegin(context, billAddr);

            string billingAddress;
            string shippingAddress;
            string customername;
            string customerid;

            bool isNull;

            // A null or empty id throws before any customer or address work is done.
            isNull = StringUtil.isNullOrEmpty(context.property("id"));
            if (!isNull)
            {
                request.GetRequest(context.property("id"));
            }
            else
            {
                throw new QbxmlException("Please enter Estimate ID.");
            }

            customername = context.property("customername");
            customerid = context.property("customerid");
            // isNull is true only when both customername and customerid are null or empty. In that
            // case the estimate keeps its customer and its own addresses become the base. When
            // both are set, customername wins.
            isNull = StringUtil.isNullOrEmpty(customername) && StringUtil.isNullOrEmpty(customerid);
            if (!isNull)
            {
                isNull = StringUtil.isNullOrEmpty(customername);
                if (!isNull)
                {
                    // Looks up the customer by name. Its GetPath and GetRoot values become the
                    // base billing and shipping addresses below.
                    billAddr.Execute(customername);
                    request.ImportAcctSync(customername);
                }
                else
                {
                    // Lookup by id is used only when customername is null or empty. The customer
                    // is set through SetCustomerListId.
                    billAddr.Open(customerid);
                    request.SetCustomerListId(customerid);
                }
                billingAddress = billAddr.GetPath();
                shippingAddress = billAddr.GetRoot();
            }
            else
            {
                // No new customer, so the base addresses are read from the estimate loaded by
                // GetRequest.
                billingAddress = request.GetIncludeLineItems();
                shippingAddress = request.Execute("ShippingAddress");
            }

            // The billing address is always set, from the base billing address passed to
            // ComposeAddress with the billing prefix.
            request.FindFieldIndex(ComposeAddress(context, "billing", billingAddress));

            // isNull ends up true only when the version is none of the six listed regional strings
            // and parses to 7.0 or more. For example, 13.0 leads to the shipping address being
            // set, while CA3.0 or 6.0 leave it untouched through the empty branch.
            isNull = !request.GetQbxmlVersion().Equals("CA2.0") && !request.GetQbxmlVersion().Equals("CA3.0") && !request.GetQbxmlVersion().Equals("UK2.0") && !request.GetQbxmlVersion().Equals("UK3.0") && !request.GetQbxmlVersion().Equals("OZ2.0") && !request.GetQbxmlVersion().Equals("AU3.0") && !(StringUtil.parseDouble(request.GetQbxmlVersion(), 8) < 7.0);
            if (!isNull)
            {

            }
            else
            {
                // The shipping address is written as a ShippingAddress= assignment passed to
                // Execute, built the same way as the billing address.
                request.Execute("ShippingAddress=" + ComposeAddress(context, "shipping", shippingAddress));
            }

            // Header fields and line items are applied after both addresses.
            BuildRequestHeader(context, request);

            ApplyLineItems(context, request);

            // Logged before ModifyRequest, so the log is written even if ModifyRequest throws.
            WriteRequestLog(context, request);

            request.ModifyRequest();

            ApplyCustomFields(context, request);

            // Custom fields follow ModifyRequest. The base WriteEstimateResponse, not this
            // override, then writes the output.
            base.WriteEstimateResponse(context, request);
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
