/*
 * Describes a sales order on top of SalesTransaction. Its own fields and inherited ones are placed
 * into a fixed 41-slot Fields array, and thin accessors read or write single fields. Construction
 * wires an optional SettingsBase as Notifier, builds the fields and then tries version 3.0.
 * SetQbxmlVersion guards the lowest accepted version, and RejectUpdate guards the lowest version
 * for modification. GetContextValue routes per-row line-item properties to SalesOrderLine objects
 * and hands every other property to the base class.
 */
namespace QuickBooksRequests {
internal sealed class SalesOrder : SalesTransaction {
	internal override string ElementName() {
		return "SalesOrder";
	}

	internal override int GetLineItemIndex() {
		return - 1;
	}

	internal override int GetGroupIndex() {
		// 35 is the Fields slot where ClearFields stores Lines, so moving Lines to another slot
		// means changing this value too.
		return 35;
	}

	internal TriStateField IsManuallyClosed;
	internal BoolField IsFullyInvoiced;
	internal TextField PoNumber;
	internal ListReferenceField Terms;
	internal DollarAmount TotalAmount;
	internal RecordListField Lines;
	internal DollarAmount TotalAmountInHomeCurrency;
	
	protected internal override void ClearFields() {
		// base.ClearFields runs first so the inherited fields exist. The array is then replaced
		// with 41 new slots, and Customer is rebuilt for this type. Every slot from 0 to 40 is
		// assigned exactly once below, and FieldCount is set to the same 41.
		base.ClearFields();
		Fields = new FieldBase[41];
		FieldCount = 41;
		
		Customer = new ListReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
		IsManuallyClosed = new TriStateField(this, 0, "IsManuallyClosed", "IsManuallyClosed", 1, 1, 2);
		IsFullyInvoiced = new BoolField(this, false, "IsFullyInvoiced", "IsFullyInvoiced", 2, 2, 0);
		PoNumber = new TextField(this, "", "PONumber", "PONumber", 1, 1, 2);
		Terms = new ListReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
		TotalAmount = new DollarAmount(this, "", "Amount", "TotalAmount", 2, 2, 0);
		LineList = new RefItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
		Lines = new RecordListField(this, "SalesOrderLine", "SalesOrderLineGroup", "SalesOrderLineRet", "SalesOrderLineGroupRet", 0, 0, 2);
		LinkedRef = new ListReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
		IsToBeEmailed = new BoolField(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
		IsTaxIncluded = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
		Other = new TextField(this, "", "Other", "Other", 1, 1, 2);
		ExchangeRate = new FloatField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
		TotalAmountInHomeCurrency = new DollarAmount(this, "", "TotalAmountInHomeCurrency", "TotalAmountInHomeCurrency", 2, 2, 0);
		// Fields that exist only from a later version on are tagged with their lowest version.
		// CanadianExchangeRate is capped at a highest version instead.
		IsToBeEmailed.SetMinVersion("6.0");
		IsTaxIncluded.SetMinVersion("6.0");
		Other.SetMinVersion("6.0");
		ExchangeRate.SetMinVersion("8.0");
		LinkedRef.SetMinVersion("3.0");
		TotalAmountInHomeCurrency.SetMinVersion("8.0");
		CanadianExchangeRate.SetMaxVersion("CA3.0");
		
		// Slot numbers, not declaration order, give the order of Fields. For example, TotalAmount
		// sits at 23 and IsManuallyClosed at 25.
		Fields[25] = IsManuallyClosed;
		Fields[26] = IsFullyInvoiced;
		Fields[23] = TotalAmount;
		Fields[0] = TxnId;
		Fields[1] = TimeCreated;
		Fields[2] = TimeModified;
		Fields[3] = EditSequence;
		Fields[4] = TxnNumber;
		Fields[5] = Customer;
		Fields[9] = RefNumber;
		Fields[8] = TxnDate;
		Fields[17] = ShipDate;
		Fields[14] = DueDate;
		Fields[35] = Lines;
		Fields[11] = ShipAddress;
		Fields[10] = BillAddress;
		Fields[18] = ShipMethod;
		Fields[19] = Subtotal;
		Fields[20] = ItemSalesTax;
		Fields[22] = SalesTaxTotal;
		Fields[27] = Memo3;
		Fields[28] = CustomerMessage;
		Fields[29] = IsToBePrinted;
		Fields[15] = SalesRep;
		Fields[12] = PoNumber;
		Fields[13] = Terms;
		Fields[32] = CustomerSalesTax;
		Fields[21] = SalesTaxPercentage;
		Fields[16] = Fob;
		Fields[6] = Class;
		Fields[36] = LineList;
		Fields[37] = Total;
		Fields[38] = Balance;
		Fields[39] = CanadianExchangeRate;
		Fields[7] = LinkedRef;
		Fields[30] = IsToBeEmailed;
		Fields[31] = IsTaxIncluded;
		Fields[33] = Other;
		Fields[34] = ExchangeRate;
		Fields[40] = TotalAmountInHomeCurrency;
		Fields[24] = Currency;
	}

	
	public SalesOrder(object settings, object owner) : base(owner) {
		bool skip;
		
		// A settings object that is not a SettingsBase, null included, leaves Notifier as the base
		// constructor left it.
		skip = !(settings is SettingsBase);
		if (!(skip)) {
			Notifier = (SettingsBase) settings;
		}
		ClearFields();

		// An SdkException from setting the default version is swallowed, so construction still
		// completes.
		try {
			SetQbxmlVersion("3.0");
		} catch (SdkException) {
		}
	}

	protected internal override void RejectUpdate() {
		// Runs before a modification and throws code 752 unless IsCurrentVersionNewer("3.0")
		// reports true.
		bool supported = ((QbConnection)this).IsCurrentVersionNewer("3.0");
		if (!supported) {
			throw new QuickBooksException(752, "QBXMLVersion must be 3.0 or higher to modify Sales Orders.");
		}
	}

	
	public override void SetQbxmlVersion(string version) {
		bool supported;
		// The base class only learns the version after this test passes, so a rejected version
		// leaves the earlier setting in place.
		supported = QbConnection.IsVersionNewer(version, "2.1");
		if (!supported) {
			throw new QuickBooksException(752, "The SalesOrder component requires that QBXMLVersion be 2.1 or higher.");
		}
		base.SetQbxmlVersion(version);
	}

	
	public void ParseDataExt(string value) {
		PoNumber.AssignValue(value);
	}

	public void SetShipMethodFullName(string value) {
		Terms.SetListId(value);
	}

	public void SetTermsName(string value) {
		Terms.SetFullName(value);
	}

	public void SetIsManuallyClosed(int value) {
		IsManuallyClosed.SetState(value);
	}

	public void IsCurrentVersionNewer(string value) {
		Other.AssignValue(value);
	}

	
	public string GetRequestMessage() {
		string value = PoNumber.GetValue();
		return value;
	}

	public string IsDebugTrace() {
		string value = Terms.GetListId();
		return value;
	}

	public string IsEnforceMaxLength() {
		string value = Terms.GetFullName();
		return value;
	}

	public string GetTotalAmount() {
		string value = TotalAmount.GetValue();
		return value;
	}

	
	public bool GetIncludeLinkedTxns() {
		bool value = IsFullyInvoiced.GetValue();
		return value;
	}

	public int AddRequestOpenTag() {
		int value = IsManuallyClosed.GetCategoryLevel();
		return value;
	}

	public override ConnectionList GetLineItems() {
		ConnectionList value = Lines.GetItems();
		return value;
	}

	public ConnectionList GetMessageSetId() {
		// Returns the linked-transaction list held in LineList, not the order lines that
		// GetLineItems returns.
		ConnectionList value = LineList.GetItems();
		return value;
	}

	
	public string ParseConnectionString() {
		string value = Other.GetValue();
		return value;
	}

	
	protected internal override string GetContextValue(QueryRequest2 request) {
		int index;
		
		// Each LineItems branch reads the row index from the request and casts the item at that
		// index in Lines to SalesOrderLine. A get returns that line's value. A set writes it and
		// falls through to the empty-string return at the end. Property names matched here never
		// reach the base class.
		if (request.IsProperty("LineItems.InventorySiteId")) {
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((SalesOrderLine)Lines.GetItems().ItemAt(index)).GetClassListId();
			}
			((SalesOrderLine)Lines.GetItems().ItemAt(index)).SetUnitOfMeasure(request.GetValue());
		} else if (request.IsProperty("LineItems.InventorySiteName")) {
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((SalesOrderLine)Lines.GetItems().ItemAt(index)).GetFlags();
			}
			((SalesOrderLine)Lines.GetItems().ItemAt(index)).SetInventorySiteListId(request.GetValue());
		} else if (request.IsProperty("LineItems.SerialNumber")) {
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((SalesOrderLine)Lines.GetItems().ItemAt(index)).GetSerialNumber();
			}
			((SalesOrderLine)Lines.GetItems().ItemAt(index)).SetSerialNumber(request.GetValue());
		} else if (request.IsProperty("LineItems.LotNumber")) {
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((SalesOrderLine)Lines.GetItems().ItemAt(index)).GetLotNumber();
			}
			((SalesOrderLine)Lines.GetItems().ItemAt(index)).SetLotNumber(request.GetValue());
		} else if (request.IsProperty("LineItems.OverrideUOMSetName")) {
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((ServiceLine)(SalesOrderLine)Lines.GetItems().ItemAt(index)).IsFlagged();
			}
			((SalesOrderLine)Lines.GetItems().ItemAt(index)).SetSalesTaxCodeListId(request.GetValue());
		} else if (request.IsProperty("LineItems.OverrideUOMSetId")) {
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((SalesOrderLine)Lines.GetItems().ItemAt(index)).ParentHasQuery();
			}
			((SalesOrderLine)Lines.GetItems().ItemAt(index)).SetOverrideUomSetName(request.GetValue());
		} else {
			return base.GetContextValue(request);
		}
		
		return "";
	}

}
}
