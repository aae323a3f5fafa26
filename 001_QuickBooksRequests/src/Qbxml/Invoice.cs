/*
 * Defines the qbXML invoice record and the list that holds its lines. ClearFields, which the
 * constructor calls, builds the invoice-only fields, sets minimum qbXML versions on some of them,
 * and places them with the inherited transaction fields into a 49-slot Fields table in a fixed
 * order. The public accessors each read or write one field. GetContextValue handles the
 * LinkToTxnIdCount and LinkToTxnIdIndex settings and passes every other name to the base.
 * InvoiceLineList turns each added entry into an InvoiceLine.
 */
namespace QuickBooksRequests
{
	/// <summary>
	/// The Invoice qbXML component (InvoiceAdd / InvoiceMod / InvoiceRet).
	/// </summary>
	internal sealed class Invoice : ReceivableTransaction
	{
		/// <summary>
		/// These invoice-only fields are null until ClearFields runs, and the constructor runs it
		/// before returning.
		/// </summary>
		internal DollarAmount AppliedAmount;
		internal DollarAmount BalanceRemaining;
		internal BoolField IsPaid;
		internal TriStateField IsFinanceCharge;
		internal DollarAmount SuggestedDiscountAmount;
		internal DateField SuggestedDiscountDate;
		internal DollarAmount BalanceInHomeCurrency;
		internal LinkToTxnIdList LinkToTxn;
		internal InvoiceLineList InvoiceLines;

		internal override string ElementName()
		{
			return "Invoice";
		}

		internal override int GetGroupIndex()
		{
			return 38;
		}

		internal override int GetLineItemIndex()
		{
			return -1;
		}

		protected internal override void ClearFields()
		{
			// Runs before the table is filled, because the Fields slots below store whatever the
			// inherited members hold at the moment they are assigned.
			base.ClearFields();
			// The array length and FieldCount must stay equal. A new field needs both raised and
			// one unused slot in the 0–48 range below.
			this.Fields = new FieldBase[49];
			this.FieldCount = 49;
			this.AppliedAmount = new DollarAmount(this, "", "AppliedAmount", "AppliedAmount", 2, 2, 0);
			this.BalanceRemaining = new DollarAmount(this, "", "BalanceRemaining", "BalanceRemaining", 2, 2, 0);
			this.IsPaid = new BoolField(this, false, "IsPaid", "IsPaid", 2, 2, 0);
			this.IsFinanceCharge = new TriStateField(this, 0, "IsFinanceCharge", "IsFinanceCharge", 2, 2, 0);
			this.SuggestedDiscountAmount = new DollarAmount(this, "", "SuggestedDiscountAmount", "SuggestedDiscountAmount", 2, 2, 0);
			this.SuggestedDiscountDate = new DateField(this, "", "SuggestedDiscountDate", "SuggestedDiscountDate", 2, 2, 0);
			// This is the only field here whose XML name differs from its own name: it maps to
			// BalanceRemainingInHomeCurrency.
			this.BalanceInHomeCurrency = new DollarAmount(this, "", "BalanceInHomeCurrency", "BalanceRemainingInHomeCurrency", 2, 2, 2);
			this.LinkToTxn = new LinkToTxnIdList(this, "LinkToTxnID", "", "LinkToTxnID", "", 1, 1, 2);
			// LinkedRef, LineList and Other are inherited members, but this class decides what
			// they hold. LinkedRef is the TemplateRef reference and LineList holds the LinkedTxn
			// entries.
			this.LinkedRef = new ListReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
			this.LineList = new RefItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.InvoiceLines = new InvoiceLineList(this, "InvoiceLine", "InvoiceLineGroup", "InvoiceLineRet", "InvoiceLineGroupRet", 1, 1, 2);
			this.Other = new TextField(this, "", "Other", "Other", 1, 1, 2);
			// Version limits are applied after construction and only to these five fields. Every
			// other field keeps whatever minimum its constructor gives it.
			this.LinkedRef.SetMinVersion("3.0");
			this.Other.SetMinVersion("6.0");
			this.IsFinanceCharge.SetMinVersion("4.0");
			this.BalanceInHomeCurrency.SetMinVersion("8.0");
			this.LinkToTxn.SetMinVersion("6.0");
			// Slot order fixes the order of the Fields table. Moving an entry changes anything
			// that walks Fields by index.
			this.Fields[0] = this.TxnId;
			this.Fields[1] = this.TimeCreated;
			this.Fields[2] = this.TimeModified;
			this.Fields[3] = this.EditSequence;
			this.Fields[4] = this.TxnNumber;
			this.Fields[5] = this.Customer;
			this.Fields[6] = this.Class;
			this.Fields[7] = this.ArAccount;
			this.Fields[8] = this.LinkedRef;
			this.Fields[9] = this.TxnDate;
			this.Fields[10] = this.RefNumber;
			this.Fields[11] = this.BillAddress;
			this.Fields[12] = this.ShipAddress;
			this.Fields[13] = this.IsPending;
			this.Fields[14] = this.PoNumber;
			this.Fields[15] = this.Terms;
			this.Fields[16] = this.DueDate;
			this.Fields[17] = this.SalesRep;
			this.Fields[18] = this.Fob;
			this.Fields[19] = this.ShipDate;
			this.Fields[20] = this.ShipMethod;
			this.Fields[21] = this.Subtotal;
			this.Fields[22] = this.ItemSalesTax;
			this.Fields[23] = this.SalesTaxPercentage;
			this.Fields[24] = this.SalesTaxTotal;
			this.Fields[25] = this.AppliedAmount;
			this.Fields[26] = this.BalanceRemaining;
			this.Fields[27] = this.Memo3;
			this.Fields[28] = this.IsPaid;
			this.Fields[29] = this.CustomerMessage;
			this.Fields[30] = this.IsToBePrinted;
			this.Fields[31] = this.IsToBeEmailed;
			this.Fields[32] = this.IsTaxIncluded;
			this.Fields[33] = this.CustomerSalesTax;
			this.Fields[34] = this.Other;
			this.Fields[35] = this.IsFinanceCharge;
			this.Fields[36] = this.ExchangeRate;
			this.Fields[37] = this.LinkToTxn;
			this.Fields[38] = this.InvoiceLines;
			this.Fields[39] = this.LineList;
			this.Fields[40] = this.Total;
			this.Fields[41] = this.Balance;
			this.Fields[42] = this.CanadianExchangeRate;
			this.Fields[43] = this.Currency;
			this.Fields[44] = this.BillAddressBlock;
			this.Fields[45] = this.ShipAddressBlock;
			this.Fields[46] = this.SuggestedDiscountAmount;
			this.Fields[47] = this.SuggestedDiscountDate;
			this.Fields[48] = this.BalanceInHomeCurrency;
		}

