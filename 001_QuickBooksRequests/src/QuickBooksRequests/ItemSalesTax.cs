using System;

namespace QuickBooksRequests {
internal sealed class ItemSalesTax : System.ICloneable {
	
	private ListReferenceField itemSalesTaxRef;
	
	public ItemSalesTax() {
		itemSalesTaxRef = new ListReferenceField(null , "", "ItemSalesTax", "ItemSalesTaxRef", 0, 0, 2);
	}

	public ItemSalesTax(string value) : this() {
		itemSalesTaxRef.SetValue(value);
	}
	
	
	/// <summary>
	/// MemberwiseClone copies only the field reference, so a clone and its source share one
	/// ListReferenceField; setting a name or ID on either changes both.
	/// </summary>
	public object Clone() {
		object copy = MemberwiseClone();
		return copy;
	}

	
	public void SetItemSalesTaxName(string value) {
		itemSalesTaxRef.SetFullName(value);
	}

	public void SetItemSalesTaxRef(string value) {
		itemSalesTaxRef.SetListId(value);
	}

	
	public string GetItemSalesTaxName() {
		string value = itemSalesTaxRef.GetFullName();
		return value;
	}

	public string GetItemSalesTaxRef() {
		string value = itemSalesTaxRef.GetListId();
		return value;
	}

	public string GetDisplayName() {
		string value = itemSalesTaxRef.BuildXml();
		return value;
	}

}
}
