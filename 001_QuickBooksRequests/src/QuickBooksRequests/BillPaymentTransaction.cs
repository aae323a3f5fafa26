/*
 * Defines request records for bill payments, credit card charges and credits, checks and company
 * information, along with the field and line types they use. Each record class lays out its fields
 * in ClearFields, which its constructor calls. Every field member is null until that call, and the
 * slot order of the Fields array is fixed there. Public getters and setters each forward to a
 * single field object. Overrides of RejectUpdate, AddRequest and SetQbxmlVersion gate requests by
 * version string and, for bill payments, by payment method. GetContextValue routes named request
 * values into composite children, and CompanyRecord builds and sends its own query and reads an
 * owner ID back when a response is parsed.
 */
using System;
namespace QuickBooksRequests
{
    /// <summary>
    /// Bill payment record that works in one of two payment methods, 0 or 1, held in paymentMethod.
    /// ElementName, AddRequest and RejectUpdate read that value, and SetPaymentMethod sets the
    /// required levels for it.
    /// </summary>
    sealed class BillPaymentTransaction : TransactionBase
    {
        /// <summary>
        /// Notifier is assigned only when state is a BillPaymentState; any other state, including
        /// null, leaves Notifier unchanged. ClearFields must run here because every field member
        /// starts as null.
        /// </summary>
        public BillPaymentTransaction(object state, object parent) : base(parent)
        {
            if (state is BillPaymentState) { Notifier = (BillPaymentState)state; }

            ClearFields();
        }
        internal override string ElementName()
        {
            // GetQbxmlVersion here returns paymentMethod, so method 0 gives "BillPaymentCheck" and
            // method 1 gives "BillPaymentCreditCard".
            string ret = "BillPayment" + (GetQbxmlVersion() == 0 ? "Check" : "CreditCard");
            return ret;
        }
        internal override int GetLineItemIndex()
        {
            // In the credit card and check classes below, this index is the Fields slot of
            // expenseLines; -1 matches no slot of the array.
            int ret = -1;
            return ret;
        }
        internal override int GetGroupIndex()
        {
            // Also -1 here, where the other records return the Fields slot of itemLines.
            int ret = -1;
            return ret;
        }
        /// <summary>
        /// These members get new objects on every ClearFields call, so references taken before a
        /// clear still point at the discarded objects afterwards.
        /// </summary>
        private TextField txnId = null;
        private TextField timeCreated = null;
        private TextField timeModified = null;
        private TextField editSequence = null;
        private IntegerField transactionNumber = null;
        private ListReferenceField payeeEntity = null;
        private ListReferenceField apAccount = null;
        private DateField txnDate = null;
        private ListReferenceField bankAccount = null;
        private ListReferenceField creditCardAccount = null;
        private DollarAmount amount = null;
        private ListReferenceField currency = null;
        private BoolField isToBePrinted = null;
        private TextField refNumber = null;
        private TextField memo = null;
        private ValueList appliedToTxns = null;
        private Address address = null;
        private Address addressBlock = null;
        protected internal override void ClearFields()
        {
            // The array holds exactly the 19 fields appended below. Adding a field means enlarging
            // it, or the extra append throws IndexOutOfRangeException.
            Fields = new FieldBase[19];
            FieldCount = 19;
            txnId = new TextField(this, "", "Id", "TxnID", 2, 0, 0);
            timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
            timeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
            editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 0);
            transactionNumber = new IntegerField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
            payeeEntity = new ListReferenceField(this, "", "PayeeEntity", "PayeeEntityRef", 0, 2, 2);
            apAccount = new ListReferenceField(this, "", "APAccount", "APAccountRef", 1, 2, 2);
            txnDate = new DateField(this, "", "TxnDate", "TxnDate", 1, 1, 2);
            bankAccount = new ListReferenceField(this, "", "BankAccount", "BankAccountRef", 0, 1, 0);
            creditCardAccount = new ListReferenceField(this, "", "CreditCardAccount", "CreditCardAccountRef", 0, 2, 2);
            amount = new DollarAmount(this, "", "Amount", "Amount", 2, 1, 2);
            currency = new ListReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
            // ExchangeRate is an inherited member rather than one declared here, but it is rebuilt
            // and slotted like the local fields.
            ExchangeRate = new FloatField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
            isToBePrinted = new BoolField(this, false, "IsToBePrinted", "IsToBePrinted", 1, 3, 2);
            refNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2);
            memo = new TextField(this, "", "Memo", "Memo", 1, 1, 2);
            address = new Address(this, "", "Address", "Address", 2, 2, 0);
            addressBlock = new Address(this, "", "AddressBlock", "AddressBlock", 2, 2, 0);
            appliedToTxns = new ValueList(this, "AppliedToTxn", "", "AppliedToTxnRet", "", 0, 1, 2);

            // Only addressBlock is flagged; address is left as built.
            addressBlock.SetIsFlagged(true);

            // Both currency-related fields get a minimum version of 8.0, and currency is also
            // locked after its version is set.
            ExchangeRate.SetMinVersion("8.0");
            currency.SetMinVersion("8.0");
            currency.Lock();

            // Reset to 0 so the appends below recount from the start; after the last append it is
            // back at 19.
            FieldCount = 0;
            Fields[FieldCount++] = txnId;
            Fields[FieldCount++] = timeCreated;
            Fields[FieldCount++] = timeModified;
            Fields[FieldCount++] = editSequence;
            Fields[FieldCount++] = transactionNumber;
            Fields[FieldCount++] = payeeEntity;
            Fields[FieldCount++] = apAccount;
            Fields[FieldCount++] = txnDate;
            Fields[FieldCount++] = bankAccount;
            Fields[FieldCount++] = creditCardAccount;
            Fields[FieldCount++] = amount;
            Fields[FieldCount++] = currency;
            Fields[FieldCount++] = ExchangeRate;
            Fields[FieldCount++] = isToBePrinted;
            // isToBePrinted is the 14th append, so FieldCount is 14 here and its index is 13.
            // ResolveSpecialField compares incoming indexes with this stored value.
            isToBePrintedIndex = FieldCount - 1;
            Fields[FieldCount++] = refNumber;
            Fields[FieldCount++] = memo;
            Fields[FieldCount++] = appliedToTxns;
            Fields[FieldCount++] = address;
            Fields[FieldCount++] = addressBlock;

