/*
 * Renders data rows as Atom XML, either as a feed of entries or as one standalone entry, and sends
 * the text to the response stream. Initialize must run first: it reads the entity set name, base
 * URL, select list, key column, container name and column types from the request and the response
 * options, and later steps use these. Emit starts the feed header on the first row (feed mode
 * only) and hands each row to AppendEntry, which builds the entry markup with writeResults and
 * WriteKeyValue. WriteFooter closes the feed, or in entry mode writes the one held entry. A second
 * row in entry mode throws, and HandleError sets an HTTP status and writes an XML error body
 * instead.
 */
using System;
using ServiceException = QuickBooksRequests.FileReadException;
using ErrorFormatter = QuickBooksRequests.ExceptionFormatter;
using DataDocument = QuickBooksRequests.DataRow2;
using EngineHelpers = QuickBooksRequests.NameMapper;
using DateParser = QuickBooksRequests.DateFormatHelper;
using EntitySchema = QuickBooksRequests.IEntryHandle;
using AttributeDefinition = QuickBooksRequests.CompiledScript;
using System.Text;

namespace QuickBooksRequests {
    internal class AtomFeedWriter2 : IItemManager , IItemWriter
    {
        //public constants
        public static string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";

        /// <summary>
        /// Edm type names that GetEdmType returns and writeResults writes as m:type attributes; the
        /// DateTime and Boolean values also choose how a value is rewritten.
        /// </summary>
        public static string EdmString = "Edm.String";
        public static string EdmDateTime = "Edm.DateTime";
        public static string EdmInt32 = "Edm.Int32";
        public static string EdmBoolean = "Edm.Boolean";
        public static string EdmDouble = "Edm.Double";
        public static string EdmDecimal = "Edm.Decimal";
       
        //
        private static string BASE_INDENT = "  ";

        //
        protected internal sealed class ColumnMapping
        {
            /// <summary>
            /// ElementName keeps the column name in its original casing, because propertyMap keys
            /// are lower-cased; EdmType holds the raw datatype text from the column definition
            /// (such as "int" or "date"), which GetEdmType then turns into an Edm name.
            /// </summary>
            public string ElementName;
            public string EdmType;
            public ColumnMapping(string name, string type)
            {
                this.ElementName = name;
                this.EdmType = type;
            }
        }


        /// <summary>
        /// Instasiate the internal StringBuilder object
        /// </summary>
        protected internal  XmlBuilder2 outputBuffer = new XmlBuilder2();
        /// <summary>
        /// Set by StartFeed so that the feed header is written once, before the first entry or the
        /// footer.
        /// </summary>
        private bool feedStarted = false;
        private bool headersWritten = false;
        /// <summary>
        /// Set when a second row arrives in entry mode; HandleError then sets status 500 rather
        /// than 400.
        /// </summary>
        private bool multipleEntries = false;
        public FeedStream responseStream = null;
        protected internal DataDocument request = null;
        /// <summary>
        /// In entry mode, holds the XML declaration plus the single entry until WriteFeedFooter
        /// writes it out.
        /// </summary>
        private string _xmlContent = "";
        //populated from call to request.S("odata:link");
        protected internal string baseUrl = "";
        protected internal string entitySetName = "";
        //even if the client is Atom, we still only want to write everything out
        //in 1 call
        private bool formatAsEntry = false;
        private EntitySchema op = null;
        private string _method = null;
        protected internal LookupTable selectedProperties = new LookupTable();
        private XmlBuilder2 entryBuffer = new XmlBuilder2();
        private XmlBuilder2 namespaceAttributes = new XmlBuilder2();
        protected internal XmlBuilder2 keyBuffer = new XmlBuilder2();
        /// <summary>
        /// Set by WriteKeyValue for each row and read by writeResults for the entry title.
        /// </summary>
        internal string keyValue = "";
        protected internal LookupTable propertyMap = new LookupTable();
        private string _dataName = null;
        /// <summary>
        /// Entries buffered since the last flush in feed mode; reset to 0 after each flush.
        /// </summary>
        protected internal int entryCount = 0;
        private string _namespace = "";
        /// <summary>
        /// Running count of all rows seen, never reset; serves as the key when a row has no key
        /// value.
        /// </summary>
        protected internal int entryCounter = 0;

