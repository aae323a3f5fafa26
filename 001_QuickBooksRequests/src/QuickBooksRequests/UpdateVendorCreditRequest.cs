/*
 * Updates a vendor credit. Attach configures a VendorCreditRequest from the context, requires an
 * id, sets header fields, logs, and calls ResetEntryList. It then sets custom fields and writes
 * the outputs. No try/catch surrounds these steps, so exceptions reach the caller unwrapped.
 * GetSessionId lists header, custom field, expense and item inputs followed by four output specs.
 */
namespace QuickBooksRequests
{
    /// <summary>
    /// Provides a method to build a QuickBooks vendor credit update request
    /// </summary>
    internal class UpdateVendorCreditRequest : VendorCreditRequestBuilder, ISessionContext
    {
        /// <summary>
        /// Builds a QuickBooks update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            VendorCreditRequest request = new VendorCreditRequest();

            // Configuration happens before the id check, so it runs even when the id is missing.
            ConfigureVendorCreditSession(context, request);

            bool isNull;

            string id = context.property("id");

            // Only null and the empty string are rejected; other values, including whitespace, are
            // passed on.
            isNull = id == null || id.Equals("");
            if (isNull)
            {
                // Thrown straight to the caller, since nothing here catches and wraps it.
                throw new QbxmlException("You must specify the id of the VendorCredit to update.");
            }
            request.SetEntryListText09(id);

            // Only header fields are set here, after the id.
            SetHeaderFields(context, request);

            // Logged before ResetEntryList, so logging still happens if that call throws.
            LogRequest(context, request);

            request.ResetEntryList();

            // Custom fields and outputs follow ResetEntryList.
            SetCustomFields(context, request);

            WriteOutputs(context, request);
        }

        /// <summary>
        /// Get the command info.
        /// </summary>
        /// <returns>the command info</returns>
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            // Descriptor order: namespace, connection inputs, id, outputitem, deleteabsentlines,
            // header inputs, custom fields, expense and item inputs, then the four output specs.
            infoBuffer.append("<mirorel:info                   desc='Updates a VendorCredit in QuickBooks.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id              desc='The VendorCredit ID. The VendorCredit must exist in QuickBooks.' required=true/>");
            infoBuffer.append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
            infoBuffer.append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: VendorCreditLineItems, VendorCreditExpenseItems.' />");
            infoBuffer.append(GetHeaderInputSpec());
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(GetExpenseInputSpec());
            infoBuffer.append(GetItemInputSpec());
            infoBuffer.append(VendorCreditRequestBuilder.HeaderOutputSpec);
            infoBuffer.append(VendorCreditRequestBuilder.ExpenseOutputSpec);
            infoBuffer.append(VendorCreditRequestBuilder.ItemOutputSpec);
            infoBuffer.append(VendorCreditRequestBuilder.LinkedTxnOutputSpec);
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
