/*
 * Models QuickBooks price levels and purchase orders as request objects built from typed field
 * objects, along with the exception types their checks throw. PriceLevel and PurchaseOrder each
 * fill a Fields array in ClearFields, which their constructors call after attaching an optional
 * notifier; their accessors then read or write single fields. The list classes turn each incoming
 * string into a line object through AddEntry. Line objects (PriceLevelPerItem, PurchaseOrderLine)
 * register their child fields in OnInitialized. Failed version checks throw QuickBooksException
 * with code 752. SdkException derives a numeric code from a wrapped exception, and
 * QuickBooksException maps codes to message text.
 */
namespace QuickBooksRequests {
    /// <summary>
    /// Holds three strings, and of them only the third can be read back, through GetThirdText.
    /// </summary>
    internal sealed class TextTriple: System.ICloneable
    {
        /// <summary>
        /// Chains to the three-argument constructor, so all three values start as empty strings
        /// rather than null.
        /// </summary>
        public TextTriple() : this("", "", "")
        {}

        private  string thirdText = "";

        private  string firstText = "";

        private  string secondText = "";

        public TextTriple(string first, string second, string third)
        {
            thirdText = third;
            firstText = first;
            secondText = second;
        }

        /// <summary>
        /// MemberwiseClone copies the three string references; strings are immutable, so the clone
        /// cannot be changed through the original.
        /// </summary>
        public object Clone()
{
            object a = MemberwiseClone();
            return a;
        }

        public string GetThirdText()
{
            string a = thirdText;
            return a;
        }
    }

    /// <summary>
    /// Base exception that carries an integer code next to the message; the code is 0 unless a
    /// constructor supplies or derives one.
    /// </summary>
    internal class SdkException: System.Exception
    {
        
        public static string MessageOf(System.Exception a)
        {
            string b = a.Message;
            return b;
        }

        /// <summary>
        /// Public entry point to ResolveCode; it lets callers get a code from any exception without
        /// wrapping it first.
        /// </summary>
        public static int CodeOf(System.Exception a)
        {
            int b = ResolveCode(a);
            return b;
        }

        /// <summary>
        /// Picks the code by runtime type: an SdkException gives its own ErrorCode(), a
        /// SocketException gives its socket ErrorCode, and anything else gives 700. A null argument
        /// matches neither test and also yields 700.
        /// </summary>
        private static int ResolveCode(System.Exception a)
        {
            int b;
            // c is true when the exception is not an SdkException, so the first branch below runs
            // only for SdkException instances.
            bool c = !(a is SdkException);
            if (!c)
            {
                b = ((SdkException)a).ErrorCode();
            }
            else
            {
                c = !(a is System.Net.Sockets.SocketException);
                if (!c)
                {
                    b = ((System.Net.Sockets.SocketException)a).ErrorCode;
                }
                else
                {
                    // Fallback for exceptions that carry no code of their own; for example, an
                    // InvalidOperationException resolves to 700.
                    b = 700;
                }
            }
            return b;
        }

        /// <summary>
        /// SdkException instances keep their own message; any other exception gets the prefix
        /// "System error: ", so an inner message "timeout" becomes "System error: timeout". The
        /// argument must be non-null, because its Message is read.
        /// </summary>
        private static string ResolveMessage(System.Exception a)
        {
            string b;
            bool c = !(a is SdkException);
            if (!c)
            {
                b = ((SdkException)a).ErrorMessage();
            }
            else
            {
                b = "System error: " + MessageOf(a);
            }
            return b;
        }

        /// <summary>
        /// Set only in the main constructor; every other constructor chains down to it.
        /// </summary>
        private  int code = 0;

        /// <summary>
        /// The main constructor that all the others reach: c becomes the message, a becomes the
        /// inner exception, and b becomes the code.
        /// </summary>
        public SdkException(System.Exception a, int b, string c) : base (c, a)
        {
            code = b;
        }

        /// <summary>
        /// Builds an exception that has no inner exception; the null is cast so that the call binds
        /// to the (Exception, int, string) overload.
        /// </summary>
        public SdkException(int a, string b) : this((System.Exception)null, a, b)
        {
        }

        /// <summary>
        /// A message-only exception gets code 0.
        /// </summary>
        public SdkException(string a) : this(0, a)
        {
        }

        /// <summary>
        /// Wraps an inner exception and takes its code through ResolveCode, so a wrapped
        /// SocketException keeps its socket error code.
        /// </summary>
        public SdkException(System.Exception a, string b) : this(a, ResolveCode(a), b)
        {}

        /// <summary>
        /// Both the message and the code come from the inner exception, by way of ResolveMessage
        /// and then ResolveCode. The inner exception therefore must not be null, because
        /// ResolveMessage reads its Message.
        /// </summary>
        public SdkException(System.Exception a) : this(a, ResolveMessage(a))
        {}

        /// <summary>
        /// Virtual so that subclasses can report a code other than the stored one; ResolveCode
        /// calls through this method.
        /// </summary>
        public virtual int ErrorCode()
{
            int a = code;
            return a;
        }

        /// <summary>
        /// Returns the Exception.Message that was given to the base constructor. ResolveMessage
        /// uses it when an SdkException is wrapped again.
        /// </summary>
        public virtual string ErrorMessage()
{
            string a = Message;
            return a;
        }
    }

