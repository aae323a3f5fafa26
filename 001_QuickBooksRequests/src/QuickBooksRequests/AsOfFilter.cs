namespace QuickBooksRequests {
	/// <summary>
	/// The "as of" element of the aging and open balance reports (ReportAgingAsOf, ReportOpenBalanceAsOf);
	/// written only when it differs from the default (ReportEndDate).
	/// </summary>
	internal sealed class AsOfFilter : QbxmlElement {
		private AsOfDateParser value;

		public AsOfFilter(AsOfDateParser value, string tagName) : base(tagName) {
			this.value = value;
		}

		public void p(AsOfDateParser value) {
			this.value = value;
		}

		public bool Q() {
			return this.value != AsOfDateParser.a;
		}

		public override bool ShouldWrite() {
			return this.Q();
		}

		protected override void WriteContent(TextBuilder builder) {
			builder.PL(this.value.GetName());
		}
	}
}
