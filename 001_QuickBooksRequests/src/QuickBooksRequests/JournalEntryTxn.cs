//------------------------------------------------------------------------
// This is internal to the QuickBooks data provider.

using System;
using System.Data;
using System.Windows.Forms;
using System.Data.CData.QuickBooks;

namespace QuickBooksRequests
{
    /// <summary>
    /// Purchase-side details: cost, description, date, preferred vendor and three account
    /// references. Each is a field object created in the constructor, and the methods forward to
    /// one field each.
    /// </summary>
    internal sealed class PurchaseInfo : ICloneable
    {
        /// <summary>
        /// MemberwiseClone copies the field references, so the clone and the original share the
        /// same field objects, and a value set through one is seen through the other.
        /// </summary>
        public object Clone()
        {
            object o;
            o = this.MemberwiseClone();
            return o;
        }

        /// <summary>
        /// The null initializers are replaced as soon as the constructor runs. Each field is
        /// created with this object as parent and "N/A" as its second name.
        /// </summary>
        internal DollarAmount PurchaseCost = null;
        internal TextField PurchaseDescription = null;
        internal DateField PurchaseDate = null;
        internal ListReferenceField PreferredVendor = null;
        internal ListReferenceField ExpenseAccount = null;
        internal ListReferenceField CogsAccount = null;
        internal ListReferenceField AssetAccount = null;


        public PurchaseInfo()
        {
            PurchaseDate = new DateField(this, "", "PurchaseDate", "N/A", 0, 0, 2);
            PurchaseCost = new DollarAmount(this, "", "PurchaseCost", "N/A", 0, 0, 2);
            PurchaseDescription = new TextField(this, "", "PurchaseDescription", "N/A", 0, 0, 2);
            PreferredVendor = new ListReferenceField(this, "", "PurchasePreferredVendor", "N/A", 0, 0, 2);
            // Only ExpenseAccount passes 2 as the sixth argument; the other six fields pass 0.
            ExpenseAccount = new ListReferenceField(this, "", "PurchaseExpenseAccount", "N/A", 0, 2, 2);
            CogsAccount = new ListReferenceField(this, "", "PurchaseCOGSAccount", "N/A", 0, 0, 2);
            AssetAccount = new ListReferenceField(this, "", "PurchaseAssetAccount", "N/A", 0, 0, 2);

        }

        public string GetPurchaseCost()
        {
            string s;
            s = PurchaseCost.GetValue();
            return s;
        }

        public string GetPurchaseDate()
	    {
		    string s;
		    s = PurchaseDate.GetValue();
		    return s;
	    }

	    public string GetPurchaseDescription()
	    {
		    string s;
		    s = PurchaseDescription.GetValue();
		    return s;
	    }

	    /// <summary>
	    /// Each Id getter returns the reference's list id and each Name getter its full name. The
	    /// two parts of a reference are read separately.
	    /// </summary>
	    public string GetAssetAccountId()
	    {
		    string s;
		    s = AssetAccount.GetListId();
		    return s;
	    }

	    public string GetAssetAccountName()
	    {
		    string s;
		    s = AssetAccount.GetFullName();
		    return s;
	    }

	    public string GetCogsAccountId()
	    {
		    string s;
		    s = CogsAccount.GetListId();
		    return s;
	    }

	    public string GetCogsAccountName()
	    {
		    string s;
		    s = CogsAccount.GetFullName();
		    return s;
	    }

	    public string GetExpenseAccountId()
	    {
		    string s;
		    s = ExpenseAccount.GetListId();
		    return s;
	    }

	    public string GetExpenseAccountName()
	    {
		    string s;
		    s = ExpenseAccount.GetFullName();
		    return s;
	    }

	    public string GetPreferredVendorId()
	    {
		    string s;
		    s = PreferredVendor.GetListId();
		    return s;
	    }

	    public string GetPreferredVendorName()
	    {
		    string s;
		    s = PreferredVendor.GetFullName();
		    return s;
	    }

