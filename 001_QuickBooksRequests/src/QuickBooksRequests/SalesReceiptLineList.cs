/*
 * Holds sales receipt lines. AddEntry creates the item list on first use, then appends a
 * SalesReceiptLine parsed from the given text.
 */
namespace QuickBooksRequests {
internal sealed class SalesReceiptLineList : LineItemCollection {

	internal SalesReceiptLineList(object owner, string elementName, string groupName, string retName, string groupRetName, int requirement, int category, int flags) : base(owner, elementName, groupName, retName, groupRetName, requirement, category, flags) {
	}

	public override void AddEntry(string value) {
		if (Items == null) {
			Items = new ConnectionList();
		}
		Items.Add(new SalesReceiptLine(value));
	}
}
}
