/*
 * Merges two Account, Customer or Vendor list records. Attach passes request.Pg() and OutputParams
 * to fw, then applies the connection settings and qbXML version. ExecuteMerge checks that each
 * side has an id or a name and resolves each side with FindListObject into a ListID and
 * EditSequence. It then builds a raw ListMergeRq document and sends it with a new GetObject
 * through A. The outcome is written as success, plus errormessage on failure, followed by one Ps
 * call.
 */
using System;

namespace QuickBooksRequests
{
    class ListMergeOperation : QbRequestBuilder, ISessionContext, IRecordConsumer
    {
        public void Attach(IDocumentModel request)
        {
            this.Context = request;
            this.OutputParams = request.Pi();
            StringUtil.fw(request.Pg(), this.OutputParams, false);
            ConnectionHelper.ApplyConnectionSettings(request, this.OutputParams);
            ConnectionHelper.ApplyQbXmlVersion(request, this.OutputParams);

            this.ExecuteMerge(request);
        }

        public void ExecuteMerge(IDocumentModel request)
        {
            string user = this.OutputParams.PX("user");
            string qbxmlVersion = this.OutputParams.PX("qbxmlversion");
            string mergeType = request.Yh("Type");
            string mergeFromId = request.Yh("MergeFromId");
            string mergeFromName = request.Yh("MergeFromName");
            string mergeToId = request.Yh("MergeToId");
            string mergeToName = request.Yh("MergeToName");
            bool overwriteShipTo = StringUtil.kO(request.Yh("OverwriteDuplicateShipToAddr"), false);

            // Each side needs an id or a name; both may be given, and FindListObject then sets
            // both on the lookup map.
            bool flag = !StringUtil.wG(mergeFromId) || !StringUtil.wG(mergeFromName);
            if (!flag)
            {
                throw new QbxmlException("Either the MergeFromId or MergeFromName must be specified.");
            }
            flag = !StringUtil.wG(mergeToId) || !StringUtil.wG(mergeToName);
            if (!flag)
            {
                throw new QbxmlException("Either the MergeToId or MergeToName must be specified.");
            }

            // Both lookups run before any XML is built and outside the try block, so a record that
            // cannot be found raises QbxmlException to the caller instead of setting success to
            // False.
            LookupTable mergeFrom = FindListObject(mergeType, mergeFromId, mergeFromName);
            LookupTable mergeTo = FindListObject(mergeType, mergeToId, mergeToName);

            TextBuilder xml = new TextBuilder();
            xml.PL("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            // Every inserted value goes through SecurityElement.Escape, so characters such as <, &
            // or quotes in the version, type, ids or edit sequences become entities and cannot
            // alter the element structure.
            xml.PL("<?qbxml version=\"" + System.Security.SecurityElement.Escape(qbxmlVersion) + "\"?>");
            xml.PL("<QBXML><QBXMLMsgsRq onError=\"stopOnError\"><ListMergeRq>");
            // mergeType is written as the caller gave it, while the lookup compares it in lower
            // case, so Customer and customer both find the record but appear here as given.
            xml.PL("<ListMergeType>" + System.Security.SecurityElement.Escape(mergeType) + "</ListMergeType>");
            xml.PL("<MergeFrom><ListID>" + System.Security.SecurityElement.Escape(Convert.ToString(mergeFrom.a("id"))) + "</ListID><EditSequence>" + System.Security.SecurityElement.Escape(Convert.ToString(mergeFrom.a("editsequence"))) + "</EditSequence></MergeFrom>");
            xml.PL("<MergeTo><ListID>" + System.Security.SecurityElement.Escape(Convert.ToString(mergeTo.a("id"))) + "</ListID><EditSequence>" + System.Security.SecurityElement.Escape(Convert.ToString(mergeTo.a("editsequence"))) + "</EditSequence></MergeTo>");

            // SameShipAddrOk is written only when StringUtil.t, applied with default 0 to element
            // 0 of TextHelper.B(qbxmlVersion, "."), gives more than 8. Otherwise the element is
            // left out and OverwriteDuplicateShipToAddr has no effect.
            flag = StringUtil.t(TextHelper.B(qbxmlVersion, ".")[0], 0) <= 8;
            if (!flag)
            {
                xml.PL("<SameShipAddrOk>" + (overwriteShipTo ? "1" : "0") + "</SameShipAddrOk>");
            }

            xml.PL("</ListMergeRq></QBXMLMsgsRq></QBXML>");

            this.OutputParams.Po("rawxml", xml.ToString());
            ResultRows.Clear();
            try
            {
                ((ProviderBridge)request).A(new GetObject(), this.OutputParams, this);
                request.Yw("success", "True");
            }
            catch (Exception ex)
            {
                // GetBaseException gives the innermost exception, so errormessage carries the root
                // message rather than a wrapper's.
                request.Yw("success", "False");
                request.Yw("errormessage", ex.GetBaseException().Message);
            }
            request.Ps();
        }

        /// <summary>
        /// Looks up one list record of the given type by id and/or name and returns a LookupTable
        /// under the keys id and editsequence, which ExecuteMerge reads back with a.
        /// </summary>
        private LookupTable FindListObject(string type, string id, string name)
        {
            LookupTable keys = new LookupTable();

            // id and name are set on a map obtained from Context.Pi(), after it and OutputParams
            // have been passed to fw, not on OutputParams itself.
            IPropertyMap lookupParams = this.Context.Pi();
            StringUtil.fw(this.OutputParams, lookupParams, false);
            bool flag = StringUtil.wG(id);
            if (!flag)
            {
                lookupParams.Po("id", id);
            }

            flag = StringUtil.wG(name);
            if (!flag)
            {
                lookupParams.Po("name", name);
            }

            string listId = "";
            string editSequence = "";
            IPropertyMap[] matches = null;
            // The type match ignores case: account, customer and vendor choose SearchAccount,
            // GetCustomer and VendorGet. Any other type leaves matches null and leads to the
            // not-found exception.
            flag = !type.ToLower().Equals("account");
            if (!flag)
            {
                matches = ((ProviderBridge)(object)this.Context).YL(new SearchAccount(), lookupParams);
            }
            else
            {
                flag = !type.ToLower().Equals("customer");
                if (!flag)
                {
                    matches = ((ProviderBridge)(object)this.Context).YL(new GetCustomer(), lookupParams);
                }
                else
                {
                    flag = !type.ToLower().Equals("vendor");
                    if (!flag)
                    {
                        matches = ((ProviderBridge)(object)this.Context).YL(new VendorGet(), lookupParams);
                    }
                }
            }

            flag = matches != null && matches.Length != 0;
            if (!flag)
            {
                // The message names the Name when wG is true for the id and the Id otherwise, e.g.
                // Could not find Vendor with Id 'X'.
                throw new QbxmlException("Could not find " + type + " with " + (StringUtil.wG(id) ? "Name '" + name + "'." : "Id '" + id + "'."));
            }
            // With several matches the loop keeps overwriting, so the last match's qb:id and
            // qb:editsequence are the ones returned.
            foreach (IPropertyMap match in matches)
            {
                listId = match.PX("qb:id");
                editSequence = match.PX("qb:editsequence");
            }
            keys.l((object)"id", (object)listId);
            keys.l((object)"editsequence", (object)editSequence);

            return keys;
        }

        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();

            builder.PL("<mirorel:info title='ListMerge' description='Merge two Accounts, Customers, or Vendors. Requires QBXML Version 7.0 or higher.' >");
            builder.PL("<input name='Type'                           required='true'      desc='The type of the object to be merged.' values='Account,Customer,Vendor'  />");
            builder.PL("<input name='MergeFromId'                    required='false'     desc='The Id of the object to be merged into another object. Either the name or Id must be specified for the From object.'  />");
            builder.PL("<input name='MergeFromName'                  required='false'     desc='The name of the object to be merged into another object. Either the name or Id must be specified for the From object.'  />");
            builder.PL("<input name='MergeToId'                      required='false'     desc='The Id of the object into which another object is merged. Either the name or Id must be specified for the To object.'  />");
            builder.PL("<input name='MergeToName'                    required='false'     desc='The name of the object into which another object is merged. Either the name or Id must be specified for the To object.'  />");
            builder.PL("<input name='OverwriteDuplicateShipToAddr'   required='false'     desc='If set to true, shipping addresses with the same name will be overwritten with the addresses in the object you are merging to.'  />");

            builder.PL("<output name='Success'       desc='Whether the two objects were successfully merged.'  />");
            builder.PL("<output name='ErrorMessage'  desc='The error message if there is a failure.'  />");

            builder.PL("</mirorel:info>");

            string result = builder.ToString();

            return result;
        }

        public void Consume(IPropertyMap record)
        {
            DataRow2 row = ((DataServiceAdapter)record).x();
            ResultRows.Add(row);
        }
    }
}