    /// <summary>
    /// SdkException subtype for QuickBooks errors. It adds a code-to-text table, a code translation
    /// table and a free-form Detail string.
    /// </summary>
    internal sealed class QuickBooksException: SdkException
    {
        /// <summary>
        /// Maps one set of numeric codes onto another. For example, 1000 becomes 801, 2000 becomes
        /// 651, and 3101 becomes 106, which DescribeError reads as "Invalid dollar amount." Any
        /// code not listed becomes 899.
        /// </summary>
        internal static int TranslateCode(int a)
{
            int b;
            switch (a)
            {
                case 1000:
                    b = 801;
                    break;
                case 1010:
                    b = 802;
                    break;
                case 2000:
                    b = 651;
                    break;
                case 2010:
                    b = 652;
                    break;
                case 2020:
                    b = 653;
                    break;
                case 2030:
                    b = 654;
                    break;
                case 2040:
                    b = 655;
                    break;
                case 3000:
                    b = 803;
                    break;
                case 3090:
                    b = 804;
                    break;
                case 3100:
                    b = 805;
                    break;
                case 3101:
                    b = 106;
                    break;
                case 3120:
                    b = 807;
                    break;
                // Two input codes share one result: 3130 and 3140 both map to 808.
                case 3130:
                case 3140:
                    b = 808;
                    break;
                case 3170:
                    b = 819;
                    break;
                case 3175:
                    b = 809;
                    break;
                case 3180:
                    b = 810;
                    break;
                case 3200:
                    b = 811;
                    break;
                case 3205:
                    b = 812;
                    break;
                case 3220:
                    b = 813;
                    break;
                case 3231:
                    b = 814;
                    break;
                case 3240:
                    b = 815;
                    break;
                case 3250:
                    b = 816;
                    break;
                case 3260:
                    b = 817;
                    break;
                case 3280:
                    b = 818;
                    break;
                // Catch-all result. The input values 0 and 899 themselves also land here, because
                // neither has a case.
                default:
                    b = 899;
                    break;
            }

            return b;
        }

        /// <summary>
        /// Returns fixed English text for a code. For example, 651 gives "Authentication failed.",
        /// and 752, 899 or any other code without a case gives "Unknown.". The one-argument
        /// QuickBooksException constructor takes its message from here.
        /// </summary>
        internal static string DescribeError(int a)
{
            string b;
            int c = a;
            switch (c)
            {
                case 0:
                    b = "No error.";
                    break;
                case 101:
                    b = "String too long.";
                    break;
                case 102:
                    b = "Tax identity must be in format ##-#######. (If working with the Canadian edition please set QBXMLVersion first.)";
                    break;
                case 103:
                    b = "Invalid date format.";
                    break;
                case 104:
                    b = "Invalid value for enumerated field.";
                    break;
                case 105:
                    b = "Invalid integer.";
                    break;
                case 106:
                    b = "Invalid dollar amount.";
                    break;
                case 107:
                    b = "Invalid boolean value (must be 'true' or 'false').";
                    break;
                case 108:
                    b = "Invalid number.";
                    break;
                case 109:
                    b = "Valid US address with City, State, Zip must be specified for 1099 Vendors.";
                    break;
                case 110:
                    b = "Bad string format.";
                    break;
                case 201:
                    b = "Required field unspecified.";
                    break;
                case 301:
                    b = "Array line count must be nonnegative.";
                    break;
                case 302:
                    b = "Array index out of bounds.";
                    break;
                case 303:
                    b = "Invalid field index.";
                    break;
                case 304:
                    b = "Unknown query field.";
                    break;
                case 401:
                    b = "Field not accessible as a special field.";
                    break;
                case 402:
                    b = "Write access attempted of readonly field.";
                    break;
                case 403:
                    b = "Read access attempted of writeonly field.";
                    break;
                case 501:
                    b = "Only one of BalanceMinimum and BalanceMaximum may be specified.";
                    break;
                case 601:
                    b = "Could not access QuickBooks.";
                    break;
                case 602:
                    b = "Could not open specified file.";
                    break;
                case 603:
                    b = "The version of QuickBooks currently being used is not supported.";
                    break;
                case 604:
                    b = "QuickBooks has not been installed properly.";
                    break;
                case 605:
                    b = "The specified file was of an incorrect version.";
                    break;
                case 606:
                    b = "Could not start QuickBooks. (Possible solution: If QuickBooks is not running you must specify a CompanyFile.)";
                    break;
                case 607:
                    b = "QuickBooks is open in a mode different than the one requested.";
                    break;
                case 608:
                    b = "QuickBooks cannot currently be accessed.";
                    break;
                case 609:
                    b = "An application name must be specified.";
                    break;
                case 610:
                    b = "A file name must be specified if one is not currently open in QuickBooks.";
                    break;
                case 611:
                    b = "Access denied.";
                    break;
                case 612:
                    b = "QuickBooks is busy and cannot open your application in the mode requested.";
                    break;
                case 613:
                    b = "A company file must be open for this operation.";
                    break;
                case 699:
                    b = "The connection to QuickBooks has failed for an unknown reason.";
                    break;
                case 701:
                    b = "QuickBooks does not have a record of the specified message.";
                    break;
                case 702:
                    b = "The object requested does not exist in QuickBooks.";
                    break;
                case 651:
                    b = "Authentication failed.";
                    break;
                case 652:
                    b = "Access not authorized.";
                    break;
                case 653:
                    b = "Session authentication is required before connecting.";
                    break;
                case 654:
                    b = "Unsupported signon version.";
                    break;
                case 655:
                    b = "An internal QuickBooks Online error has occurred.";
                    break;
                // Every code without a case, including the 752 used by the version checks in this
                // file, gets this text. That is why those throws pass their own message.
                default:
                    b = "Unknown.";
                    break;
            }

            return b;
        }

        /// <summary>
        /// Extra text that is set only by the three-argument constructor; otherwise it stays an
        /// empty string, not null.
        /// </summary>
        internal  string Detail = "";

