/*
 * Updates a journal entry. Attach prepares an ItemProxy from the context and requires the id. It
 * applies header fields and then line items, logs, and calls Flush. It then applies custom fields
 * and writes the output, wrapping any exception in QbxmlException. GetSessionId returns the
 * descriptor of the inputs and outputs.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Provides a method to build a QuickBooks journal entry update request
    /// </summary>
    internal class UpdateJournalEntryRequest : JournalEntryBase, ISessionContext
    {
        /// <summary>
        /// Builds a QuickBooks update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            ItemProxy request = new ItemProxy();
            try
            {
                // Setup from the context happens before the id check.
                buildQueryRequestBegin(context, request);

                bool isNull;

                // A null or empty id throws, and the catch below wraps it in a second
                // QbxmlException.
                isNull = StringUtil.isNullOrEmpty(context.property("id"));
                if (!isNull)
                {
                    request.Apply(context.property("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the Journal Entry you want to update.");
                }

                // Header fields are applied before line items.
                ApplyHeaderFields(context, request);


                ApplyLineItems(context, request);

                // Logged before Flush, so logging still happens if Flush throws.
                LogRequest(context, request);

                request.Flush();

                // Custom fields and output run only after Flush returns.
                ApplyCustomFields(context, request);

                WriteOutput(context, request);
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }

        /// <summary>
        /// Get the command info
        /// </summary>
        /// <returns>the command info</returns>
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            // Descriptor order: namespace, connection inputs, id, outputitem, the base input spec,
            // custom fields, then the output spec.
            infoBuffer.append("<mirorel:info                     desc='Updates a Journal Entry in QuickBooks.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id                desc='The journal entry ID. The journal entry must exist in QuickBooks.' required=true/>");
            infoBuffer.append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
            infoBuffer.append(InputSpec());
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(JournalEntryBase.OutputSpec);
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
