/*
 * Updates an item. Attach prepares a ClientProxy from the context and requires the id. An optional
 * newname is passed to SetNotes, then MapItemRequest copies the item inputs. The request is logged
 * and Flush is called, after which custom fields and output are mapped. GetSessionId describes the
 * inputs, including type and the account inputs, and the outputs.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Provides a method to build a QuickBooks item update request
    /// </summary>
    internal class UpdateItemRequest : ItemRequestMapper, ISessionContext
    {
        /// <summary>
        /// Builds a QuickBooks update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            ClientProxy request = new ClientProxy();

            try
            {
                // Prepared from the context before the id check, so this runs even without an id.
                buildQueryRequestBegin(context, request);

                bool isNull;

                // A null or empty id throws. The catch below wraps that QbxmlException in another
                // one.
                isNull = StringUtil.isNullOrEmpty(context.property("id"));
                if (!isNull)
                {
                    request.Apply(context.property("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the Item you want to update.");
                }


                // Only a null newname is skipped. An empty newname is still passed on, unlike the
                // id check, which also rejects empty.
                isNull = context.property("newname") == null;
                if (!isNull)
                {
                    request.SetNotes(context.property("newname"));
                }

                // Copies the remaining item inputs after the id and new name are set.
                MapItemRequest(context, request);

                // Logged before Flush, so logging still happens when Flush throws.
                LogRequest(context, request);

                request.Flush();

                // Custom fields are mapped only after Flush returns, then the output is mapped
                // from the same request.
                MapCustomFields(context, request);

                MapOutput(context, request);

            }
            catch (Exception e)
            {
                // Every exception, including the missing-id one above, leaves wrapped in
                // QbxmlException.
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
            // Descriptor order: namespace, connection inputs, id, newname, account, outputitem,
            // the mapper's input specification, custom fields, then type, cogsaccount and
            // assetaccount, then the output specification.
            infoBuffer.append("<mirorel:info                      desc='Updates an Item in QuickBooks.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id                 desc='The item ID. The item must exist in QuickBooks Item list.' required=true/>");
            infoBuffer.append("<input name=newname            desc='The new item new name if you want to change this as well.'/>");
            infoBuffer.append("<input name=account            desc='Account name this item is associated with.'/>");
            infoBuffer.append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,lineitem,salestaxitem'/>");
            infoBuffer.append(ItemRequestMapper.InputSpecification);
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append("<input name=type               desc='Item type to update.' />");
            infoBuffer.append("<input name=cogsaccount        desc='Cost of Goods Sold account for this item.' />");
            infoBuffer.append("<input name=assetaccount       desc='Inventory asset account for this item (if this is an inventory item).'/>");
            infoBuffer.append(ItemRequestMapper.OutputSpecification);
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