	    /// <summary>
	    /// Each setter changes one part of a reference, list id or full name, and leaves the other
	    /// part as it was.
	    /// </summary>
	    public void SetAssetAccountId(string value)
	    {
		    AssetAccount.SetListId(value);
	    }

	    public void SetAssetAccountName(string value)
	    {
		    AssetAccount.SetFullName(value);
	    }

	    public void SetCogsAccountId(string value)
	    {
		    CogsAccount.SetListId(value);
	    }

	    public void SetCogsAccountName(string value)
	    {
		    CogsAccount.SetFullName(value);
	    }

	    public void SetExpenseAccountId(string value)
	    {
		    ExpenseAccount.SetListId(value);
	    }

	    public void SetExpenseAccountName(string value)
	    {
		    ExpenseAccount.SetFullName(value);
	    }

	    public void SetPreferredVendorId(string value)
	    {
		    PreferredVendor.SetListId(value);
	    }

	    public void SetPreferredVendorName(string value)
	    {
		    PreferredVendor.SetFullName(value);
	    }

	    public void SetPurchaseDescription(string value)
	    {
		    PurchaseDescription.SetValue(value);
	    }

	    public void SetPurchaseDate(string value)
	    {
		    PurchaseDate.SetValue(value);
	    }

	    public void SetPurchaseCost(string value)
	    {
		    PurchaseCost.SetValue(value);
	    }

	    /// <summary>
	    /// These four return GetValueSafe of the reference instead of its id or name.
	    /// </summary>
	    public string GetAssetAccountText()
	    {
		    string s;
		    s = AssetAccount.GetValueSafe();
		    return s;
	    }

	    public string GetCogsAccountText()
	    {
		    string s;
		    s = CogsAccount.GetValueSafe();
		    return s;
	    }

	    public string GetExpenseAccountText()
	    {
		    string s;
		    s = ExpenseAccount.GetValueSafe();
		    return s;
	    }

	    public string GetPreferredVendorText()
	    {
		    string s;
		    s = PreferredVendor.GetValueSafe();
		    return s;
	    }
    }

    /// <summary>
    /// Item receipt transaction with element name "ItemReceipt". ClearFields lays out a
    /// nineteen-slot field table and records where the expense lines and item lines sit, which
    /// GetGroupIndex and GetLineItemIndex then report.
    /// </summary>
    internal sealed class ItemReceiptTxn : VendorTransaction
    {
        private TextField linkToTxnId;
        /// <summary>
        /// Both indexes stay -1 until ClearFields runs. The constructor calls it, so after
        /// construction lineItemIndex is 18 and groupIndex is 16.
        /// </summary>
        private int lineItemIndex = -1;
        private int groupIndex = -1;
        internal override string ElementName()
        {
            string s;
            s = "ItemReceipt";
            return s;
        }

        internal override int GetLineItemIndex()
        {
            int s;
            s = lineItemIndex;
            return s;
        }

        internal override int GetGroupIndex()
        {
            int s;
            s = groupIndex;
            return s;
        }

        public ItemReceiptTxn(object parent, object r) : base(r)
        {
            // Notifier is assigned only when parent implements IServerBase; otherwise it is left
            // unchanged.
            if (parent is IServerBase)
            {
                Notifier = (IServerBase)parent;
            }
            ClearFields();
        }