        /// <summary>
        /// The parameterless form uses code 999 with the message "Unknown.", the same text
        /// DescribeError gives for a code it does not know.
        /// </summary>
        public QuickBooksException() : base(999, "Unknown.")
        {
        }

        public QuickBooksException(int a, string b) : base(a, b)
        {
        }

        /// <summary>
        /// Same as the two-argument form, and also stores c in Detail.
        /// </summary>
        public QuickBooksException(int a, string b, string c) : base(a, b)
        {
            Detail = c;
        }

        /// <summary>
        /// The message is looked up from the code. For example, new QuickBooksException(613)
        /// carries "A company file must be open for this operation."
        /// </summary>
        public QuickBooksException(int a) : base(a, DescribeError(a))
        {
        }
    }

    /// <summary>
    /// Line list whose entries are ExpenseLine objects; the eight constructor arguments pass
    /// straight through to LineGroup.
    /// </summary>
    internal sealed class PriceLevelList: LineGroup
    {
        internal PriceLevelList(object g, string j, string k, string n, string s, int u, int ab, int ac) : base(g, j, k, n, s, u, ab, ac)
        {}

        /// <summary>
        /// Creates the ConnectionList the first time an entry is added, so adding to an empty group
        /// works, and then wraps the raw string g in an ExpenseLine.
        /// </summary>
        public override void AddEntry(string g)
{
            bool j = !(Items == null);
            if (!j)
            {
                Items = new ConnectionList();
            }

            // Each call appends one entry; a duplicate string becomes a second, separate line.
            Items.Add(new ExpenseLine(g));
        }

        /// <summary>
        /// Returns null when no list exists or when the index is out of range, instead of throwing.
        /// With three items, indexes 0–2 return lines, while -1 or 3 return null.
        /// </summary>
        public ExpenseLine GetItemAt(int g)
{
            ExpenseLine j;
            bool k = !(Items == null);
            if (!k)
            {
                j = null;
            }
            else
            {
                // Bounds are checked against GetCount before the cast, so GetAt is only reached
                // with a valid index.
                k = g >= 0 && g < Items.GetCount();
                if (!k)
                {
                    j = null;
                }
                else
                {
                    j = (ExpenseLine)Items.GetAt(g);
                }
            }

            return j;
        }
    }

    /// <summary>
    /// Line list whose entries are PriceLevelPerItem objects; PriceLevel uses it for its per-item
    /// price rows.
    /// </summary>
    internal sealed class PriceLevelPerItemList: LineGroup
    {
        internal PriceLevelPerItemList(object g, string j, string k, string n, string s, int u, int ab, int ac) : base(g, j, k, n, s, u, ab, ac)
        {}

        /// <summary>
        /// Unlike PriceLevelList, this method does not create Items when it is null, so the list
        /// must already exist before entries are added.
        /// </summary>
        public override void AddEntry(string g)
{
            Items.Add(new PriceLevelPerItem(g));
        }
    }

    /// <summary>
    /// A price-level list record built from ten fields. Its per-item rows are filled from parsed
    /// documents by OnDocumentParsed, and it accepts only QBXML version 4.0 or later.
    /// </summary>
    internal sealed class PriceLevel: ListQueryBase
    {
        
        private TextField idField;

        
        private TextField timeCreatedField;

        
        private TextField timeModifiedField;

        
        private TextField editSequenceField;

        
        private TextField nameField;

        
        private BoolField isActiveField;

        
        private EnumField priceLevelTypeField;

        
        private TextField fixedPercentageField;

        
        /// <summary>
        /// Holds the per-item price rows. FindFieldIndex empties it, and OnDocumentParsed refills
        /// it from a parsed response.
        /// </summary>
        private PriceLevelPerItemList perItemList;

        
        private ListReferenceField currencyField;

        /// <summary>
        /// Element name used to build the closing tags in GetSuffix and EndNameQuery, for example
        /// "PriceLevelQueryRq".
        /// </summary>
        internal override string ElementName()
{
            string d = "PriceLevel";
            return d;
        }

        /// <summary>
        /// d becomes the notifier only when it is a NodeBase; any other object, including null, is
        /// ignored. ClearFields runs last, so the fields are built after the notifier is set.
        /// </summary>
        public PriceLevel(object d, object ab) : base(ab)
{
            bool ac = !(d is NodeBase);
            if (!ac)
            {
                Notifier = (NodeBase)d;
            }

            ClearFields();
        }

