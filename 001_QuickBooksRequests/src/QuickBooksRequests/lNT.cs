/*
 * Defines the five aging report types as shared instances; y parses text without regard to case, M
 * lists the names and Q returns one value's name.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// AgingReportType values of AgingReportQuery.
	/// </summary>
	internal sealed class lNT : ReportValue {
		private static readonly lNT[] Values = System.Array.ConvertAll("APAgingDetail APAgingSummary ARAgingDetail ARAgingSummary CollectionsReport".Split(' '), name => new lNT(name));
		/// <summary>
		/// c is APAgingDetail.
		/// </summary>
		public static readonly lNT c = Values[0];

		private lNT(string name) : base("AgingReportType", name) {
		}

		public static lNT y(string text) {
			return Parse(Values, text);
		}

		public static string M() {
			return JoinNames(Values);
		}

		public string Q() {
			return this.GetName();
		}
	}
}
