/*
 * Provides the text and request pieces behind an XML message exchange. XmlTextCodec converts
 * between raw text and escaped XML text and reads values and attributes from parsed nodes.
 * ListRequest builds a request from parallel name/value lists, wraps it in list- or
 * transaction-specific tags, sends it, and splits the reply into ResultPart entries while raising
 * status-code errors. ReceivePaymentTxn and its AutoApplyField hold a payment record's fields and
 * check that an Add has either an auto-apply choice or applied transactions. CreditCardInfo,
 * RecordListField and NoOpXmlWriter are smaller field, collection and writer types used alongside
 * them.
 */
using System;

namespace QuickBooksRequests
{
    /// <summary>
    /// Static escape and unescape helpers, plus instance helpers that read node values and
    /// attributes; ListRequest reaches the instance helpers through its Document.
    /// </summary>
    internal sealed class XmlTextCodec : XmlRequestBase
    {
        public XmlTextCodec() : base(null, new object())
        {
        }

        /// <summary>
        /// Walks the text one character at a time and builds a new string. A recognised named
        /// entity appends one character and moves pos to the entity's last character, so the shared
        /// pos++ at the loop's end lands just past it. For example, "&amp;lt;b" appends '&lt;' at
        /// pos 0, sets pos to 3, and pos++ makes it 4, where 'b' is copied. An '&amp;' that starts
        /// no handled form is copied as is.
        /// </summary>
        public static string UnescapeXml(string text)
        {
            string result = "";
            int pos = 0;
            while (pos < text.Length)
            {
                if (text[pos] == '&')
                {
                    if (TextCodec.B(text, pos, pos + 4).Equals("&lt;"))
                    {
                        result += '<';
                        pos += 4 - 1;
                    }
                    else if (TextCodec.B(text, pos, pos + 4).Equals("&gt;"))
                    {
                        result += '>';
                        pos += 4 - 1;
                    }
                    else if (TextCodec.B(text, pos, pos + 5).Equals("&amp;"))
                    {
                        result += '&';
                        pos += 5 - 1;
                    }
                    else if (TextCodec.B(text, pos, pos + 6).Equals("&apos;"))
                    {
                        result += '\'';
                        pos += 6 - 1;
                    }
                    else if (TextCodec.B(text, pos, pos + 6).Equals("&quot;"))
                    {
                        result += '"';
                        pos += 6 - 1;
                    }
                    else if (TextCodec.B(text, pos, pos + 3).ToLower().Equals("&#x"))
                    {
                        result += '&';
                    }
                    else if ((pos + 1 < text.Length) && (text[pos + 1] == '#'))
                    {
                        int end = -1;
                        if (pos + 2 < text.Length)
                        {
                            end = text.IndexOf(';', pos + 2);
                        }
                        if (end != -1)
                        {
                            bool emptyCode = false;
                            try
                            {
                                string code = TextCodec.B(text, pos + 2, end);
                                if (code.Length == 0)
                                {
                                    emptyCode = true;
                                }
                                else
                                {
                                    result += (char)int.Parse(code);
                                }
                            }
                            catch (Exception)
                            {
                            }
                            if (!emptyCode)
                            {
                                pos = end;
                            }
                        }
                    }
                    else
                    {
                        result += '&';
                    }
                }
                else
                {
                    result += text[pos];
                }
                pos++;
            }
            return result;
        }

        /// <summary>
        /// Encodes text for an XML body one character at a time. Characters above U+007F become
        /// decimal references; for example, 'é' (233) becomes "&amp;#233;". Control characters
        /// below space are dropped, except tab, newline and carriage return. The five markup
        /// characters become named entities.
        /// </summary>
        public static string EscapeXml(string text)
        {
            string result = "";
            int pos = 0;
            while (pos < text.Length)
            {
                char ch = text[pos];
                if (ch > '\u007f')
                {
                    result = string.Concat(new object[4] { result, "&#", (int)ch, ";" });
                }
                else if (ch < ' ')
                {
                    if ((ch == '\t') || (ch == '\n') || (ch == '\r'))
                    {
                        result += ch;
                    }
                }
                else
                {
                    switch (ch)
                    {
                        case '<':
                            result += "&lt;";
                            break;
                        case '>':
                            result += "&gt;";
                            break;
                        case '\'':
                            result += "&apos;";
                            break;
                        case '"':
                            result += "&quot;";
                            break;
                        case '&':
                            // An '&' followed by "#x" or "#X" is left raw so that a hexadecimal
                            // reference already in the text is not escaped twice. UnescapeXml
                            // passes the same form through in the other direction. The pos + 2
                            // bound check keeps the lookahead inside the string.
                            if ((pos + 2 < text.Length) && (text[pos + 1] == '#') && ((text[pos + 2] == 'x') || (text[pos + 2] == 'X')))
                            {
                                result += '&';
                            }
                            else
                            {
                                result += "&amp;";
                            }
                            break;
                        default:
                            result += ch;
                            break;
                    }
                }
                pos++;
            }
            return result;
        }

        public static void ValidateXmlText(string text)
        {
            string escaped = QuickBooksRequests.XmlTextCodec.EscapeXml(text);
        }

        /// <summary>
        /// ListRequest.ParseResults uses this to rebuild the body of a response part that carries
        /// an error. It returns an empty string for a null node or when r is null.
        /// </summary>
        public string ResolveFirstValue(XmlNode node)
        {
            return ((node == null) || (r == null)) ? "" : this.R(node.cxk, node.A);
        }

        /// <summary>
        /// Gives the XML kept for a normal response part in ParseResults, and the value for
        /// non-zero p() nodes in ProcessResponseDocument. It returns an empty string for a null
        /// node or when r is null.
        /// </summary>
        public string ResolveSecondValue(XmlNode node)
        {
            return ((node == null) || (r == null)) ? "" : this.R(node.cxl, node.cxm);
        }

