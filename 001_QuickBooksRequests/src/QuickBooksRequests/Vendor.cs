/*
 * Holds the field objects and record classes that carry time-tracking entries, statement charges
 * and vendors, which are rendered as XML elements. DollarAmount keeps an amount as text, can check
 * it and pad it to two decimal places, and counts as set only once its value differs from the
 * value it was built with. Each record class creates all its field objects in ClearFields, sets
 * their version limits and locks, and stores them in the Fields array in a fixed order. The base
 * class walks that order and calls back into ResolveSpecialField by array index. Constructors call
 * ClearFields, so every accessor can rely on the fields existing. Vendor also answers named
 * property requests for its list fields through GetContextValue.
 */
using System;
using System.Data;
namespace QuickBooksRequests {
    /// <summary>
    /// Stores an amount as a string. Value is the current text and OriginalValue is the text from
    /// construction; HasValue compares the two, so the field counts as set only after Value
    /// changes.
    /// </summary>
    internal class DollarAmount : FieldBase {
    
        /// <summary>
        /// The parameterless constructor leaves Value and OriginalValue null, so HasValue's
        /// Value.Equals call on such an instance would throw NullReferenceException.
        /// </summary>
        protected internal string Value; protected internal string OriginalValue;		internal DollarAmount() : base() {
        }

        internal DollarAmount(object owner, string value, string elementName, string attributeName, int att, int req, int proOp) : base(owner, elementName, attributeName, att, req, proOp) {
            // Both are set to the same text, so a new field reports no change until a setter
            // writes a different value.
            Value = value; OriginalValue = value;
        }
        /// <summary>
        /// Stores the string exactly as given, with none of SetAmount's checks or padding. For
        /// example "7.5" stays "7.5".
        /// </summary>
        internal void SetValue2(string value) {
            SetValue(value);
        }
        /// <summary>
        /// Checks the text as an optional leading minus, digits, at most one dot and an optional
        /// trailing percent sign, then pads the fraction to two places. Traces: "12" gives "12.00",
        /// "12." gives "12.00", "12.5" gives "12.50", "1.5%" gives "1.50%", and "-3.456" stays as
        /// it is because nothing is rounded or cut.
        /// </summary>
        internal void SetAmount(string value) {
            SetSkipped(true);
            // Value is cleared before any check. Null or empty input therefore leaves an empty
            // amount, and an input that throws also leaves Value as "" rather than the old amount.
            Value = "";
            char ch;
			int digitStart; int i; bool gfPercent;
            if (value == null||value.Length == 0) {
                return;
            }
            digitStart = -1;
  gfPercent = false;
            // Starting at index 1 when the first character is '-' lets a minus appear only in the
            // first position. A '-' anywhere else reaches the error branch.
            for(i=(value[0]=='-')?1:0; i<value.Length; i++) {
                ch = value[i];
                if (ch == '.') {
                    // digitStart holds the index of the one dot allowed. A second dot throws code
                    // 106, so "1.2.3" is rejected.
                    if (digitStart != -1) {
                        throw new QuickBooksException(106, "Failure to parse " + value + " as dollar amount.");
                    }
                    digitStart = i;
                } else if (ch >= '0'&&ch <= '9') {
                } else if (ch == '%'&&i == value.Length-1) {
                    gfPercent = true;
                } else {
                    // Every other character throws with code 106, including spaces, commas,
                    // currency signs and '+'.
                    throw new QuickBooksException(106, "Failure to parse " + value + " as dollar amount.");
                }
            }
            SetSkipped(true);
            Value = value;
              // The percent sign is removed first so the length checks below measure only the
              // numeric part. digitStart is still correct because the dot comes before the '%'.
              if (gfPercent) {
                  Value = Value.Substring(0, Value.Length -1);
               }
             // Padding depends on where the dot sits compared with the end: no dot appends ".00",
             // a final dot appends "00", and one fractional digit appends "0". With "12.5",
             // digitStart is 2 and the length is 4, which is Length-2, so "0" is added.
             if (digitStart == -1) {
                Value+=".00";
             } else if (digitStart == Value.Length-1) {
                Value+="00";
            } else if (digitStart == Value.Length-2) {
                Value+="0";
            }
            // The percent sign is added back after padding, so "15%" becomes "15.00%".
            if (gfPercent) {
               Value+="%";
            }
        }
        internal override void SetValue(string s) {
            Value = s;
        }
        internal override string GetValueSafe() {
            string s;
            s = Value;
            return s;
        }
        internal string GetValue() {
            string local;
            local = Value;
            return local;
        }
        /// <summary>
        /// This is true whenever the current text differs from the constructor text. Writing the
        /// original text back makes the field read as unchanged again.
        /// </summary>
        internal override bool HasValue() {
            bool s;
            s = !Value.Equals(OriginalValue);
            return s;
        }
        /// <summary>
        /// Puts the value, unescaped, between an opening and a closing tag that both come from
        /// ResolveElementName. For example, a name of Amount and a value of 12.50 give
        /// &lt;Amount&gt;12.50&lt;/Amount&gt;.
        /// </summary>
        internal override string BuildXml() {
            string s;
            s = @"<" + ResolveElementName() + ">" + GetValueSafe() + @"</" + ResolveElementName() + ">";
            return s;
        }
    }
    /// <summary>
    /// A dollar amount whose change counts only while its parent reports credentials through
    /// HasQboeCredentials.
    /// </summary>
    internal sealed class ConditionalDollarAmount : DollarAmount {
    
        internal ConditionalDollarAmount(object owner, string value, string elementName, string attributeName, int att, int req, int proOp) : base(owner, value, elementName, attributeName, att, req, proOp) {
        }
        internal override bool HasValue() {
            bool localchanged;
            // With no credentials the field reads as unchanged whatever Value holds. With
            // credentials, the normal comparison with OriginalValue decides.
            if(GetParent().HasQboeCredentials()) {
                localchanged = base.HasValue();
            } else {
              localchanged = false;
            }
            return localchanged;
        }
    }
    /// <summary>
    /// Record for one time-tracking transaction. Its fields are created in ClearFields and exposed
    /// through paired setters and getters that each touch a single field.
    /// </summary>
    internal sealed class TimeTrackingEntry : TransactionBase {
    