        protected internal override void ClearFields()
        {
            // The base clears first. The assignments after it set amountDue, transactionDate,
            // linkToTxnId and LineList, so these are the instances placed in Fields.
            base.ClearFields();
            amountDue = new DollarAmount(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
            transactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
            linkToTxnId = new TextField(this, "", "LinkToTxnID", "LinkToTxnID", 1, 2, 2);
            LineList = new RefItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
            FieldCount = 0;
            Fields = new FieldBase[19];
            Fields[FieldCount++] = txnId;
            Fields[FieldCount++] = timeCreated;
            Fields[FieldCount++] = timeModified;
            Fields[FieldCount++] = editSequence;
            Fields[FieldCount++] = transactionNumber;
            Fields[FieldCount++] = vendorRef;
            Fields[FieldCount++] = apAccountRef;
            Fields[FieldCount++] = transactionDate;
            Fields[FieldCount++] = amountDue;
            Fields[FieldCount++] = currencyRef;
            Fields[FieldCount++] = refNumber;
            Fields[FieldCount++] = memo;
            Fields[FieldCount++] = isTaxIncluded;
            Fields[FieldCount++] = linkToTxnId;
            Fields[FieldCount++] = LineList;
            Fields[FieldCount++] = clearExpenseLines;
            Fields[FieldCount++] = expenseLines;
            // expenseLines lands at index 16, so groupIndex becomes 16. After clearItemLines and
            // itemLines, lineItemIndex is 18 and FieldCount is 19, filling the array. Inserting or
            // moving an entry shifts both indexes.
            groupIndex = FieldCount - 1;
            Fields[FieldCount++] = clearItemLines;
            Fields[FieldCount++] = itemLines;
            lineItemIndex = FieldCount - 1;
            // isTaxIncluded gets the minimum version "UK8.0".
            isTaxIncluded.SetMinVersion("UK8.0");
            return;
        }

        public void SetLinkToTxnId(string x)
        {
            linkToTxnId.AssignValue(x);
        }

        /// <summary>
        /// Returns the items of LineList, the LinkedTxn list.
        /// </summary>
        public ConnectionList GetRootElementName()
        {
            ConnectionList s;
            s = LineList.GetItems();
            return s;
        }

        /// <summary>
        /// Empty override: no version check runs here, unlike JournalEntryTxn.RejectUpdate.
        /// </summary>
        protected internal override void RejectUpdate()
        {
        }
    }

    /// <summary>
    /// Journal line group registered under the JournalCreditLine and JournalDebitLine names. Each
    /// entry is a JournalEntryLine, whose constructor sets debit or credit from the entry's data.
    /// </summary>
    internal sealed class JournalEntryLines : LineGroup
    {
        internal JournalEntryLines(object parent, int i, int j, int k) : base(parent, "", "", "JournalCreditLine", "JournalDebitLine", i, j, k)
        {
        }

        public override void AddEntry(string data)
        {
            Items.Add(new JournalEntryLine(data));
        }

        /// <summary>
        /// Returns the Items collection held by the group.
        /// </summary>
        public ConnectionList IsLocked()
        {
            ConnectionList s;
            s = Items;
            return s;
        }
    }

    /// <summary>
    /// Journal entry transaction. ClearFields fills a thirteen-slot Fields table by explicit index.
    /// Journal lines are read in OnDocumentParsed. RejectUpdate refuses modification unless the
    /// version check passes.
    /// </summary>
    internal sealed class JournalEntryTxn : TransactionBase
    {
        internal TextField TxnId;
        internal IntegerField TransactionNumber;
        internal TextField TimeCreated;
        internal TextField TimeModified;
        internal TextField EditSequence;
        internal DateField TransactionDate;
        internal TextField RefNumber;
        internal JournalEntryLines JournalLines;
        internal TriStateField IsAdjustment;
        internal BoolField IsAmountsEnteredInHomeCurrency;
        internal BoolField IsHomeCurrencyAdjustment;
        internal ListReferenceField Currency;
        internal override string ElementName()
        {
            string s;
            s = "JournalEntry";
            return s;
        }

        /// <summary>
        /// This and GetGroupIndex return -1, because no line list is placed in a Fields slot for
        /// the base to index. Lines live in JournalLines at slot 12.
        /// </summary>
        internal override int GetLineItemIndex()
        {
            const int i = -1;
            return i;
        }

        internal override int GetGroupIndex()
        {
            const int i = -1;
            return i;
        }