        /// <summary>
        /// construct the class
        /// </summary>
        public AtomFeedWriter2() 
        {

        }

        private void StartFeed(RequestContext cp, DataDocument props)
        {
            // Marked before the header write, so that a failure inside it still does not trigger a
            // second header attempt.
            this.feedStarted = true;
            try
            {
                this.WriteFeedHeader(cp, props);
            }
            catch (ServiceException e)
            {
                this.HandleError(cp, e);
            }
        }

        protected internal void WriteKeyValue(DataDocument curDataRow)
        {
            // keyBuffer is reused per row; after this call it holds the parenthesised key that
            // later steps append to ids, edit links and the Location header.
            this.keyBuffer.I(0);
            this.keyBuffer.PL("(");
            //compute any additional metadata for a key-based entry.
            if (this._dataName != null && !EngineHelpers.p(curDataRow.S(this._dataName)))
            {
                this.keyValue = EngineHelpers.J(curDataRow.S(this._dataName));
            }
            else 
            {
                this.keyValue = this.entryCounter + "";
            }
            
            // Property types are looked up by lower-cased name, matching how Initialize filled
            // propertyMap; with no key column the type is "" and the key stays unquoted.
            String type = this._dataName != null ? this.GetPropertyType(this._dataName.ToLower()) : "";
		    // Only a raw datatype of "string" quotes the key: key value 42 of a string column
		    // gives ('42'), of an int column gives (42).
		    if (type.ToLower().Equals("string")) {
                this.keyBuffer.PL("'" + this.keyValue + "'");
			} else {
                this.keyBuffer.PL(this.keyValue);
			}
            this.keyBuffer.PL(")");
        }

        public void WriteFooter(RequestContext cp)
        {
            // Writing the header here gives an empty result a well-formed feed with no entries;
            // entry mode skips it.
            if (!this.feedStarted && !this.formatAsEntry)
            {
                this.StartFeed(cp, null);
            }
            this.WriteFeedFooter(cp);
        }