		/// <summary>
		/// Each of these members is the same object stored in the Fields array, so a value written
		/// through a member is seen wherever the array is used.
		/// </summary>
		internal TextField TxnId; internal TextField TimeCreated; internal TextField TimeModified; internal TextField EditSequence; internal DateField TransactionDate; internal ListReferenceField Employee; internal ListReferenceField Customer; internal ListReferenceField ServiceItem; 
		internal DurationField Duration; internal ListReferenceField Class; internal ListReferenceField PayrollWageItem; internal TextField Notes; internal TriStateField IsBillable; internal TriStateField IsBilled; internal ConditionalDollarAmount Rate; internal EnumField BillableStatus; 
        /// <summary>
        /// Built from ElementName. With "TimeTracking" it returns
        /// "&lt;/TxnID&gt;&lt;/TimeTrackingQueryRq&gt;".
        /// </summary>
        internal override string GetSuffix() {
            string localGetTransactionQuery;
            localGetTransactionQuery = "</TxnID></" + ElementName() + "QueryRq>";
            return localGetTransactionQuery;
        }
        internal override string ElementName() {
            string localTYPE_NAME;
            localTYPE_NAME = @"TimeTracking";
            return localTYPE_NAME;
        }
        /// <summary>
        /// Returns -1 here and from GetGroupIndex below.
        /// </summary>
        internal override int GetLineItemIndex() {
            int s;
            s = -1;
            return s;
        }
        internal override int GetGroupIndex() {
            int s;
            s = -1;
            return s;
        }
        protected internal override void ClearFields() {
            // Replaces the array and every field object, so any value set before this call is
            // discarded. The array size and FieldCount are both fixed at 16 and must match the
            // sixteen assignments below.
            Fields = new FieldBase[16];
            FieldCount = 16;
            TxnId = new TextField(this, @"", @"Id", @"TxnID", 2, 0, 0);
            TimeCreated = new TextField(this, @"", @"TimeCreated", @"TimeCreated", 2, 2, 0);
            TimeModified = new TextField(this, @"", @"TimeModified", @"TimeModified", 2, 2, 0);
            EditSequence = new TextField(this, @"", @"EditSequence", @"EditSequence", 2, 0, 0, 16);
            TransactionDate = new DateField(this, @"", @"TransactionDate", @"TxnDate", 0, 1, 2);
            Employee = new ListReferenceField(this, @"", @"Employee", @"EntityRef", 0, 0, 2);
            Customer = new ListReferenceField(this, @"", @"Customer", @"CustomerRef", 3, 1, 2);
            ServiceItem = new ListReferenceField(this, @"", @"ServiceItem", @"ItemServiceRef", 3, 1, 2);
            Rate = new ConditionalDollarAmount(this, @"", @"Rate", @"Rate", 1, 2, 2);
            Duration = new DurationField(this, 0, @"Duration", @"Duration", 0, 0, 2);
            Class = new ListReferenceField(this, @"", @"Class", @"ClassRef", 1, 1, 2);
            PayrollWageItem = new ListReferenceField(this, @"", @"PayrollWageItem", @"PayrollItemWageRef", 1, 1, 2);
            Notes = new TextField(this, @"", @"Notes", @"Notes", 1, 1, 2, 4095);
            IsBillable = new TriStateField(this, 0, @"IsBillable", @"IsBillable", 1, 1, 2);
			IsBilled = new TriStateField(this, 0, @"IsBilled", @"IsBilled", 2, 1, 0);
            // The three options map the status names to 1, 2 and 3. SetBillableStatus relies on
            // these same numbers.
            BillableStatus = new EnumField(this, 0, @"BillableStatus", "BillableStatus", 1, 1, 2, 3);
            BillableStatus.SetForceOutput(false);
            BillableStatus.SetOption("Billable", 1);
            BillableStatus.SetOption("NotBillable", 2);
            BillableStatus.SetOption("HasBeenBilled", 3);
            // BillableStatus applies from version 6.0, while IsBillable and IsBilled apply only up
            // to 5.0. They hold the same information for different version ranges, and
            // SetBillableStatus keeps them in step.
            BillableStatus.SetMinVersion("6.0");
            IsBillable.SetMaxVersion("5.0");
            IsBilled.SetMaxVersion("5.0");
            // The array positions matter: ResolveSpecialField is keyed on 6 and 7, which here are
            // Customer and ServiceItem. Moving a field changes which index reaches that switch.
            Fields[0] = TxnId;
            Fields[1] = TimeCreated;
            Fields[2] = TimeModified;
            Fields[3] = EditSequence;
            Fields[4] = TransactionDate;
            Fields[5] = Employee;
            Fields[6] = Customer;
            Fields[7] = ServiceItem;
            Fields[8] = Rate;
            Fields[9] = Duration;
            Fields[10] = Class;
            Fields[11] = PayrollWageItem;
            Fields[12] = Notes;
            Fields[13] = BillableStatus;
            Fields[14] = IsBillable;
            Fields[15] = IsBilled;
        }
        public TimeTrackingEntry(object objRef, object factoryRef) : base(factoryRef) {
            // The fields are created first. Notifier is assigned only when objRef implements
            // ICounterBase; otherwise it keeps whatever the base constructor left.
            ClearFields();
            if (objRef is ICounterBase) {
                Notifier = (ICounterBase)objRef;
            }
        }
        public void SetTransactionDate(string value) {
            TransactionDate.SetValue3(value);
        }
        /// <summary>
        /// Each reference field has one setter for FullName and one for ListId. The getters below
        /// read the same two properties back in the same pairing, for example GetEmployeeId reads
        /// FullName and GetEmployeeName reads ListId.
        /// </summary>
        public void SetEmployeeId(string value) {
            Employee.SetFullName(value);
        }
        public void GetRequest(string value) {
            Employee.SetListId(value);
        }
        public void SetCustomerId(string value) {
            Customer.SetFullName(value);
        }
        public void IsCurrentVersionNewer(string value) {
            Customer.SetListId(value);
        }
        public void ImportAcctSync(string value) {
            ServiceItem.SetFullName(value);
        }
        public void SetServiceItemName(string value) {
            ServiceItem.SetListId(value);
        }
        public void SetPayrollWageItemId(string value) {
            PayrollWageItem.SetFullName(value);
        }
        public void SetPayrollWageItemName(string value) {
            PayrollWageItem.SetListId(value);
        }
        public void BuildGetRequest(string value) {
            Duration.SetAltVersion(value);
        }
        public void SetNotes(string value) {
            Notes.SetValue3(value);
        }
        public string GetRootElementName() {
            string local;
            local = TxnId.GetValue();
            return local;
        }
        public string GetMessageFooter() {
            string local;
            local = TransactionDate.GetValue();
            return local;
        }
        public string GetEmployeeId() {
            string local;
            local = Employee.GetFullName();
            return local;
        }
        public string GetEmployeeName() {
            string s;
            s = Employee.GetListId();
            return s;
        }
        public string IsDebugTrace() {
            string s;
            s = Customer.GetFullName();
            return s;
        }
        public string GetConnectionString() {
            string s;
            s = ServiceItem.GetFullName();
            return s;
        }
        public string GetServiceItemName() {
            string s;
            s = ServiceItem.GetListId();
            return s;
        }
        public string IsQbpos() {
            string local;
            local = PayrollWageItem.GetFullName();
            return local;
        }
        public string GetPayrollWageItemName() {
            string local;
            local = PayrollWageItem.GetListId();
            return local;
        }
        public string GetQbxmlVersion() {
            string s;
            s = Customer.GetListId();
            return s;
        }
        public string GetRequestMessage() {
            string s;
            s = Duration.GetParent();
            return s;
        }
        public string AddRequestOpenTag() {
            string s;
            s = Notes.GetValue();
            return s;
        }
        public int RejectWebExport() {
            int localgetBillableStatus;
            localgetBillableStatus = BillableStatus.GetIntValue();
            return localgetBillableStatus;
        }
        /// <summary>
        /// Index 6 (Customer) and index 7 (ServiceItem) both return 0 when IsBillable's category
        /// level is 1 and 1 otherwise. Any other index throws code 904, so adding another special
        /// field requires a new case.
        /// </summary>
        protected internal override int ResolveSpecialField(int index, int req) {
            int val;
            switch(index) {
                 case 6:
                    val = IsBillable.GetCategoryLevel() == 1 ? 0 : 1;
                    break;
                case 7:
                    val = IsBillable.GetCategoryLevel() == 1 ? 0 : 1;
                    break;
                default:
                    throw new QuickBooksException(904, "Internal error: Unknown usage for field " + index);
            }
            return val;
        }
        protected internal override void RejectUpdate() {
			// Throws code 752 when the version check against "6.0" fails, which stops any change
			// to time-tracking records below that version.
			if(!((QbConnection)this).IsCurrentVersionNewer("6.0")) {
                throw new QuickBooksException(752, "QBXMLVersion must be 6.0 or higher to modify Time Tracking transactions.");
            }
        }
        /// <summary>
        /// Stores the enum value and then rebuilds the two tri-state flags from it. Both flags are
        /// reset to 0 first so an earlier status cannot linger: 1 sets IsBillable to 1, 2 sets
        /// IsBillable to 2, 3 sets IsBilled to 1, and any other number leaves both at 0.
        /// </summary>
        public void SetBillableStatus(int value) {
            BillableStatus.SetIntValue(value);
            IsBillable.SetState(0);
            IsBilled.SetState(0);
            if (value == 1) {
                IsBillable.SetState(1);
            }
            if (value == 2) {
                IsBillable.SetState(2);
            }
            if (value == 3) {
                IsBilled.SetState(1);
            }
        }
    }
    /// <summary>
    /// Record for a statement charge. It has no line items, and its linked transactions are held in
    /// LineList.
    /// </summary>
    internal sealed class StatementCharge : TransactionBase {
    
