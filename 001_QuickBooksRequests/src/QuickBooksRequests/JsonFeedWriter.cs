/*
 * Writes query results as a JSON response through the inherited output buffer: Initialize, then
 * WriteFeedHeader, AppendEntry for each row, and WriteFeedFooter, with WriteErrorBody used for
 * failures. The header opens an object holding a "results" array and, when the request carries an
 * accepted callback name, wraps everything as callback( ... ). Each entry is an object with a
 * __metadata member followed by the row's typed properties. The footer closes the array, adds
 * __next and __count when present and closes the wrapper, and the buffer is flushed every 151
 * entries and again at the end.
 */
using System;
using ServiceException = QuickBooksRequests.FileReadException;
using DataDocument = QuickBooksRequests.DataRow2;
using EngineHelpers = QuickBooksRequests.NameMapper;


namespace QuickBooksRequests
{
    sealed class JsonFeedWriter : AtomFeedWriter2
    {
        /// <summary>
        /// Set to "2.0" by the constructor; header and footer pick the bare or "results"-wrapped
        /// layout by comparing it with "1.0".
        /// </summary>
        private string ODataJSONVersion;
        /// <summary>
        /// Counts entries already written, so AppendEntry puts a comma before every entry except
        /// the first.
        /// </summary>
        private int _rowCount = 0;
        private string _entity = null;
        private string _metaDataUri = null;
        /// <summary>
        /// construct the class
        /// </summary>
        public JsonFeedWriter() {
            _rowCount = 0;
            this.ODataJSONVersion = "2.0";
        }

        public override void Initialize(RequestContext cp)
        {
            cp.responseOptions.P = null;
            base.Initialize(cp);
            string entity = this.request.S("odata:container");
            string collectionName = this.request.S("odata:title");
            // Example: container "Sales" and title "Orders" give "InternalSalesSchema.Orders", the
            // type written into each entry's metadata.
            this._entity = "Internal" + entity + "Schema." + collectionName;
            this._metaDataUri = baseUrl + this.entitySetName;
        }

        protected internal override void WriteErrorBody(RequestContext cp, ServiceException e)
        {
            // gonna gave to escape this...
            string mirorelError = JsonHelper.EscapeJson(e.v());
            string desc = JsonHelper.EscapeJson(e.B());

            // Produces { "error": { "code": ..., "message": { "lang": "en-US", "value": ... } } };
            // both texts are escaped first so quotes in them keep the JSON well formed.
            this.outputBuffer.PL("{\r\n");
            this.outputBuffer.PL("\"error\": {\r\n");
            this.WriteEntry("code", EdmString, mirorelError);
            this.WriteComma();
            this.outputBuffer.PL("\"message\": {\r\n");
            this.WriteEntry("lang", EdmString, "en-US");
            this.WriteComma();
            this.WriteEntry("value", EdmString, desc);
            this.outputBuffer.PL("\r\n}");
            this.outputBuffer.PL("\r\n}");
            this.outputBuffer.PL("\r\n}");
        }

        protected internal override void WriteFeedHeader(RequestContext cp, DataDocument props)
        {
                // The callback is read here and again in WriteFeedFooter with the same arguments
                // and the same test, so the opening callback( and the closing ); are written
                // together or not at all.
                string callback = this.request.Yq("odata:callback", true);
                if (!EngineHelpers.p(callback) && RequestContext.IsCallbackName(callback))
                {
                    this.outputBuffer.PL(callback).PL("(");
                }

                if (this.ODataJSONVersion.Equals("1.0"))
                {
                    //start the result set
                    this.outputBuffer.PL("{\r\n");
                    this.outputBuffer.PL(""); //output the TOP of the collection.
                }
                else
                {
                    this.outputBuffer.PL("{\r\n");
                    this.outputBuffer.PL(""); //output the TOP of the collection.
                    this.outputBuffer.PL("\"results\": ");
                }

                this.outputBuffer.PL("["); //new row
            
        }

        protected internal override void WriteFeedFooter(RequestContext cp)
        {
            this.outputBuffer.PL("\r\n]"); //end the result set

            if (this.ODataJSONVersion.Equals("1.0")) {
                this.outputBuffer.PL("}");
            } else {
                string nextLink =  cp.CurrentItem().S("odata:nexturl");
                if (nextLink != null) {
                    this.outputBuffer.PL(", \"__next\": \"" + nextLink + "\"\r\n");
                }
                
                     //write out the number of results.
                 string feedCount = this.request.Yq("odata:count", true);
                 if (! EngineHelpers.p(feedCount)) {
                     this.outputBuffer.PL(", \"__count\": \"" + feedCount + "\"\r\n");
                 } else {
                     this.outputBuffer.PL("\r\n");
                 }
                //close results innary object.
                this.outputBuffer.PL("}\r\n");
                this.outputBuffer.PL("}"); //close the OData->d-<results bracket.
            }

            string callback2 = this.request.Yq("odata:callback", true);
                if (!EngineHelpers.p(callback2) && RequestContext.IsCallbackName(callback2))
                {
                    this.outputBuffer.PL(");");
                }

            this.Flush(cp);
        }