        /// <summary>
        /// Scans node.u in order and returns the value of the first attribute whose a() equals
        /// name, so a duplicated name yields its first occurrence. It returns an empty string for a
        /// null node, a null collection, or no match, and ParseResults treats that empty result as
        /// a missing statusCode.
        /// </summary>
        public string FindAttributeValue(XmlNode node, string name)
        {
            if ((node == null) || (node.u == null))
            {
                return "";
            }
            for (int index = 0; index < node.u.ig(); index++)
            {
                XmlAttribute attribute = (XmlAttribute) node.u.I(index);
                if (attribute.a().Equals(name))
                {
                    return attribute.c();
                }
            }
            return "";
        }
    }
}

namespace QuickBooksRequests
{
    /// <summary>
    /// Mutable pair of integers; the constructor stores both values as given, with no check of
    /// their order.
    /// </summary>
    internal sealed class IntRange
    {
        public int Start;
        public int End;

        public IntRange(int start, int end)
        {
            this.Start = start;
            this.End = end;
        }
    }
}

namespace QuickBooksRequests
{
    /// <summary>
    /// Groups six credit-card child fields under one value field. OnInitialized creates the
    /// children, and the getters and setters below read and write them.
    /// </summary>
    internal sealed class CreditCardInfo : ValueField, System.ICloneable
    {
        private TextField cardNumber = null;
        private IntegerField expirationMonth = null;
        private IntegerField expirationYear = null;
        private TextField nameOnCard = null;
        private TextField cardAddress = null;
        private TextField postalCode = null;

        public CreditCardInfo()
        {
            this.Initialize("CreditCardInfo", 1, 1, 2);
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the same child field objects,
        /// and a setter called on either copy changes both.
        /// </summary>
        public object Clone()
        {
            object copy = this.MemberwiseClone();
            return copy;
        }

        /// <summary>
        /// Creates the six children and places them in Children in a fixed order, with ChildCount
        /// kept equal to the array length. It then sets the minimum version to "3.0" and calls
        /// Lock, both after the children exist.
        /// </summary>
        protected internal override void OnInitialized()
        {
            this.cardNumber = new TextField(null, "", "CreditCardNumber", "CreditCardNumber", 1, 1, 2);
            this.expirationMonth = new IntegerField(null, 0, "ExpirationMonth", "ExpirationMonth", 1, 1, 2);
            this.expirationYear = new IntegerField(null, 0, "ExpirationYear", "ExpirationYear", 1, 1, 2);
            this.nameOnCard = new TextField(null, "", "NameOnCard", "NameOnCard", 1, 1, 2);
            this.cardAddress = new TextField(null, "", "CreditCardAddress", "CreditCardAddress", 1, 1, 2);
            this.postalCode = new TextField(null, "", "CreditCardPostalCode", "CreditCardPostalCode", 1, 1, 2);
            this.Children = new FieldBase[6];
            this.ChildCount = 6;
            this.Children[0] = this.cardNumber;
            this.Children[1] = this.expirationMonth;
            this.Children[2] = this.expirationYear;
            this.Children[3] = this.nameOnCard;
            this.Children[4] = this.cardAddress;
            this.Children[5] = this.postalCode;
            this.SetMinVersion("3.0");
            this.Lock();
        }

        /// <summary>
        /// Returns the card address field's text, not a parent.
        /// </summary>
        public string ParentOrDefault()
        {
            string value = this.cardAddress.GetValue();
            return value;
        }

        /// <summary>
        /// Returns the expiration month as an int; it reports no lock state.
        /// </summary>
        public int IsLocked()
        {
            int value = this.expirationMonth.GetIntValue();
            return value;
        }

        public int GetExpirationYear()
        {
            int value = this.expirationYear.GetIntValue();
            return value;
        }

        /// <summary>
        /// Returns the name-on-card text.
        /// </summary>
        public string GetCategoryLevel()
        {
            string value = this.nameOnCard.GetValue();
            return value;
        }

        /// <summary>
        /// Returns the card number text.
        /// </summary>
        public string GetRequiredLevel()
        {
            string value = this.cardNumber.GetValue();
            return value;
        }

        public string GetPostalCode()
        {
            string value = this.postalCode.GetValue();
            return value;
        }

        public void SetCardAddress(string value)
        {
            this.cardAddress.AssignValue(value);
        }

        public void SetExpirationMonth(int value)
        {
            this.expirationMonth.SetIntValue(value);
        }

        public void SetExpirationYear(int value)
        {
            this.expirationYear.SetIntValue(value);
        }

        public void SetNameOnCard(string value)
        {
            this.nameOnCard.AssignValue(value);
        }

        public void SetCardNumber(string value)
        {
            this.cardNumber.AssignValue(value);
        }

        public void SetPostalCode(string value)
        {
            this.postalCode.AssignValue(value);
        }
    }
}

namespace QuickBooksRequests
{
    /// <summary>
    /// Builds and sends a request from name/value pairs placed between list or transaction query
    /// tags, and parses replies into ResultPart entries. The field lists and responseParts are
    /// rebuilt by ClearFields, ResetState and the parsing methods.
    /// </summary>
    internal sealed class ListRequest : QbRequestBase
    {
        /// <summary>
        /// fieldNames and fieldValues are parallel lists: index i of each forms one pair, so both
        /// must always change together.
        /// </summary>
        private ConnectionList fieldNames = null;
        private ConnectionList fieldValues = null;

        internal override string ElementName()
        {
            string name = this.objectName;
            return name;
        }

        /// <summary>
        /// Opens a query and its ID element. For example, objectName "Customer" with listName
        /// "List" gives "&lt;CustomerQueryRq&gt;&lt;ListID&gt;".
        /// </summary>
        internal override string GetPrefix()
        {
            string prefix = "<" + this.objectName + "QueryRq><" + this.listName + "ID>";
            return prefix;
        }

