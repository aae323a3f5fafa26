using System.Collections.Generic;

namespace QuickBooksRequests {
	/// <summary>
	/// The ReportTxnTypeFilter element of the report requests: one TxnTypeFilter per transaction type.
	/// </summary>
	internal sealed class TransactionTypeFilter : QbxmlElement {
		private readonly List<TransactionTypeMapper> types = new List<TransactionTypeMapper>();

		public TransactionTypeFilter() : base("ReportTxnTypeFilter") {
		}

		public void W(TransactionTypeMapper type) {
			this.types.Add(type);
		}

		protected override void WriteContent(TextBuilder builder) {
			foreach (TransactionTypeMapper type in this.types) {
				type.WriteTo(builder);
			}
		}

		public override bool ShouldWrite() {
			return this.types.Count > 0;
		}
	}
}