        /// <summary>
        /// Rebuilds every field with its default value and registers the fields in a fixed order.
        /// It ends by checking the version, so any later call also resets the record.
        /// </summary>
        protected internal override void ClearFields()
{
            // The array holds exactly ten slots, matching the ten assignments below; a new field
            // needs the size raised here too.
            Fields = new FieldBase[10];
            idField = new TextField((object)this, "", "Id", "ListID", 2, 0, 2);
            timeCreatedField = new TextField((object)this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
            timeModifiedField = new TextField((object)this, "", "TimeModified", "TimeModified", 2, 2, 0);
            editSequenceField = new TextField((object)this, "", "EditSequence", "EditSequence", 2, 0, 2);
            nameField = new TextField((object)this, "", "Name", "Name", 0, 1, 2);
            isActiveField = new BoolField(this, true, "IsActive", "IsActive", 1, 1, 2);
            priceLevelTypeField = new EnumField(this, 0, "PriceLevelType", "PriceLevelType", 2, 2, 0, 2);
            fixedPercentageField = new TextField((object)this, "", "FixedPercentage", "PriceLevelFixedPercentage", 1, 1, 2);
            perItemList = new PriceLevelPerItemList(this, "PriceLevelPerItem", "", "PriceLevelPerItemRet", "", 1, 1, 2);
            currencyField = new ListReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
            // The enum's text options map to integers: "" is 0, "FixedPercentage" is 1 and
            // "PerItem" is 2. GetPriceLevelType and SetPriceLevelType use these integer values.
            priceLevelTypeField.SetOption("", 0);
            priceLevelTypeField.SetOption("FixedPercentage", 1);
            priceLevelTypeField.SetOption("PerItem", 2);
            // Currency is limited to version 8.0 and later, and is also locked.
            currencyField.SetMinVersion("8.0");
            currencyField.Lock();
            // Counting starts at zero and each assignment below advances the count, so FieldCount
            // ends at 10 and the slot order is the order of these lines.
            FieldCount = 0;
            Fields[FieldCount++] = idField;
            Fields[FieldCount++] = timeCreatedField;
            Fields[FieldCount++] = timeModifiedField;
            Fields[FieldCount++] = editSequenceField;
            Fields[FieldCount++] = nameField;
            Fields[FieldCount++] = isActiveField;
            Fields[FieldCount++] = priceLevelTypeField;
            Fields[FieldCount++] = fixedPercentageField;
            Fields[FieldCount++] = perItemList;
            Fields[FieldCount++] = currencyField;
            // Goes through the override below, so the 4.0 minimum is checked on every reset.
            SetQbxmlVersion("4.0");
        }

        /// <summary>
        /// Rejects any version for which IsVersionNewer(d, "4.0") is false, throwing code 752 with
        /// its own message because DescribeError has no text for 752. Only versions that pass reach
        /// the base implementation.
        /// </summary>
        public override void SetQbxmlVersion(string d)
{
            bool ab = QbConnection.IsVersionNewer(d, "4.0");
            if (!ab)
            {
                throw new QuickBooksException(752, "The PriceLevel component requires that QBXMLVersion be 4.0 or higher.");
            }

            base.SetQbxmlVersion(d);
        }

        public string GetListId()
{
            string d = idField.GetValue();
            return d;
        }

        public bool GetRequestMessage()
{
            bool d = isActiveField.GetValue();
            return d;
        }

        public int GetPriceLevelType()
{
            int d = priceLevelTypeField.GetIntValue();
            return d;
        }

        public string IsEnforceMaxLength()
{
            string d = fixedPercentageField.GetValue();
            return d;
        }

        public string GetName()
{
            string d = nameField.GetValue();
            return d;
        }

        public void EnsureConnectionStringLoaded(bool d)
{
            isActiveField.SetValueRaw(d);
        }

        public void SetPriceLevelType(int d)
{
            priceLevelTypeField.SetRawValue(d);
        }

        /// <summary>
        /// Empties the per-item rows before storing the fixed percentage, so the record never holds
        /// a fixed percentage and per-item rows set up at the same time.
        /// </summary>
        public void FindFieldIndex(string d)
{
            perItemList.GetItems().Clear();
            fixedPercentageField.SetValue3(d);
        }

        public void ImportAcctSync(string d)
{
            nameField.SetValue3(d);
        }

        /// <summary>
        /// Returns the live per-item ConnectionList, not a copy, so changes the caller makes to it
        /// also change this record.
        /// </summary>
        public ConnectionList GetConnectionString()
{
            ConnectionList d = perItemList.GetItems();
            return d;
        }

        /// <summary>
        /// Closing markup for a query by ID. With ElementName "PriceLevel" it yields
        /// "&lt;/ListID&gt;&lt;/PriceLevelQueryRq&gt;".
        /// </summary>
        internal override string GetSuffix()
{
            string d = "</ListID></" + this.ElementName() + "QueryRq>";
            return d;
        }

        /// <summary>
        /// Same as GetSuffix for a query by name: "&lt;/FullName&gt;&lt;/PriceLevelQueryRq&gt;".
        /// </summary>
        internal override string EndNameQuery()
{
            string d = "</FullName></" + this.ElementName() + "QueryRq>";
            return d;
        }

        /// <summary>
        /// After parsing, only the per-item list reads its entries from the codec here.
        /// </summary>
        protected internal override void OnDocumentParsed(XmlTextCodec d)
{
            perItemList.ReadItems(d);
        }
    }

    /// <summary>
    /// One per-item price row. Its price is given either as a fixed CustomPrice or as a percentage
    /// with an adjustment, and the setters below keep the two choices from being set together.
    /// </summary>
    internal sealed class PriceLevelPerItem: AddModField, System.ICloneable
    {
        internal ListReferenceField Item;

        internal DollarAmount CustomPrice;

        internal FloatField CustomPricePercent;

        internal FloatField AdjustPercentage;

        internal EnumField AdjustRelativeTo;

        /// <summary>
        /// Initialize is called here rather than relying on field initializers; presumably it
        /// triggers OnInitialized, which creates the child fields.
        /// </summary>
        public PriceLevelPerItem()
{
            this.Initialize("PriceLevelPerItem", 1, 1, 2);
        }

        /// <summary>
        /// Creates the row and then loads it from the string g through SetValue, so the child
        /// fields already exist when g is read.
        /// </summary>
        public PriceLevelPerItem(string g)
{
            this.Initialize("PriceLevelPerItem", 1, 1, 2);
            SetValue(g);
        }

        public object Clone()
{
            object g = MemberwiseClone();
            return g;
        }

        /// <summary>
        /// Calls base.GetParent() explicitly, because this class also declares a GetParent() that
        /// returns the CustomPrice value; without "base." the tag would be built from the price.
        /// </summary>
        public override string OpenTag()
{
            string g = "<" + base.GetParent() + ">";
            return g;
        }

        public override string CloseTag()
{
            string g = "</" + base.GetParent() + ">";
            return g;
        }