        /// <summary>
        /// Closes the ID element. Only when listName is exactly "Txn" does it add the line-item and
        /// linked-transaction flags, and only those set to true. It then closes the query element
        /// opened by GetPrefix.
        /// </summary>
        internal override string GetSuffix()
        {
            string suffix = "</" + this.listName + "ID>";
            if (this.listName.Equals("Txn"))
            {
                if (this.includeLineItems)
                {
                    suffix += "<IncludeLineItems>true</IncludeLineItems>";
                }
                if (this.includeLinkedTxns)
                {
                    suffix += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
                }
            }
            string result = suffix + "</" + this.objectName + "QueryRq>";
            return result;
        }

        /// <summary>
        /// Opens a delete request for the list and names objectName as the delete type. For
        /// example, "Customer" with "List" gives
        /// "&lt;ListDelRq&gt;&lt;ListDelType&gt;Customer&lt;/ListDelType&gt;".
        /// </summary>
        internal override string QueryPrefix()
        {
            string prefix = "<" + this.listName + "DelRq><" + this.listName + "DelType>" + this.objectName + "</" + this.listName + "DelType>";
            return prefix;
        }

        internal override string QuerySuffix()
        {
            string suffix = "</" + this.listName + "DelRq>";
            return suffix;
        }

        /// <summary>
        /// Element base name set through ParseDataExt; GetPrefix, GetSuffix and QueryPrefix use it
        /// to build tag names.
        /// </summary>
        private string objectName = "";
        /// <summary>
        /// Prefix for the ID and delete tags; "Txn" turns on the include flags in GetSuffix.
        /// </summary>
        private string listName = "List";
        private ConnectionList responseParts = new ConnectionList();
        /// <summary>
        /// When true, LoadCertificateFile parses the reply it receives; GetContextValue reads and
        /// writes it under "ParseResponse".
        /// </summary>
        private bool parseResponse = true;
        private bool includeLineItems = false;
        private bool includeLinkedTxns = false;
        /// <summary>
        /// Collects queued request text; GetConnectionString wraps its contents, and ResetState
        /// replaces it.
        /// </summary>
        internal XmlBuilder Buffer = new XmlBuilder();

        /// <summary>
        /// The callbacks argument becomes the Notifier only if it implements IServerCallbacks; any
        /// other object is ignored. ClearFields then sets up the empty pair lists and response
        /// list.
        /// </summary>
        public ListRequest(object callbacks, object connection)
            : base(connection)
        {
            if (callbacks is QuickBooksRequests.IServerCallbacks)
            {
                this.Notifier = (QuickBooksRequests.IServerCallbacks)callbacks;
            }
            this.ClearFields();
        }

        public ConnectionList GetResponseParts()
        {
            ConnectionList parts = this.responseParts;
            return parts;
        }

        /// <summary>
        /// Despite its name, this parses nothing: it only stores the element base name used by the
        /// tag builders.
        /// </summary>
        public void ParseDataExt(string name)
        {
            this.objectName = name;
        }

        public void SetListName(string name)
        {
            this.listName = name;
        }

        /// <summary>
        /// Replaces all three lists, so earlier pairs and parsed parts are dropped together.
        /// </summary>
        protected internal override void ClearFields()
        {
            this.fieldNames = new ConnectionList();
            this.fieldValues = new ConnectionList();
            this.responseParts = new ConnectionList();
        }

        /// <summary>
        /// Appends to both lists so the name and value share one index. Adding a name twice keeps
        /// both entries.
        /// </summary>
        public void AddPair(string name, string value)
        {
            this.fieldNames.Add(name);
            this.fieldValues.Add(value);
        }

        /// <summary>
        /// Finds the first index of name and returns the value at that same index. A missing name
        /// gives an empty string, and with duplicates the first pair wins.
        /// </summary>
        public string GetValueByKey(string name)
        {
            int index = this.fieldNames.IndexOf(name);
            if (index == -1)
            {
                return "";
            }
            string value = (string) this.fieldValues.I(index);
            return value;
        }

        /// <summary>
        /// Loads the reply into Document and adds each node's name and value to the parallel pair
        /// lists, without clearing them first. It then splits the reply into parts with
        /// ParseResults, which throws on error codes. When p() is 0 the value comes from K();
        /// otherwise it is the XML from ResolveSecondValue.
        /// </summary>
        protected internal override void ProcessResponseDocument(string xml, bool ignored)
        {
            try
            {
                this.responseParts = new ConnectionList();
                this.Document.uA();
                this.Document.sV(true);
                this.Document.sd(xml);
                this.Document.sy("/[1]");
                ConnectionList nodes = this.Document.um();
                int index;
                for (index = 0; index < nodes.ig(); index = index + 1)
                {
                    XmlNode node = (XmlNode) nodes.F(index);
                    string name = node.a();
                    string value = "";
                    if (node.p() == 0)
                    {
                        value = node.K();
                    }
                    else
                    {
                        value = this.Document.ResolveSecondValue(node);
                    }
                    this.fieldNames.x(name);
                    this.fieldValues.x(value);
                }
                this.ParseResults();
            }
            catch (QuickBooksRequests.SdkException ex)
            {
                // Parser failures are rethrown as code 901, with the parser's message and the
                // offending XML attached.
                throw new QuickBooksRequests.QuickBooksException(901, "Error in XML Parser:" + ex.ErrorMessage(), xml);
            }
        }

        /// <summary>
        /// Joins the pieces in a fixed order: message header, prefix, body, suffix, then footer.
        /// </summary>
        protected internal override string BuildFullRequest(int mode, string prefix, string suffix)
        {
            string request = this.BuildRequestMessage(mode) + prefix + this.BuildRequestBody(mode) + suffix + this.GetMessageFooter();
            return request;
        }

        /// <summary>
        /// Wraps each pair's value in an element named by its key, in insertion order. For example,
        /// pairs ("Name","Main") and ("Active","true") give
        /// "&lt;Name&gt;Main&lt;/Name&gt;&lt;Active&gt;true&lt;/Active&gt;". In mode 5, index jumps
        /// to the count after the first pair, so only the first pair is written.
        /// </summary>
        protected internal override string BuildRequestBody(int mode)
        {
            XmlBuilder builder = new XmlBuilder();
            int index;
            for (index = 0; index < this.fieldNames.ig(); index = index + 1)
            {
                builder.sq("<" + (string) this.fieldNames.I(index) + ">");
                builder.sq((string) this.fieldValues.I(index));
                builder.sq("</" + (string) this.fieldNames.I(index) + ">");
                if (mode == 5)
                {
                    index = this.fieldNames.ig();
                }
            }
            string body = builder.y();
            return body;
        }

