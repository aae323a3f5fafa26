namespace QuickBooksRequests {
	/// <summary>
	/// The ReportItemFilter element of the report requests.
	/// </summary>
	internal sealed class ItemFilter : ScopedListFilter {
		public ItemFilter() : base("ReportItemFilter", ItemType.r) {
		}

		public void a(ItemType type) {
			this.SetScope(type);
		}
	}
}
