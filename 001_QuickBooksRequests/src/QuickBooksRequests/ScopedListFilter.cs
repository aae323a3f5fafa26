namespace QuickBooksRequests {
	/// <summary>
	/// A report list filter that holds either a type scope or a list of names/ids (as ReportAccountFilter
	/// does for accounts); the scope's default value means no type filter.
	/// </summary>
	internal abstract class ScopedListFilter : ListFilter {
		private readonly ReportValue none;
		private ReportValue scope;

		protected ScopedListFilter(string tagName, ReportValue none) : base(tagName) {
			this.none = none;
			this.scope = none;
		}

		protected void SetScope(ReportValue value) {
			this.scope = value;
		}

		protected override void WriteContent(TextBuilder builder) {
			if (this.scope != this.none) {
				this.scope.WriteTo(builder);
			} else {
				base.WriteContent(builder);
			}
		}

		public override bool ShouldWrite() {
			return this.scope != this.none || base.ShouldWrite();
		}
	}
}