        /// <summary>
        /// Sends the given XML as is and returns the raw reply; despite the method's name, no
        /// certificate is read. Empty input is rejected with code 201 before anything is sent.
        /// </summary>
        public string LoadCertificateFile(string xml)
        {
            if (xml.Length == 0)
            {
                throw new QuickBooksRequests.QuickBooksException(201, "You cannot send an empty request with the SendRawXML method.");
            }
            // Clearing ResponseXml first means that if SendRequest throws, ResponseXml is left
            // empty instead of holding the previous reply.
            this.ResponseXml = "";
            this.ResponseXml = this.SendRequest(xml, 0);
            // Parsing uses ParseResults(true), so an error status in the reply throws here even
            // though the raw text has already been stored.
            if (this.parseResponse)
            {
                this.Document.uA();
                this.Document.sV(true);
                this.Document.sd(this.ResponseXml);
                this.ParseResults();
            }
            string response = this.ResponseXml;
            return response;
        }

        /// <summary>
        /// Clears this class's parts, buffer and document before the base reset runs.
        /// </summary>
        public override void ResetState()
        {
            this.responseParts = new ConnectionList();
            this.Buffer = new XmlBuilder();
            this.Document.uA();
            base.ResetState();
        }

        /// <summary>
        /// Wraps the queued Buffer text in the request header and footer; GetContextValue returns
        /// it for "QueueAggregate".
        /// </summary>
        internal string GetConnectionString()
        {
            string aggregate = this.GetRequestMessage() + this.Buffer.y() + this.GetMessageFooter();
            return aggregate;
        }

        /// <summary>
        /// Handles a reply whose root element was found in the text. It loads the reply, checks the
        /// sign-on ticket response when a session ticket is set, and rejects a reused request ID.
        /// It then collects parts without throwing, so failed parts stay as wrapped XML.
        /// </summary>
        private void ParseForReturnedObject(string xml)
        {
            try
            {
                this.Document.uA();
                this.Document.sV(true);
                this.Document.sd(xml);
            }
            catch (QuickBooksRequests.SdkException)
            {
                throw new QuickBooksRequests.QuickBooksException(901, "Internal error in XML Parser (ParseForReturnedObject)");
            }
            // The login response is checked only when QboeFinalSessionTicket is not empty; any
            // error it returns is thrown as is.
            if (!this.QboeFinalSessionTicket.Equals(""))
            {
                QuickBooksRequests.SdkException loginError = this.ParseLoginResponse(this.Document, -1, "/" + this.GetRootElementName() + "/SignonMsgsRs/SignonTicketRs");
                if (loginError != null)
                {
                    throw loginError;
                }
            }
            try
            {
                this.Document.sy("/" + this.GetRootElementName() + "/" + this.GetRootElementName() + "MsgsRs");
            }
            catch (QuickBooksRequests.SdkException)
            {
                throw new QuickBooksRequests.QuickBooksException(901, "Internal error in XML Parser (ParseForReturnedObject)");
            }
            // The presence of a messageSetStatusCode attribute on the messages element is enough
            // to raise code 511; its value is not read.
            int count = this.Document.GetAttributeCount();
            int index;
            for (index = 0; index < count; index = index + 1)
            {
                if (this.Document.GetAttributeName(index).Equals("messageSetStatusCode"))
                {
                    throw new QuickBooksRequests.QuickBooksException(511, "The QBRequestId has been used previously for another request. Please use a different Id.");
                }
            }
            this.ParseResults(false);
        }

        /// <summary>
        /// Turns a response element name into a part name. Prefix checks run before suffix checks,
        /// so "ClassQueryRs" maps to "QBLists" and never reaches the QueryRs branch. The suffix
        /// branches shorten the name by the suffix's length: 7 for QueryRs, 5 for both AddRs and
        /// ModRs, and 3 for Ret. Names that match no rule are kept unchanged.
        /// </summary>
        private string MapResultName(string name)
        {
            string result;
            if (name.StartsWith("Item"))
            {
                result = "Item";
            }
            else if (name.StartsWith("CreditCardCharge"))
            {
                result = "CCCharge";
            }
            else if (name.StartsWith("CreditCardCredit"))
            {
                result = "CCCredit";
            }
            else if (name.StartsWith("Class") || name.StartsWith("CustomerType") || name.StartsWith("JobType") || name.StartsWith("PaymentMethod") || name.StartsWith("PayrollItemWage") || name.StartsWith("SalesTaxCode") || name.StartsWith("ShipMethod") || name.StartsWith("SalesRep") || name.StartsWith("VendorType"))
            {
                result = "QBLists";
            }
            else if (name.StartsWith("BillToPay") || name.StartsWith("ItemAssembliesCanBuild") || name.StartsWith("ListDeleted") || name.StartsWith("ReceivePaymentToDeposit") || name.StartsWith("Preferences") || name.StartsWith("SalesTaxPaymentCheck") || name.StartsWith("TxnDeleted"))
            {
                result = "QBObject";
            }
            else if (name.EndsWith("QueryRs"))
            {
                result = TextCodec.B(name, 0, name.Length - "QueryRs".Length);
            }
            else if (name.EndsWith("AddRs") || name.EndsWith("ModRs"))
            {
                result = TextCodec.B(name, 0, name.Length - 5);
            }
            else if (name.EndsWith("Ret"))
            {
                result = TextCodec.B(name, 0, name.Length - 3);
            }
            else
            {
                result = name;
            }
            return result;
        }

