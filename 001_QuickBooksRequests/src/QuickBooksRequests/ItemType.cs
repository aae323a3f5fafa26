/*
 * ItemTypeFilter values with one instance per name, in list order. r and Default are both
 * Values[0], All, the scope ItemFilter starts with. H and GetAllNames return the same joined list
 * of names.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// ItemTypeFilter values of ItemFilter; All (no type filter) is the default.
	/// </summary>
	internal sealed class ItemType : ReportValue {
		private static readonly ItemType[] Values = System.Array.ConvertAll("All AllExceptFixedAsset Assembly Discount FixedAsset Inventory InventoryAndAssembly NonInventory OtherCharge Payment Sales SalesTax Service".Split(' '), name => new ItemType(name));
		public static readonly ItemType r = Values[0], Default = Values[0];

		private ItemType(string name) : base("ItemTypeFilter", name) {
		}

		public static ItemType t(string text) {
			return Parse(Values, text);
		}

		public static string H() {
			return JoinNames(Values);
		}

		public static string GetAllNames() {
			return JoinNames(Values);
		}

		public string p() {
			return this.GetName();
		}
	}
}