        protected internal override void ClearFields()
        {
            // FieldCount is set to 13 up front, and the assignments below fill every slot 0..12
            // out of order, for example 5 TransactionDate and 6 RefNumber. Any change must still
            // fill all thirteen slots.
            Fields = new FieldBase[13];
            FieldCount = 13;
            TxnId = new TextField(this, "", "Id", "TxnID", 2, 0, 0);
            EditSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 0);
            this.TransactionNumber = new IntegerField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
            RefNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
            TransactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 3, 2, 2);
            TimeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
            TimeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
            JournalLines = new JournalEntryLines(this, 0, 1, 2);
            IsAdjustment = new TriStateField(this, 0, "Adjustment", "IsAdjustment", 1, 1, 2);
            IsHomeCurrencyAdjustment = new BoolField(this, false, "IsHomeCurrencyAdjustment", "IsHomeCurrencyAdjustment", 1, 2, 2);
            IsAmountsEnteredInHomeCurrency = new BoolField(this, false, "IsAmountsEnteredInHomeCurrency", "IsAmountsEnteredInHomeCurrency", 1, 1, 2);
            // ExchangeRate is not declared in this class, so this assigns the inherited member.
            ExchangeRate = new FloatField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
            Currency = new ListReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
            // The three currency fields and IsHomeCurrencyAdjustment require version 8.0, and
            // IsAdjustment requires 3.0.
            IsHomeCurrencyAdjustment.SetMinVersion("8.0");
            IsAmountsEnteredInHomeCurrency.SetMinVersion("8.0");
            ExchangeRate.SetMinVersion("8.0");
            Currency.SetMinVersion("8.0");
            IsAdjustment.SetMinVersion("3.0");
            Fields[0] = TxnId;
            Fields[1] = TimeCreated;
            Fields[2] = TimeModified;
            Fields[3] = EditSequence;
            Fields[4] = this.TransactionNumber;
            Fields[6] = RefNumber;
            Fields[5] = TransactionDate;
            Fields[7] = IsAdjustment;
            Fields[12] = JournalLines;
            Fields[10] = Currency;
            Fields[11] = ExchangeRate;
            Fields[9] = IsAmountsEnteredInHomeCurrency;
            Fields[8] = IsHomeCurrencyAdjustment;
        }

        public JournalEntryTxn(object parent, object r) : base(r)
        {
            // Notifier is assigned only when parent implements IItemBase. ClearFields then builds
            // the field table.
            if (parent is IItemBase)
            {
                Notifier = (IItemBase)parent;
            }
            ClearFields();
        }

        /// <summary>
        /// GetIncludeLinkedTxns returns TxnId. GetIncludeLineItems returns RefNumber, IsDebugTrace
        /// TransactionDate, HasQboeCredentials the IsAdjustment level, and ModRequestCloseTag the
        /// journal line collection.
        /// </summary>
        public string GetIncludeLinkedTxns()
	    {
		    string s;
		    s = TxnId.GetValue();
		    return s;
	    }

	    public string GetIncludeLineItems()
	    {
		    string s;
		    s = RefNumber.GetValue();
		    return s;
	    }

	    public string IsDebugTrace()
	    {
		    string s;
		    s = TransactionDate.GetValue();
		    return s;
	    }

	    public int HasQboeCredentials()
	    {
		    int i;
		    i = IsAdjustment.GetCategoryLevel();
		    return i;
	    }

	    public ConnectionList ModRequestCloseTag()
	    {
		    ConnectionList s;
		    s = JournalLines.IsLocked();
		    return s;
	    }

	    public void SetIsAdjustment(int value)
	    {
		    IsAdjustment.SetState(value);
	    }

	    public void SetTransactionDate(string value)
	    {
		    TransactionDate.AssignValue(value);
	    }

	    public void SetRefNumber(string value)
	    {
		    RefNumber.AssignValue(value);
	    }

	    /// <summary>
	    /// Journal lines are read from the same parsed codec once the document has been parsed.
	    /// </summary>
	    protected internal override void OnDocumentParsed(XmlTextCodec r)
	    {
		    JournalLines.ReadItems(r);
	    }

	    protected internal override int ResolveSpecialField(int j, int k)
	    {
		    int i;
		    // Only j equal to 5 is handled. It yields 1 when IsCurrentVersionNewer("2.0") is true
		    // and 0 otherwise; any other j throws QuickBooksException 904.
		    switch (j)
		    {
		    case 5:
			    i = (((QbConnection)this).IsCurrentVersionNewer("2.0") == true ? 1 : 0);
			    break;
		    default:
			    throw new QuickBooksException(904, "Internal error: Unknown usage for field " + j);
		    }
		    return i;
	    }

