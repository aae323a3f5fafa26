namespace QuickBooksRequests {
	/// <summary>
	/// The ReturnRows or ReturnColumns element of the report requests.
	/// </summary>
	internal sealed class ReturnFilter : QbxmlElement {
		private ReturnFilterParser value = ReturnFilterParser.U;

		public ReturnFilter(string tagName) : base(tagName) {
		}

		public void a(ReturnFilterParser value) {
			this.value = value;
		}

		protected override void WriteContent(TextBuilder builder) {
			builder.PL(this.value.GetName());
		}
	}
}