        /// <summary>
        /// Shorthand for the throwing form, used by ProcessResponseDocument and
        /// LoadCertificateFile.
        /// </summary>
        private void ParseResults()
        {
            this.ParseResults(true);
        }

        /// <summary>
        /// Rebuilds responseParts from the loaded Document. When the messages path is missing, it
        /// makes at most one part, and only if the root element's name ends in "Ret". Otherwise it
        /// makes one part per node under the messages element, named by MapResultName. A part whose
        /// status code is non-zero either throws, when throwErrors is true, or stores that part's
        /// XML wrapped in root and messages tags.
        /// </summary>
        private void ParseResults(bool throwErrors)
        {
            this.responseParts = new ConnectionList();
            string path = "/" + this.GetRootElementName() + "/" + this.GetRootElementName() + "MsgsRs/";
            if (!this.Document.sX(path))
            {
                this.Document.sy("/");
                if (this.Document.GetElementName().EndsWith("Ret"))
                {
                    this.responseParts.x(new QuickBooksRequests.ResultPart(this.MapResultName(this.Document.GetElementName()), this.Document.uL()));
                }
            }
            else
            {
                ConnectionList nodes = this.Document.um();
                for (int index = 0; index < nodes.ig(); index = index + 1)
                {
                    XmlNode node = (XmlNode) nodes.F(index);
                    string partName = this.MapResultName(node.a());
                    string statusCode = this.Document.FindAttributeValue(node, "statusCode");
                    // statusCode must be present and made only of digits; "-1" or "" fails here
                    // with 901 before int.Parse is reached.
                    if (statusCode.Length == 0)
                    {
                        throw new QuickBooksRequests.QuickBooksException(901, "Failure to parse error code");
                    }
                    for (int pos = 0; pos < statusCode.Length; pos = pos + 1)
                    {
                        if ((statusCode[pos] < '0') || (statusCode[pos] > '9'))
                        {
                            throw new QuickBooksRequests.QuickBooksException(901, "Failure to parse error code");
                        }
                    }
                    int code = int.Parse(statusCode);
                    string statusMessage = this.Document.FindAttributeValue(node, "statusMessage");
                    QuickBooksRequests.SdkException error = this.CreateResponseException(code, statusMessage, -1);
                    string partXml = this.Document.ResolveSecondValue(node);
                    if ((error != null) && (error.ErrorCode() != 0))
                    {
                        if (throwErrors)
                        {
                            throw error;
                        }
                        // If GetRootElementName returns R, the stored text becomes
                        // "<R><RMsgsRs>…</RMsgsRs></R>", so each failed part can be parsed later
                        // as a complete reply.
                        partXml = "<" + this.GetRootElementName() + "><" + this.GetRootElementName() + "MsgsRs>" + this.Document.ResolveFirstValue(node) + "</" + this.GetRootElementName() + "MsgsRs></" + this.GetRootElementName() + ">";
                    }
                    try
                    {
                        this.responseParts.x(new QuickBooksRequests.ResultPart(partName, partXml));
                    }
                    catch (QuickBooksRequests.SdkException)
                    {
                        throw new QuickBooksRequests.QuickBooksException(901, "Internal error in XML Parser (ParseResults).");
                    }
                }
            }
        }

        /// <summary>
        /// Resets all state, stores the reply, and chooses a path. Text containing the root
        /// element's opening tag goes to ParseForReturnedObject. Any other non-empty text goes to
        /// ProcessResponseDocument. Empty text leaves only the reset state.
        /// </summary>
        public override void ProcessResponse(string xml)
        {
            this.ResetState();
            this.ResponseXml = xml;
            if (xml.IndexOf("<" + this.GetRootElementName() + ">") != -1)
            {
                this.ParseForReturnedObject(xml);
                return;
            }
            if (!xml.Equals(""))
            {
                this.ProcessResponseDocument(xml, false);
            }
        }

        /// <summary>
        /// Handles four named properties and passes every other name to the base. For the three
        /// booleans, when D() is true the stored flag is returned as text ("True" or "False");
        /// otherwise K() is stored and an empty string is returned. "QueueAggregate" is handled
        /// only when D() is true; otherwise it falls through the other checks to the base.
        /// </summary>
        protected internal override string GetContextValue(QuickBooksRequests.QueryRequest2 request)
        {
            string result;
            if (request.v("QueueAggregate") && request.D())
            {
                result = this.GetConnectionString();
            }
            else if (request.v("ParseResponse"))
            {
                if (request.D())
                {
                    result = "" + this.parseResponse;
                }
                else
                {
                    this.parseResponse = request.K();
                    result = "";
                }
            }
            else if (request.v("IncludeLineItems"))
            {
                if (request.D())
                {
                    result = "" + this.includeLineItems;
                }
                else
                {
                    this.includeLineItems = request.K();
                    result = "";
                }
            }
            else if (request.v("IncludeLinkedTxns"))
            {
                if (request.D())
                {
                    result = "" + this.includeLinkedTxns;
                }
                else
                {
                    this.includeLinkedTxns = request.K();
                    result = "";
                }
            }
            else
            {
                result = base.GetContextValue(request);
            }
            return result;
        }

        /// <summary>
        /// Empty override: ListRequest adds no check here, unlike ReceivePaymentTxn, which requires
        /// version 6.0 or later.
        /// </summary>
        protected internal override void RejectUpdate()
        {
        }
    }
}

namespace QuickBooksRequests
{
    /// <summary>
    /// Holds a part name and the XML for one parsed response part; ListRequest.ParseResults creates
    /// these.
    /// </summary>
    internal sealed class ResultPart : System.ICloneable
    {
        /// <summary>
        /// Shallow copy; the fields are strings, so the copy holds the same two values.
        /// </summary>
        public object Clone()
        {
            object copy = this.MemberwiseClone();
            return copy;
        }

        public ResultPart() : this("", "")
        {
        }
        private string value = "";
        private string name = "";

        public ResultPart(string name, string value)
        {
            this.value = value;
            this.name = name;
        }

