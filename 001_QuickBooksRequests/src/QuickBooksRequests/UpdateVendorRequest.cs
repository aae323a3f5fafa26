/*
 * Updates a vendor. Attach prepares a JournalRequest from the context, requires the id, and loads
 * the vendor inputs. It logs, calls ResetFlags, applies custom fields and writes the output,
 * wrapping any exception in QbxmlException. GetSessionId describes the id and name inputs, the
 * base input and output descriptions, and the custom field spec.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Provides all the methods necessary for updating a Vendor
    /// </summary>
    internal class UpdateVendorRequest : VendorRequestBase, ISessionContext
    {
        #region Public Methods

        /// <summary>
        /// Builds a QuickBooks update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            JournalRequest vendorRequest = new JournalRequest();
            try
            {
                // Setup from the context runs before the id check.
                buildQueryRequestBegin(context, vendorRequest);

                // A null or empty id throws, and the catch below wraps it in another
                // QbxmlException.
                bool isNull = StringUtil.isNullOrEmpty(context.property("id"));
                if (!isNull)
                {
                    vendorRequest.SetFlagText22(context.property("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the Vendor you want to update.");
                }


                // Vendor inputs are loaded after the id is set.
                LoadRecordFields(context, vendorRequest);

                // Logged before ResetFlags, so logging still happens if ResetFlags throws.
                LogRequest(context, vendorRequest);

                vendorRequest.ResetFlags();

                // Custom fields and output run only after ResetFlags returns.
                ApplyCustomFields(context, vendorRequest);

                WriteOutput(context, vendorRequest);
            }
            catch (Exception e)
            {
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
            // Descriptor order: namespace, connection inputs, id, name, the base input
            // description, custom fields, then the output description.
            infoBuffer.append("<mirorel:info            desc='Updates a Vendor in QuickBooks.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id       desc='The vendor ID. The vendor must exist in QuickBooks Vendor list.' required=true/>");
            infoBuffer.append("<input name=name     desc='The name of the vendor.'/>");
            infoBuffer.append(VendorRequestBase.InputDescription);
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(VendorRequestBase.OutputDescription);
            infoBuffer.append("</mirorel:info>");
            string info = infoBuffer.ToString();
            return info;
        }

        #endregion Public Methods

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
