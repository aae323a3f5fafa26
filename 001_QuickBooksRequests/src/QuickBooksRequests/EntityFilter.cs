namespace QuickBooksRequests {
	/// <summary>
	/// The ReportEntityFilter element of the report requests.
	/// </summary>
	internal sealed class EntityFilter : ScopedListFilter {
		public EntityFilter() : base("ReportEntityFilter", EntityType.f) {
		}

		public void B(EntityType type) {
			this.SetScope(type);
		}
	}
}