        public string GetValue()
        {
            string result = this.value;
            return result;
        }
    }
}

namespace QuickBooksRequests
{
    /// <summary>
    /// Implements IBlobWriter with empty methods, so setting a file name or writing a blob has no
    /// effect.
    /// </summary>
    internal sealed class NoOpXmlWriter : QuickBooksRequests.IBlobWriter
    {
        public void SetFileName(string fileName)
        {
        }

        public void WriteBlobFile(byte[] data, string path, string name, string extension, bool[] options)
        {
        }

        public NoOpXmlWriter()
        {
        }
    }
}

namespace QuickBooksRequests
{
    /// <summary>
    /// Payment record with twenty fields, a credit-card sub-record and an applied-transactions
    /// list. autoApplyMode, read by AutoApplyField, decides how the auto-apply choice is written on
    /// an Add.
    /// </summary>
    internal sealed class ReceivePaymentTxn : TransactionBase
    {
        internal TextField transactionId = null;
        internal IntegerField transactionNumber = null;
        internal TextField timeCreated = null;
        internal TextField timeModified = null;
        internal TextField editSequence = null;
        internal ListReferenceField customer = null;
        internal ListReferenceField arAccount = null;
        internal DateField transactionDate = null;
        internal TextField refNumber = null;
        internal DollarAmount amount = null;
        internal ListReferenceField paymentMethod = null;
        internal TextField memo = null;
        internal ListReferenceField depositToAccount = null;
        internal DollarAmount unusedPayment = null;
        internal DollarAmount unusedCredits = null;
        internal AutoApplyField autoApply = null;
        internal ValueList appliedToTxn = null;
        internal CreditCardTxn creditCardTxnInfo = null;
        internal ListReferenceField currency = null;
        /// <summary>
        /// Auto-apply mode from 0 to 3, kept in range by SetAutoApplyMode. ClearFields starts it at
        /// 2, and AutoApplyField.BuildXml maps each value to its output.
        /// </summary>
        internal int autoApplyMode;

        internal override string ElementName()
        {
            string name = "ReceivePayment";
            return name;
        }

        internal override int GetLineItemIndex()
        {
            int index = -1;
            return index;
        }

        internal override int GetGroupIndex()
        {
            int index = -1;
            return index;
        }

        /// <summary>
        /// Builds every field and places each in a fixed slot of the twenty-entry Fields array. The
        /// slot index, not the order of construction, sets each field's position, and slots 0 to 19
        /// are each filled once. The credit-card info and currency are locked after their minimum
        /// version is set; ExchangeRate gets a minimum version of "8.0" but is not locked.
        /// </summary>
        protected internal override void ClearFields()
        {
            this.Fields = new FieldBase[20];
            this.FieldCount = 20;
            this.transactionId = new TextField(this, "", "Id", "TxnID", 2, 0, 0);
            this.transactionNumber = new IntegerField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
            this.refNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
            this.transactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
            this.timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
            this.timeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
            this.editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 0, 16);
            this.customer = new ListReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
            this.arAccount = new ListReferenceField(this, "", "ARAccount", "ARAccountRef", 1, 1, 2);
            this.paymentMethod = new ListReferenceField(this, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
            this.memo = new TextField(this, "", "Memo", "Memo", 1, 1, 2, 4095);
            this.depositToAccount = new ListReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 1, 1, 2);
            this.amount = new DollarAmount(this, "", "Amount", "TotalAmount", 1, 1, 2);
            this.unusedPayment = new DollarAmount(this, "", "UnusedPayment", "UnusedPayment", 2, 2, 0);
            this.unusedCredits = new DollarAmount(this, "", "UnusedCredits", "UnusedCredits", 2, 2, 0);
            this.creditCardTxnInfo = new CreditCardTxn(this, "CreditCardTxnInfo", "CreditCardTxnInfo", 1, 2, 2);
            this.appliedToTxn = new ValueList(this, "AppliedToTxn", "", "AppliedToTxnRet", "", 1, 1, 2);
            this.currency = new ListReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
            this.ExchangeRate = new FloatField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
            this.creditCardTxnInfo.SetMinVersion("4.1");
            this.creditCardTxnInfo.Lock();
            this.creditCardTxnInfo.SetExcludeMode("EXCLUDE");
            this.autoApply = new QuickBooksRequests.AutoApplyField(this);
            this.currency.SetMinVersion("8.0");
            this.currency.Lock();
            this.ExchangeRate.SetMinVersion("8.0");
            this.autoApplyMode = 2;
            this.Fields[0] = this.transactionId;
            this.Fields[1] = this.timeCreated;
            this.Fields[2] = this.timeModified;
            this.Fields[3] = this.editSequence;
            this.Fields[4] = this.transactionNumber;
            this.Fields[8] = this.refNumber;
            this.Fields[7] = this.transactionDate;
            this.Fields[9] = this.amount;
            this.Fields[10] = this.currency;
            this.Fields[15] = this.unusedPayment;
            this.Fields[16] = this.unusedCredits;
            this.Fields[14] = this.depositToAccount;
            this.Fields[6] = this.arAccount;
            this.Fields[12] = this.paymentMethod;
            this.Fields[5] = this.customer;
            this.Fields[11] = this.ExchangeRate;
            this.Fields[13] = this.memo;
            this.Fields[18] = this.autoApply;
            this.Fields[19] = this.appliedToTxn;
            this.Fields[17] = this.creditCardTxnInfo;
        }

        /// <summary>
        /// The bridge argument becomes the Notifier only if it implements IRecordBridge.
        /// ClearFields then builds all fields.
        /// </summary>
        public ReceivePaymentTxn(object bridge, object connection) : base(connection)
        {
            if (bridge is IRecordBridge)
            {
                this.Notifier = (IRecordBridge)bridge;
            }
            this.ClearFields();
        }

        /// <summary>
        /// Returns autoApplyMode; the name refers to no length setting.
        /// </summary>
        public int IsEnforceMaxLength()
        {
            int mode = this.autoApplyMode;
            return mode;
        }

