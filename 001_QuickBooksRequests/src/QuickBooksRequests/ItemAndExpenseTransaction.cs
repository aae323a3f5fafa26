/*
 * Models QuickBooks transaction requests: an inventory adjustment with its adjustment lines, a
 * line that applies a payment or credit to another transaction, and an abstract chain of
 * item-and-expense transactions that ends in Bill. Each concrete transaction's constructor stores
 * its notifier and then calls ClearFields. ClearFields creates one field object per element and
 * registers them in the Fields array, and GetLineItemIndex and GetGroupIndex return positions in
 * that array. The line classes assemble their XML in BuildXml and throw QuickBooksException when a
 * required combination of values is missing. GetContextValue answers named properties by testing
 * the context against each name in turn, reading or writing the matching field, and otherwise
 * handing the context to the base class.
 */
using System;

using System.Data;

namespace QuickBooksRequests
{
    /// <summary>
    /// Summary description for AdjustInventory.
    /// </summary>
    internal sealed class InventoryAdjustment : TransactionBase
    {
        override internal string ElementName()
        {
            return "InventoryAdjustment";
        }
        /// <summary>
        /// The notifier is stored only when component is an AdjustInventoryComponent; any other
        /// object leaves Notifier as the base class set it. ClearFields must run before any
        /// accessor is used, because every field reference is null until it runs.
        /// </summary>
        public InventoryAdjustment(object component, object owner) : base(owner)
        {
            if (component is AdjustInventoryComponent)
            {
                this.Notifier = (AdjustInventoryComponent)component;
            }
            this.ClearFields();
        }
        protected internal override void ClearFields()
        {
            // Builds a fresh set of field objects each time it is called, so calling it again
            // discards every value set so far. The array size of 13 matches the 13 registrations
            // below.
            Fields = new FieldBase[13];
            txnId = new TextField(this, "", "Id", "TxnID", 2, 2, 0);
            timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
            timeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
            editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 2, 2, 16);
            transactionNumber = new IntegerField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
            accountRef = new ListReferenceField(this, "", "Account", "AccountRef", 0, 2, 2);
            inventorySiteRef = new ListReferenceField(this, "", "InventorySite", "InventorySiteRef", 1, 2, 2);
            transactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 2, 2);
            refNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 2, 2, 20);
            customerRef = new ListReferenceField(this, "", "Customer", "CustomerRef", 1, 2, 2);
            classRef = new ListReferenceField(this, "", "Class", "ClassRef", 1, 2, 2);
            memo = new TextField(this, "", "Memo", "Memo", 1, 2, 2, 4095);
            adjustmentLines = new EntryLineGroup(this, "InventoryAdjustmentLine", "", "InventoryAdjustmentLineRet", "", 0, 2, 2);
            // The order of registration fixes each field's slot in Fields. inventorySiteRef is
            // created fourth among the editable fields but is registered after refNumber, in slot
            // 8.
            FieldCount = 0;
            Fields[FieldCount++] = txnId;
            Fields[FieldCount++] = timeCreated;
            Fields[FieldCount++] = timeModified;
            Fields[FieldCount++] = editSequence;
            Fields[FieldCount++] = transactionNumber;
            Fields[FieldCount++] = accountRef;
            Fields[FieldCount++] = transactionDate;
            Fields[FieldCount++] = refNumber;
            Fields[FieldCount++] = inventorySiteRef;
            Fields[FieldCount++] = customerRef;
            Fields[FieldCount++] = classRef;
            Fields[FieldCount++] = memo;
            Fields[FieldCount++] = adjustmentLines;
            // The line group is registered last, so this resolves to slot 12; GetGroupIndex
            // returns it.
            lineGroupIndex = FieldCount - 1;
        }
        public override void SetQbxmlVersion(string version)
        {
            // When IsVersionNewer(version, "2.0") is false, error 0x2f0 is thrown before
            // base.SetQbxmlVersion runs, so a rejected version is never passed on to the base
            // class.
            if (!QbConnection.IsVersionNewer(version, "2.0"))
            {
                throw new QuickBooksException(0x2f0, "The AdjustInventory component requires that QBXMLVersion be 2.0 or higher.");
            }
            base.SetQbxmlVersion(version);
        }
        /// <summary>
        /// Each public accessor from here through SetMemo forwards to a single field object.
        /// Getters return that field's value, list ID or full name as text, and setters pass the
        /// string straight to it with no checks of their own. Read each one by the field it
        /// touches.
        /// </summary>
        public string GetRootElementName()
        {
            return txnId.GetValue();
        }
        public string GetMessageFooter()
        {
            return accountRef.GetFullName();
        }
        public string GetAccountFullName()
        {
            return accountRef.GetListId();
        }
        public string GetClassFullName()
        {
            return classRef.GetListId();
        }
        public string IsDebugTrace()
        {
            return classRef.GetFullName();
        }
        public string GetConnectionString()
        {
            return customerRef.GetFullName();
        }
        public string GetCustomerFullName()
        {
            return customerRef.GetListId();
        }
        public string IsQbpos()
        {
            return memo.GetValue();
        }
        public string GetRefNumber()
        {
            return refNumber.GetValue();
        }
        public string GetQbxmlVersion()
        {
            return transactionDate.GetValue();
        }
        public void SetStatusText(string value)
        {
            accountRef.SetFullName(value);
        }
        public void IsCurrentVersionNewer(string value)
        {
            accountRef.SetListId(value);
        }
        public void SetClassFullName(string value)
        {
            classRef.SetListId(value);
        }
        public void ImportAcctSync(string value)
        {
            classRef.SetFullName(value);
        }
        public void SetCustomerFullName(string value)
        {
            customerRef.SetFullName(value);
        }
        public void SetCustomerListId(string value)
        {
            customerRef.SetListId(value);
        }
        public void GetRequest(string value)
        {
            refNumber.AssignValue(value);
        }
        public void SetTransactionDate(string value)
        {
            transactionDate.AssignValue(value);
        }
        public void SetMemo(string value)
        {
            memo.AssignValue(value);
        }
        /// <summary>
        /// -1 signals that no single line-item field exists for this transaction; adjustment lines
        /// are reached only through the group index.
        /// </summary>
        internal override int GetLineItemIndex()
        {
            return -1;
        }
        internal override int GetGroupIndex()
        {
            return lineGroupIndex;
        }
        /// <summary>
        /// Returns the live collection of adjustment lines, so adding or removing items here
        /// changes what the transaction holds.
        /// </summary>
        public ConnectionList GetRequestMessage()
        {
            return adjustmentLines.GetItems();
        }

        /// <summary>
        /// Handles three property names itself, testing them in a fixed order, and passes anything
        /// else to the base class. In each handled branch, a true D() reads the field and returns
        /// it, while a false D() writes the text from W() into the field and returns an empty
        /// string.
        /// </summary>
        protected internal override string GetContextValue(QueryRequest2 context)
        {
            int index;
            string result;
            if (!context.v("Adjustments.LotNumber"))
            {
                if (!context.v("InventorySiteName"))
                {
                    if (!context.v("InventorySiteId"))
                    {
                        result = base.GetContextValue(context);
                    }
                    else if (context.D())
                    {
                        result = this.inventorySiteRef.GetListId();
                    }
                    else
                    {
                        this.inventorySiteRef.SetListId(context.W());
                        result = "";
                    }
                }
                else if (context.D())
                {
                    result = this.inventorySiteRef.GetFullName();
                }
                else
                {
                    this.inventorySiteRef.SetFullName(context.W());
                    result = "";
                }
            }
            else
            {
                // The index from a() is used as given to pick the adjustment line; it is not
                // range-checked here.
                index = context.a();
                if (context.D())
                {
                    // The read path goes through GetFlags and the write path through SetRefPrefix;
                    // on AdjustmentLine both of these act on lotNumber.
                    result = ((AdjustmentLine)this.adjustmentLines.GetItems().F(index)).GetFlags();
                }
                else
                {
                    ((AdjustmentLine)this.adjustmentLines.GetItems().F(index)).SetRefPrefix(context.W());
                    result = "";
                }
            }
            return result;
        }

        TextField txnId;
        TextField timeCreated;
        TextField timeModified;
        TextField editSequence;
        IntegerField transactionNumber;
        ListReferenceField accountRef;
        ListReferenceField inventorySiteRef;
        DateField transactionDate;
        TextField refNumber;
        ListReferenceField customerRef;
        ListReferenceField classRef;
        TextField memo;
        EntryLineGroup adjustmentLines;
        /// <summary>
        /// Slot of adjustmentLines in Fields, set at the end of ClearFields.
        /// </summary>
        int lineGroupIndex;
	}

    /// <summary>
    /// Summary description for AdjustmentLine.
    /// </summary>
    internal sealed class AdjustmentLine : AddModField, ICloneable
    {
        public AdjustmentLine()
        {
            this.Initialize("AdjustmentLine", 1, 1, 2);
        }
        public AdjustmentLine(string value) : this()
        {
            SetValue(value);
        }
        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone and the original share the same field
        /// objects, and a change made through one is seen through the other.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        override public string GetElementPrefix()
        {
            return "AdjustmentLineRet";
        }
        /// <summary>
        /// Creates the seven child fields and registers them in this order; Children and ChildCount
        /// have to agree, with 7 slots for 7 registrations. The fields are built with a null owner.
        /// </summary>
        protected internal override void OnInitialized()
        {
            nameField = new TextField(null, "", "LineId", "TxnLineID", 2, 2, 0);
            item = new ListReferenceField(null, "", "Item", "ItemRef", 0, 2, 2);
            newQuantity = new FloatField(null, "", "NewQuantity", "NewQuantity", 1, 2, 1);
            newValue = new DollarAmount(null, "", "NewValue", "NewValue", 1, 2, 1);
            lotNumber = new TextField(null, "", "LotNumber", "LotNumber", 1, 2, 2);
            quantityDifference = new FloatField(null, "", "QuantityDifference", "QuantityDifference", 1, 2, 2);
            valueDifference = new DollarAmount(null, "", "ValueDifference", "ValueDifference", 2, 2, 0);
            Children = new FieldBase[7];
            ChildCount = 0;
            Children[ChildCount++] = nameField;
            Children[ChildCount++] = item;
            Children[ChildCount++] = newQuantity;
            Children[ChildCount++] = newValue;
            Children[ChildCount++] = lotNumber;
            Children[ChildCount++] = quantityDifference;
            Children[ChildCount++] = valueDifference;
        }

        /// <summary>
        /// The accessors below each read or write one child field, named in their body, and do no
        /// validation.
        /// </summary>
        public string GetRequiredLevel()
        {
            return item.GetListId();
        }
        public string IsLocked()
        {
            return item.GetFullName();
        }
        public string IsFlagged()
        {
            return quantityDifference.IsLocked();
        }
        public string GetRequirement()
        {
            return valueDifference.GetValue();
        }
        public string GetNewValue()
        {
            return newValue.GetValue();
        }
        public string GetNewQuantity()
        {
            return newQuantity.IsLocked();
        }
        public string GetFlags()
        {
            return lotNumber.GetValue();
        }
        public void SetExcludeMode(string value)
        {
            item.SetListId(value);
        }
        public void SetOverrideName(string value)
        {
            item.SetFullName(value);
        }
        public void SetRefPrefix(string value)
        {
            lotNumber.SetValue3(value);
        }
        /// <summary>
        /// Writes an empty string into newQuantity and newValue before storing the difference.
        /// BuildXml checks newValue first and prefers newQuantity over quantityDifference, so a
        /// value left in either of those would win over the difference.
        /// </summary>
        public void SetQuantityDifference(string value)
        {
            newQuantity.SetValue4("");
            newValue.SetValue2("");
            quantityDifference.SetValue4(value);
        }
        /// <summary>
        /// Empties only quantityDifference, so a quantity set earlier is kept. For example,
        /// SetNewQuantity("5") followed by SetNewValue("100") leaves both set, and BuildXml then
        /// writes both inside ValueAdjustment.
        /// </summary>
        public void SetNewValue(string value)
        {
            quantityDifference.SetValue4("");
            newValue.SetValue2(value);
        }
        /// <summary>
        /// Empties quantityDifference and leaves newValue untouched. A value set earlier still
        /// sends BuildXml down the ValueAdjustment branch, which also carries this quantity.
        /// </summary>
        public void SetNewQuantity(string value)
        {
            quantityDifference.SetValue4("");
            newQuantity.SetValue4(value);
        }
        /// <summary>
        /// Writes the open tag and then the item reference. After that comes exactly one of a
        /// ValueAdjustment block (when newValue has a value) or a QuantityAdjustment block, then an
        /// optional LotNumberAdjustment block, and finally the close tag. Any exception thrown
        /// along the way discards the partly built text.
        /// </summary>
        internal override string BuildXml()
        {
            XmlBuilder xml = new XmlBuilder();
            xml.sq(this.OpenTag());
            // The item is checked only after the open tag has been written, but the throw abandons
            // the builder, so no partial XML is returned.
            if (!item.HasValue())
            {
                throw new QuickBooksException(0xc9, "Required field Adjustment ItemRef not specified.");
            }
            xml.sq(item.BuildXml());
            // A value adjustment may also carry newQuantity, which is written before NewValue
            // inside the same element. quantityDifference is ignored in this branch even when it
            // is set.
            if (newValue.HasValue())
            {
                xml.sq("<ValueAdjustment>");
                if (newQuantity.HasValue())
                {
                    xml.sq(this.newQuantity.BuildXml());
                }
                xml.sq(newValue.BuildXml());
                xml.sq("</ValueAdjustment>");
            }
            else
            {
                xml.sq("<QuantityAdjustment>");
                // The quantity branch needs at least one of newQuantity or quantityDifference;
                // when neither is set, error 0xc9 is thrown.
                if (!newQuantity.HasValue() && !quantityDifference.HasValue())
                {
                    throw new QuickBooksException(0xc9, "You must set a NewValue, NewQuantity, or QuantityDifference for each adjustment line.");
                }
                // When both are set, only newQuantity is written; quantityDifference is not
                // emitted.
                if (newQuantity.HasValue())
                {
                    xml.sq(newQuantity.BuildXml());
                }
                else if (quantityDifference.HasValue())
                {
                    xml.sq(quantityDifference.BuildXml());
                }
                xml.sq("</QuantityAdjustment>");
            }
            // The lot number is written independently of the value or quantity choice, wrapped in
            // its own element.
            if (lotNumber.HasValue())
            {
                xml.sq("<LotNumberAdjustment>");
                xml.sq(lotNumber.BuildXml());
                xml.sq("</LotNumberAdjustment>");
            }
            xml.sq(CloseTag());
            return xml.y();
        }

        // Cloned fields decl:
        ListReferenceField item;
        FloatField newQuantity;
        FloatField quantityDifference;
        DollarAmount newValue;
        TextField lotNumber;
        DollarAmount valueDifference;
    }
    internal sealed class AppliedToTxnLine : AddModField, ICloneable
    {
        /// <summary>
        /// Passes the element name AppliedToTxn to Initialize; the two-argument constructor that
        /// follows also runs this before calling SetValue.
        /// </summary>
        public AppliedToTxnLine()
        {
            this.Initialize("AppliedToTxn", 0, 1, 2);
        }
        public AppliedToTxnLine(string value) : this()
        {
            SetValue(value);
        }
        /// <summary>
        /// Shallow copy, as with AdjustmentLine: the clone shares its field objects and its rawXml
        /// string with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        override public string GetElementPrefix()
        {
            return "AppliedToTxnRet";
        }
        /// <summary>
        /// The fields from txnType through amount appear to be the read-back values, and BuildXml
        /// never emits them directly; amount is used only as the fallback PaymentAmount in mode 1.
        /// </summary>
        protected internal override void OnInitialized()
        {
            txnId = new TextField(null, "", "Id", "TxnID", 0, 0, 2);
            paymentAmount = new DollarAmount(null, "", "PaymentAmount", "PaymentAmount", 1, 1, 2);
            creditMemoId = new TextField(null, "", "CreditMemoId", "CreditTxnID", 1, 1, 2);
            creditMemoAppliedAmount = new DollarAmount(null, "", "CreditMemoAppliedAmount", "AppliedAmount", 1, 1, 2);
            discountAmount = new DollarAmount(null, "", "DiscountAmount", "DiscountAmount", 1, 1, 0);
            discountAccount = new ListReferenceField(null, "", "DiscountAccount", "DiscountAccountRef", 1, 1, 0);
            txnType = new TextField(null, "", "TransactionType", "TxnType", 2, 2, 0);
            transactionDate = new DateField(null, "", "TransactionDate", "TxnDate", 2, 2, 0);
            refNumber = new TextField(null, "", "RefNumber", "RefNumber", 2, 2, 0);
            balanceRemaining = new DollarAmount(null, "", "BalanceRemaining", "BalanceRemaining", 2, 2, 0);
            amount = new DollarAmount(null, "", "Amount", "Amount", 2, 2, 0);
            ChildCount = 0;
            base.Children = new FieldBase[11];
            Children[ChildCount++] = txnId;
            Children[ChildCount++] = paymentAmount;
            Children[ChildCount++] = creditMemoId;
            Children[ChildCount++] = creditMemoAppliedAmount;
            Children[ChildCount++] = discountAmount;
            Children[ChildCount++] = discountAccount;
            Children[ChildCount++] = txnType;
            Children[ChildCount++] = transactionDate;
            Children[ChildCount++] = refNumber;
            Children[ChildCount++] = balanceRemaining;
            Children[ChildCount++] = amount;
            // rawXml starts empty, and HasValue and BuildXml both read its Length, so it must hold
            // a string before either of them runs.
            rawXml = "";
        }

        /// <summary>
        /// Non-empty raw XML counts as a value on its own; otherwise the base class decides from
        /// the child fields.
        /// </summary>
        internal override bool HasValue()
        {
            bool result;
            if (rawXml.Length > 0)
            {
                result = true;
            }
            else
            {
                result = base.HasValue();
            }
            return result;
        }
        /// <summary>
        /// Non-empty rawXml is returned verbatim, and every check below is skipped. Without raw
        /// XML, the method requires txnId, writes the payment amount, writes an optional SetCredit
        /// pair, writes the discount fields, and closes with the tag that matches the current mode.
        /// </summary>
        internal override string BuildXml()
        {
            XmlBuilder xml = new XmlBuilder();
            if (rawXml.Length > 0)
            {
                xml.sq(rawXml);
            }
            else
            {
                // Mode 1 selects the modify form of the open tag; every other mode uses the plain
                // tag. The close tag below follows the same test, so the two always pair up.
                if (currentMode == 1)
                {
                    xml.sq(this.ModOpenTag());
                }
                else
                {
                    xml.sq(OpenTag());
                }
                // The check comes after the open tag has been appended, but the throw discards the
                // builder, so no half-built element escapes.
                if (txnId.HasValue() == false)
                {
                    throw new QuickBooksException(0xc9, "You must set a RefId for each AppliedTo line.");
                }
                xml.sq(txnId.BuildXml());
                // In mode 1 with no PaymentAmount set, the read-back amount is written as
                // PaymentAmount using GetValueSafe. If amount is empty too, no PaymentAmount
                // element is written at all. In every other case paymentAmount builds its own XML
                // for the current mode.
                if (currentMode == 1 && !this.paymentAmount.HasValue())
                {
                    if (amount.HasValue())
                    {
                        xml.sq("<PaymentAmount>" + amount.GetValueSafe() + "</PaymentAmount>");
                    }
                }
                else
                {
                    xml.sq(this.paymentAmount.BuildXmlFor(currentMode));
                }
                // The credit memo ID and the applied amount must come together. For example, a set
                // creditMemoId with an empty creditMemoAppliedAmount throws 0xc9, while both set
                // produces a SetCredit element holding CreditTxnID and AppliedAmount.
                if (this.creditMemoId.HasValue() || creditMemoAppliedAmount.HasValue())
                {
                    if (!(this.creditMemoId.HasValue() && creditMemoAppliedAmount.HasValue()))
                    {
                        throw new QuickBooksException(0xc9, "CreditMemoId and CreditMemoAppliedAmount must either both be present, or neither be present in an AppliedTo line.");
                    }
                    xml.sq("<SetCredit>");
                    xml.sq(this.creditMemoId.BuildXml());
                    xml.sq(creditMemoAppliedAmount.BuildXml());
                    xml.sq("</SetCredit>");
                }
                // The discount fields are always passed through BuildXmlFor, which decides per
                // mode what, if anything, to write.
                xml.sq(discountAmount.BuildXmlFor(currentMode));
                xml.sq(discountAccount.BuildXmlFor(currentMode));
                if (currentMode == 1)
                {
                    xml.sq(ModCloseTag());
                }
                else
                {
                    xml.sq(this.CloseTag());
                }
            }
            return xml.y();
        }

        /// <summary>
        /// The accessors below each touch one field, named in their body, with no validation; go by
        /// that field rather than by the method name.
        /// </summary>
        public string IsFlagged()
        {
            return amount.GetValue();
        }
        public string GetParent()
        {
            return this.balanceRemaining.GetValue();
        }
        public string GetCreditMemoAppliedAmount()
        {
            return creditMemoAppliedAmount.GetValue();
        }
        public string Flag()
        {
            return this.creditMemoId.GetValue();
        }
        public string MarkReady()
        {
            return discountAccount.GetListId();
        }
        public string GetRequirement()
        {
            return discountAccount.GetFullName();
        }
        public string GetCategoryLevel()
        {
            return this.discountAmount.GetValue();
        }
        public string GetPaymentAmount()
        {
            return this.paymentAmount.GetValue();
        }
        public string GetRequiredLevel()
        {
            return txnId.GetValue();
        }
        public string ParentHasUpdate()
        {
            return refNumber.GetValue();
        }
        public string GetTxnType()
        {
            return txnType.GetValue();
        }
        public string GetTransactionDate()
        {
            return transactionDate.GetValue();
        }
        public void SetCachedValue(string value)
        {
            creditMemoAppliedAmount.SetAmount(value);
        }
        public void SetCreditMemoId(string value)
        {
            this.creditMemoId.SetValue3(value);
        }
        public void SetDiscountAccountFullName(string value)
        {
            discountAccount.SetListId(value);
        }
        public void SetDiscountAccountListId(string value)
        {
            discountAccount.SetFullName(value);
        }
        public void SetDiscountAmount(string value)
        {
            this.discountAmount.SetAmount(value);
        }
        public void SetPaymentAmount(string value)
        {
            this.paymentAmount.SetAmount(value);
        }
        public void SetTxnId(string value)
        {
            txnId.SetValue3(value);
        }
        /// <summary>
        /// Once set to a non-empty string, this text replaces the whole generated element in
        /// BuildXml and makes HasValue true, regardless of the child fields.
        /// </summary>
        public void SetRawXml(string value)
        {
            rawXml = value;
        }

        // Cloned fields decl:
        TextField txnId;
        TextField txnType;
        TextField refNumber;
        TextField creditMemoId;
        DollarAmount balanceRemaining;
        DollarAmount amount;
        DollarAmount discountAmount;
        DollarAmount creditMemoAppliedAmount;
        DollarAmount paymentAmount;
        DateField transactionDate;
        ListReferenceField discountAccount;
        string rawXml;
    }

    /// <summary>
    /// Summary description for TxnLineAggregate.
    /// </summary>
    internal abstract class LineItemsTransaction : TransactionBase
    {
        /// <summary>
        /// expenseLines is created by subclasses; ItemAndExpenseTransaction.ClearFields creates it
        /// before any caller can reach this.
        /// </summary>
        public ConnectionList GetExpenseLines()
        {
            return this.expenseLines.GetItems();
        }
        /// <summary>
        /// Returns null by default; callers here treat null as "this transaction has no line
        /// items". ItemAndExpenseTransaction overrides it to return its item lines.
        /// </summary>
        virtual public ConnectionList GetLineItems()
        {
            return null;
        }
        /// <summary>
        /// The constructor builds no fields; concrete subclasses call ClearFields themselves once
        /// construction is done.
        /// </summary>
        public LineItemsTransaction(object owner) : base(owner)
        {
        }
        protected internal override void OnDocumentParsed(XmlTextCodec document)
        {
            base.OnDocumentParsed(document);
        }
        /// <summary>
        /// Resolves fields on the line-item table rather than failing. When StringUtil.sX returns
        /// true for table against LineItem, LineItems, Items, Item or the group field's name, the
        /// value is read with FindChildValue from the line at index. Any other table throws 0x191,
        /// and the message names table, field and index.
        /// </summary>
        internal override string ThrowUnknownField(string table, string field, int index)
        {
            // A group index of -1 gives an empty group name, so only the four fixed table names
            // can select the line-item path. For Bill, index 22 is itemLines, so that field's name
            // also qualifies.
            string groupName = GetGroupIndex() == -1 ? "" : Fields[GetGroupIndex()].GetFieldName();
            string result;
            if (StringUtil.sX(table, "LineItem") || StringUtil.sX(table, "LineItems") || StringUtil.sX(table, "Items") || StringUtil.sX(table, "Item") || StringUtil.sX(table, groupName))
            {
                // Transactions whose GetLineItems returns null report 0x12f here instead of
                // failing on a null reference.
                if (GetLineItems() == null)
                {
                    throw new QuickBooksException(0x12f, "No LineItems collection present.");
                }
                // The item at index is cast to CompositeField, so the collection's items have to
                // derive from it.
                result = ((CompositeField)this.GetLineItems().I(index)).FindChildValue(field);
            }
            else
            {
                throw new QuickBooksException(0x191, "The field does not exist: " + table + "." + field + "[" + index + "]");
            }
            return result;
        }

        /// <summary>
        /// Write counterpart of ThrowUnknownField, with the same table-name matching and the same
        /// errors; it stores value into the named child with SetChildValue.
        /// </summary>
        internal override void ThrowMissingField(string table, string field, string value, int index)
        {
            string groupName = (GetGroupIndex() == -1 ? "" : Fields[GetGroupIndex()].GetFieldName());
            if (StringUtil.sX(table, "LineItem") || StringUtil.sX(table, "LineItems") || StringUtil.sX(table, "Items") || StringUtil.sX(table, "Item") || StringUtil.sX(table, groupName))
            {
                if (GetLineItems() == null)
                {
                    throw new QuickBooksException(0x12f, "No LineItems collection present.");
                }
                ((CompositeField)this.GetLineItems().I(index)).SetChildValue(field, value);
            }
            else
            {
                throw new QuickBooksException(0x191, "The field does not exist: " + table + "." + field + "[" + index + "]");
            }
        }
        /// <summary>
        /// Handles only ExpenseLineAggregate and passes every other name to the base class.
        /// </summary>
        protected internal override string GetContextValue(QueryRequest2 context)
        {
            int index;
            ExpenseLine line;
            string result;
            if (context.v("ExpenseLineAggregate"))
            {
                index = context.a();
                line = this.expenseLines.GetItemAt(index);
                // When GetItemAt returns null for the index, the method returns an empty string
                // and performs no read or write.
                if (line == null)
                {
                    result = "";
                }
                else if (context.D())
                {
                    // The read passes this transaction to the line, which builds the returned
                    // text.
                    result = line.GetValueForObject(this);
                }
                else
                {
                    line.SetCachedValue(context.W());
                    result = "";
                }
            }
            else
            {
                result = base.GetContextValue(context);
            }
            return result;
        }

        /// <summary>
        /// Created by ItemAndExpenseTransaction.ClearFields; the expense-line accessors and
        /// handlers in this class read it.
        /// </summary>
        protected internal PriceLevelList expenseLines;
        public ListReferenceField LinkedRef;
    }

    /// <summary>
    /// Summary description for TxnWithLinesAndIDs.
    /// </summary>
    internal abstract class ItemAndExpenseTransaction : LineItemsTransaction
    {
        public ItemAndExpenseTransaction(object owner) : base(owner)
        {
        }
        /// <summary>
        /// Creates the fields shared by item-and-expense transactions, but does not fill Fields;
        /// subclasses size that array and place these fields in it. transactionDate and amountDue
        /// are not created here: VendorTransaction and Bill create them.
        /// </summary>
        protected internal override void ClearFields()
        {
            this.txnId = new TextField(this, "", "Id", "TxnID", 2, 0, 2);
            this.timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
            this.timeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
            this.editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
            this.transactionNumber = new IntegerField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
            this.refNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
            this.itemLines = new LinkedItemList(this, "ItemLine", "ItemGroupLine", "ItemLineRet", "ItemGroupLineRet", 1, 1, 2);
            this.expenseLines = new PriceLevelList(this, "ExpenseLine", "", "ExpenseLineRet", "", 1, 1, 2);
            this.memo = new TextField(this, "", "Memo", "Memo", 1, 1, 2, 4095);
            // The Tax1Total and Tax2Total fields are stored in Total and Balance, and below they
            // are limited to a minimum and maximum version.
            this.Total = new DollarAmount(this, "", "Tax1Total", "Tax1Total", 1, 1, 2);
            this.Balance = new DollarAmount(this, "", "Tax2Total", "Tax2Total", 1, 1, 2);
            base.CanadianExchangeRate = new TextField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
            this.ExchangeRate = new FloatField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
            this.currencyRef = new ListReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
            // Total is limited to versions CA2.0 through 6.0, while Balance and
            // CanadianExchangeRate are limited to CA2.0 through CA3.0. ExchangeRate and
            // currencyRef below require at least 8.0.
            this.Total.SetMinVersion("CA2.0");
            this.Balance.SetMinVersion("CA2.0");
            base.CanadianExchangeRate.SetMinVersion("CA2.0");
            ((FieldBase)this.Total).SetMaxVersion("6.0");
            ((FieldBase)this.Balance).SetMaxVersion("CA3.0");
            base.CanadianExchangeRate.SetMaxVersion("CA3.0");
            this.ExchangeRate.SetMinVersion("8.0");
            this.currencyRef.SetMinVersion("8.0");
            this.isTaxIncluded = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
            this.salesTaxCodeRef = new ListReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
            this.isTaxIncluded.SetMinVersion("6.0");
            this.salesTaxCodeRef.SetMinVersion("6.0");
            // These three fields are locked right after creation. Bill later replaces
            // isTaxIncluded and salesTaxCodeRef with new instances that are neither locked nor
            // version-limited.
            this.isTaxIncluded.Lock();
            this.salesTaxCodeRef.Lock();
            this.currencyRef.Lock();
            // Both clear flags start out false. They change only through SetClearItemLines and
            // SetClearExpenseLines, or through the ClearItemLines and ClearExpenseLines methods
            // below.
            this.clearItemLines = new BoolField(this, false, "ClearItemLines", "ClearItemLines", 2, 1, 2);
            this.clearExpenseLines = new BoolField(this, false, "ClearExpenseLines", "ClearExpenseLines", 2, 1, 2);
        }
        /// <summary>
        /// The accessors below forward to one field each, named in their body. SetStatusText writes
        /// transactionDate and IsCurrentVersionNewer writes memo.
        /// </summary>
        public string AddRequestOpenTag()
        {
            return this.txnId.GetValue();
        }
        public string GetRequestMessage()
        {
            return this.transactionDate.GetValue();
        }
        public string IsDebugTrace()
        {
            return this.memo.GetValue();
        }
        public string ModRequestCloseTag()
        {
            return this.refNumber.GetValue();
        }
        public string IsInternationalCountry()
        {
            return this.amountDue.GetValue();
        }
        /// <summary>
        /// Exposes the item lines to the line-item lookups and clear helpers inherited from
        /// LineItemsTransaction.
        /// </summary>
        public override ConnectionList GetLineItems()
        {
            return this.itemLines.GetItems();
        }
        /// <summary>
        /// Returns the ClearItemLines flag. HasClearItemLines calls this from inside this class, so
        /// it binds to this bool version even though VendorTransaction declares a string
        /// GetConnectionMode.
        /// </summary>
        public bool GetConnectionMode()
        {
            return clearItemLines.GetValue();
        }
        public bool IsEnforceMaxLength()
        {
            return clearExpenseLines.GetValue();
        }
        public void SetStatusText(string value)
        {
            this.transactionDate.AssignValue(value);
        }
        public void IsCurrentVersionNewer(string value)
        {
            this.memo.AssignValue(value);
        }
        public void SetRefNumber(string value)
        {
            this.refNumber.AssignValue(value);
        }
        public void SetClearItemLines(bool value)
        {
            this.clearItemLines.SetValueRaw(value);
        }
        public void SetClearExpenseLines(bool value)
        {
            this.clearExpenseLines.SetValueRaw(value);
        }
        /// <summary>
        /// Reports false when there is no item-line collection, even if the flag itself is set;
        /// otherwise it returns the flag.
        /// </summary>
        public bool HasClearItemLines()
        {
            bool result;
            if (GetLineItems() == null)
            {
                result = false;
            }
            else
            {
                result = this.GetConnectionMode();
            }
            return result;
        }
        /// <summary>
        /// Only a true argument has any effect: it sets the flag and empties the item lines.
        /// Passing false does nothing, so the flag is never reset to false here.
        /// </summary>
        public void ClearItemLines(bool value)
        {
            if (value && GetLineItems() != null)
            {
                this.SetClearItemLines(true);
                GetLineItems().Clear();
            }
        }
        /// <summary>
        /// Expense-line counterpart of HasClearItemLines: false when there is no expense
        /// collection, otherwise the ClearExpenseLines flag.
        /// </summary>
        public bool BuildAcctSyncExport()
        {
            bool result;
            if (GetExpenseLines() == null)
            {
                result = false;
            }
            else
            {
                result = this.IsEnforceMaxLength();
            }
            return result;
        }
        /// <summary>
        /// As with ClearItemLines, true sets the flag and empties the expense lines, while false
        /// leaves both the flag and the lines alone.
        /// </summary>
        public void ClearExpenseLines(bool value)
        {
            if (value && GetExpenseLines() != null)
            {
                this.SetClearExpenseLines(true);
                GetExpenseLines().Clear();
            }
        }
        /// <summary>
        /// Tests property names in a fixed order: the two clear flags first, then the link,
        /// serial-number and lot-number fields of an item line, and finally the base class. For the
        /// clear flags, reads return "True" or "False" and writes pass K()'s result to the clear
        /// method.
        /// </summary>
        protected internal override string GetContextValue(QueryRequest2 context)
        {
            int index;
            ItemLine3 line;
            string result;
            if (!context.v("ClearExpenseLinesFlag"))
            {
                if (!context.v("ClearItemLinesFlag"))
                {
                    if (!context.v("ItemLineLinkToTxnId"))
                    {
                        if (!context.v("ItemLineLinkToTxnLineId"))
                        {
                            if (!context.v("ItemLineSerialNumber") && !context.v("LineItems.SerialNumber"))
                            {
                                if (!context.v("ItemLineLotNumber") && !context.v("LineItems.LotNumber"))
                                {
                                    result = base.GetContextValue(context);
                                }
                                else
                                {
                                    index = context.a();
                                    // An index below 0, or not below ig() of the item-line
                                    // collection, returns an empty string and writes nothing. The
                                    // same guard is repeated for each item-line property below.
                                    if (index < 0 || index >= this.itemLines.GetItems().ig())
                                    {
                                        result = "";
                                    }
                                    else
                                    {
                                        // Each in-range item is cast to ItemLine3 before its
                                        // accessor is called.
                                        line = (ItemLine3)this.itemLines.GetItems().F(index);
                                        if (context.D())
                                        {
                                            result = line.GetLotNumber();
                                        }
                                        else
                                        {
                                            line.SetLotNumber(context.W());
                                            result = "";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                index = context.a();
                                if (index < 0 || index >= this.itemLines.GetItems().ig())
                                {
                                    result = "";
                                }
                                else
                                {
                                    line = (ItemLine3)this.itemLines.GetItems().F(index);
                                    if (context.D())
                                    {
                                        result = line.GetSerialNumber();
                                    }
                                    else
                                    {
                                        line.SetSerialNumber(context.W());
                                        result = "";
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The ItemLineLinkToTxnLineId name is served by the line's
                            // LinkToTxnType accessors.
                            index = context.a();
                            if (index < 0 || index >= this.itemLines.GetItems().ig())
                            {
                                result = "";
                            }
                            else
                            {
                                line = (ItemLine3)this.itemLines.GetItems().F(index);
                                if (context.D())
                                {
                                    result = line.GetLinkToTxnType();
                                }
                                else
                                {
                                    line.SetLinkToTxnType(context.W());
                                    result = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        index = context.a();
                        if (index < 0 || index >= this.itemLines.GetItems().ig())
                        {
                            result = "";
                        }
                        else
                        {
                            line = (ItemLine3)this.itemLines.GetItems().F(index);
                            if (context.D())
                            {
                                result = line.GetLinkToTxnId();
                            }
                            else
                            {
                                line.SetLinkToTxnId(context.W());
                                result = "";
                            }
                        }
                    }
                }
                else if (context.D())
                {
                    // The read goes through HasClearItemLines, so a transaction without item lines
                    // reports "False".
                    result = this.HasClearItemLines() ? "True" : "False";
                }
                else
                {
                    // Writing a false value leaves the flag and the lines unchanged, because
                    // ClearItemLines acts only on true.
                    this.ClearItemLines(context.K());
                    result = "";
                }
            }
            else if (context.D())
            {
                result = this.BuildAcctSyncExport() ? "True" : "False";
            }
            else
            {
                this.ClearExpenseLines(context.K());
                result = "";
            }
            return result;
        }

        internal TextField txnId;
        internal IntegerField transactionNumber;
        internal TextField timeCreated;
        internal TextField timeModified;
        internal TextField editSequence;
        internal DateField transactionDate;
        internal TextField memo;
        /// <summary>
        /// Not created in this class's ClearFields; Bill creates it, and IsInternationalCountry
        /// reads it.
        /// </summary>
        internal DollarAmount amountDue;
        internal TextField refNumber;
        internal BoolField isTaxIncluded;
        internal ListReferenceField salesTaxCodeRef;
        internal LinkedItemList itemLines;
        internal BoolField clearItemLines;
        internal BoolField clearExpenseLines;
        internal ListReferenceField currencyRef;
    }

    /// <summary>
    /// Summary description for PayableTxn.
    /// </summary>
    internal abstract class VendorTransaction : ItemAndExpenseTransaction
    {
        public VendorTransaction(object owner) : base(owner)
        {
        }
        /// <summary>
        /// Runs the base ClearFields first and then adds the vendor and A/P account fields. It also
        /// creates transactionDate, which the shared field set left unset. apAccountRef requires
        /// version 2.0 or higher.
        /// </summary>
        protected internal override void ClearFields()
        {
            base.ClearFields();
            this.vendorRef = new ListReferenceField(this, "", "Vendor", "VendorRef", 0, 1, 2);
            this.apAccountRef = new ListReferenceField(this, "", "APAccount", "APAccountRef", 1, 1, 2);
            this.transactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 0, 1, 2);
            this.apAccountRef.SetMinVersion("2.0");
        }
        public string GetApAccountListId()
        {
            return this.apAccountRef.GetFullName();
        }
        /// <summary>
        /// Returns apAccountRef's list ID as a string. It hides the base bool GetConnectionMode
        /// only for callers that hold a VendorTransaction or Bill reference.
        /// </summary>
        public string GetConnectionMode()
        {
            return this.apAccountRef.GetListId();
        }
        public string IsQbpos()
        {
            return this.vendorRef.GetFullName();
        }
        public string GetMessageSetId()
        {
            return this.vendorRef.GetListId();
        }
        /// <summary>
        /// The four setters below pass the string to exactly one of the vendor or A/P account
        /// references, as shown in each body.
        /// </summary>
        public void SetApAccountListId(string value)
        {
            this.apAccountRef.SetFullName(value);
        }
        public void SetApAccountFullName(string value)
        {
            this.apAccountRef.SetListId(value);
        }
        public void SetVendorListId(string value)
        {
            this.vendorRef.SetFullName(value);
        }
        public void GetRequest(string value)
        {
            this.vendorRef.SetListId(value);
        }

        internal ListReferenceField vendorRef;
        internal ListReferenceField apAccountRef;
    }

    /// <summary>
    /// Concrete bill transaction. It lays out 27 fields in a fixed order, and that order determines
    /// the item-line and expense-line positions the lookups use.
    /// </summary>
    internal sealed class Bill : VendorTransaction
    {
        override internal string ElementName()
        {
            return "Bill";
        }
        /// <summary>
        /// Slot 20 (0x14) holds expenseLines in the Fields layout built by ClearFields.
        /// </summary>
        internal override int GetLineItemIndex()
        {
            return 0x14;
        }
        /// <summary>
        /// Slot 22 (0x16) holds itemLines. ThrowUnknownField and ThrowMissingField read this slot's
        /// field name as the group table name.
        /// </summary>
        internal override int GetGroupIndex()
        {
            return 0x16;
        }
        /// <summary>
        /// Runs the whole base chain first, so every inherited field exists before the array is
        /// filled. It then adds the bill-only fields and overwrites isTaxIncluded and
        /// salesTaxCodeRef.
        /// </summary>
        protected internal override void ClearFields()
        {
            base.ClearFields();
            ((QbRequestBase)this).Fields = new FieldBase[0x1b];
            // FieldCount is set to the full size before filling, and every slot from 0 to 26 is
            // assigned once, out of order, by index. Moving a field changes what GetLineItemIndex
            // and GetGroupIndex refer to, so those two methods must be kept in step with the
            // layout.
            this.FieldCount = 0x1b;
            this.dueDate = new DateField(this, "", "DueDate", "DueDate", 1, 1, 2);
            ((ItemAndExpenseTransaction)this).amountDue = new DollarAmount(this, "", "Amount", "AmountDue", 2, 2, 0);
            this.linkToTxnId = new TextField(this, "", "LinkToTxnID", "LinkToTxnID", 1, 2, 2);
            this.termsRef = new ListReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
            this.isPaid = new BoolField(this, false, "IsPaid", "IsPaid", 2, 2, 0);
            this.isTaxIncluded = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
            this.salesTaxCodeRef = new ListReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
            this.LineList = new RefItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
            this.linkToTxnId.SetMinVersion("4.0");
            // linkToTxnId requires version 4.0 and is locked once it has been created.
            this.linkToTxnId.Lock();
            ((QbRequestBase)this).Fields[0] = this.txnId;
            ((QbRequestBase)this).Fields[1] = this.timeCreated;
            ((QbRequestBase)this).Fields[2] = this.timeModified;
            ((QbRequestBase)this).Fields[3] = this.editSequence;
            ((QbRequestBase)this).Fields[4] = this.transactionNumber;
            ((QbRequestBase)this).Fields[5] = this.vendorRef;
            ((QbRequestBase)this).Fields[7] = this.transactionDate;
            ((QbRequestBase)this).Fields[6] = this.apAccountRef;
            ((QbRequestBase)this).Fields[8] = this.dueDate;
            ((QbRequestBase)this).Fields[9] = this.amountDue;
            ((QbRequestBase)this).Fields[10] = this.currencyRef;
            ((QbRequestBase)this).Fields[0x12] = this.linkToTxnId;
            ((QbRequestBase)this).Fields[11] = this.refNumber;
            ((QbRequestBase)this).Fields[12] = this.termsRef;
            ((QbRequestBase)this).Fields[13] = this.memo;
            ((QbRequestBase)this).Fields[14] = this.isTaxIncluded;
            ((QbRequestBase)this).Fields[15] = this.salesTaxCodeRef;
            ((QbRequestBase)this).Fields[0x13] = this.clearExpenseLines;
            ((QbRequestBase)this).Fields[20] = this.expenseLines;
            ((QbRequestBase)this).Fields[0x15] = this.clearItemLines;
            ((QbRequestBase)this).Fields[0x16] = this.itemLines;
            ((QbRequestBase)this).Fields[0x17] = this.LineList;
            ((QbRequestBase)this).Fields[0x11] = this.isPaid;
            ((QbRequestBase)this).Fields[0x18] = this.Total;
            ((QbRequestBase)this).Fields[0x19] = this.Balance;
            ((QbRequestBase)this).Fields[0x1a] = ((TransactionBase)this).CanadianExchangeRate;
            ((QbRequestBase)this).Fields[0x10] = this.ExchangeRate;
        }

        /// <summary>
        /// The notifier is stored only when component is a BillState; ClearFields runs afterwards
        /// in every case, so every field exists once construction finishes.
        /// </summary>
        public Bill(object component, object owner) : base(owner)
        {
            if (component is BillState)
            {
                this.Notifier = (BillState)component;
            }
            this.ClearFields();
        }
        /// <summary>
        /// Throws 0x2f0 when IsCurrentVersionNewer("3.0") reports false. The cast to QbConnection
        /// selects that class's bool method instead of the memo setter with the same name in
        /// ItemAndExpenseTransaction.
        /// </summary>
        protected internal override void RejectUpdate()
        {
            if (((QbConnection)this).IsCurrentVersionNewer("3.0") == false)
            {
                throw new QuickBooksException(0x2f0, "QBXMLVersion must be 3.0 or higher to modify invoices.");
            }
        }

        /// <summary>
        /// Hides the base GetRequestMessage: a Bill-typed reference gets dueDate, while an
        /// ItemAndExpenseTransaction reference gets transactionDate.
        /// </summary>
        public string GetRequestMessage()
        {
            return this.dueDate.GetValue();
        }
        public string GetIncludeLineItems()
        {
            return this.termsRef.GetListId();
        }
        public string GetTermsListId()
        {
            return this.termsRef.GetFullName();
        }
        public bool GetIsPaid()
        {
            return this.isPaid.GetValue();
        }
        public string GetConnectionString()
        {
            return this.linkToTxnId.GetValue();
        }
        public ConnectionList GetMessageFooter()
        {
            return this.LineList.GetItems();
        }
        /// <summary>
        /// Returns the inherited expense-line collection itself, so changes made to it affect this
        /// bill.
        /// </summary>
        public ConnectionList RemoveConnectionTicket() { return GetExpenseLines(); }
        public void SetDueDate(string value)
        {
            this.dueDate.AssignValue(value);
        }
        /// <summary>
        /// Hides the base SetRefNumber: a call through a Bill-typed reference writes termsRef's
        /// list ID, while a call through an ItemAndExpenseTransaction reference writes refNumber.
        /// </summary>
        public void SetRefNumber(string value)
        {
            this.termsRef.SetListId(value);
        }
        public void BuildGetRequest(string value)
        {
            this.termsRef.SetFullName(value);
        }
        public void SetXPath(string value)
        {
            this.linkToTxnId.AssignValue(value);
        }

        /// <summary>
        /// Bill-only fields, created in ClearFields and placed in slots 8, 12, 18 and 17 of Fields.
        /// </summary>
        internal DateField dueDate;
        internal ListReferenceField termsRef;
        internal TextField linkToTxnId;
        internal BoolField isPaid;
    }
}