        /// <summary>
        /// Modify requests reuse the same open tag as OpenTag, and ModCloseTag does the same for
        /// the close tag.
        /// </summary>
        public override string ModOpenTag()
{
            string g = OpenTag();
            return g;
        }

        public override string ModCloseTag()
{
            string g = this.CloseTag();
            return g;
        }

        /// <summary>
        /// Builds the five child fields with no parent object, then registers them in the order
        /// they appear below.
        /// </summary>
        protected internal override void OnInitialized()
{
            Item = new ListReferenceField(null, "", "Item", "ItemRef", 1, 0, 2);
            CustomPrice = new DollarAmount((object)null, "", "CustomPrice", "CustomPrice", 1, 1, 2);
            CustomPricePercent = new FloatField((object)null, "", "CustomPricePercent", "CustomPricePercent", 1, 1, 2);
            AdjustPercentage = new FloatField((object)null, "", "AdjustPercentage", "AdjustPercentage", 2, 1, 1);
            // AdjustRelativeTo options: "" is 0, "StandardPrice" is 1, "Cost" is 2 and
            // "CurrentCustomPrice" is 3. The setters below reset it to 0.
            AdjustRelativeTo = new EnumField(null, 0, "AdjustRelativeTo", "AdjustRelativeTo", 2, 1, 1, 3);
            AdjustRelativeTo.SetOption("", 0);
            AdjustRelativeTo.SetOption("StandardPrice", 1);
            AdjustRelativeTo.SetOption("Cost", 2);
            AdjustRelativeTo.SetOption("CurrentCustomPrice", 3);
            // The count starts at zero and ends at 5, matching the five-slot array.
            ChildCount = 0;
            Children = new FieldBase[5];
            Children[ChildCount++] = Item;
            Children[ChildCount++] = CustomPrice;
            Children[ChildCount++] = CustomPricePercent;
            Children[ChildCount++] = AdjustPercentage;
            Children[ChildCount++] = AdjustRelativeTo;
        }

        /// <summary>
        /// Refuses to build the row unless CustomPrice or CustomPricePercent has a value. It throws
        /// code 201 ("Required field unspecified." in DescribeError) with its own message before
        /// any output is produced.
        /// </summary>
        public override string BuildValueWithSource(object g)
{
            string j;
            // Either field on its own is enough; for example, a row with only CustomPricePercent
            // "10" passes.
            bool k = CustomPrice.HasValue() || CustomPricePercent.HasValue();
            if (!k)
            {
                throw new QuickBooksException(201, "You must set either the CustomPrice or CustomPricePercent for each PriceLevel item.");
            }

            j = base.BuildValueWithSource(g);
            return j;
        }

        public string IsFlagged()
{
            string g = Item.GetFullName();
            return g;
        }

        public string ParentHasUpdate()
{
            string g = Item.GetListId();
            return g;
        }

        public string GetParent()
{
            string g = CustomPrice.GetValue();
            return g;
        }

        public string GetCustomPricePercent()
{
            string g = CustomPricePercent.IsLocked();
            return g;
        }

        public void SetMinVersion(string g)
{
            Item.SetListId(g);
        }

        public void SetOverrideName(string g)
{
            Item.SetFullName(g);
        }

        /// <summary>
        /// Stores the fixed price. g must not be null, because its Length is read.
        /// </summary>
        public void SetCustomPrice(string g)
{
            CustomPrice.SetValue2(g);
            // Only a non-empty price clears the percentage, the adjustment and the relative-to
            // option. Passing "" clears the price and leaves the percentage settings as they were.
            if (g.Length != 0)
            {
                AdjustPercentage.SetValue4("");
                AdjustRelativeTo.SetRawValue(0);
                CustomPricePercent.SetValue4("");
            }
        }

        /// <summary>
        /// The percentage setter always clears the adjustment fields and CustomPrice, even when g
        /// is empty. After FindChildValue("") neither price is set, so BuildValueWithSource would
        /// throw 201.
        /// </summary>
        public void FindChildValue(string g)
{
            CustomPricePercent.SetValue4(g);
            AdjustPercentage.SetValue4("");
            AdjustRelativeTo.SetRawValue(0);
            CustomPrice.SetValue2("");
        }
    }

    /// <summary>
    /// Line list for purchase orders; each entry string becomes a PurchaseOrderLine.
    /// </summary>
    internal sealed class PurchaseOrderLineList : LineItemCollection
{
        internal PurchaseOrderLineList(object g, string j, string k, string n, string s, int u, int ab, int ac) : base(g, j, k, n, s, u, ab, ac)
{}

        public override void AddEntry(string g)
{
            Items.Add(new PurchaseOrderLine(g));
        }
    }

    /// <summary>
    /// A purchase order transaction made of 36 fields in fixed slots, one of which is the line list
    /// in slot 30. Changing an existing order requires version 2.1 or later, as checked by
    /// RejectUpdate.
    /// </summary>
    internal sealed class PurchaseOrder: LineItemsTransaction
    {
        
        internal TextField TxnId;

        
        internal IntegerField TxnNumber;

        
        internal TextField TimeCreated;

        
        internal TextField TimeModified;

        
        internal TextField EditSequence;

        
        internal ListReferenceField Vendor;

        
        internal ListReferenceField ShipTo;

        
        internal TextField RefNumber;

        
        internal DateField TxnDate;

        
        internal DateField ExpectedDate;

        
        internal DateField DueDate;

        
        internal Address ShippingAddress;

        
        internal Address VendorAddress;

        
        internal ListReferenceField ShipMethod;

        
        internal DollarAmount TotalAmount;

        
        internal TextField Memo5;

        
        internal TextField VendorMessage;

        
        internal BoolField IsToBePrinted;

        
        internal ListReferenceField Terms;

        
        internal TextField Fob;

        
        internal ListReferenceField Class;

        
        internal PurchaseOrderLineList PurchaseOrderLines;

        
        internal TriStateField IsManuallyClosed;

        
        internal BoolField IsFullyReceived;

        
        internal BoolField IsToBeEmailed;

        
        internal BoolField IsTaxIncluded;

        
        internal TextField Other1;

        
        internal TextField Other2;

        
        internal ListReferenceField SalesTaxCode;

        
        internal ListReferenceField Currency;

