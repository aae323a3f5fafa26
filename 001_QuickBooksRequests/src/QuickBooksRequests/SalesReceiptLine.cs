/*
 * Represents a sales receipt line on ServiceLine. After base initialization it swaps in the same
 * four element names that SalesReceipt passes to its line list.
 */
namespace QuickBooksRequests {
internal sealed class SalesReceiptLine : ServiceLine {

	public SalesReceiptLine() {
		Initialize("SalesReceiptLine", 1, 1, 2);
	}

	public SalesReceiptLine(string value) : this() {
		SetValue(value);
		fallbackValue = value;
	}

	protected internal override void OnInitialized() {
		base.OnInitialized();
		SetPrefix("SalesReceiptLine");
		SetRefPrefix("SalesReceiptLineGroup");
		((AddModField)this).SetOverrideName("SalesReceiptLineRet");
		SetElementName("SalesReceiptLineGroupRet");
	}
}
}
