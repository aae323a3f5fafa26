/*
 * Updates an item receipt through a ServerProxy. Attach configures the session from the context,
 * requires an id, applies header fields, logs, and calls Flush. It then applies custom fields and
 * processes the response. There is no try/catch, so exceptions from any step reach the caller
 * unwrapped. GetSessionId lists header, custom field, expense line and item line inputs followed
 * by four output schemas.
 */
namespace QuickBooksRequests
{
    /// <summary>
    /// Provides a method to build a QuickBooks Update request
    /// </summary>
    internal class UpdateItemReceiptRequest : ItemReceiptMapper, ISessionContext
    {
        /// <summary>
        /// Builds a QuickBooks item receipt update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            ServerProxy ItemReceiptRequest = new ServerProxy();

            // Session configuration happens before the id check, so it runs even when the id is
            // missing.
            ConfigureItemReceiptSession(context, ItemReceiptRequest);

            bool isNull;

            string id = context.property("id");

            // Only null and the empty string are rejected; any other value, including whitespace,
            // is passed to Apply.
            isNull = id == null || id.Equals("");
            if (isNull)
            {
                // Thrown directly to the caller, since this method has no catch that wraps it.
                throw new QbxmlException("You must specify the id of the ItemReceipt to update.");
            }
            ItemReceiptRequest.Apply(id);

            // Header inputs are applied here, after the id.
            ApplyHeaderFields(context, ItemReceiptRequest);

            // Logged before Flush, so the log is written even if Flush throws.
            LogRequest(context, ItemReceiptRequest);

            ItemReceiptRequest.Flush();

            // Custom fields and the response follow Flush.
            ApplyCustomFields(context, ItemReceiptRequest);

            ProcessResponse(context, ItemReceiptRequest);

        }

        /// <summary>
        /// Gets the Info
        /// </summary>
        /// <returns>the Info</returns>
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            // Descriptor order: namespace, connection inputs, id, outputitem, deleteabsentlines,
            // header inputs, custom fields, expense and item line inputs, then the four output
            // schemas.
            infoBuffer.append("<mirorel:info                   desc='Updates a ItemReceipt in QuickBooks.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id              desc='The ItemReceipt ID. The ItemReceipt must exist in QuickBooks.' required=true/>");
            infoBuffer.append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
            infoBuffer.append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: ItemReceiptLineItems, ItemReceiptExpenseItems.' />");
            infoBuffer.append(GetHeaderInputs());
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(GetExpenseLineInputs());
            infoBuffer.append(GetItemLineInputs());
            infoBuffer.append(ItemReceiptMapper.HeaderOutputSchema);
            infoBuffer.append(ItemReceiptMapper.ExpenseOutputSchema);
            infoBuffer.append(ItemReceiptMapper.ItemOutputSchema);
            infoBuffer.append(ItemReceiptMapper.LinkedTxnOutputSchema);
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
