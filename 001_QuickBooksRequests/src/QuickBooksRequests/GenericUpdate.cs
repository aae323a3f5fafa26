/*
 * Updates any QuickBooks object by name and type. Attach stores the request and hands it with a
 * QueueBridge to Ur, then lets TryUseRawXml decide whether to send raw XML. If raw XML is not
 * used, it needs an id, reads the object's EditSequence and calls Reset before setting the object
 * name, the type, a type-derived id property and that EditSequence. It then builds the properties,
 * logs, applies and responds. GetSessionId describes the generic inputs, where the property inputs
 * carry an index suffix.
 */
using System;

namespace QuickBooksRequests
{
    internal class GenericUpdate : ObjectAddBase, ISessionContext
    {
        public void Attach(IDocumentModel b)
        {
            // SetRequest runs first because the rest of Attach reads the document through Request,
            // not through b.
            this.SetRequest(b);
            QueueBridge c = new QueueBridge();
            Ur(Request, c);
            // When TryUseRawXml returns true, the id and property inputs are ignored and only the
            // raw-flagged response is written.
            bool d = this.TryUseRawXml(c);
            if (!d)
            {
                string f = b.Yh("id");
                // Null and "" are both refused; any other string is used as the filter.
                d = f != null && !f.Equals("");
                if (!d)
                {
                    throw new QbxmlException("The id must be specified.");
                }
                c.SetFilter(f);
                // The EditSequence is read before Reset and reused after it, so its value survives
                // the reset through i.
                string i = c.Query("EditSequence");
                c.Reset();
                c.SetLeft(Request.Yh("objectname"));
                c.SetRight(Request.Yh("objecttype"));
                // The key is objecttype followed by "ID". For example, objecttype "List" gives
                // "ListID" and "Txn" gives "TxnID", which matches the descriptor's rule that the
                // id property determines the type.
                c.SetPair(Request.Yh("objecttype") + "ID", f);
                c.SetPair("EditSequence", i);
                this.BuildProperties(c);
                this.LogRequestXml(Request, c);
                // Properties and the log are prepared before Apply, and the response is written
                // only after Apply returns.
                c.Apply();
                WriteResponse("Object updated successfully.", c, false);
            }
            else
            {
                WriteResponse("Object updated successfully.", c, true);
            }
        }

        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();
            b.PL("<mirorel:info                          desc='Generic update, applicable to all objects in your Quickbooks account.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpecs);
            b.PL("<mirorel:input name=objectname    desc='The name of the object being added. It must be exactly as found in the QuickBooks SDK documentation. For instance: Customer, ItemService etc.'/><mirorel:input name=objecttype    desc='The type of the object being added. List for list items, or Txn for transaction items. Note that the name of the object&apos;s Id property determines the object type: List items have a ListID property, and transaction items have a TxnID property.' Values='List, Txn' def='List'/>");
            b.PL("<mirorel:input  name=id                desc='The id of the object to update.'/>");
            b.PL("<mirorel:input  name=property#         desc='The name of the property to update.' />");
            b.PL("<mirorel:input  name=propertyvalue#    desc='The value of the property to update.' />");
            b.PL("<mirorel:input  name=propertytype#     desc='The type of the property to update.' values='string,date,datetime,double,integer,boolean,aggregate' default='string'/>");
            b.PL("<mirorel:input  name=rawxml            desc='The raw xml to send to Quickbooks processor. If the rawxml is set, the other properties will be ignored and the output will be the unparsed response xml. ' />");
            b.PL("<mirorel:output name=output:*          desc='The output varies according to the objects.' />");
            b.PL("</mirorel:info>");
            string w = b.ToString();
            return w;
        }

        /// <summary>
        /// Returns the constant 1 on every call.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int b = 1;
            return b;
        }
    }
}
