/*
 * Describes a sales receipt on top of SalesTransaction. Own and inherited fields fill a fixed
 * 40-slot Fields array, and short accessors read or write payment, deposit and credit card values.
 * The constructor wires an optional ProfileBase as Notifier and builds the fields. GetContextValue
 * handles credit card properties, either as one block of text or one child at a time, and per-row
 * line-item properties. Everything else goes to the base class. RejectUpdate blocks modification
 * below version 5.0.
 */
using System;

namespace QuickBooksRequests {
internal sealed class SalesReceipt : SalesTransaction {
	internal override string ElementName() {
		return "SalesReceipt";
	}

	internal override int GetGroupIndex() {
		// 36 is the Fields slot where ClearFields stores Lines.
		return 36;
	}

	internal override int GetLineItemIndex() {
		return - 1;
	}

	internal DollarAmount TotalAmount;
	internal ListReferenceField DepositToAccount;
	internal TextField CheckNumber;
	internal ListReferenceField PaymentMethod;
	internal BoolField IsPending;
	internal CreditCardTxn CreditCardTxnInfo;
	internal SalesReceiptLineList Lines;
	
	protected internal override void ClearFields() {
		// base.ClearFields runs first, then a new 40-slot array replaces the inherited one. Every
		// slot from 0 to 39 is assigned exactly once below.
		base.ClearFields();
		Fields = new FieldBase[40];
		FieldCount = 40;
		
		Customer = new ListReferenceField(this, "", "Customer", "CustomerRef", 1, 1, 2);
		TotalAmount = new DollarAmount(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
		DepositToAccount = new ListReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 1, 1, 2);
		CheckNumber = new TextField(this, "", "CheckNumber", "CheckNumber", 1, 1, 2, 25);
		PaymentMethod = new ListReferenceField(this, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
		IsPending = new BoolField(this, false, "IsPending", "IsPending", 1, 1, 2);
		Lines = new SalesReceiptLineList(this, "SalesReceiptLine", "SalesReceiptLineGroup", "SalesReceiptLineRet", "SalesReceiptLineGroupRet", 0, 0, 2);
		// The credit card block is tagged with minimum version 4.1, then locked and given the
		// EXCLUDE mode before it takes slot 33.
		CreditCardTxnInfo = new CreditCardTxn(this, "CreditCardTxnInfo", "CreditCardTxnInfo", 1, 2, 2);
		LinkedRef = new ListReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
		CreditCardTxnInfo.SetMinVersion("4.1");
		CreditCardTxnInfo.Lock();
		CreditCardTxnInfo.SetExcludeMode("EXCLUDE");
		LinkedRef.SetMinVersion("3.0");
		
		Fields[0] = TxnId;
		Fields[1] = TimeCreated;
		Fields[2] = TimeModified;
		Fields[3] = EditSequence;
		Fields[4] = TxnNumber;
		Fields[5] = Customer;
		Fields[32] = DepositToAccount;
		Fields[9] = RefNumber;
		Fields[8] = TxnDate;
		Fields[17] = ShipDate;
		Fields[15] = DueDate;
		Fields[36] = Lines;
		Fields[11] = ShipAddress;
		Fields[10] = BillAddress;
		Fields[18] = ShipMethod;
		Fields[20] = Subtotal;
		Fields[21] = ItemSalesTax;
		Fields[23] = SalesTaxTotal;
		Fields[24] = TotalAmount;
		Fields[25] = Currency;
		Fields[26] = Memo3;
		Fields[27] = CustomerMessage;
		Fields[28] = IsToBePrinted;
		Fields[16] = SalesRep;
		Fields[12] = IsPending;
		Fields[13] = CheckNumber;
		Fields[14] = PaymentMethod;
		Fields[31] = CustomerSalesTax;
		Fields[22] = SalesTaxPercentage;
		Fields[19] = Fob;
		Fields[6] = Class;
		Fields[33] = CreditCardTxnInfo;
		Fields[37] = Total;
		Fields[38] = Balance;
		Fields[39] = CanadianExchangeRate;
		Fields[7] = LinkedRef;
		Fields[35] = ExchangeRate;
		Fields[34] = Other;
		Fields[29] = IsToBeEmailed;
		Fields[30] = IsTaxIncluded;
	}

	
	public SalesReceipt(object profile, object owner) : base(owner) {
		bool skip;
		
		// Only a ProfileBase becomes Notifier. Unlike SalesOrder, no default version is set during
		// construction.
		skip = !(profile is ProfileBase);
		if (!(skip)) {
			Notifier = (ProfileBase) profile;
		}
		ClearFields();
	}

	
	public string ModRequestCloseTag() {
		string value = TotalAmount.GetValue();
		return value;
	}

	public string IsInternationalCountry() {
		string value = DepositToAccount.GetFullName();
		return value;
	}

	public string GetShipMethodFullName() {
		string value = DepositToAccount.GetListId();
		return value;
	}

	
	public string GetShipDate() {
		string value = CheckNumber.GetValue();
		return value;
	}

	public string GetConnectionMode() {
		string value = PaymentMethod.GetFullName();
		return value;
	}

	public string GetRequestMessage() {
		string value = PaymentMethod.GetListId();
		return value;
	}

	
	
	public bool GetQbxmlVersion() {
		bool value = IsPending.GetValue();
		return value;
	}

	
	public string GetExpenseLines() {
		// Returns the whole credit card block as text. A get of CreditCardTxnInfo or CCAggregate
		// in GetContextValue comes here.
		string value = CreditCardTxnInfo.GetValueSafe();
		return value;
	}

	
	
	public override ConnectionList GetLineItems() {
		ConnectionList value = Lines.GetItems();
		return value;
	}

	
	
	public void SetItemSalesTaxListId(string value) {
		DepositToAccount.SetFullName(value);
	}

	public void SetDepositToAccountRef(string value) {
		DepositToAccount.SetListId(value);
	}

	public void SetCheckNumber(string value) {
		CheckNumber.AssignValue(value);
	}

	public void GetRequest(string value) {
		PaymentMethod.SetFullName(value);
	}

	public void FindFieldIndex(string value) {
		PaymentMethod.SetListId(value);
	}

	public void EnsureConnectionStringLoaded(bool value) {
		IsPending.SetValue(value);
	}

	public void SetShipAddress(string value) {
		// Parses text into the whole credit card block. A set of CreditCardTxnInfo or CCAggregate
		// in GetContextValue comes here.
		CreditCardTxnInfo.ParseResponse(value);
	}

	
	protected internal override string GetContextValue(QueryRequest2 request) {
		int index;
		
		// The exact names are tested first and move the whole block. Longer paths under the two
		// prefixes below address a single child, named by whatever follows the prefix.
		if (request.IsProperty("CreditCardTxnInfo") || request.IsProperty("CCAggregate")) {
			if (request.IsGet()) {
				return GetExpenseLines();
			}
			SetShipAddress(request.GetValue());
		} else if (request.GetPropertyName().StartsWith("CreditCardTxnInfo/CreditCardTxnInputInfo/")) {
			if (request.IsGet()) {
				// 41 is the length of "CreditCardTxnInfo/CreditCardTxnInputInfo/" (17 + 1 + 22 +
				// 1). So for ".../CreditCardTxnInputInfo/X", the child name passed on is "X".
				return CreditCardTxnInfo.FindChildValue(TextCodec.SubstringFrom(request.GetPropertyName(), 41));
			}
			CreditCardTxnInfo.SetChildValue(TextCodec.SubstringFrom(request.GetPropertyName(), 41), request.GetValue());
		} else if (request.GetPropertyName().StartsWith("CreditCardTxnInfo/CreditCardTxnResultInfo/")) {
			if (request.IsGet()) {
				// 42 is the length of "CreditCardTxnInfo/CreditCardTxnResultInfo/" (17 + 1 + 23 +
				// 1), one more than the input-info prefix.
				return CreditCardTxnInfo.FindChildValue(TextCodec.SubstringFrom(request.GetPropertyName(), 42));
			}
			CreditCardTxnInfo.SetChildValue(TextCodec.SubstringFrom(request.GetPropertyName(), 42), request.GetValue());
		} else if (request.IsProperty("LineItems.InventorySiteId")) {
			// The line-item branches read the row index, cast the item at that index in Lines to
			// SalesReceiptLine, and return on get. On set they fall through to the empty-string
			// return.
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((SalesReceiptLine)Lines.GetItems().ItemAt(index)).GetClassListId();
			}
			((SalesReceiptLine)Lines.GetItems().ItemAt(index)).SetUnitOfMeasure(request.GetValue());
		} else if (request.IsProperty("LineItems.InventorySiteName")) {
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((SalesReceiptLine)Lines.GetItems().ItemAt(index)).GetFlags();
			}
			((SalesReceiptLine)Lines.GetItems().ItemAt(index)).SetInventorySiteListId(request.GetValue());
		} else if (request.IsProperty("LineItems.SerialNumber")) {
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((SalesReceiptLine)Lines.GetItems().ItemAt(index)).GetSerialNumber();
			}
			((SalesReceiptLine)Lines.GetItems().ItemAt(index)).SetSerialNumber(request.GetValue());
		} else if (request.IsProperty("LineItems.LotNumber")) {
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((SalesReceiptLine)Lines.GetItems().ItemAt(index)).GetLotNumber();
			}
			((SalesReceiptLine)Lines.GetItems().ItemAt(index)).SetLotNumber(request.GetValue());
		} else if (request.IsProperty("LineItems.OverrideUOMSetName")) {
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((SalesReceiptLine)Lines.GetItems().ItemAt(index)).IsFlagged();
			}
			((SalesReceiptLine)Lines.GetItems().ItemAt(index)).SetSalesTaxCodeListId(request.GetValue());
		} else if (request.IsProperty("LineItems.OverrideUOMSetId")) {
			index = request.GetRowIndex();
			if (request.IsGet()) {
				return ((SalesReceiptLine)Lines.GetItems().ItemAt(index)).ParentHasQuery();
			}
			((SalesReceiptLine)Lines.GetItems().ItemAt(index)).SetOverrideUomSetName(request.GetValue());
		} else {
			return base.GetContextValue(request);
		}
		
		return "";
	}

	protected internal override void RejectUpdate() {
		// Runs before a modification and throws code 752 unless IsCurrentVersionNewer("5.0")
		// reports true.
		bool supported = ((QbConnection)this).IsCurrentVersionNewer("5.0");
		if (!supported) {
			throw new QuickBooksException(752, "QBXMLVersion must be 5.0 or higher to modify Sales Receipts.");
		}
	}

}
}