        /// <summary>
        /// Accepts only 0 to 3; any other value throws code 104 and leaves the current mode
        /// unchanged.
        /// </summary>
        public void SetAutoApplyMode(int mode)
        {
            int value = mode;
            switch (value)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    this.autoApplyMode = mode;
                    break;
                default:
                    throw new QuickBooksRequests.QuickBooksException(104, "Bad value for enumerated field AutoApply.");
            }
        }

        /// <summary>
        /// Returns the transaction ID text.
        /// </summary>
        public string AddRequestOpenTag()
        {
            string value = this.transactionId.GetValue();
            return value;
        }

        /// <summary>
        /// Returns the reference number.
        /// </summary>
        public string GetIncludeLineItems()
        {
            string value = this.refNumber.GetValue();
            return value;
        }

        /// <summary>
        /// Returns the transaction date text.
        /// </summary>
        public string GetMessageFooter()
        {
            string value = this.transactionDate.GetValue();
            return value;
        }

        /// <summary>
        /// Returns the customer reference's full name, not its list ID.
        /// </summary>
        public string GetCustomerListId()
        {
            string value = this.customer.GetFullName();
            return value;
        }

        /// <summary>
        /// Returns the customer reference's list ID, not its full name.
        /// </summary>
        public string GetCustomerFullName()
        {
            string value = this.customer.GetListId();
            return value;
        }

        /// <summary>
        /// Returns the AR account's full name.
        /// </summary>
        public string GetMessageSetId()
        {
            string value = this.arAccount.GetFullName();
            return value;
        }

        /// <summary>
        /// Returns the AR account's list ID.
        /// </summary>
        public string GetIncludeLinkedTxns()
        {
            string value = this.arAccount.GetListId();
            return value;
        }

        /// <summary>
        /// Returns the memo text.
        /// </summary>
        public string GetRootElementName()
        {
            string value = this.memo.GetValue();
            return value;
        }

        public string GetAmount()
        {
            string value = this.amount.GetValue();
            return value;
        }

        /// <summary>
        /// Returns the deposit account's full name; the FullName getter below returns its list ID.
        /// </summary>
        public string GetDepositToAccountListId()
        {
            string value = this.depositToAccount.GetFullName();
            return value;
        }

        public string GetDepositToAccountFullName()
        {
            string value = this.depositToAccount.GetListId();
            return value;
        }

        /// <summary>
        /// Returns the payment method's full name; the FullName getter below returns its list ID.
        /// </summary>
        public string GetPaymentMethodListId()
        {
            string value = this.paymentMethod.GetFullName();
            return value;
        }

        public string GetPaymentMethodFullName()
        {
            string value = this.paymentMethod.GetListId();
            return value;
        }

        public string GetUnusedPayment()
        {
            string value = this.unusedPayment.GetValue();
            return value;
        }

        public string GetCreditCardTxnInfo()
        {
            string value = this.creditCardTxnInfo.GetValueSafe();
            return value;
        }

        public ConnectionList GetAppliedToTxns()
        {
            ConnectionList items = this.appliedToTxn.GetItems();
            return items;
        }

        /// <summary>
        /// Writes the reference number.
        /// </summary>
        public void SetStatusText(string value)
        {
            this.refNumber.SetValue3(value);
        }

        public void SetTransactionDate(string value)
        {
            this.transactionDate.SetValue3(value);
        }

        /// <summary>
        /// Sets the customer's full name; it reads nothing.
        /// </summary>
        public void GetCustomField(string value)
        {
            this.customer.SetFullName(value);
        }

        /// <summary>
        /// Sets the customer's list ID.
        /// </summary>
        public void SetXPath(string value)
        {
            this.customer.SetListId(value);
        }

        /// <summary>
        /// Sets the AR account's full name.
        /// </summary>
        public void BuildGetRequest(string value)
        {
            this.arAccount.SetFullName(value);
        }

        /// <summary>
        /// Sets the AR account's list ID, not its full name.
        /// </summary>
        public void SetARAccountFullName(string value)
        {
            this.arAccount.SetListId(value);
        }

        /// <summary>
        /// Writes the memo.
        /// </summary>
        public void ImportAcctSync(string value)
        {
            this.memo.AssignValue(value);
        }

        /// <summary>
        /// Sets the total amount.
        /// </summary>
        public void GetRequest(string value)
        {
            this.amount.SetAmount(value);
        }

        /// <summary>
        /// Each deposit-account and payment-method setter writes the reference part opposite to its
        /// name: ListId setters set the full name, and FullName setters set the list ID.
        /// </summary>
        public void SetDepositToAccountListId(string value)
        {
            this.depositToAccount.SetFullName(value);
        }

        public void SetDepositToAccountFullName(string value)
        {
            this.depositToAccount.SetListId(value);
        }

        public void SetPaymentMethodListId(string value)
        {
            this.paymentMethod.SetFullName(value);
        }

        public void SetPaymentMethodFullName(string value)
        {
            this.paymentMethod.SetListId(value);
        }

        /// <summary>
        /// Passes the text to the credit-card sub-record's ParseResponse.
        /// </summary>
        public void ParseDataExt(string value)
        {
            this.creditCardTxnInfo.ParseResponse(value);
        }