	    protected internal override void RejectUpdate()
	    {
		    // Throws QuickBooksException 752 whenever IsCurrentVersionNewer("6.0") returns false,
		    // so no modify proceeds in that case.
		    if (((QbConnection)this).IsCurrentVersionNewer("6.0") == false)
		    {
			    throw new QuickBooksException(752, "QBXMLVersion must be 6.0 or higher to modify Journal Entry transactions.");
		    }
	    }
    }

    /// <summary>
    /// One debit or credit line of a journal entry. JournalLineType decides the open and close
    /// element names, while the Mod tags are fixed.
    /// </summary>
    internal sealed class JournalEntryLine : AddModField, ICloneable
	{
		internal TextField Memo;
		internal EnumField BillableStatus;
		internal EnumField JournalLineType;
		internal ListReferenceField Account;
		internal ListReferenceField Entity;
		internal ListReferenceField Class;
		internal DollarAmount Amount;
		internal ListReferenceField TaxItem;
		
		public JournalEntryLine() : base()
		{
			this.Initialize("Earnings", 1, 1, 2);
		}
		
		public JournalEntryLine(string data) : this()
		{
			// The type is set after SetValue, so it replaces any JournalLineType that parsing
			// produced. Data containing "<JournalCreditLine" anywhere, such as
			// "<JournalCreditLineRet>", gives 1; everything else gives 0.
			SetValue(data);
			if (data.IndexOf("<JournalCreditLine") >= 0)
			{
				SetJournalLineType(1);
			}
			else
			{
				SetJournalLineType(0);
			}
		}
		
		public object Clone()
		{
			object o;
			o = this.MemberwiseClone();
			return o;
		}
		
		protected internal override void OnInitialized()
		{
			// Unlike LinkedTxn, this override does not call base.OnInitialized; it creates
			// nameField itself.
			nameField = new TextField(null, "", "LineId", "TxnLineID", 2, 0, 0);
			this.JournalLineType = new EnumField(null, 0, "JournalLineType", "JournalLineType", 2, 1, 1, 2);
			Account = new ListReferenceField(null, "", "Account", "AccountRef", 0, 1, 2);
			Amount = new DollarAmount(null, "", "Amount", "Amount", 0, 1, 2);
			Memo = new TextField(null, "", "Memo", "Memo", 1, 1, 2);
			Entity = new ListReferenceField(null, "", "Entity", "EntityRef", 1, 1, 2);
			Class = new ListReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
			BillableStatus = new EnumField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			TaxItem = new ListReferenceField(null, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);
			TaxItem.SetMinVersion("6.0");
			BillableStatus.SetMinVersion("3.0");
			// BillableStatus options run from 1 to 3. JournalLineType maps Debit to 0 and Credit
			// to 1.
			BillableStatus.SetForceOutput(false);
			BillableStatus.SetOption("Billable", 1);
			BillableStatus.SetOption("NotBillable", 2);
			BillableStatus.SetOption("HasBeenBilled", 3);
			this.JournalLineType.SetOption("Debit", 0);
			this.JournalLineType.SetOption("Credit", 1);
			// Nine post-incremented assignments fill the nine-slot array exactly.
			ChildCount = 0;
			this.Children = new FieldBase[9];
			this.Children[ChildCount++] = nameField;
			this.Children[ChildCount++] = this.JournalLineType;
			this.Children[ChildCount++] = Account;
			this.Children[ChildCount++] = Amount;
			this.Children[ChildCount++] = Memo;
			this.Children[ChildCount++] = Entity;
			this.Children[ChildCount++] = Class;
			this.Children[ChildCount++] = TaxItem;
			this.Children[ChildCount++] = BillableStatus;
		}
		
		public override string OpenTag()
		{
			string s;
			s = "<" + GetElementPrefix() + ">";
			return s;
		}
		
		public override string CloseTag()
		{
			string s;
			s = "</" + GetElementPrefix() + ">";
			return s;
		}
		
		/// <summary>
		/// Both Mod tags are fixed to JournalLineMod whatever the line type, while OpenTag and
		/// CloseTag follow GetElementPrefix.
		/// </summary>
		public override string ModOpenTag()
		{
			string s;
			s = "<JournalLineMod>";
			return s;
		}
		
		public override string ModCloseTag()
		{
			string s;
			s = "</JournalLineMod>";
			return s;
		}
		
		public override string GetElementPrefix()
		{
			string s;
			// When the text of JournalLineType is the option name Credit, this gives
			// "JournalCreditLine", which matches a name JournalEntryLines passes to its base.
			s = "Journal" + this.JournalLineType.GetValueSafe() + "Line";
			return s;
		}
		
		/// <summary>
		/// The getters map as follows: IsLocked Account name, GetAccountId Account id,
		/// GetCategoryLevel Amount, GetValueOrBuild Memo, GetRequirement Entity name,
		/// ParentHasUpdate Entity id, Lock Class name, ParentOrDefault Class id, IsReady
		/// BillableStatus as int, GetFlags TaxItem id, MarkReady TaxItem name, Flag JournalLineType
		/// as int.
		/// </summary>
		public string IsLocked()
		{
			string s;
			s = Account.GetFullName();
			return s;
		}
		
		public string GetAccountId()
		{
			string s;
			s = Account.GetListId();
			return s;
		}
		
		public string GetCategoryLevel()
		{
			string s;
			s = Amount.GetValue();
			return s;
		}
		
		public string GetValueOrBuild()
		{
			string s;
			s = Memo.GetValue();
			return s;
		}
		
		public string GetRequirement()
		{
			string s;
			s = Entity.GetFullName();
			return s;
		}
		
		public string ParentHasUpdate()
		{
			string s;
			s = Entity.GetListId();
			return s;
		}
		
		public string Lock()
		{
			string s;
			s = Class.GetFullName();
			return s;
		}
		
		public string ParentOrDefault()
		{
			string s;
			s = Class.GetListId();
			return s;
		}
		
		public int IsReady()
		{
			int i;
			i = BillableStatus.GetIntValue();
			return i;
		}
		
		public string GetFlags()
		{
			string s;
			s = TaxItem.GetListId();
			return s;
		}
		
		public string MarkReady()
		{
			string s;
			s = TaxItem.GetFullName();
			return s;
		}
		
		public int Flag()
		{
			int i;
			i = this.JournalLineType.GetIntValue();
			return i;
		}
		
		public void SetAccountName(string value)
		{
			Account.SetFullName(value);
		}
		
		/// <summary>
		/// Sets the Account list id. Likewise, SetMinVersion below sets the Class full name,
		/// SetAltVersion the TaxItem list id and SetExcludeMode the TaxItem full name.
		/// </summary>
		public void SetElementName(string value)
		{
			Account.SetListId(value);
		}
		
		public void SetAmount(string value)
		{
			// Amount goes through SetAmount and Memo through AssignValue, not SetValue.
			Amount.SetAmount(value);
		}
		
		public void SetMemo(string value)
		{
			Memo.AssignValue(value);
		}
		
		public void SetEntityName(string value)
		{
			Entity.SetFullName(value);
		}
		
		public void SetEntityId(string value)
		{
			Entity.SetListId(value);
		}
		
		public void SetMinVersion(string value)
		{
			Class.SetFullName(value);
		}
		
		public void SetClassId(string value)
		{
			Class.SetListId(value);
		}
		
		public void SetBillableStatus(int value)
		{
			BillableStatus.SetIntValue(value);
		}
		
		public void SetAltVersion(string value)
		{
			TaxItem.SetListId(value);
		}
		
		public void SetExcludeMode(string value)
		{
			TaxItem.SetFullName(value);
		}
		
		/// <summary>
		/// Changing the type changes GetElementPrefix, and so the tags from OpenTag and CloseTag.
		/// The options map 0 to Debit and 1 to Credit.
		/// </summary>
		public void SetJournalLineType(int value)
		{
			this.JournalLineType.SetIntValue(value);
		}
	}
}