		public Invoice(object notifier, object owner)
			: base(owner)
		{
			// A notifier of any other type is ignored and Notifier keeps its inherited value.
			// Fields are cleared in either case.
			if (notifier is InvoiceContext)
			{
				this.Notifier = (InvoiceContext)notifier;
			}
			this.ClearFields();
		}

		public override ConnectionList GetLineItems()
		{
			return this.InvoiceLines.GetItems();
		}

		/// <summary>
		/// The linked transactions (LinkedTxn) of the invoice.
		/// </summary>
		public ConnectionList IsInternationalCountry()
		{
			return this.LineList.GetItems();
		}

		/// <summary>
		/// IsFinanceCharge: 0 not set, 1 true, 2 false.
		/// </summary>
		public int GetQbxmlVersion()
		{
			return this.IsFinanceCharge.GetCategoryLevel();
		}

		public void SetFinanceCharge(int value)
		{
			this.IsFinanceCharge.SetState(value);
		}

		// The fields under the names the invoice wrapper (ExtendedItemRecordWrapper) uses; these hide
		// members of the base classes that read or write other fields.

		/// <summary>
		/// BalanceRemaining and AppliedAmount of the response.
		/// </summary>
		public string GetShipMethodFullName()
		{
			return this.BalanceRemaining.GetValue();
		}

		public string GetShipMethodListId()
		{
			return this.AppliedAmount.GetValue();
		}

		public bool IsQbpos()
		{
			return this.IsPaid.GetValue();
		}

		/// <summary>
		/// TemplateRef FullName / ListID.
		/// </summary>
		public string IsDebugTrace()
		{
			return this.LinkedRef.GetFullName();
		}

		public void BuildGetRequest(string value)
		{
			this.LinkedRef.SetFullName(value);
		}

		public string AddRequestOpenTag()
		{
			return this.LinkedRef.GetListId();
		}

		public void SetCustomerFullName(string value)
		{
			this.LinkedRef.SetListId(value);
		}

		/// <summary>
		/// The LinkToTxnID at the current index (see the LinkToTxnIdCount / LinkToTxnIdIndex settings).
		/// </summary>
		public string ModRequestCloseTag()
		{
			return this.LinkToTxn.GetItems();
		}

		public void SetXPath(string value)
		{
			this.LinkToTxn.SetCurrentValue(value);
		}

		/// <summary>
		/// Both settings branch on context.D(). One path returns the LinkToTxn state as text, and
		/// the other applies context.GetIntValue() and returns an empty string.
		/// </summary>
		protected internal override string GetContextValue(QueryRequest2 context)
		{
			if (context.v("LinkToTxnIdCount"))
			{
				if (context.D())
				{
					return "" + this.LinkToTxn.IsLocked();
				}
				// The count is set before any index is chosen, so an index within the new count
				// refers to an existing slot.
				this.LinkToTxn.EnsureCount(context.GetIntValue());
				return "";
			}
			if (context.v("LinkToTxnIdIndex"))
			{
				if (context.D())
				{
					return "" + this.LinkToTxn.IsReady();
				}
				this.LinkToTxn.SetCurrentIndex(context.GetIntValue());
				return "";
			}
			// Any other setting name is left to the receivable-transaction base.
			return base.GetContextValue(context);
		}
	}

	/// <summary>
	/// The invoice lines of an invoice.
	/// </summary>
	internal sealed class InvoiceLineList : LineItemCollection
	{
		/// <summary>
		/// All arguments go to LineItemCollection unchanged, so this class adds only the entry
		/// type.
		/// </summary>
		internal InvoiceLineList(object parent, string name, string xmlName, string childName, string childXmlName, int mode1, int mode2, int mode3) : base(parent, name, xmlName, childName, childXmlName, mode1, mode2, mode3)
		{
		}

		public override void AddEntry(string entry)
		{
			// Each raw entry becomes one InvoiceLine, appended in the order the entries arrive.
			Items.Add(new InvoiceLine(entry));
		}
	}
}