        internal override string ElementName()
{
            string d = "PurchaseOrder";
            return d;
        }

        /// <summary>
        /// Returns -1, a value outside the Fields range 0–35; the group index below is the one that
        /// points at a real slot.
        /// </summary>
        internal override int GetLineItemIndex()
{
            int d = -1;
            return d;
        }

        /// <summary>
        /// 30 is the Fields slot that ClearFields gives PurchaseOrderLines.
        /// </summary>
        internal override int GetGroupIndex()
{
            int d = 30;
            return d;
        }

        /// <summary>
        /// Recreates every field with its default value and places each one in an explicit Fields
        /// slot. Slots 0 through 35 are each assigned exactly once, so the slot number, not the
        /// construction order, sets the order.
        /// </summary>
        protected internal override void ClearFields()
{
            Fields = new FieldBase[36];
            // FieldCount is set to the full size at the start, because the slots are filled by
            // index and not by counting.
            FieldCount = 36;
            TxnId = new TextField((object)this, "", "Id", "TxnID", 2, 0, 2);
            TxnNumber = new IntegerField((object)this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
            Vendor = new ListReferenceField(this, "", "Vendor", "VendorRef", 1, 1, 2);
            ShipTo = new ListReferenceField(this, "", "ShipTo", "ShipToEntityRef", 1, 1, 2);
            RefNumber = new TextField((object)this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
            TxnDate = new DateField((object)this, "", "TransactionDate", "TxnDate", 1, 1, 2);
            ExpectedDate = new DateField((object)this, "", "ExpectedDate", "ExpectedDate", 1, 1, 2);
            DueDate = new DateField((object)this, "", "DueDate", "DueDate", 1, 1, 2);
            // Both line and line-group element names are given, so the list covers plain lines and
            // group lines alike.
            PurchaseOrderLines = new PurchaseOrderLineList(this, "PurchaseOrderLine", "PurchaseOrderLineGroup", "PurchaseOrderLineRet", "PurchaseOrderLineGroupRet", 0, 0, 2);
            ShippingAddress = new Address((object)this, "", "ShippingAddress", "ShipAddress", 1, 1, 2);
            VendorAddress = new Address((object)this, "", "VendorAddress", "VendorAddress", 1, 1, 2);
            ShipMethod = new ListReferenceField(this, "", "ShipMethod", "ShipMethodRef", 1, 1, 2);
            TotalAmount = new DollarAmount((object)this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
            Memo5 = new TextField((object)this, "", "Memo", "Memo", 1, 1, 2, 4095);
            VendorMessage = new TextField((object)this, "", "VendorMessage", "VendorMsg", 1, 1, 2, 99);
            IsToBePrinted = new BoolField(this, true, "IsToBePrinted", "IsToBePrinted", 1, 1, 2);
            Terms = new ListReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
            TimeCreated = new TextField((object)this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
            TimeModified = new TextField((object)this, "", "TimeModified", "TimeModified", 2, 2, 0);
            EditSequence = new TextField((object)this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
            Fob = new TextField((object)this, "", "FOB", "FOB", 1, 1, 2, 13);
            Class = new ListReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
            // LineList, Total, Balance, CanadianExchangeRate, LinkedRef and ExchangeRate are not
            // declared in this class; these lines fill in members inherited from the base type.
            LineList = new RefItemList(this, "LinkedTxnList", "", "LinkedTxn", "", 2, 2, 0);
            Total = new DollarAmount((object)this, "", "Tax1Total", "Tax1Total", 1, 1, 2);
            Balance = new DollarAmount((object)this, "", "Tax2Total", "Tax2Total", 1, 1, 2);
            CanadianExchangeRate = new TextField((object)this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
            LinkedRef = new ListReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
            IsManuallyClosed = new TriStateField((object)this, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
            IsFullyReceived = new BoolField(this, false, "IsFullyReceived", "IsFullyReceived", 2, 2, 0);
            IsToBeEmailed = new BoolField(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
            IsTaxIncluded = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
            SalesTaxCode = new ListReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
            ExchangeRate = new FloatField((object)this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
            Other1 = new TextField((object)this, "", "Other1", "Other1", 1, 1, 2);
            Other2 = new TextField((object)this, "", "Other2", "Other2", 1, 1, 2);
            Currency = new ListReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
            // Total, Balance and CanadianExchangeRate get both a lower bound (CA2.0) and an upper
            // bound (CA3.0), so they apply only within that range of versions.
            Total.SetMinVersion("CA2.0");
            Balance.SetMinVersion("CA2.0");
            CanadianExchangeRate.SetMinVersion("CA2.0");
            LinkedRef.SetMinVersion("3.0");
            ExchangeRate.SetMinVersion("8.0");
            Other1.SetMinVersion("6.0");
            Other2.SetMinVersion("6.0");
            IsToBeEmailed.SetMinVersion("6.0");
            IsTaxIncluded.SetMinVersion("6.0");
            SalesTaxCode.SetMinVersion("6.0");
            ((FieldBase)Total).SetMaxVersion("CA3.0");
            ((FieldBase)Balance).SetMaxVersion("CA3.0");
            CanadianExchangeRate.SetMaxVersion("CA3.0");
            // Currency is read-only here, is limited to version 8.0 and later, and is locked like
            // the Currency field in PriceLevel.
            Currency.SetMinVersion("8.0");
            Currency.Lock();
            // Slot numbers decide the order; for example, Currency is created last but sits in
            // slot 20, between TotalAmount (19) and Memo5 (21).
            Fields[0] = TxnId;
            Fields[4] = TxnNumber;
            Fields[5] = Vendor;
            Fields[7] = ShipTo;
            Fields[10] = RefNumber;
            Fields[9] = TxnDate;
            Fields[15] = ExpectedDate;
            Fields[14] = DueDate;
            Fields[30] = PurchaseOrderLines;
            Fields[12] = ShippingAddress;
            Fields[11] = VendorAddress;
            Fields[16] = ShipMethod;
            Fields[19] = TotalAmount;
            Fields[20] = Currency;
            Fields[21] = Memo5;
            Fields[22] = VendorMessage;
            Fields[23] = IsToBePrinted;
            Fields[13] = Terms;
            Fields[1] = TimeCreated;
            Fields[2] = TimeModified;
            Fields[3] = EditSequence;
            Fields[17] = Fob;
            Fields[6] = Class;
            Fields[31] = LineList;
            Fields[32] = Total;
            Fields[33] = Balance;
            Fields[34] = CanadianExchangeRate;
            Fields[8] = LinkedRef;
            Fields[18] = IsManuallyClosed;
            Fields[24] = IsToBeEmailed;
            Fields[25] = IsTaxIncluded;
            Fields[26] = SalesTaxCode;
            Fields[27] = Other1;
            Fields[28] = Other2;
            Fields[29] = ExchangeRate;
            Fields[35] = IsFullyReceived;
        }

        /// <summary>
        /// d becomes the notifier only when it implements ISessionBridge, unlike PriceLevel, which
        /// tests for NodeBase. ClearFields then builds the fields.
        /// </summary>
        public PurchaseOrder(object d, object ab) : base(ab)
{
            bool ac = !(d is ISessionBridge);
            if (!ac)
            {
                Notifier = (ISessionBridge)d;
            }

            ClearFields();
        }

        public string GetTxnId()
{
            string d = TxnId.GetValue();
            return d;
        }

        public string IsDebugTrace()
{
            string d = Vendor.GetFullName();
            return d;
        }

        public string GetIncludeLinkedTxns()
{
            string d = Vendor.GetListId();
            return d;
        }

        public string BuildAcctSyncExport()
{
            string d = ShipTo.GetFullName();
            return d;
        }

        public string GetMessageSetId()
{
            string d = ShipTo.GetListId();
            return d;
        }

        public string AddRequestOpenTag()
{
            string d = RefNumber.GetValue();
            return d;
        }

        public string GetRequestMessage()
{
            string d = TxnDate.GetValue();
            return d;
        }

        public string IsInternationalCountry()
{
            string d = ExpectedDate.GetValue();
            return d;
        }

        public string HasQboeCredentials()
{
            string d = DueDate.GetValue();
            return d;
        }

        public string GetShippingAddress()
{
            string d = ShippingAddress.GetXmlString();
            return d;
        }

        public string GetConnectionMode()
{
            string d = VendorAddress.GetXmlString();
            return d;
        }

        public string GetShipMethodListId()
{
            string d = ShipMethod.GetFullName();
            return d;
        }

        public string GetShipMethodFullName()
{
            string d = ShipMethod.GetListId();
            return d;
        }

        public string GetTotalAmount()
{
            string d = TotalAmount.GetValue();
            return d;
        }

        public string GetMemo()
{
            string d = Memo5.GetValue();
            return d;
        }

        public string GetVendorMessage()
{
            string d = VendorMessage.GetValue();
            return d;
        }

        public bool GetIsToBePrinted()
{
            bool d = IsToBePrinted.GetValue();
            return d;
        }

        public string GetTermsListId()
{
            string d = Terms.GetFullName();
            return d;
        }

        public string GetTermsFullName()
{
            string d = Terms.GetListId();
            return d;
        }

        /// <summary>
        /// Returns the tri-state value of IsManuallyClosed as an integer; SetManuallyClosedState
        /// writes it back.
        /// </summary>
        public int GetManuallyClosedState()
{
            int d = IsManuallyClosed.GetCategoryLevel();
            return d;
        }

        /// <summary>
        /// Returns the live ConnectionList from the line field in slot 30, so callers that change
        /// it change the order's lines.
        /// </summary>
        public override ConnectionList GetLineItems()
{
            ConnectionList d = PurchaseOrderLines.GetItems();
            return d;
        }

        /// <summary>
        /// Linked transactions come from LineList, which sits in slot 31.
        /// </summary>
        public ConnectionList GetLinkedTxns()
{
            ConnectionList d = LineList.GetItems();
            return d;
        }

        public bool GetIsFullyReceived()
{
            bool d = IsFullyReceived.GetValue();
            return d;
        }

        public string GetOther1()
{
            string d = Other1.GetValue();
            return d;
        }

        public string GetOther2()
{
            string d = Other2.GetValue();
            return d;
        }

        public void SetVendorListId(string d)
{
            Vendor.SetFullName(d);
        }

        public void SetVendorFullName(string d)
{
            Vendor.SetListId(d);
        }

        public void SetShipToListId(string d)
{
            ShipTo.SetFullName(d);
        }

        public void SetShipToFullName(string d)
{
            ShipTo.SetListId(d);
        }

        public void SetStatusText(string d)
{
            RefNumber.SetValue3(d);
        }

        public void IsVersionAtLeast(string d)
{
            TxnDate.SetValue3(d);
        }

        public void GetCustomField(string d)
{
            ExpectedDate.SetValue3(d);
        }

        public void LoadCertificateFile(string d)
{
            DueDate.SetValue3(d);
        }

        public void SetShippingAddress(string d)
{
            ShippingAddress.SetXmlFragment(d);
        }

        public void GetRequest(string d)
{
            VendorAddress.SetXmlFragment(d);
        }

        public void BuildGetRequest(string d)
{
            ShipMethod.SetFullName(d);
        }

        public void SetShipMethodFullName(string d)
{
            ShipMethod.SetListId(d);
        }

        public void ParseDataExt(string d)
{
            Memo5.SetValue3(d);
        }

        public void SetVendorMessage(string d)
{
            VendorMessage.SetValue3(d);
        }

        public void SetIsToBePrinted(bool d)
{
            IsToBePrinted.SetValueRaw(d);
        }

        public void SetTermsListId(string d)
{
            Terms.SetFullName(d);
        }

        public void SetTermsFullName(string d)
{
            Terms.SetListId(d);
        }

        /// <summary>
        /// Sets the tri-state closed flag of the whole order. A single line has its own flag, set
        /// through PurchaseOrderLine.SetManuallyClosed.
        /// </summary>
        public void SetManuallyClosedState(int d)
{
            IsManuallyClosed.SetState(d);
        }

        /// <summary>
        /// Other1 and Other2 are written through AssignValue, while most other text fields here use
        /// SetValue3. Both fields are limited to version 6.0 and later.
        /// </summary>
        public void SetOther1(string d)
{
            Other1.AssignValue(d);
        }

        public void SetOther2(string d)
{
            Other2.AssignValue(d);
        }

        /// <summary>
        /// Guard run before a modify request. It throws code 752 with an explicit message when the
        /// current version is not newer than 2.1 by IsCurrentVersionNewer's rule.
        /// </summary>
        protected internal override void RejectUpdate()
{
            // The record is cast to QbConnection to reach the current-version check.
            bool d = ((QbConnection)this).IsCurrentVersionNewer("2.1");
            if (!d)
            {
                throw new QuickBooksException(752, "QBXMLVersion must be 2.1 or higher to modify Purchase Orders.");
            }
        }
    }

    /// <summary>
    /// A purchase order line that adds three fields to ServiceLine: a tri-state closed flag, a part
    /// number and a received quantity.
    /// </summary>
    internal sealed class PurchaseOrderLine: ServiceLine
    {
        
        private TriStateField manuallyClosedField;

        
        private TextField partNumberField;

        
        private FloatField receivedQuantityField;

        public PurchaseOrderLine()
{
            this.Initialize("PurchaseOrderLine", 1, 1, 2);
        }

        /// <summary>
        /// Loads the line from g and also keeps g in fallbackValue, which the parameterless
        /// constructor leaves unset.
        /// </summary>
        public PurchaseOrderLine(string g)
{
            this.Initialize("PurchaseOrderLine", 1, 1, 2);
            SetValue(g);
            this.fallbackValue = g;
        }

        /// <summary>
        /// Rebuilds the full child list: 19 entries, of which 16 come from the base type and 3 are
        /// new.
        /// </summary>
        protected internal override void OnInitialized()
{
            // The base fields, such as nameField, ItemRef and Rate, must exist before the list
            // below refers to them, so the base call comes first.
            base.OnInitialized();
            manuallyClosedField = new TriStateField((object)null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
            partNumberField = new TextField((object)null, "", "PartNumber", "ManufacturerPartNumber", 1, 1, 2);
            receivedQuantityField = new FloatField((object)null, "", "ReceivedQuantity", "ReceivedQuantity", 2, 2, 0);
            // The part number field only applies from version 7.0 on.
            partNumberField.SetMinVersion("7.0");
            // Replaces any children the base registered. The order below puts partNumberField
            // after refField and puts receivedQuantityField and manuallyClosedField after
            // SalesTaxCodeRef.
            ChildCount = 0;
            Children = new FieldBase[19];
            Children[ChildCount++] = nameField;
            Children[ChildCount++] = ItemRef;
            Children[ChildCount++] = refField;
            Children[ChildCount++] = partNumberField;
            Children[ChildCount++] = Description;
            Children[ChildCount++] = memoField;
            Children[ChildCount++] = typeField;
            Children[ChildCount++] = OverrideUomSetRef;
            Children[ChildCount++] = Rate;
            Children[ChildCount++] = ClassRef;
            Children[ChildCount++] = Amount;
            Children[ChildCount++] = CustomerRef;
            Children[ChildCount++] = ServiceDate;
            Children[ChildCount++] = SalesTaxCodeRef;
            Children[ChildCount++] = receivedQuantityField;
            Children[ChildCount++] = manuallyClosedField;
            Children[ChildCount++] = OverrideItemAccountRef;
            Children[ChildCount++] = CustomField1;
            Children[ChildCount++] = CustomField2;
        }

        public string Flag()
{
            string g = partNumberField.GetValue();
            return g;
        }

        public int GetManuallyClosed()
{
            int g = manuallyClosedField.GetCategoryLevel();
            return g;
        }

        public string GetReceivedQuantity()
{
            string g = receivedQuantityField.IsLocked();
            return g;
        }

        /// <summary>
        /// CheckNotGroupLine runs before the write, so the part number is set only after that check
        /// passes.
        /// </summary>
        public void SetExcludeMode(string g)
{
            this.CheckNotGroupLine();
            partNumberField.AssignValue(g);
        }

        /// <summary>
        /// The per-line closed flag is written only after CheckNotGroupLine; the value is stored
        /// through SetState on the tri-state field.
        /// </summary>
        public void SetManuallyClosed(int g)
{
            this.CheckNotGroupLine();
            manuallyClosedField.SetState(g);
        }
    }
}
