/*
 * Represents a sales order line on top of ServiceLine. After the base initialization it adds a
 * manually-closed tri-state and an invoiced amount, then rebuilds the child list in a fixed order.
 * Accessors read those two fields, and the setter for the tri-state refuses group lines.
 */
using System.ComponentModel;

namespace QuickBooksRequests {
internal sealed class SalesOrderLine : ServiceLine {
	private TriStateField manuallyClosed;
	private DollarAmount invoicedAmount;
	
	public SalesOrderLine() {
		Initialize("SalesOrderLine", 1, 1, 2);
	}

	public SalesOrderLine(string value) : this() {
		// SetValue parses the text first, and the same text is also kept in fallbackValue.
		SetValue(value);
		fallbackValue = value;
	}

	
	protected internal override void OnInitialized() {
		base.OnInitialized();
		
		manuallyClosed = new TriStateField(null , 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
		invoicedAmount = new DollarAmount(null , "", "InvoicedAmount", "Invoiced", 2, 2, 0);
		// Children is recreated with exactly 20 slots and all 20 are filled, so adding a child
		// needs a larger array. The assignment order is the children's order.
		ChildCount = 0;
		Children = new FieldBase[20];
		Children[ChildCount++] = nameField;
		Children[ChildCount++] = ItemRef;
		Children[ChildCount++] = refField;
		Children[ChildCount++] = Description;
		Children[ChildCount++] = memoField;
		Children[ChildCount++] = typeField;
		Children[ChildCount++] = OverrideUomSetRef;
		Children[ChildCount++] = Rate;
		Children[ChildCount++] = RatePercent;
		Children[ChildCount++] = PriceLevelRef;
		Children[ChildCount++] = ClassRef;
		Children[ChildCount++] = Amount;
		Children[ChildCount++] = InventorySiteRef;
		Children[ChildCount++] = SerialNumber;
		Children[ChildCount++] = LotNumber;
		Children[ChildCount++] = SalesTaxCodeRef;
		Children[ChildCount++] = invoicedAmount;
		Children[ChildCount++] = manuallyClosed;
		Children[ChildCount++] = CustomField1;
		Children[ChildCount++] = CustomField2;
	}

	
	
	public int IsFlagged() {
		int value = manuallyClosed.GetCategoryLevel();
		return value;
	}

	
	public string ParentHasUpdate() {
		string value = invoicedAmount.GetValue();
		return value;
	}

	
	public void SetManuallyClosed(int value) {
		CheckNotGroupLine();
		manuallyClosed.SetState(value);
	}

}
}