		internal ListReferenceField Customer; internal DateField TransactionDate; internal TextField RefNumber; internal ListReferenceField Item; internal FloatField Quantity; internal TextField Description; internal ListReferenceField ARAccount; internal ListReferenceField Class; 
		internal DateField BilledDate; internal DateField DueDate; internal ListReferenceField OverrideItemAccount; internal TextField UnitOfMeasure; internal DollarAmount Amount; internal DollarAmount BalanceRemaining; internal DollarAmount Rate; internal TextField TxnId; 
		/// <summary>
		/// Returns -1 here and from GetGroupIndex below.
		/// </summary>
		internal TextField TimeCreated; internal TextField TimeModified; internal TextField EditSequence; internal TextField TransactionNumber; internal ListReferenceField OverrideUomSet; internal BoolField PaidStatus; internal override int GetLineItemIndex() {
            int s;
            s = -1;
            return s;
        }
        internal override int GetGroupIndex() {
            int s;
            s = -1;
            return s;
        }
        internal override string ElementName() {
            string s;
            // The element name is "Charge".
            s = "Charge";
            return s;
        }
        public StatementCharge(object objRef, object factoryRef) : base(factoryRef) {
            // Unlike TimeTrackingEntry, Notifier is assigned before ClearFields runs.
            // SetIncludeLineItems(false) runs after the fields exist.
            if (objRef is IConfigBase) {
                Notifier = (IConfigBase)objRef;
            }
            ClearFields();
               SetIncludeLineItems(false);
        }
        /// <summary>
        /// Builds every field and then fills Fields by incrementing FieldCount from 0. The 23
        /// assignments exactly fill the 23-slot array, so adding a field requires a larger array or
        /// the next assignment will throw IndexOutOfRangeException.
        /// </summary>
        protected internal override void ClearFields() {
            TimeCreated = new TextField(this, @"", @"TimeCreated", @"TimeCreated", 2, 2, 0);
            TimeModified = new TextField(this, @"", @"TimeModified", @"TimeModified", 2, 2, 0);
            EditSequence = new TextField(this, @"", @"EditSequence", @"EditSequence", 2, 0, 2, 16);
            Customer = new ListReferenceField(this, @"", @"Customer", @"CustomerRef", 0, 1, 2);
            TransactionDate = new DateField(this, @"", @"TransactionDate", @"TxnDate", 1, 1, 2);
            RefNumber = new TextField(this, @"", @"RefNumber", @"RefNumber", 1, 1, 2);
            Item = new ListReferenceField(this, @"", @"Item", @"ItemRef", 0, 1, 2);
            Quantity = new FloatField(this, @"", @"Quantity", @"Quantity", 1, 1, 2);
            Rate = new DollarAmount(this, @"", @"Rate", @"Rate", 1, 1, 2);
            Description = new TextField(this, @"", @"Desc", @"Desc", 1, 1, 2);
            ARAccount = new ListReferenceField(this, @"", @"ARAccount", @"ARAccountRef", 1, 1, 2);
            Class = new ListReferenceField(this, @"", @"Class", @"ClassRef", 1, 1, 2);
            BilledDate = new DateField(this, @"", @"BilledDate", @"BilledDate", 1, 1, 2);
            DueDate = new DateField(this, @"", @"DueDate", @"DueDate", 1, 1, 2);
            OverrideItemAccount = new ListReferenceField(this, @"", @"OverrideItemAccount", @"OverrideItemAccountRef", 1, 1, 2);
            UnitOfMeasure = new TextField(this, @"", @"UnitOfMeasure", @"UnitOfMeasure", 1, 1, 2);
            TxnId = new TextField(this, @"", @"Id", @"TxnID", 2, 0, 2);
            EditSequence = new TextField(this, @"", @"EditSequence", @"EditSequence", 2, 0, 2);
            OverrideUomSet = new ListReferenceField(this, @"", @"OverrideUOMSet", @"OverrideUOMSetRef", 2, 1, 2);
            BalanceRemaining = new DollarAmount(this, @"", @"BalanceRemaining", @"BalanceRemaining", 2, 2, 0);
            TransactionNumber = new TextField(this, @"", @"TransactionNumber", @"TxnNumber", 2, 2, 0);
            PaidStatus = new BoolField(this, false, @"IsPaid", @"IsPaid", 2, 2, 0);
            // The linked-transaction list is stored in the inherited LineList and appended last to
            // Fields. GetLinkedTxn returns its items.
            LineList = new RefItemList(this, "LinkedTxn" ,  @"",  "LinkedTxn" ,  @"", 2, 2, 0);
			Amount = new DollarAmount(this, @"", @"Amount", @"Amount", 1, 1, 2);
			// UnitOfMeasure and OverrideUomSet apply from version 7.0 and OverrideItemAccount from
			// version 3.0.
			UnitOfMeasure.SetMinVersion("7.0");
            OverrideUomSet.SetMinVersion("7.0");
            OverrideItemAccount.SetMinVersion("3.0");
            Fields = new FieldBase[23];
            FieldCount = 0;
            Fields[FieldCount++] = TxnId;
            Fields[FieldCount++] = TimeCreated;
            Fields[FieldCount++] = TimeModified;
            Fields[FieldCount++] = EditSequence;
            Fields[FieldCount++] = TransactionNumber;
            Fields[FieldCount++] = Customer;
            Fields[FieldCount++] = TransactionDate;
            Fields[FieldCount++] = RefNumber;
            Fields[FieldCount++] = Item;
            Fields[FieldCount++] = Quantity;
            Fields[FieldCount++] = UnitOfMeasure;
            Fields[FieldCount++] = OverrideUomSet;
            Fields[FieldCount++] = Rate;
            Fields[FieldCount++] = Amount;
            Fields[FieldCount++] = BalanceRemaining;
            Fields[FieldCount++] = Description;
            Fields[FieldCount++] = ARAccount;
            Fields[FieldCount++] = Class;
            Fields[FieldCount++] = BilledDate;
            Fields[FieldCount++] = DueDate;
            Fields[FieldCount++] = OverrideItemAccount;
            Fields[FieldCount++] = PaidStatus;
            Fields[FieldCount++] = LineList;
        }
        protected internal override void RejectUpdate() {
            // Throws code 752 unless the version check against "3.0" passes.
            if(!((QbConnection)this).IsCurrentVersionNewer("3.0")) {
                throw new QuickBooksException(752, "QBXMLVersion must be 3.0 or higher to modify Statement Charges.");
            }
        }
        public override void SetQbxmlVersion(string value) {
            // Values below 2.0 throw code 752 before the base setter runs, so a rejected version
            // never reaches the base class.
            if (!QbConnection.IsVersionNewer(value, "2.0")) {
				throw new QuickBooksException(752, "The StatementCharge component requires that QBXMLVersion be 2.0 or higher.");
            }
            base.SetQbxmlVersion(value);
        }
        public string IsEnforceMaxLength() {
            string local;
            local = Customer.GetFullName();
            return local;
        }
        public string AddRequestOpenTag() {
            string local;
            local = Customer.GetListId();
            return local;
        }
        public string GetIncludeLineItems() {
            string local;
            local = ARAccount.GetFullName();
            return local;
        }
        public string GetMessageFooter() {
            string local;
            local = ARAccount.GetListId();
            return local;
        }
        public string GetAmount() {
            string local;
            local = Amount.GetValue();
            return local;
        }
        public string GetBalanceRemaining() {
            string local;
            local = BalanceRemaining.GetValue();
            return local;
        }
        public string GetMessageSetId() {
            string local;
            local = BilledDate.GetValue();
            return local;
        }
        public string GetIncludeLinkedTxns() {
            string local;
            local = Class.GetFullName();
            return local;
        }
        public string GetRootElementName() {
            string local;
            local = Class.GetListId();
            return local;
        }
        public string GetDescription() {
            string local;
            local = Description.GetValue();
            return local;
        }
        public string GetDueDate() {
            string local;
            local = DueDate.GetValue();
            return local;
        }
        public bool IsPaid() {
            bool localgetIsPaid;
            localgetIsPaid = PaidStatus.GetValue();
            return localgetIsPaid;
        }
        public string GetItemName() {
            string local;
            local = Item.GetListId();
            return local;
        }
        public string GetItemId() {
            string local;
            local = Item.GetFullName();
            return local;
        }
        public ConnectionList GetLinkedTxn() {
            ConnectionList local;
            local = LineList.GetItems();
            return local;
        }
        public string GetQuantity() {
            string local;
            local = Quantity.IsLocked();
            return local;
        }
        public string GetRate() {
            string local;
            local = Rate.GetValue();
            return local;
        }
        public string GetRefNumber() {
            string local;
            local = RefNumber.GetValue();
            return local;
        }
        public string GetTransactionDate() {
            string local;
            local = TransactionDate.GetValue();
            return local;
        }
        public string GetTxnId() {
            string local;
            local = TxnId.GetValue();
            return local;
        }
        public void SetCustomerId(string value) {
            Customer.SetFullName(value);
        }
        public void SetCustomerName(string value) {
            Customer.SetListId(value);
        }
        public void SetArAccountId(string value) {
            ARAccount.SetFullName(value);
        }
        public void SetArAccountName(string value) {
            ARAccount.SetListId(value);
        }
        public void LoadCertificateFile(string value) {
            // Amount is written through SetValue2, so the text is stored raw with no check or
            // padding. Rate is written the same way further down.
            Amount.SetValue2(value);
        }
        public void SetBilledDate(string value) {
            BilledDate.SetValue3(value);
        }
        public void SetClassId(string value) {
            Class.SetFullName(value);
        }
        public void SetClassName(string value) {
            Class.SetListId(value);
        }
        public void BuildGetRequest(string value) {
            Description.SetValue3(value);
        }
        public void SetDueDate(string value) {
            DueDate.SetValue3(value);
        }
        public void SetItemName(string value) {
            Item.SetListId(value);
        }
        public void ParseDataExt(string value) {
            Item.SetFullName(value);
        }
        public void SetQuantity(string value) {
            // Quantity goes through SetValue4 on the FloatField.
            Quantity.SetValue4(value);
        }
        public void GetCustomField(string value) {
            Rate.SetValue2(value);
        }
        public void SetStatusText(string value) {
            RefNumber.SetValue3(value);
        }
        public void HasXPathResult(string value) {
            TransactionDate.SetValue3(value);
        }
    }
    /// <summary>
    /// Record for a vendor list entry. It has 37 ordered fields, a composite PersonName built over
    /// the contact and name fields, and two list-valued fields that are reached by index through
    /// GetContextValue.
    /// </summary>
    internal sealed class Vendor : ListQueryBase {
    
