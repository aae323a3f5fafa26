/*
 * Holds one sales-tax item reference in a ListReferenceField and forwards name and list-id reads
 * and writes to it; the display name is the field's BuildXml output rather than either stored
 * value.
 */
using System;

namespace QuickBooksRequests {
internal sealed class ItemSalesTax : System.ICloneable {
	
	private ListReferenceField itemSalesTaxRef;
	
	public ItemSalesTax() {
		itemSalesTaxRef = new ListReferenceField(null , "", "ItemSalesTax", "ItemSalesTaxRef", 0, 0, 2);
	}

	/// <summary>
	/// Chains to the parameterless constructor first, so the field exists before SetValue is called
	/// on it.
	/// </summary>
	public ItemSalesTax(string value) : this() {
		itemSalesTaxRef.SetValue(value);
	}
	
	
	public object Clone() {
		ItemSalesTax copy = (ItemSalesTax)MemberwiseClone();
		// the copy gets its own reference, so that setting it leaves this entry as it is
		copy.itemSalesTaxRef = (ListReferenceField)itemSalesTaxRef.CopyField();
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