        protected internal override void AppendEntry(RequestContext cp, DataDocument row)
        {
            this.entryCounter += 1;
            // keyBuffer is read right after WriteKeyValue, both for the location header here and
            // for the metadata uri in WriteMetadata, so these calls must stay in this order.
            this.WriteKeyValue(row);
            this.SetLocationHeader(cp, this.keyBuffer.ToString());

            if (this._rowCount > 0) {
                this.WriteComma();
            }
            this.outputBuffer.PL("\r\n{");

            //output the metadata...
            this.WriteMetadata(this._metaDataUri, this._entity);

            string key = null;
            string value = null;
            KeyIterator pList = this.propertyMap.G();
            
            while (pList.Pr())
            {
                 key = (string) pList.Ph();
                 
                 // When the selected set's l() is above zero, only keys contained in it are
                 // written; otherwise every mapped property is.
                 if (this.selectedProperties.l() > 0 && !this.selectedProperties.ContainsKey(key)) {
                        continue;
                    }
                 String dataType = this.GetEdmType(key);
                 // Keys whose EDM type is an empty string are skipped. The leading comma is safe
                 // even for the first property because the __metadata member always comes before
                 // it.
                 if (dataType.Length > 0) {
                     value = row.S(key);
                     this.WriteComma();
                     //get the mapping of the name to handle column aliases.
                     key = this.GetElementName(key);
                     this.WriteEntry(key, dataType, value);
                 }
            }
            this.outputBuffer.PL("\r\n}");

            this.entryCount ++;
            // With the counter reset to 0 after each flush, a flush happens whenever it reaches
            // 151, for example after entries 151, 302 and so on.
            if (this.entryCount > 150) {
                this.Flush(cp);
                this.entryCount = 0;
            }

            this._rowCount ++;
        }

        /// <summary>
        /// Writes "__metadata": { "uri": "&lt;uri&gt;&lt;key&gt;", "type": "&lt;type&gt;" } and
        /// leaves out either member when its argument is null; the comma between them appears only
        /// when both are present.
        /// </summary>
        private void WriteMetadata(string uri, string type) {
            this.outputBuffer.PL("\r\n\"").PL(MetadataKey).PL("\": {\r\n");
            if (uri != null) {
                this.outputBuffer.PL("\"").PL(UriKey).PL("\": \"").PL(uri).PL(this.keyBuffer.ToString()).PL("\"");
            }
            if (type != null) {
                if (uri != null) {
                    this.WriteComma();
                }
                //both atom and json are entities and use object naming standard...
                this.outputBuffer.PL("\"").PL(TypeKey).PL("\": \"").PL(type).PL("\"\r\n");
            }
            this.outputBuffer.PL("}");
        }

        private void WriteComma() {
            this.outputBuffer.PL(", ");
        }

        /// <summary>
        /// Writes "key": value with the form chosen by EDM type: null becomes the literal null,
        /// strings and doubles are escaped and quoted, date-times go through ToJsonDate inside
        /// quotes, Int32 is written raw, booleans go through ToJsonBool, and decimals are escaped
        /// but left unquoted. Nothing is written when key or type is null.
        /// </summary>
        private void WriteEntry(string key, string type, string value)
        {
            if (key != null && type != null)
            {
                this.outputBuffer.PL("\"").PL(key).PL("\": ");

                if (value == null)
                {
                    this.outputBuffer.PL("null");
                }
                else if (type.Equals(JsonFeedWriter.EdmString) ||type.Equals(JsonFeedWriter.EdmDouble))
                {
                    this.outputBuffer.PL("\"").PL(JsonHelper.EscapeJson(value)).PL("\" ");
                }
                else if (type.Equals(JsonFeedWriter.EdmDateTime))
                {
                    //is it a date time object.
                    this.outputBuffer.PL("\"").PL(JsonHelper.ToJsonDate(value)).PL("\"");
                }
                else if (type.Equals(JsonFeedWriter.EdmInt32))
                {
                    this.outputBuffer.PL(value);
                }
                else if (type.Equals(JsonFeedWriter.EdmBoolean))
                {
                    this.outputBuffer.PL(JsonHelper.ToJsonBool(value));
                }
                else if (type.Equals(JsonFeedWriter.EdmDecimal))
                {
                    this.outputBuffer.PL(JsonHelper.EscapeJson(value));
                }
            }
        }

        public static string MetadataKey =   "__metadata";
        public static string UriKey = "uri";
        public static string TypeKey = "type";
    }
}