        /// <summary>
        /// PersonName is not stored in Fields. It wraps Contact, Salutation, FirstName, MiddleName
        /// and LastName, so changes made through it show up in those fields.
        /// </summary>
        internal StreetAddress PersonName; internal TextField ListId; internal TextField TimeCreated; internal TextField TimeModified; internal TextField EditSequence; internal TextField VendorName; internal BoolField ActiveStatus; internal TextField CompanyName; 
		internal TextField Salutation; internal TextField FirstName; internal TextField MiddleName; internal TextField LastName; internal Address VendorAddress; internal Address ShipAddress; internal TextField Phone; internal TextField AltPhone; 
		internal TextField Fax; internal TextField Email; internal TextField Cc; internal TextField Contact; internal TextField AltContact; internal AdditionalContactList AdditionalContacts; internal TextField NameOnCheck; internal TextField AccountNumber; 
		internal TextField Notes; internal ListReferenceField VendorType; internal ListReferenceField Terms; internal DollarAmount CreditLimit; internal DateTimeField TaxIdentity; internal BoolField EligibleFor1099; internal DollarAmount Balance; internal DollarAmount OpeningBalance; 
		internal DateField OpeningBalanceDate; internal ListReferenceField BillingRate; internal TextField ExternalGuid; internal TextField SalesTaxCountry; internal ReferenceList PrefillAccount; internal ListReferenceField Currency; 
        internal override string ElementName() {
			string localTYPE_NAME;
            localTYPE_NAME = @"Vendor";
            return localTYPE_NAME;
        }
        protected internal override void ClearFields() {
            // Slots are assigned by explicit index, not in source order. Notes is set last but
            // goes into slot 23, between AccountNumber at 22 and VendorType at 24, and each of
            // slots 0 to 36 is filled once.
            Fields = new FieldBase[37];
            FieldCount = 37;
            ListId = new TextField(this, @"", @"Id", @"ListID", 2, 0, 2);
            TimeCreated = new TextField(this, @"", @"TimeCreated", @"TimeCreated", 2, 2, 0);
            TimeModified = new TextField(this, @"", @"TimeModified", @"TimeModified", 2, 2, 0);
            EditSequence = new TextField(this, @"", @"EditSequence", @"EditSequence", 2, 0, 2, 16);
            VendorName = new TextField(this, @"", @"VendorName", @"Name", 0, 1, 2, 41);
            ActiveStatus = new BoolField(this, true, @"IsActive", @"IsActive", 1, 1, 2);
            CompanyName = new TextField(this, @"", @"CompanyName", @"CompanyName", 1, 1, 2, 41);
            Salutation = new TextField(this, @"", @"Salutation", @"Salutation", 1, 1, 2, 15);
            FirstName = new TextField(this, @"", @"FirstName", @"FirstName", 1, 1, 2, 25);
            MiddleName = new TextField(this, @"", @"MiddleInitial", @"MiddleName", 1, 1, 2, 5);
            LastName = new TextField(this, @"", @"LastName", @"LastName", 1, 1, 2, 25);
            VendorAddress = new Address(this, @"", @"Address", @"VendorAddress", 3, 1, 2);
            ShipAddress = new Address(this, @"", @"Address", @"ShipAddress", 1, 1, 2);
            Phone = new TextField(this, @"", @"Phone", @"Phone", 1, 1, 2, 21);
            AltPhone = new TextField(this, @"", @"AltPhone", @"AltPhone", 1, 1, 2, 21);
            Fax = new TextField(this, @"", @"Fax", @"Fax", 1, 1, 2, 21);
            Email = new TextField(this, @"", @"Email", @"Email", 1, 1, 2, 99);
            Cc = new TextField(this, @"", @"Cc", @"Cc", 1, 1, 2, 99);
            Contact = new TextField(this, @"", @"SeparateContact", @"Contact", 1, 1, 2, 41);
            AltContact = new TextField(this, @"", @"AltContactName", @"AltContact", 1, 1, 2, 41);
            AdditionalContacts = new AdditionalContactList(this, @"AdditionalContactRef" ,  @"" , "AdditionalContactRef" ,  @"", 1, 1, 2);
            NameOnCheck = new TextField(this, @"", @"NameOnCheck", @"NameOnCheck", 1, 1, 2, 41);
            AccountNumber = new TextField(this, @"", @"AccountNumber", @"AccountNumber", 1, 1, 2, 99);
            VendorType = new ListReferenceField(this, @"", @"VendorType", @"VendorTypeRef", 1, 1, 2);
            Terms = new ListReferenceField(this, @"", @"Terms", @"TermsRef", 1, 1, 2);
            CreditLimit = new DollarAmount(this, @"", @"CreditLimit", @"CreditLimit", 1, 1, 2);
            TaxIdentity = new DateTimeField(this, @"", @"TaxIdentity", @"VendorTaxIdent", 3, 1, 2);
            EligibleFor1099 = new BoolField(this, false , "EligibleFor1099", @"IsVendorEligibleFor1099", 1, 1, 2);
            Balance = new DollarAmount(this, @"", @"Balance", @"Balance", 2, 2, 2);
            OpeningBalance = new DollarAmount(this, @"", @"OpeningBalance", @"OpenBalance", 1, 2, 2);
            OpeningBalanceDate = new DateField(this, @"", @"OpeningBalanceDate", @"OpenBalanceDate", 1, 2, 2);
            Notes = new TextField(this, @"", @"Notes", @"Notes", 1, 1, 2);
			// This must come after the five fields it wraps are created, because it is built from
			// those objects and would otherwise get nulls.
			PersonName = new StreetAddress(Contact, Salutation, FirstName, MiddleName, LastName);
            BillingRate = new ListReferenceField(this, @"", @"BillingRate", @"BillingRateRef", 1, 1, 2);
            ExternalGuid = new TextField(this, @"", @"ExternalGUID", @"ExternalGUID", 1, 1, 2);
            SalesTaxCountry = new TextField(this, @"", @"SalesTaxCountry", @"SalesTaxCountry", 1, 1, 2);
            PrefillAccount = new ReferenceList(this, "PrefillAccount" ,  @"" ,  @"" ,  "PrefillAccountRef" ,  "PrefillAccountRef" , 1, 1, 2);
            Currency = new ListReferenceField(this, @"", @"Currency", @"CurrencyRef", 1, 1, 2);
            // Minimum versions for the newer fields: BillingRate and SalesTaxCountry from 6.0,
            // ExternalGuid, PrefillAccount and Currency from 8.0, ShipAddress from 11.0, and Cc
            // and AdditionalContacts from 12.0.
            BillingRate.SetMinVersion("6.0");
            SalesTaxCountry.SetMinVersion("6.0");
            ExternalGuid.SetMinVersion("8.0");
            PrefillAccount.SetMinVersion("8.0");
            Currency.SetMinVersion("8.0");
            // SetAltVersion is called with "3.0" on ActiveStatus, VendorType, Terms, CreditLimit,
            // TaxIdentity and EligibleFor1099.
            ActiveStatus.SetAltVersion("3.0");
            VendorType.SetAltVersion("3.0");
            Terms.SetAltVersion("3.0");
            CreditLimit.SetAltVersion("3.0");
            TaxIdentity.SetAltVersion("3.0");
            EligibleFor1099.SetAltVersion("3.0");
            // Gives EligibleFor1099 the exclude-mode name "IsVendorEligibleForT4A".
            EligibleFor1099.SetExcludeMode("IsVendorEligibleForT4A");
            ShipAddress.SetMinVersion("11.0");
            Cc.SetMinVersion("12.0");
            AdditionalContacts.SetMinVersion("12.0");
            ((FieldBase)AdditionalContacts).SetAltVersion("12.0");
            // Calls Lock on eleven fields: Notes, Contact, AltContact, ActiveStatus, VendorType,
            // CreditLimit, BillingRate, ExternalGuid, SalesTaxCountry, PrefillAccount and
            // Currency.
            Notes.Lock();
            Contact.Lock();
            AltContact.Lock();
            ActiveStatus.Lock();
            VendorType.Lock();
            CreditLimit.Lock();
            BillingRate.Lock();
            ExternalGuid.Lock();
            SalesTaxCountry.Lock();
            PrefillAccount.Lock();
            Currency.Lock();
            Fields[0] = ListId;
            Fields[1] = TimeCreated;
            Fields[2] = TimeModified;
            Fields[3] = EditSequence;
            Fields[4] = VendorName;
            Fields[5] = ActiveStatus;
            Fields[6] = CompanyName;
            Fields[7] = Salutation;
            Fields[8] = FirstName;
            Fields[9] = MiddleName;
            Fields[10] = LastName;
            Fields[11] = VendorAddress;
            Fields[12] = ShipAddress;
            Fields[13] = Phone;
            Fields[14] = AltPhone;
            Fields[15] = Fax;
            Fields[16] = Email;
            Fields[17] = Cc;
            Fields[18] = Contact;
            Fields[19] = AltContact;
            Fields[20] = AdditionalContacts;
            Fields[21] = NameOnCheck;
            Fields[22] = AccountNumber;
            Fields[24] = VendorType;
            Fields[25] = Terms;
            Fields[26] = CreditLimit;
            Fields[27] = TaxIdentity;
            Fields[28] = EligibleFor1099;
            Fields[29] = Balance;
            Fields[30] = OpeningBalance;
            Fields[31] = OpeningBalanceDate;
            Fields[23] = Notes;
            Fields[32] = BillingRate;
            Fields[33] = ExternalGuid;
            Fields[34] = SalesTaxCountry;
            Fields[35] = PrefillAccount;
            Fields[36] = Currency;
        }
        public Vendor(object objRef, object factoryRef) : base(factoryRef) {
            // Notifier is set only when objRef implements IFlagBase, and before the fields are
            // created.
            if (objRef is IFlagBase) {
                Notifier = (IFlagBase)objRef;
            }
            ClearFields();
        }
        public string GetListId() {
            string s;
            s = ListId.GetValue();
            return s;
        }
        public string GetConnectionMode() {
            string s;
            s = VendorName.GetValue();
            return s;
        }
        public bool IsQbpos() {
            bool localgetActive;
            localgetActive = ActiveStatus.GetValue();
            return localgetActive;
        }
        public string GetMessageSetId() {
            string s;
            s = CompanyName.GetValue();
            return s;
        }
        public string IsInternationalCountry() {
            string s;
            // Returns the formatted text that PersonName builds from the contact and name fields.
            s = PersonName.GetFormattedAddress();
            return s;
        }
        public string BuildAcctSyncExport() {
            string s;
            s = AltContact.GetValue();
            return s;
        }
        public string GetNameOnCheck() {
            string s;
            s = NameOnCheck.GetValue();
            return s;
        }
        public string ParseConnectionString() {
            string s;
            // Both address getters return the address's XML string rather than a single value.
            s = VendorAddress.GetXmlString();
            return s;
        }
        public string IsEnforceMaxLength() {
            string s;
            s = ShipAddress.GetXmlString();
            return s;
        }
        public string GetPhone() {
            string s;
            s = Phone.GetValue();
            return s;
        }
        public string IsDebugTrace() {
            string s;
            s = AltPhone.GetValue();
            return s;
        }
        public string GetFax() {
            string s;
            s = Fax.GetValue();
            return s;
        }
        public string GetEmail() {
            string s;
            s = Email.GetValue();
            return s;
        }
        public string GetBalance() {
            string s;
            s = Balance.GetValue();
            return s;
        }
        public string GetTaxIdentity() {
            string s;
            s = TaxIdentity.GetValue();
            return s;
        }
        public bool IsEligibleFor1099() {
            bool localgetEligibleFor1099;
            localgetEligibleFor1099 = EligibleFor1099.GetValue();
            return localgetEligibleFor1099;
        }
        public string GetAccountNumber() {
            string s;
            s = AccountNumber.GetValue();
            return s;
        }
        public string GetCreditLimit() {
            string s;
            s = CreditLimit.GetValue();
            return s;
        }
        public string GetVendorTypeId() {
            string local;
            local = VendorType.GetFullName();
            return local;
        }
        public string GetVendorTypeName() {
            string local;
            local = VendorType.GetListId();
            return local;
        }
        public string GetTermsId() {
            string local;
            local = Terms.GetFullName();
            return local;
        }
        public string GetTermsName() {
            string local;
            local = Terms.GetListId();
            return local;
        }
        public string GetNotes() {
            string s;
            s = Notes.GetValue();
            return s;
        }
        public int GetAdditionalContactCount() {
            int local;
            // The count comes from AdditionalContacts.GetItems(). The name and value getters below
            // read the entry at a given position.
            local = AdditionalContacts.GetItems();
            return local;
        }
        public string GetAdditionalContactName(int index) {
            string s;
            s = AdditionalContacts.GetContactNameAt(index);
            return s;
        }
        public string BuildRequestMessage(int index) {
            string s;
            s = AdditionalContacts.GetContactValueAt(index);
            return s;
        }
        public void SetVendorName(string value) {
            VendorName.AssignValue(value);
        }
        public void EnsureConnectionStringLoaded(bool value) {
            ActiveStatus.SetValue(value);
        }
        public void GetRequest(string value) {
            CompanyName.AssignValue(value);
        }
        public void IsCurrentVersionNewer(string value) {
            // Passes the whole string to PersonName.ParseRaw, which is built over Contact and the
            // four name fields.
            PersonName.ParseRaw(value);
        }
        public void IsVersionAtLeast(string value) {
            AltContact.AssignValue(value);
        }
        public void FindFieldIndex(string value) {
            NameOnCheck.AssignValue(value);
        }
        public void SetXPath(string value) {
            VendorAddress.SetXmlValue(value);
        }
        public void SetShipAddress(string value) {
            ShipAddress.SetXmlValue(value);
        }
        public void SetPhone(string value) {
            Phone.AssignValue(value);
        }
        public void LoadCertificateFile(string value) {
            AltPhone.AssignValue(value);
        }
        public void SetFax(string value) {
            Fax.AssignValue(value);
        }
        public void SetEmail(string value) {
            Email.AssignValue(value);
        }
        public void SetTaxIdentity(string value) {
            TaxIdentity.AssignValue(value);
        }
        public void SetEligibleFor1099(bool value) {
            EligibleFor1099.SetValue(value);
        }
        public void SetAccountNumber(string value) {
            AccountNumber.AssignValue(value);
        }
        public void SetCreditLimit(string value) {
            // This is the only setter in this class that goes through SetAmount. A credit limit of
            // "250" is stored as "250.00", and text such as "2,50" throws code 106.
            CreditLimit.SetAmount(value);
        }
        public void SetVendorTypeId(string value) {
            VendorType.SetFullName(value);
        }
        public void SetVendorTypeName(string value) {
            VendorType.SetListId(value);
        }
        public void SetTermsId(string value) {
            Terms.SetFullName(value);
        }
        public void SetTermsName(string value) {
            Terms.SetListId(value);
        }
        public void SetNotes(string value) {
            Notes.AssignValue(value);
        }
        public void SetAdditionalContactCount(int value) {
            // Sets how many additional contacts exist. The indexed setters below write within that
            // count.
            AdditionalContacts.SetCount(value);
        }
        public void SetAdditionalContactName(int index , string value) {
            AdditionalContacts.SetContactNameAt(index , value);
        }
        public void SetAdditionalContactValue(int index , string value) {
            AdditionalContacts.SetContactValueAt(index , value);
        }
        protected internal override void OnBeforeFieldPass(int Index) {
			// Throws code 109 only when the vendor is marked eligible, VendorAddress is not a
			// valid address, and the version is at least 7.9; the Index argument is not used.
			// Because && short-circuits, the version check runs only when the first two conditions
			// hold.
			if (EligibleFor1099.GetValue()&&!VendorAddress.IsValidAddress()&&((QbConnection)this).IsVersionAtLeast("7.9")) {
				throw new QuickBooksException(109);
			}
        }
        /// <summary>
        /// Index 11 (VendorAddress) returns 0 when EligibleFor1099 is true and 1 otherwise. Index
        /// 27 (TaxIdentity) returns 0 only when the vendor is eligible and
        /// base.IsInternationalCountry() is true, so eligible but not international gives 1. Any
        /// other index throws code 904.
        /// </summary>
        protected internal override int ResolveSpecialField(int index, int req) {
            int val;
            switch(index) {
                case 11:
                    val = EligibleFor1099.GetValue() ? 0 : 1;
                    break;
                case 27:
                    val = EligibleFor1099.GetValue() && base.IsInternationalCountry() ? 0 : 1;
                    break;
                default:
                    throw new QuickBooksException(904, "Internal error: Unknown usage for field " + index);
            }
            return val;
        }
        protected internal override void SetFieldByIndex(int index, int key) {
            // Only index -1 is accepted; it passes key to PersonName.SetAll. Any other index
            // throws code 902.
            if(index == -1) {
                PersonName.SetAll(key);
            } else {
                throw new QuickBooksException(902, "Invalid field index " + index);
            }
        }
        protected internal override string GetFieldByIndex(int Index) {
            string s;
            // Index -1 maps to "ContactName", matching SetFieldByIndex. Other indexes return
            // "Unknown" rather than throwing.
            switch(Index) {
                case-1:
                    s = "ContactName";
                    break;
                default:
                    s = "Unknown";
                    break;
            }
            return s;
        }
        protected internal override void OnDocumentParsed(XmlTextCodec other) {
            // PrefillAccount is emptied before reading so entries from an earlier document do not
            // pile up. AdditionalContacts is read without a reset, and the base handler runs last.
            PrefillAccount.EnsureCount(0);
            PrefillAccount.ReadItems(other);
            AdditionalContacts.ReadItems(other);
            base.OnDocumentParsed(other);
        }
        /// <summary>
        /// Matches the request against each property name in turn, using request.v. For a matched
        /// name, a true request.D() returns the current value as text; otherwise request.W() is
        /// stored and "" is returned. Names matched by none of the branches go to the base class.
        /// </summary>
        protected internal override string GetContextValue(QueryRequest2 request) {
            int index;
            if (request.v("ShipAddress")) {
                if (!request.D()) {
                    // When storing, the text goes through SetShipAddress. When reading, the branch
                    // returns the ship address XML through IsEnforceMaxLength.
                    SetShipAddress(request.W());
                    return "";
                }
               return IsEnforceMaxLength();
            } else if (request.v("PrefillAccountCount")) {
                if (request.D()) {
                    // Counts are returned as decimal text, for example "3". When writing, the
                    // integer from request.R() becomes the new count.
                    return PrefillAccount.GetItems()+ "";
                }
                PrefillAccount.EnsureCount(request.R());
                return "";
            } else if (request.v("PrefillAccountId")) {
                // The index from request.a() is passed straight to PrefillAccount without a check
                // here, so PrefillAccount's own range handling decides what happens out of range.
                index = request.a();
                if (request.D()) {
                    return PrefillAccount.GetValueAt(index);
                }
                PrefillAccount.SetValueAt(index , request.W());
                return "";
            } else if (request.v("PrefillAccountName")) {
                index = request.a();
                if (request.D()) {
                    return PrefillAccount.GetNameAt(index);
                }
                // Reading returns the entry's name, while writing goes through SetXmlAt.
                PrefillAccount.SetXmlAt(index , request.W());
                return "";
            } else if (request.v("AdditionalContactRefCount")) {
                if (request.D()) {
                    return GetAdditionalContactCount() + "";
                }
                SetAdditionalContactCount(request.R());
                return "";
            } else if (request.v("AdditionalContactRefContactName")) {
                index = request.a();
                // An index outside 0 to count-1 returns "" for both reads and writes, so a write
                // past the end is dropped. For example, with a count of 2, index 2 does nothing,
                // and the count must be raised first.
                if (index < 0 || index >= GetAdditionalContactCount()) {
                    return "";
                }
                if (request.D()) {
                    return GetAdditionalContactName(index);
                }
                SetAdditionalContactName(index , request.W());
                return "";
            } else if (request.v("AdditionalContactRefContactValue")) {
                index = request.a();
                // The same range guard applies to contact values, and reads go through
                // BuildRequestMessage, which returns the contact value at that index.
                if (index < 0 || index >= GetAdditionalContactCount()) {
                    return "";
                }
                if (request.D()) {
                    return BuildRequestMessage(index);
                }
                SetAdditionalContactValue(index , request.W());
                return "";
            }
            return base.GetContextValue(request);
        }
    }
}