        public void HandleError(RequestContext cp, ServiceException e)
        {
            IContextModel context = EmptyContexts.CreateEmpty();
            if (context != null)
            {
                try
                {
                    // Only a status below 400 is replaced, so an error status that is already set
                    // is kept.
                    if (context.w().y() < 400)
                    {
                        // Several rows for a key-based query is reported as 500; any other error
                        // as 400.
                        if (this.multipleEntries)
                        {
                            context.w().X(500);
                        }
                        else
                        {
                            context.w().X(400);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            this.WriteErrorBody(cp, e);
        }

        /// <summary>
        /// initialize the feed properties from the request
        /// </summary>
        /// <param name="cp">the request context</param>
        public virtual void Initialize(RequestContext cp) 
        {
            // The FormatAsEntry response option must be read before the namespace attributes
            // below, which are only built in entry mode.
            if (EngineHelpers.l("FormatAsEntry", cp.responseOptions)) 
            {
                this.formatAsEntry = true;
            }

            if (this.request == null)
            {
                this.request = cp.CurrentItem();
            }

            //get the method
            this._method = this.request.S("");
            //get the title if we are returning data
            if (cp.responseOptions.Q.Pq() > 0)
            {
                object i = cp.responseOptions.Q.Pn();
                if (i != null)
                {
                    this.op = ((AttributeDefinition)i).I();

                }
            }
            else 
            {
                string opname = this.request.Yq("_opname", false);
                if (opname != null)
                {
                    this.op = (EntitySchema)cp.responseOptions.ahh.a(opname);
                }
            }

            if (this.request != null && this.request.S("odata:title") != null)
            {
                this.entitySetName = this.request.S("odata:title");
                this.baseUrl = this.request.S("odata:link");
                if (this.baseUrl == null)
                {
                    this.baseUrl = "";
                }

                // Trims the link to end just after ".rsc" plus a slash: "a/b.rsc/Accounts" becomes
                // "a/b.rsc/"; links without ".rsc" are kept unchanged.
                int index = baseUrl.IndexOf(".rsc");
                if (index > -1)
                {
                    this.baseUrl = baseUrl.Substring(0, index + 4) + "/";
                }
            }

            // These attributes are added to the standalone entry element so it carries the
            // namespaces a feed element would otherwise declare.
            if (this.formatAsEntry && this.namespaceAttributes != null)
            {
                namespaceAttributes.PL(" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"");
                namespaceAttributes.PL(" xmlns=\"").PL("http://www.w3.org/2005/Atom").PL("\"");
                namespaceAttributes.PL(" xmlns:m=\"").PL("http://schemas.microsoft.com/ado/2007/08/dataservices/metadata").PL("\"");
                namespaceAttributes.PL(" xmlns:info=\"").PL("http://ns.vendor.example/ns?Ops/v2/").PL("\"");
                namespaceAttributes.PL(" xml:base=\"").PL(baseUrl).PL("\"");
            }

            String selectCsv = this.request.Yq("odata:select", true);

            // Selected names are stored lower-cased so that writeResults can match them against
            // the lower-cased keys of propertyMap.
            if (!EngineHelpers.p(selectCsv))
            {
                String[] selectArray = StringUtil3.ky(selectCsv, true);
                for (int i = 0; i < selectArray.Length; i++)
                {
                    this.selectedProperties.l(selectArray[i].ToLower(), selectArray[i]);
                }
            }

            // Builds propertyMap from the schema columns; the name falls back to the second name
            // field when the first fails the wG check, and a later column with the same
            // lower-cased name replaces an earlier one.
            if (this.op != null)
            {
                for (int i = 0; i < this.op.alv.U(); i += 1)
                {
                    ColumnDefinition key = (ColumnDefinition)this.op.alv.t(i);
                    String skey = key.s;
                    if (StringUtil3.wG(skey))
                        skey = key.k;
                    String datatype = key.C;

                    this.propertyMap.l(skey.ToLower(), new ColumnMapping(skey, datatype));
                }
            }

            // The key column name keeps only the part after the first colon: "ns_table:Id" gives
            // "Id", and "ns_table:" gives an empty name.
            this._dataName = this.request.S("odata:key");

             //empty rows have odata:key = namespace_tablename:
            if (this._dataName != null && this._dataName.IndexOf(':') > -1)
            {
                this._dataName = this._dataName.Substring(this._dataName.IndexOf(':') + 1);
            }

            //get the internal namespace.
            this._namespace = this.request.S("odata:container");
        }

        public void Emit(RequestContext cp, DataDocument curDataRow)
        {
            // The header is written lazily on the first row so that it sits before every entry.
            if (!this.feedStarted && !this.formatAsEntry)
            {
                this.StartFeed(cp, curDataRow);
            }
            this.AppendEntry(cp, curDataRow);
        }

        protected internal string GetEdmType(string nameToLook)
        {
            // Maps the raw column datatype to an Edm name; names not in propertyMap give "" (not
            // null) from GetPropertyType, which falls through to the final branch, so they get no
            // m:type attribute.
            string type = this.GetPropertyType(nameToLook);
            string edmType;
            if (type == null || type.ToLower().Equals("string"))
            {
                edmType = EdmString;
            }
            else if (type.ToLower().Equals("datetime") || type.ToLower().Equals("date"))
            {
                edmType = EdmDateTime;
            }
            else if (type.ToLower().Equals("int") || type.ToLower().Equals("integer"))
            {
                edmType = EdmInt32;
            }
            else if (type.ToLower().Equals("bool") || type.ToLower().Equals("boolean"))
            {
                edmType = EdmBoolean;
            }
            else if (type.ToLower().Equals("double"))
            {
                edmType = EdmDouble;
            }
            else if (type.ToLower().Equals("decimal"))
            {
                edmType = EdmDecimal;
            }
            else
            {
                // Unknown datatypes such as "money" also give "", which leaves the value untyped
                // in the output.
                edmType = "";
            }
            return edmType;
        }

        /// <summary>
        /// <para>close the XML document</para>
        /// </summary>
        protected internal virtual void WriteFeedFooter(RequestContext cp) 
        {
            // Feed mode adds an optional next link with ampersands escaped for XML, closes the
            // feed and flushes.
            if (!this.formatAsEntry) 
            {
                //output any of the NextTokens.
                string nextLink = cp.CurrentItem().S("odata:nexturl");
                if (nextLink != null)
                {
                    this.outputBuffer.PL("<link rel=\"next\" href=\"").PL(nextLink.Replace("&", "&amp;")).PL("\" />\r\n");
                }
                this.outputBuffer.PL("</feed>\r\n");
                this.Flush(cp);
            } else {
                // In entry mode nothing is written unless an entry was held; after WriteErrorBody
                // has run, no entry text follows the error.
                if (this.headersWritten) {
                    this.outputBuffer.PL(this._xmlContent);
                    this.Flush(cp);
                }
            }
        }

        /// <summary>
        /// write the buffered output to the response stream
        /// </summary>
        /// <param name="cp">a ConnectionProperties object</param>
        protected internal   void Flush(RequestContext cp) 
        {
            try
            {
                      byte[] bufBytes = null;
                      
                      // An explicit responseStream wins over the context's output stream; with
                      // neither, the text is not written but the buffer is still reset.
                      FeedStream os = this.responseStream;
                      bufBytes = TextEncoder.D(this.outputBuffer.ToString());
                      if (os == null && cp.outputStream != null)
                      {
                         os = cp.outputStream;
                      }
                      if (os != null)
                      {
                          os.Write(bufBytes);
                          os.Flush();
                      }
              this.outputBuffer.I(0);
            } catch (Exception e)
            {
                throw new ServiceException("mirorel:ds_response", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + ErrorFormatter.B(e));
            }
            
        }

        protected internal void SetLocationHeader(RequestContext cp, string value2)
        {
            // Only for a POST does the entry's URL go out as a Location header together with
            // status 201.
            if (this._method != null && StringUtil2.W(this._method, "post")) {
                if (cp.FindItem("") != null)
                {
                    cp.FindItem("").YZ("Location", this.baseUrl + this.entitySetName + value2);
                    cp.FindItem("").YZ("statuscode", "201");
                }
            }
        }

        
        protected internal  virtual void WriteErrorBody(RequestContext cp, ServiceException e)
        {
            try 
            {
                // The error body goes out as XML, and the code and message text pass through J
                // before being placed in the elements.
                cp.FindItem("").YZ("Content-Type", "application/xml;charset=utf-8");
                
                this.outputBuffer.PL("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                this.outputBuffer.PL("<error xmlns=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n");
                this.outputBuffer.PL("<code>" + EngineHelpers.J(e.v()) + "</code>\r\n");
                this.outputBuffer.PL("<message>" + EngineHelpers.J(e.B()) + "</message>\r\n");
                this.outputBuffer.PL("</error>");
                
                this.Flush(cp);
                // Switching to entry mode afterwards keeps a later WriteFooter from starting a
                // feed or writing a closing feed tag after the error; failures in here are
                // ignored.
                this.formatAsEntry = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// write the start of the feed
        /// </summary>
        protected internal  virtual void WriteFeedHeader(RequestContext cp, DataDocument props) 
        {
                this.outputBuffer.PL("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                this.outputBuffer.PL("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
                this.outputBuffer.PL("xml:base=\"" + baseUrl + "\" ");
                this.outputBuffer.PL("xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" ");
                this.outputBuffer.PL("xmlns:info=\"http://ns.vendor.example/ns?Ops/v2/\" ");
                this.outputBuffer.PL("xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\"");
                this.outputBuffer.PL(">\r\n");
                this.outputBuffer.PL(BASE_INDENT + "<title type=\"text\">");
                this.outputBuffer.PL(this.entitySetName);
                this.outputBuffer.PL("</title>\r\n");
                this.outputBuffer.PL(BASE_INDENT + "<id>" + baseUrl + this.entitySetName + "/</id>\r\n");

                this.outputBuffer.PL(BASE_INDENT + "<updated>");

                // The updated element uses the request's atom:updated value when present,
                // otherwise the value returned by U().
                if (this.request.Yq("atom:updated", true) == null)
                {
                    this.outputBuffer.PL(EngineHelpers.U());
                }
                else
                {
                    this.outputBuffer.PL(this.request.Yq("atom:updated", true));
                }
                this.outputBuffer.PL("</updated>\r\n");

                //add the count field if we have a count...
                if (this.op != null) {
                    // The schema object contributes its own markup to the header when one was
                    // found.
                    this.outputBuffer.PL(this.op.t());
                }
                
                //add self-link for app to get the collection.
                this.outputBuffer.PL(BASE_INDENT + "<link rel=\"self\" title=\"" + this.entitySetName + "\" href=\"" + this.entitySetName + "\" />\r\n");


                // The m:count element is written only when the request supplies a non-empty
                // odata:count.
                String count = this.request.Yq("odata:count", true);

                if (!EngineHelpers.p(count))
                {
                    this.outputBuffer.PL(BASE_INDENT + "<m:count>"+ count +"</m:count>");
                }
        }

        protected internal virtual void AppendEntry(RequestContext cp, DataDocument curDataRow) 
        {

            this.entryCounter += 1;
            if (this.formatAsEntry)
            {
                 // Entry mode allows one row: the first is held in _xmlContent for the footer, and
                 // a second raises an error for the caller to handle.
                 if (!this.headersWritten)
                 {
                     _xmlContent = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
                     this._xmlContent += writeResults(cp, curDataRow);
                     this.headersWritten = true;
                 }
                 else
                 {
                     this.multipleEntries = true;
                     throw new ServiceException("mirorel:dataservices", "Multiple entries found for key-based query.");
                 }
                
            }
            else
            {

                this.outputBuffer.PL(this.writeResults(cp, curDataRow));

                this.entryCount += 1;
                // Flushes once 151 entries are buffered, which bounds memory on large results; the
                // rest goes out with the footer.
                if (this.entryCount > 150)
                {
                    // write it out.
                    this.Flush(cp);

                    this.entryCount = 0;
                }
            }
        }

        private string writeResults(RequestContext cp, DataDocument curDataRow)
        {
            //reset the buffer
            this.entryBuffer.I(0);
            // Must run first, since keyBuffer and keyValue feed the title, id, edit link and
            // Location header below.
            this.WriteKeyValue(curDataRow);

            if (this.formatAsEntry)
            {
                this.entryBuffer.PL("<entry");
                this.entryBuffer.PL(this.namespaceAttributes.ToString());
                this.entryBuffer.PL(">\n");
                // The Location header is set only for the standalone entry, where the key names
                // the one affected record.
                this.SetLocationHeader(cp, this.keyBuffer.ToString());
            }
            else
            {
                this.entryBuffer.PL("<entry>\n");
            }
            this.entryBuffer.PL("<title>").PL(this.keyValue).PL("</title>");
            this.entryBuffer.PL("<id>").PL(EngineHelpers.J(this.baseUrl) + EngineHelpers.J(this.entitySetName) + this.keyBuffer.ToString()).PL("</id>");
            if (this._namespace != null && this._namespace.Length > 0)
            {
                this.entryBuffer.PL("<category term=\"Internal" + this._namespace + "Schema." + this.entitySetName + "\" scheme=\"http://schemas.microsoft.com/ado/2007/08/dataservices/scheme\" />");
            }
            // The edit link needs a real key, so it is omitted when the key column is unset or its
            // value fails the wG check, even though the id then uses the row number.
            if (this._dataName != null && !StringUtil3.wG(curDataRow.S(this._dataName)))
            {
                this.entryBuffer.PL("<link rel=\"edit\" title=\"").PL(this.entitySetName).PL("\" href=\"").PL(this.entitySetName).PL(this.keyBuffer.ToString()).PL("\"/>");
            }
            this.entryBuffer.PL("<content type=\"application/xml\">\n").PL("\t\t<m:properties>\n");

            //print out the properties
            KeyIterator pList = this.propertyMap.G();
            while (pList.Pr())
            {
                 string keyVal = (string)pList.Ph();
                 
                 // With a select list present, properties not named in it are skipped; with none,
                 // every mapped column is written in propertyMap's iteration order.
                 if (this.selectedProperties.l() > 0 && !this.selectedProperties.ContainsKey(keyVal)) {
                         continue;
                    }
                 // The value is read with the lower-cased name, and the element name is then taken
                 // from the mapping in its original casing.
                 String value = curDataRow.S(keyVal);

                 String dataType = this.GetEdmType(keyVal);
                 
                 //get the mapping of the name to handle column aliases.
                 keyVal = this.GetElementName(keyVal);

                this.entryBuffer.PL("<d:").PL(keyVal);
                
                // Example: a decimal column Amount with value 12.5 gives <d:Amount
                // m:type="Edm.Decimal">12.5</d:Amount>; with a null value it gives <d:Amount
                // m:type="Edm.Decimal" m:null="true"/>.
                if (!EngineHelpers.p(dataType))
                {
                    this.entryBuffer.PL(" m:type=\"").PL(dataType).PL("\"");
                    
                    if (value == null)
                    {
                        this.entryBuffer.PL(" m:null=\"true\"");
                    }
                    else if (dataType.Equals(EdmDateTime)) 
                    {
                          //convert the date to a specific format...
                          DateParser dateValue = DateParser.M(value, false, System.Globalization.CultureInfo.InvariantCulture);
                          // Dates are parsed with the invariant culture and rewritten as
                          // yyyy-MM-ddTHH:mm:ss, which drops any time zone and fractional seconds.
                          value = dateValue.Rg(DateTimeFormat);
                    }
                    else if (dataType.Equals(EdmBoolean)) 
                    {
                          //see what value we have for boolean...
                           value = StringUtil3.kO(value, false) ? "true" : "false";
                    }
                }
                // A null value closes the element at once; any other value passes through J before
                // being written.
                if (value == null)
                {
                    this.entryBuffer.PL("/>");
                }
                else 
                {
                    this.entryBuffer.PL(">").PL(EngineHelpers.J(value)).PL("</d:").PL(keyVal).PL(">");
                }
             }
            this.entryBuffer.PL("\t\t</m:properties>\n");
            this.entryBuffer.PL("</content>\n");
            this.entryBuffer.PL("</entry>");
            
            return this.entryBuffer.ToString();
        }

        protected internal string GetElementName(string nameToLook)
        {
            ColumnMapping pv;
            // Both lookups return "" for an empty or unmapped name rather than null, and callers
            // test for that empty result.
            if (EngineHelpers.p(nameToLook) || !this.propertyMap.ContainsKey(nameToLook))
            {
                return "";
            }
            else
            {
                pv = (ColumnMapping)this.propertyMap.a(nameToLook);
                return pv.ElementName;
            }
        }

        /// <summary>
        /// Returns the raw datatype stored from the column definition, not an Edm name;
        /// WriteKeyValue compares it to "string" and GetEdmType maps it.
        /// </summary>
        protected internal string GetPropertyType(String nameToLook)
        {
            ColumnMapping pv;
            if (EngineHelpers.p(nameToLook) || !this.propertyMap.ContainsKey(nameToLook))
            {
                return "";
            }
            else
            {
                pv = (ColumnMapping)this.propertyMap.a(nameToLook);
                return pv.EdmType;
            }
        }
    }
}