        /// <summary>
        /// Routes credit-card property names to the sub-record and all other names to the base. The
        /// whole block is read or replaced under "CreditCardTxnInfo" or "CCAggregate". Single child
        /// values are reached under the two nested path prefixes.
        /// </summary>
        protected internal override string GetContextValue(QuickBooksRequests.QueryRequest2 request)
        {
            string result;
            if (request.v("CreditCardTxnInfo") || request.v("CCAggregate"))
            {
                if (request.D())
                {
                    result = this.GetCreditCardTxnInfo();
                }
                else
                {
                    ParseDataExt(request.W());
                    result = "";
                }
            }
            else if (request.c().StartsWith("CreditCardTxnInfo/CreditCardTxnInputInfo/"))
            {
                if (request.D())
                {
                    // 41 is the length of the matched prefix
                    // "CreditCardTxnInfo/CreditCardTxnInputInfo/": 18 characters plus 23.
                    result = this.creditCardTxnInfo.FindChildValue(TextCodec.sy(request.c(), 41));
                }
                else
                {
                    this.creditCardTxnInfo.SetChildValue(TextCodec.sy(request.c(), 41), request.W());
                    result = "";
                }
            }
            else if (request.c().StartsWith("CreditCardTxnInfo/CreditCardTxnResultInfo/"))
            {
                if (request.D())
                {
                    // 42 is the length of "CreditCardTxnInfo/CreditCardTxnResultInfo/": 18
                    // characters plus 24.
                    result = this.creditCardTxnInfo.FindChildValue(TextCodec.sy(request.c(), 42));
                }
                else
                {
                    this.creditCardTxnInfo.SetChildValue(TextCodec.sy(request.c(), 42), request.W());
                    result = "";
                }
            }
            else
            {
                result = base.GetContextValue(request);
            }
            return result;
        }

        /// <summary>
        /// Applied-transaction items are read from the document before the base handles the rest.
        /// </summary>
        protected internal override void OnDocumentParsed(QuickBooksRequests.XmlTextCodec document)
        {
            this.appliedToTxn.ReadItems(document);
            base.OnDocumentParsed(document);
        }

        /// <summary>
        /// A modify is refused with code 752 unless the connection's current version is newer than
        /// "6.0".
        /// </summary>
        protected internal override void RejectUpdate()
        {
            bool supported = ((QbConnection)this).IsCurrentVersionNewer("6.0");
            if (!supported)
            {
                throw new QuickBooksRequests.QuickBooksException(752, "QBXMLVersion must be 6.0 or higher to modify Received Payments.");
            }
        }

        /// <summary>
        /// In mode 0, an Add needs either a non-zero auto-apply mode or at least one applied
        /// transaction. Mode 0 with an empty list throws 201 before any XML is built.
        /// </summary>
        protected internal override string BuildRequestBody(int mode)
        {
            string body;
            if ((mode == 0) && ((this.IsEnforceMaxLength() == 0) && (this.GetAppliedToTxns().ig() == 0)))
            {
                throw new QuickBooksRequests.QuickBooksException(201, "You must specify either the AutoApply property, or individual transactions in the ApplyTo array properties.");
            }
            body = base.BuildRequestBody(mode);
            return body;
        }
    }
}

namespace QuickBooksRequests
{
    /// <summary>
    /// Pseudo-field that writes the IsAutoApply element from the owner's autoApplyMode and holds no
    /// value of its own.
    /// </summary>
    internal sealed class AutoApplyField : FieldBase
    {
        private QuickBooksRequests.ReceivePaymentTxn owner;

        public AutoApplyField(QuickBooksRequests.ReceivePaymentTxn owner)
        {
            this.owner = owner;
            this.isSkipped = true;
            this.flags = 1;
            this.setLevel = 0;
            this.categoryLevel = 2;
            this.fieldName = "bar";
        }

        /// <summary>
        /// Requirement is 0 in mode 0 and 2 in every other mode.
        /// </summary>
        internal override int ResolveRequirement(int mode)
        {
            int requirement;
            if (mode == 0)
            {
                requirement = 0;
            }
            else
            {
                requirement = 2;
            }
            return requirement;
        }

        /// <summary>
        /// Ignores any value, since the output comes only from the owner's mode.
        /// </summary>
        internal override void SetValue(string value)
        {
        }

        internal override string GetValueSafe()
        {
            string value = "";
            return value;
        }

        /// <summary>
        /// Always reports a value, even though GetValueSafe returns an empty string.
        /// </summary>
        internal override bool HasValue()
        {
            bool hasValue = true;
            return hasValue;
        }

        /// <summary>
        /// Included only in mode 0.
        /// </summary>
        internal override bool ShouldInclude(int mode)
        {
            bool include;
            include = mode == 0;
            return include;
        }

        /// <summary>
        /// Maps the owner's mode to XML. 0 throws 201, 1 writes 0, and 2 writes 1. 3 writes nothing
        /// but requires applied transactions, throwing 141 if there are none. The 999 default can
        /// be reached only if autoApplyMode is written directly, because SetAutoApplyMode accepts
        /// only 0 to 3.
        /// </summary>
        internal override string BuildXml()
        {
            string xml;
            int mode = this.owner.autoApplyMode;
            switch (mode)
            {
                case 0:
                    throw new QuickBooksRequests.QuickBooksException(201, "You must set the AutoApply property before attempting an Add.");
                case 1:
                    xml = "<IsAutoApply>0</IsAutoApply>";
                    break;
                case 2:
                    xml = "<IsAutoApply>1</IsAutoApply>";
                    break;
                case 3:
                    bool hasApplied = this.owner.appliedToTxn.HasValue();
                    if (!hasApplied)
                    {
                        throw new QuickBooksRequests.QuickBooksException(141, "You must set the AppliedTo collection to do a custom ReceivePayment.");
                    }
                    xml = "";
                    break;
                default:
                    throw new QuickBooksRequests.QuickBooksException(999, "Bad value for AutoApply.");
            }
            return xml;
        }
    }
}

namespace QuickBooksRequests
{
    /// <summary>
    /// Collection whose AddEntry turns each XML entry into a SalesOrderLine.
    /// </summary>
    internal sealed class RecordListField : QuickBooksRequests.LineItemCollection
    {
        internal RecordListField(object owner, string name, string elementName, string retName, string extraName, int queryLevel, int addLevel, int modLevel) : base(owner, name, elementName, retName, extraName, queryLevel, addLevel, modLevel)
        {
        }

        /// <summary>
        /// Each call appends a new SalesOrderLine built from the given XML; duplicate entries are
        /// kept.
        /// </summary>
        public override void AddEntry(string xml)
        {
            this.Items.Add(new QuickBooksRequests.SalesOrderLine(xml));
        }
    }
}