            // Every clear returns the record to method 0 and its required levels, so a caller
            // using method 1 must call SetPaymentMethod again after clearing.
            SetPaymentMethod(0);
        }
        protected internal override void RejectUpdate()
        {
            // The version check comes first, so an older version fails with 752 even in method 1.
            // Only when it passes does a payment method other than 0 raise 421.
            if (!((QbConnection)this).IsCurrentVersionNewer("6.0")) { throw new QuickBooksException(752, "QBXMLVersion must be 6.0 or higher to modify BillPayments."); }
            if (GetQbxmlVersion() != 0) { throw new QuickBooksException(421, "Updates are only allowed for the 'Check' PaymentMethod."); }
        }
        public override void SetQbxmlVersion(string version)
        {
            // The version is checked before the base stores it, so a rejected value never reaches
            // base.SetQbxmlVersion.
            if (!QbConnection.IsVersionNewer(version, "2.0")) { throw new QuickBooksException(752, "The BillPayment component requires that QBXMLVersion be 2.0 or higher."); }
            base.SetQbxmlVersion(version);
        }
        public override void AddRequest()
        {
            // In method 0 an add needs isToBePrinted or refNumber to hold a value, and this is
            // checked before base.AddRequest runs. Method 1 skips the check.
            if (GetQbxmlVersion() == 0) { if (!isToBePrinted.HasValue() && !refNumber.HasValue()) { throw new QuickBooksException(201, "You must set IsToBePrinted or RefNumber when adding Bill Payment Check transactions."); } }
            base.AddRequest();
        }
        /// <summary>
        /// Holds -1 only until ClearFields, which the constructor runs, sets it to 13.
        /// </summary>
        private int isToBePrintedIndex = -1;
        protected internal override int ResolveSpecialField(int fieldIndex, int mode)
        {
            int result;
            // For the isToBePrinted slot, mode 1 with a refNumber value gives 2 and every other
            // case gives 1. For example, mode 1 with no refNumber value gives 1, and mode 0 gives
            // 1 whatever refNumber holds. Every other slot defers to the base.
            if (fieldIndex == isToBePrintedIndex) { if (mode == 1 && refNumber.HasValue()) { result = 2; } else { result = 1; } }
            else { result = base.ResolveSpecialField(fieldIndex, mode); }
            return result;
        }
        /// <summary>
        /// Changed only through SetPaymentMethod, which accepts 0 or 1.
        /// </summary>
        private int paymentMethod = 0;
        /// <summary>
        /// Despite its name this returns paymentMethod, not a version string; ElementName,
        /// RejectUpdate and AddRequest read the method through it.
        /// </summary>
        public  int GetQbxmlVersion()
        {
            int ret = paymentMethod;
            return ret;
        }
        /// <summary>
        /// Each getter from here on returns one field's current value. This one reads txnId. The
        /// next six read the list ID and full name of apAccount, bankAccount and creditCardAccount
        /// in turn. Then come isToBePrinted, memo, payeeEntity's list ID and full name, refNumber,
        /// txnDate and amount.
        /// </summary>
        public  string IsInternationalCountry()
        {
            string ret = txnId.GetValue();
            return ret;
        }
        public  string AddRequestOpenTag()
        {
            string ret = apAccount.GetListId();
            return ret;
        }
        public  string GetMessageFooter()
        {
            string ret = apAccount.GetFullName();
            return ret;
        }
        public  string GetRequestMessage()
        {
            string ret = bankAccount.GetListId();
            return ret;
        }
        public  string GetBankAccountRef()
        {
            string ret = bankAccount.GetFullName();
            return ret;
        }
        public  string GetCreditCardAccountName()
        {
            string ret = creditCardAccount.GetListId();
            return ret;
        }
        public  string IsQbpos()
        {
            string ret = creditCardAccount.GetFullName();
            return ret;
        }
        /// <summary>
        /// The isToBePrinted field is built with false as its initial value.
        /// </summary>
        public  bool GetMessageSetId()
        {
            bool ret = isToBePrinted.GetValue();
            return ret;
        }
        public  string GetRootElementName()
        {
            string ret = memo.GetValue();
            return ret;
        }
        public  string BuildAcctSyncExport()
        {
            string ret = payeeEntity.GetListId();
            return ret;
        }
        public  string ModRequestCloseTag()
        {
            string ret = payeeEntity.GetFullName();
            return ret;
        }
        public  string IsDebugTrace()
        {
            string ret = refNumber.GetValue();
            return ret;
        }
        public  string HasQboeCredentials()
        {
            string ret = txnDate.GetValue();
            return ret;
        }
        public  string RejectWebExport()
        {
            string ret = amount.GetValue();
            return ret;
        }
        /// <summary>
        /// Returns the address as XML text through GetXmlString rather than as a single value;
        /// addressBlock has no getter here.
        /// </summary>
        public  string GetAddress()
        {
            string ret = address.GetXmlString();
            return ret;
        }
        /// <summary>
        /// Setters come in pairs for each reference, one writing the list ID and one the full name:
        /// this one writes apAccount's list ID and SetXPath writes its full name.
        /// </summary>
        public  void SetApAccountName(string value)
        {
            apAccount.SetListId(value);
        }
        public  void SetXPath(string value)
        {
            apAccount.SetFullName(value);
        }
        /// <summary>
        /// Bank account pair: SetBankAccountName writes the list ID and SetBankAccountRef the full
        /// name.
        /// </summary>
        public  void SetBankAccountName(string value)
        {
            bankAccount.SetListId(value);
        }
        public  void SetBankAccountRef(string value)
        {
            bankAccount.SetFullName(value);
        }
        /// <summary>
        /// Credit card account pair: IsVersionAtLeast writes the list ID and LoadCertificateFile
        /// the full name.
        /// </summary>
        public  void IsVersionAtLeast(string value)
        {
            creditCardAccount.SetListId(value);
        }
        public  void LoadCertificateFile(string value)
        {
            creditCardAccount.SetFullName(value);
        }
        /// <summary>
        /// In method 0, setting whether to print also rewrites refNumber with the value from its
        /// own GetCategoryLevel, which ties the two fields together. Method 1 leaves refNumber
        /// untouched.
        /// </summary>
        public  void SetIsToBePrinted(bool value)
        {
            isToBePrinted.SetValueRaw(value);
            if (paymentMethod == 0) { refNumber.SetValue(refNumber.GetCategoryLevel()); }
        }
        /// <summary>
        /// Text values go through SetValue3, while the boolean setter above uses SetValueRaw.
        /// </summary>
        public  void SetMemo(string value)
        {
            memo.SetValue3(value);
        }
        /// <summary>
        /// Payee pair: GetRequest writes payeeEntity's list ID and HasXPathResult its full name.
        /// </summary>
        public  void GetRequest(string value)
        {
            payeeEntity.SetListId(value);
        }
        public  void HasXPathResult(string value)
        {
            payeeEntity.SetFullName(value);
        }
        public  void SetRefNumber(string value)
        {
            // In method 0, setting a reference number clears isToBePrinted's modified mark after
            // the value is stored. This mirrors SetIsToBePrinted touching refNumber.
            refNumber.SetValue3(value);
            if (paymentMethod == 0) { isToBePrinted.ClearModified(); }
        }
        /// <summary>
        /// SetMessageSetId stores txnDate as text through SetValue3.
        /// </summary>
        public  void SetMessageSetId(string value)
        {
            txnDate.SetValue3(value);
        }
        public  void SetPaymentMethod(int method)
        {
            // The two methods swap the required levels of bankAccount and creditCardAccount. They
            // also set both refNumber and isToBePrinted to 1 under method 0, but to 0 and 2 under
            // method 1. For example, switching to 1 gives creditCardAccount the level 0 that
            // bankAccount had under method 0.
            switch (method)
            {
                case 0:
                    bankAccount.SetRequiredLevel(0);
                    creditCardAccount.SetRequiredLevel(2);
                    refNumber.SetRequiredLevel(1);
                    isToBePrinted.SetRequiredLevel(1);
                    break;
                case 1:
                    bankAccount.SetRequiredLevel(2);
                    creditCardAccount.SetRequiredLevel(0);
                    refNumber.SetRequiredLevel(0);
                    isToBePrinted.SetRequiredLevel(2);
                    break;
                default:
                    // Any other value throws before paymentMethod is assigned, so the previous
                    // method and its required levels stay as they were.
                    throw new QuickBooksException(104, "Invalid value for PaymentMethod.");
            }
            paymentMethod = method;
        }
        /// <summary>
        /// Returns the list held by appliedToTxns, which OnDocumentParsed refills through
        /// ReadItems.
        /// </summary>
        public ConnectionList GetAppliedToTxns()
        {
            ConnectionList ret = appliedToTxns.GetItems();
            return ret;
        }
        protected internal override void OnDocumentParsed(XmlTextCodec codec)
        {
            // Applied-to lines are read before the base handles the rest of the parsed document.
            appliedToTxns.ReadItems(codec);
            base.OnDocumentParsed(codec);
        }
        protected internal override string GetContextValue(QueryRequest2 request)
        {
            string value;
            // A request that request.v matches against "AppliedToAggregate" addresses one
            // applied-to line by the index from request.a(). Any other request goes to the base.
            if (request.v("AppliedToAggregate"))
            {
                int index = request.a();
                // An index outside the list, such as 2 when two lines exist or any negative value,
                // yields "" without touching any line.
                if (index < 0 || index >= appliedToTxns.GetItems().ig()) { value = ""; }
                else
                {
                    // The cast assumes every item in appliedToTxns is an AppliedToTxnLine. When
                    // request.D() is true, the line's safe value is returned. Otherwise
                    // request.W() is stored on the line as raw XML and "" is returned.
                    AppliedToTxnLine items = (AppliedToTxnLine)appliedToTxns.GetItems().F(index);
                    if (request.D()) { value = items.GetValueSafe(); }
                    else { items.SetRawXml(request.W()); value = ""; }
                }
            }
            else { value = base.GetContextValue(request); }
            return value;
        }
    }
    /// <summary>
    /// Shared base for credit card charges and credits. The subclasses only supply ElementName, so
    /// the field layout, version gate and payee and account accessors all live here.
    /// </summary>
    internal abstract class CreditCardTransactionBase : ItemAndExpenseTransaction
    {
        internal override int GetLineItemIndex()
        {
            // 16 and 18 are the Fields slots that ClearFields gives expenseLines and itemLines, so
            // these values must change together with that layout.
            int ut = 16;
            return ut;
        }
        internal override int GetGroupIndex()
        {
            int ut = 18;
            return ut;
        }
        protected internal override void ClearFields()
        {
            // The 22-slot array is created before base.ClearFields runs. The local fields are then
            // built, and slots 0 to 21 are each filled exactly once by explicit index, so the slot
            // numbers matter but the statement order does not.
            this.Fields = new FieldBase[22];
            this.FieldCount = 22;
            base.ClearFields();
            // payee and account are declared in this class; transactionDate and amountDue are
            // inherited members rebuilt here.
            this.payee = new ListReferenceField(this, "", "Payee", "PayeeEntityRef", 1, 1, 2);
            this.account = new ListReferenceField(this, "", "Account", "AccountRef", 0, 1, 2);
            this.transactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
            this.amountDue = new DollarAmount(this, "", "Amount", "Amount", 2, 2, 0);
            ((QbRequestBase)this).Fields[0] = ((ItemAndExpenseTransaction)this).txnId;
            ((QbRequestBase)this).Fields[4] = ((ItemAndExpenseTransaction)this).transactionNumber;
            ((QbRequestBase)this).Fields[6] = this.payee;
            ((QbRequestBase)this).Fields[5] = this.account;
            ((QbRequestBase)this).Fields[10] = ((ItemAndExpenseTransaction)this).refNumber;
            ((QbRequestBase)this).Fields[7] = this.transactionDate;
            ((QbRequestBase)this).Fields[15] = ((ItemAndExpenseTransaction)this).clearExpenseLines;
            ((QbRequestBase)this).Fields[16] = ((ItemAndExpenseTransaction)this).expenseLines;
            ((QbRequestBase)this).Fields[17] = ((ItemAndExpenseTransaction)this).clearItemLines;
            ((QbRequestBase)this).Fields[18] = ((ItemAndExpenseTransaction)this).itemLines;
            ((QbRequestBase)this).Fields[8] = this.amountDue;
            ((QbRequestBase)this).Fields[9] = ((ItemAndExpenseTransaction)this).currencyRef;
            ((QbRequestBase)this).Fields[11] = ((ItemAndExpenseTransaction)this).memo;
            ((QbRequestBase)this).Fields[12] = ((ItemAndExpenseTransaction)this).isTaxIncluded;
            ((QbRequestBase)this).Fields[13] = ((ItemAndExpenseTransaction)this).salesTaxCodeRef;
            ((QbRequestBase)this).Fields[1] = ((ItemAndExpenseTransaction)this).timeCreated;
            ((QbRequestBase)this).Fields[2] = ((ItemAndExpenseTransaction)this).timeModified;
            ((QbRequestBase)this).Fields[3] = ((ItemAndExpenseTransaction)this).editSequence;
            ((QbRequestBase)this).Fields[19] = ((ItemAndExpenseTransaction)this).Total;
            ((QbRequestBase)this).Fields[20] = ((ItemAndExpenseTransaction)this).Balance;
            ((QbRequestBase)this).Fields[21] = ((TransactionBase)this).CanadianExchangeRate;
            ((QbRequestBase)this).Fields[14] = ((ItemAndExpenseTransaction)this).ExchangeRate;
        }
        /// <summary>
        /// ClearFields runs here, so the subclass constructors need no body of their own.
        /// </summary>
        public CreditCardTransactionBase(object parent) : base(parent)
        {
            ClearFields();
        }
        protected internal override void RejectUpdate()
        {
            // Only the version is checked; unlike bill payments, there is no payment method
            // restriction.
            if (!((QbConnection)this).IsCurrentVersionNewer("6.0")) { throw new QuickBooksException(752, "QBXMLVersion must be 6.0 or higher to modify Credit Card transactions."); }
        }
        /// <summary>
        /// GetConnectionString and IsEnforceMaxLength read payee's full name and list ID;
        /// GetAccountRef and ModRequestCloseTag read account's full name and list ID.
        /// </summary>
        public string GetConnectionString()
        {
            string ut = this.payee.GetFullName();
            return ut;
        }
        public string IsEnforceMaxLength()
        {
            string ut = this.payee.GetListId();
            return ut;
        }
        public string GetAccountRef()
        {
            string ut = this.account.GetFullName();
            return ut;
        }
        public string ModRequestCloseTag()
        {
            string ut = this.account.GetListId();
            return ut;
        }
        /// <summary>
        /// LoadCertificateFile and IsCurrentVersionNewer write payee's full name and list ID;
        /// GetCustomField and SetAccountName write account's full name and list ID.
        /// </summary>
        public void LoadCertificateFile(string value)
        {
            this.payee.SetFullName(value);
        }
        public void IsCurrentVersionNewer(string value)
        {
            this.payee.SetListId(value);
        }
        public void GetCustomField(string value)
        {
            this.account.SetFullName(value);
        }
        public void SetAccountName(string value)
        {
            this.account.SetListId(value);
        }
        /// <summary>
        /// Assigned in ClearFields, so null only during construction, before that call.
        /// </summary>
        internal ListReferenceField payee = null;
        internal ListReferenceField account = null;
    }
    sealed class CreditCardCharge : CreditCardTransactionBase
    {
        /// <summary>
        /// Charge and credit differ only in this fixed element name.
        /// </summary>
        internal override string ElementName()
        {
            string ret = "CreditCardCharge";
            return ret;
        }
        public CreditCardCharge(object state, object parent) : base(parent)
        {
        }
    }
    sealed class CreditCardCredit : CreditCardTransactionBase
    {
        internal override string ElementName()
        {
            string ret = "CreditCardCredit";
            return ret;
        }
        public CreditCardCredit(object state, object parent) : base(parent)
        {
        }
    }
    // ApplyCheckToTxn
    sealed class ApplyCheckToTxnLine : CompositeField
    {
        /// <summary>
        /// A composite of txnId and amount, which CheckTransaction places in Fields slot 17. The
        /// constructor gives the composite a minimum version of 7.0 and locks it.
        /// </summary>
        public ApplyCheckToTxnLine(object parent, string name, string xmlName, int mode1, int mode2, int mode3) : base(parent, name, xmlName, mode1, mode2, mode3)
        {
            txnId = new TextField(this, "", "TxnID", "TxnID", 0, 0, 2);
            amount = new DollarAmount(this, "", "Amount", "Amount", 1, 1, 2);
            // Children is sized for exactly the two appends that follow, in txnId then amount
            // order.
            this.Children = new FieldBase[2];
            this.Children[ChildCount++] = this.txnId;
            this.Children[ChildCount++] = this.amount;
            this.SetMinVersion("7.0");
            this.Lock();
        }
        /// <summary>
        /// Add requests wrap the children in ApplyCheckToTxnAdd tags, while ModOpenTag and
        /// ModCloseTag supply the ApplyCheckToTxnMod tags for modify requests.
        /// </summary>
        public override string OpenTag()
        {
            string ret = "<ApplyCheckToTxnAdd>";
            return ret;
        }
        public override string CloseTag()
        {
            string ret = "</ApplyCheckToTxnAdd>";
            return ret;
        }
        public override string ModOpenTag()
        {
            string ret = "<ApplyCheckToTxnMod>";
            return ret;
        }
        public override string ModCloseTag()
        {
            string ret = "</ApplyCheckToTxnMod>";
            return ret;
        }
        internal DollarAmount amount = null;
        internal TextField txnId = null;
    }
    // Check
    sealed class CheckTransaction : ItemAndExpenseTransaction
    {
        internal override string ElementName()
        {
            string ret = "Check";
            return ret;
        }
        /// <summary>
        /// 19 and 21 are the Fields slots of expenseLines and itemLines in this class's ClearFields
        /// layout, and they must change with it.
        /// </summary>
        internal override int GetLineItemIndex()
        {
            int ret = 19;
            return ret;
        }
        internal override int GetGroupIndex()
        {
            int ret = 21;
            return ret;
        }
        protected internal override void ClearFields()
        {
            // Unlike the credit card base, the base clear runs first and the 25-slot array is
            // created afterwards, replacing any Fields array the base built. Slots 0 to 24 are
            // then each filled once by explicit index.
            base.ClearFields();
            this.Fields = new FieldBase[25];
            this.FieldCount = 25;
            this.payee = new ListReferenceField(this, "", "Payee", "PayeeEntityRef", 1, 1, 2);
            this.account = new ListReferenceField(this, "", "Account", "AccountRef", 0, 1, 2);
            this.amountDue = new DollarAmount(this, "", "Amount", "Amount", 2, 2, 0);
            this.address = new Address(this, "", "Address", "Address", 1, 1, 2);
            this.isToBePrinted = new BoolField(this, false, "IsToBePrinted", "IsToBePrinted", 1, 1, 2);
            this.transactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 0, 1, 2);
            this.salesTaxCode = new ListReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
            this.isTaxIncluded2 = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
            this.applyCheckToTxn = new ApplyCheckToTxnLine(this, "ApplyCheckToTxn", "ApplyCheckToTxn", 1, 1, 2);
            // isTaxIncluded2 and salesTaxCode need version 6.0, and applyCheckToTxn needs 7.0,
            // which its own constructor already set. These three fields and address are then
            // locked.
            this.isTaxIncluded2.SetMinVersion("6.0");
            this.salesTaxCode.SetMinVersion("6.0");
            this.applyCheckToTxn.SetMinVersion("7.0");
            this.address.Lock();
            this.salesTaxCode.Lock();
            this.isTaxIncluded2.Lock();
            this.applyCheckToTxn.Lock();
            ((QbRequestBase)this).Fields[0] = ((ItemAndExpenseTransaction)this).txnId;
            ((QbRequestBase)this).Fields[1] = ((ItemAndExpenseTransaction)this).timeCreated;
            ((QbRequestBase)this).Fields[2] = ((ItemAndExpenseTransaction)this).timeModified;
            ((QbRequestBase)this).Fields[3] = ((ItemAndExpenseTransaction)this).editSequence;
            ((QbRequestBase)this).Fields[4] = ((ItemAndExpenseTransaction)this).transactionNumber;
            ((QbRequestBase)this).Fields[6] = this.payee;
            ((QbRequestBase)this).Fields[8] = this.transactionDate;
            ((QbRequestBase)this).Fields[5] = this.account;
            ((QbRequestBase)this).Fields[9] = this.amountDue;
            ((QbRequestBase)this).Fields[10] = ((ItemAndExpenseTransaction)this).currencyRef;
            ((QbRequestBase)this).Fields[18] = ((ItemAndExpenseTransaction)this).clearExpenseLines;
            ((QbRequestBase)this).Fields[19] = ((ItemAndExpenseTransaction)this).expenseLines;
            ((QbRequestBase)this).Fields[20] = ((ItemAndExpenseTransaction)this).clearItemLines;
            ((QbRequestBase)this).Fields[21] = ((ItemAndExpenseTransaction)this).itemLines;
            ((QbRequestBase)this).Fields[12] = this.address;
            ((QbRequestBase)this).Fields[11] = ((ItemAndExpenseTransaction)this).memo;
            ((QbRequestBase)this).Fields[7] = ((ItemAndExpenseTransaction)this).refNumber;
            ((QbRequestBase)this).Fields[14] = this.isTaxIncluded2;
            ((QbRequestBase)this).Fields[15] = this.salesTaxCode;
            ((QbRequestBase)this).Fields[13] = this.isToBePrinted;
            ((QbRequestBase)this).Fields[22] = ((ItemAndExpenseTransaction)this).Total;
            ((QbRequestBase)this).Fields[23] = ((ItemAndExpenseTransaction)this).Balance;
            ((QbRequestBase)this).Fields[24] = ((TransactionBase)this).CanadianExchangeRate;
            ((QbRequestBase)this).Fields[16] = ((ItemAndExpenseTransaction)this).ExchangeRate;
            ((QbRequestBase)this).Fields[17] = this.applyCheckToTxn;
        }
        protected internal override void RejectUpdate()
        {
            // Only the version is gated for checks.
            if (!((QbConnection)this).IsCurrentVersionNewer("6.0")) { throw new QuickBooksException(752, "QBXMLVersion must be 6.0 or higher to modify Checks."); };
        }
        public CheckTransaction(object state, object parent) : base(parent)
        {
            // Notifier is assigned only when state is a CheckState.
            if (state is CheckState) { Notifier = (CheckState)state; }
            ClearFields();
        }
        /// <summary>
        /// In this class GetQbxmlVersion returns the payee's full name, not a payment method as in
        /// the bill payment record; ParseConnectionString returns the payee's list ID.
        /// </summary>
        public string GetQbxmlVersion()
        {
            string ret = this.payee.GetFullName();
            return ret;
        }
        public string ParseConnectionString()
        {
            string ret = this.payee.GetListId();
            return ret;
        }
        /// <summary>
        /// GetConnectionString and GetAccountName read account's full name and list ID;
        /// AddRequestOpenTag returns address as XML text.
        /// </summary>
        public string GetConnectionString()
        {
            string ret = this.account.GetFullName();
            return ret;
        }
        public string GetAccountName()
        {
            string ret = this.account.GetListId();
            return ret;
        }
        public string AddRequestOpenTag()
        {
            string ret = this.address.GetXmlString();
            return ret;
        }
        public bool GetMessageSetId()
        {
            bool ret = isToBePrinted.GetValue();
            return ret;
        }
        /// <summary>
        /// SetPayeeRef writes payee's full name and SetPayeeName its list ID; SetAccountRef and
        /// SetAccountName split the account the same way.
        /// </summary>
        public void SetPayeeRef(string value)
        {
            this.payee.SetFullName(value);
        }
        public void SetPayeeName(string value)
        {
            this.payee.SetListId(value);
        }
        public void SetAccountRef(string value)
        {
            this.account.SetFullName(value);
        }
        public void SetAccountName(string value)
        {
            this.account.SetListId(value);
        }
        /// <summary>
        /// Passes the value to address as an XML fragment.
        /// </summary>
        public void IsVersionAtLeast(string value)
        {
            this.address.SetXmlFragment(value);
        }
        /// <summary>
        /// This setter does not touch refNumber, unlike the bill payment setter of the same name.
        /// </summary>
        public void SetIsToBePrinted(bool value)
        {
            this.isToBePrinted.SetValueRaw(value);
        }
        protected internal override string GetContextValue(QueryRequest2 request)
        {
            string value;
            // Two request names map onto applyCheckToTxn's TxnID and Amount children by child
            // name. When request.D() is true the child is read through FindChildValue. Otherwise
            // request.W() is written with SetChildValue and "" is returned. Any other name goes to
            // the base.
            if (request.v("ApplyCheckToTxnId"))
            {
                if (request.D()) { value = this.applyCheckToTxn.FindChildValue("TxnID"); }
                else { this.applyCheckToTxn.SetChildValue("TxnID", request.W()); value = ""; }
            }
            else if (request.v("ApplyCheckToTxnAmount"))
            {
                if (request.D()) { value = applyCheckToTxn.FindChildValue("Amount"); }
                else { this.applyCheckToTxn.SetChildValue("Amount", request.W()); value = ""; }
            }
            else { value = base.GetContextValue(request); }
            return value;
        }
        /// <summary>
        /// All seven references are built in ClearFields.
        /// </summary>
        internal ListReferenceField payee = null;
        internal ListReferenceField account = null;
        internal Address address = null;
        internal BoolField isToBePrinted = null;
        internal BoolField isTaxIncluded2 = null;
        internal ListReferenceField salesTaxCode = null;
        internal ApplyCheckToTxnLine applyCheckToTxn = null;
    }
    // SubscribedServices
    sealed class SubscribedServiceList : FieldBase
    {
        /// <summary>
        /// A field that holds parsed subscribed services rather than a value to send.
        /// </summary>
        internal SubscribedServiceList(object parent, string name, string xmlName, int mode1, int mode2, int mode3) : base(parent, name, xmlName, mode1, mode2, mode3) { }
        /// <summary>
        /// Replaced on each SetValue rather than appended to, so it reflects only the most recent
        /// fragment.
        /// </summary>
        private ConnectionList services = new ConnectionList();
        /// <summary>
        /// Builds no XML and reports no value, so this field adds nothing to an outgoing request;
        /// its data is reached only through GetServices.
        /// </summary>
        internal override string BuildXml()
        {
            string ret = "";
            return ret;
        }
        internal override bool HasValue()
        {
            bool ret = false;
            return ret;
        }
        internal override string GetValueSafe()
        {
            string ret = "";
            return ret;
        }
        internal override void SetValue(string value)
        {
            // The list is replaced before parsing starts, so a parse failure leaves only the
            // services added before the failure.
            services = new ConnectionList();
            try
            {
                XmlTextCodec codec = new XmlTextCodec();
                codec.sV(true);
                // The fragment is wrapped in a SubscribedServices root so that several sibling
                // service elements form one document for the codec.
                codec.sd("<SubscribedServices>" + value + "</SubscribedServices>");
                codec.sy("/SubscribedServices");
                ConnectionList serviceNodes = codec.um();
                for (int i = 0; i < serviceNodes.ig(); i++)
                {
                    // For each service node, children named Name, Domain and ServiceStatus are
                    // picked up, and any other child is ignored. A missing child stays "", and a
                    // repeated name keeps its last occurrence. For example, a node with only Name
                    // and Domain children yields a service whose status is "".
                    ConnectionList children = ((XmlNode)serviceNodes.F(i)).M();
                    string name = "";
                    string domain = "";
                    string serviceStatus = "";
                    for (int j = 0; j < children.ig(); j++)
                    {
                        XmlNode child = (XmlNode)children.F(j);
                        if (child.a().Equals("Name")) { name = child.K(); }
                        else if (child.a().Equals("Domain")) { domain = child.K(); }
                        else if (child.a().Equals("ServiceStatus")) { serviceStatus = child.K(); }
                    }
                    // One SubscribedService is added per node, even when none of the three
                    // children was found.
                    services.Add(new SubscribedService(name, domain, serviceStatus));
                }
            }
            //Problems parsing the <SubscribedServices></SubscribedServices>section cannot be recovered from,
            //so no further services are returned.
            catch (SdkException) { }
        }
        /// <summary>
        /// Returns the list object itself, not a copy, so a caller's reference goes stale once the
        /// next SetValue replaces it.
        /// </summary>
        public ConnectionList GetServices()
        {
            ConnectionList ret = services;
            return ret;
        }
    }
    /* CompanyInfo */
    sealed class CompanyRecord : QbRequestBase
    {
        /// <summary>
        /// ownerId and fileId below are plain strings kept outside the Fields table; the rest are
        /// built in ClearFields.
        /// </summary>
        internal TextField companyName = null;
        internal TextField legalName = null;
        internal Address address = null;
        internal Address legalAddress = null;
        internal Address shipToAddress = null;
        internal TextField phone = null;
        internal TextField fax = null;
        internal TextField email = null;
        internal TextField website = null;
        internal TextField firstMonthFiscal = null;
        internal TextField firstMonthTax = null;
        internal TextField companyType = null;
        internal TextField ein = null;
        internal TextField ssn = null;
        internal TextField taxForm = null;
        internal BoolField isSampleCompany = null;
        /// <summary>
        /// Set by SetOwnerId for the next query, and overwritten by OnDocumentParsed with whatever
        /// OwnerID the response carries.
        /// </summary>
        internal string ownerId = "";
        internal Address addressBlock = null;
        internal Address shipToAddressBlock = null;
        internal SubscribedServiceList subscribedServices = null;
        internal string fileId = "";
        internal override string ElementName()
        {
            string ret = "Company";
            return ret;
        }
        /// <summary>
        /// Company uses empty prefixes and suffixes for both its request and query element names.
        /// </summary>
        internal override string GetPrefix()
        {
            string ret = "";
            return ret;
        }
        internal override string GetSuffix()
        {
            string ret = "";
            return ret;
        }
        internal override string QueryPrefix()
        {
            string ret = "";
            return ret;
        }
        internal override string QuerySuffix()
        {
            string ret = "";
            return ret;
        }
        protected internal override void ClearFields()
        {
            // Sized for the 19 appends below; FieldCount is reset to 0 just before them and ends
            // at 19.
            this.Fields = new FieldBase[19];
            this.isSampleCompany = new BoolField(this, false, "IsSampleCompany", "IsSampleCompany", 2, 2, 0);
            this.companyName = new TextField(this, "", "CompanyName", "CompanyName", 2, 2, 0);
            this.legalName = new TextField(this, "", "LegalName", "LegalCompanyName", 2, 2, 0);
            this.address = new Address(this, "", "Address", "Address", 2, 2, 0);
            this.legalAddress = new Address(this, "", "LegalAddress", "LegalAddress", 2, 2, 0);
            this.shipToAddress = new Address(this, "", "ShipToAddress", "CompanyAddressForCustomer", 2, 2, 0);
            this.phone = new TextField(this, "", "Phone", "Phone", 2, 2, 0);
            this.fax = new TextField(this, "", "Fax", "Fax", 2, 2, 0);
            this.email = new TextField(this, "", "Email", "Email", 2, 2, 0);
            this.website = new TextField(this, "", "Website", "CompanyWebSite", 2, 2, 0);
            this.firstMonthFiscal = new TextField(this, "", "FirstMonthFiscal", "FirstMonthFiscalYear", 2, 2, 0);
            this.firstMonthTax = new TextField(this, "", "FirstMonthTax", "FirstMonthIncomeTaxYear", 2, 2, 0);
            this.companyType = new TextField(this, "", "CompanyType", "CompanyType", 2, 2, 0);
            this.ssn = new TextField(this, "", "SSN", "SSN", 2, 2, 0);
            this.ein = new TextField(this, "", "EIN", "EIN", 2, 2, 0);
            this.taxForm = new TextField(this, "", "TaxForm", "TaxForm", 2, 2, 0);
            this.addressBlock = new Address(this, "", "AddressBlock", "AddressBlock", 2, 2, 0);
            this.shipToAddressBlock = new Address(this, "", "ShipToAddressBlock", "CompanyAddressBlockForCustomer", 2, 2, 0);
            this.subscribedServices = new SubscribedServiceList(this, "SubscribedServices", "SubscribedServices", 2, 2, 0);
            // Both address blocks are flagged, while the three plain addresses are not.
            this.shipToAddressBlock.SetIsFlagged(true);
            this.addressBlock.SetIsFlagged(true);

            this.FieldCount = 0;
            this.Fields[FieldCount++] = this.isSampleCompany;
            this.Fields[FieldCount++] = this.companyName;
            this.Fields[FieldCount++] = this.legalName;
            this.Fields[FieldCount++] = this.address;
            this.Fields[FieldCount++] = this.legalAddress;
            this.Fields[FieldCount++] = this.shipToAddress;
            this.Fields[FieldCount++] = this.phone;
            this.Fields[FieldCount++] = this.fax;
            this.Fields[FieldCount++] = this.email;
            this.Fields[FieldCount++] = this.website;
            this.Fields[FieldCount++] = this.firstMonthFiscal;
            this.Fields[FieldCount++] = this.firstMonthTax;
            this.Fields[FieldCount++] = this.companyType;
            this.Fields[FieldCount++] = this.ein;
            this.Fields[FieldCount++] = this.ssn;
            this.Fields[FieldCount++] = this.taxForm;
            this.Fields[FieldCount++] = this.addressBlock;
            this.Fields[FieldCount++] = this.shipToAddressBlock;
            this.Fields[FieldCount++] = this.subscribedServices;
        }
        public CompanyRecord(object state, object parent) : base(parent)
        {
            if (state is CompanyState) { Notifier = (CompanyState)state; }
            ClearFields();
        }
        /// <summary>
        /// The steps run in order: prepare the connection, build and send one request, then
        /// disconnect. The footer comes from base.GetMessageFooter because this class defines its
        /// own GetMessageFooter, which returns the ship-to address XML.
        /// </summary>
        public void RunQuery()
        {
            PrepareConnection();
            string request = BuildRequestMessage(3) + BuildCompanyQuery() + base.GetMessageFooter();
            SendRequest2(request, 3);
            Disconnect();
        }
        /// <summary>
        /// GetRootElementName and GetConnectionMode return the company and legal names; the next
        /// three return the address, legal address and ship-to address as XML text.
        /// </summary>
        public string GetRootElementName()
        {
            string ret = this.companyName.GetValue();
            return ret;
        }
        public string GetConnectionMode()
        {
            string ret = this.legalName.GetValue();
            return ret;
        }
        public string GetAddressLines()
        {
            string ret = this.address.GetXmlString();
            return ret;
        }
        public string AddRequestOpenTag()
        {
            string ret = this.legalAddress.GetXmlString();
            return ret;
        }
        public string GetMessageFooter()
        {
            string ret = this.shipToAddress.GetXmlString();
            return ret;
        }
        public string GetPhone()
        {
            string ret = this.phone.GetValue();
            return ret;
        }
        /// <summary>
        /// IsQbpos, GetConnectionString and ModRequestCloseTag return fax, email and website.
        /// </summary>
        public string IsQbpos()
        {
            string ret = this.fax.GetValue();
            return ret;
        }
        public string GetConnectionString()
        {
            string ret = this.email.GetValue();
            return ret;
        }
        public string ModRequestCloseTag()
        {
            string ret = this.website.GetValue();
            return ret;
        }
        public string GetFirstMonthFiscal()
        {
            string ret = this.firstMonthFiscal.GetValue();
            return ret;
        }
        /// <summary>
        /// HasQboeCredentials, IsDebugTrace, GetQbxmlVersion and RejectWebExport return
        /// firstMonthTax, ein, ssn and taxForm.
        /// </summary>
        public string HasQboeCredentials()
        {
            string ret = this.firstMonthTax.GetValue();
            return ret;
        }
        public string GetCompanyType()
        {
            string ret = this.companyType.GetValue();
            return ret;
        }
        public string IsDebugTrace()
        {
            string ret = this.ein.GetValue();
            return ret;
        }
        public string GetQbxmlVersion()
        {
            string ret = this.ssn.GetValue();
            return ret;
        }
        public string RejectWebExport()
        {
            string ret = this.taxForm.GetValue();
            return ret;
        }
        /// <summary>
        /// Returns the list object held by subscribedServices, so it reflects the last SetValue
        /// that field received.
        /// </summary>
        public ConnectionList GetSubscribedServices()
        {
            ConnectionList ret = this.subscribedServices.GetServices();
            return ret;
        }
        /// <summary>
        /// The stored value is used by BuildCompanyQuery. OnDocumentParsed resets it to "", so it
        /// must be set again before each query that needs it.
        /// </summary>
        public void SetOwnerId(string value)
        {
            this.ownerId = value;
        }
        /// <summary>
        /// With no owner ID and an empty result from BuildIncludeRetElements, this returns
        /// "&lt;CompanyQueryRq /&gt;". If that result is some text T, it returns
        /// "&lt;CompanyQueryRq&gt;T&lt;/CompanyQueryRq&gt;". An owner ID adds an OwnerID element
        /// after T, even when T is empty.
        /// </summary>
        private string BuildCompanyQuery()
        {
            string ret;
            string includeElements = BuildIncludeRetElements();
            if (ownerId == null || ownerId.Length == 0)
            {
                if (((IConnectorConfig)this).GetTextLength(includeElements) > 0) { ret = "<CompanyQueryRq>" + includeElements + "</CompanyQueryRq>"; }
                else { ret = "<CompanyQueryRq />"; }
            }
            else { ret = "<CompanyQueryRq>" + includeElements + "<OwnerID>" + ownerId + "</OwnerID></CompanyQueryRq>"; }
            return ret;
        }
        protected internal override void OnDocumentParsed(XmlTextCodec codec)
        {
            // Both IDs are cleared first so that values from an earlier response never survive a
            // new parse.
            ownerId = "";
            fileId = "";
            // The owner ID is read only when the /[1]/DataExtRet/OwnerID path exists. The FileID
            // custom field is looked up only when that ID came back non-empty.
            if (codec.HasXPath("/[1]/DataExtRet/OwnerID"))
            {
                codec.sy("/[1]/DataExtRet/OwnerID");
                ownerId = codec.GetText();
            }
            if (ownerId != null && ownerId.Length > 0)
            {
                fileId = GetCustomField("FileID");
            }
        }
    }
    /// <summary>
    /// A holder of three strings with getters only. Clone makes a member-wise copy, and because
    /// strings are immutable, the copy and the original stay independent.
    /// </summary>
    sealed class SubscribedService : System.ICloneable
    {
        public object Clone()
        {
            object ret = MemberwiseClone();
            return ret;
        }

        private string name = "";
        /// <summary>
        /// The parameterless constructor sets all three values to "", which the field initializers
        /// already give.
        /// </summary>
        public SubscribedService()
        {
            this.name = "";
            this.domain = "";
            this.serviceStatus = "";
        }
        public SubscribedService(string name, string domain, string serviceStatus)
        {
            this.name = name;
            this.domain = domain;
            this.serviceStatus = serviceStatus;
        }
        private string domain = "";
        public string GetDomain()
        {
            string ret = this.domain;
            return ret;
        }
        private string serviceStatus = "";
        public string GetServiceStatus()
        {
            string ret = this.serviceStatus;
            return ret;
        }
        public string GetName()
        {
            string ret = this.name;
            return ret;
        }
    }
    /// <summary>
    /// Creates the item list on first use and appends a ServiceLine built from entry. It then
    /// configures the item returned by Items.io(), setting SourceName as its prefix, TargetName as
    /// its override name, OwnerName as its reference prefix and FilterName as its element name.
    /// </summary>
    internal class LineItemCollection : LineGroup
    {
        internal LineItemCollection(object parent, string name, string xmlName, string childName, string childXmlName, int mode1, int mode2, int mode3) : base(parent, name, xmlName, childName, childXmlName, mode1, mode2, mode3) { }
        public override void AddEntry(string entry)
        {
            if (Items == null) { Items = new ConnectionList(); }
            Items.Add(new ServiceLine(entry));
            ((ServiceLine)Items.io()).SetPrefix(SourceName);
            ((AddModField)(ServiceLine)Items.io()).SetOverrideName(TargetName);
            ((ServiceLine)Items.io()).SetRefPrefix(OwnerName);
            ((ServiceLine)Items.io()).SetElementName(FilterName);
        }
    }
    sealed class AccountLineCollection : LineItemCollection
    {
        internal AccountLineCollection(object parent, string name, string xmlName, string childName, string childXmlName, int mode1, int mode2, int mode3) : base(parent, name, xmlName, childName, childXmlName, mode1, mode2, mode3) { }
        /// <summary>
        /// Appends a CreditMemoLine instead, and applies none of the four settings that the base
        /// applies to its ServiceLine entries.
        /// </summary>
        public override void AddEntry(string entry)
        {
            if (Items == null) { Items = new ConnectionList(); }
            Items.Add(new CreditMemoLine(entry));
        }
    }
}
