/*
 * Updates a purchase order. Attach prepares a SessionBridge from the context and passes it to
 * buildUpdateRequest. buildUpdateRequest loads the order by id and removes each item whose kind
 * contains a percent sign. It optionally sets a new vendor, then sets the vendor and ship-to
 * addresses, header fields and line items. It logs, calls Commit, applies custom fields and builds
 * the output. Exceptions are wrapped in QbxmlException in both methods, so a failure inside
 * buildUpdateRequest arrives wrapped twice.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Provides a method to build a QuickBooks purchase order update request
    /// </summary>
    internal class UpdatePurchaseOrderRequest : PurchaseOrderQbxmlAdapter, ISessionContext
    {
        /// <summary>
        /// Builds a QuickBooks update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            SessionBridge request = new SessionBridge();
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
        /// Get the command info.
        /// </summary>
        /// <returns>the command info</returns>
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            // Descriptor order: namespace, connection inputs, id, deleteabsentlines, outputitem,
            // the adapter's input schema, custom fields, then the output schema.
            infoBuffer.append("<mirorel:info                 desc='Updates a Purchase Order in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id            desc='The purchase order ID. The purchase order must exist in QuickBooks.' required=true/>");
            infoBuffer.append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: PurchaseOrderLineItems.' />");
            infoBuffer.append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            infoBuffer.append(BuildInputSchema());
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(PurchaseOrderQbxmlAdapter.OutputSchema);
            infoBuffer.append("</mirorel:info>");
            string info = infoBuffer.ToString();
            return info;
        }
        #region Private Methods

        /// <summary>
        /// Builds the update request
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="request">The purchase order request</param>
        private void buildUpdateRequest(IDocumentModel context, SessionBridge request)
        {
            // Used only when a vendor or vendorid input is given; it is prepared from the context
            // just in that case.
            JournalRequest vendor = new JournalRequest();
            try
            {
                bool isNull;

                // A null or empty id throws before the item cleanup.
                isNull = StringUtil.isNullOrEmpty(context.property("id"));
                if (!isNull)
                {
                    request.ApplyText(context.property("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the Purchase Order you want to update.");
                }

                // GetItemCount is re-read on every pass, so the bound shrinks as items are
                // removed.
                int i = 0;
                while (i < request.GetItemCount())
                {
                    // isNull is true when the item's kind has no percent sign; only kinds
                    // containing one are removed.
                    isNull = !request.GetItemKind(i).Contains("%");
                    if (!isNull)
                    {
                        request.RemoveItem(i);
                        // The decrement cancels the following increment, so index i is examined
                        // again after a removal. For kinds A%, B%, C, this removes A% and then B%
                        // at index 0, keeps C, and stops at i = 1, assuming RemoveItem shifts
                        // later items down.
                        i--;
                    }
                    i++;
                }

                // True only when both vendor and vendorid are null or empty. In that case the
                // order's vendor is not changed.
                isNull = StringUtil.isNullOrEmpty(context.property("vendor")) &&
                        StringUtil.isNullOrEmpty(context.property("vendorid"));


                if (!isNull)
                {
                    buildQueryRequestBegin(context, vendor);
                    // vendor takes precedence over vendorid when both are set.
                    isNull = StringUtil.isNullOrEmpty(context.property("vendor"));
                    if (!isNull)
                    {
                        vendor.SetFlagText23(context.property("vendor"));
                        request.SetTag(context.property("vendor"));
                    }
                    else
                    {
                        isNull = StringUtil.isNullOrEmpty(context.property("vendorid"));
                        if (!isNull)
                        {
                            vendor.SetFlagText22(context.property("vendorid"));
                            request.SetHintText(context.property("vendorid"));
                        }

                    }
                }


                // The vendor address is always composed from the context with the vendor prefix,
                // without reading an existing address first.
                request.SetQuery(ComposeAddress(context, "vendor", ""));

                // The ship-to address is applied with the update mode string, before header fields
                // and line items.
                ApplyShipToAddress(context, request, "update");

                ApplyHeaderFields(context, request);

                ApplyLineItems(context, request);

                // Logged before Commit, so logging happens even if Commit throws.
                LogRequest(context, request);

                request.Commit();

                // Custom fields and the output are processed only after Commit returns.
                ApplyCustomFields(context, request);

                BuildRequest(context, request);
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
