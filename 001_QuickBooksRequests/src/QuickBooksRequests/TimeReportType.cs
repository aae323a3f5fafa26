/*
 * Defines the four time report types as shared instances; Parse maps text to one of them, ignoring
 * case, and throws for null or unknown text.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// TimeReportType values of TimeReportQuery.
	/// </summary>
	internal sealed class TimeReportType : ReportValue {
		private static readonly TimeReportType[] Values = System.Array.ConvertAll("TimeByItem TimeByJobDetail TimeByJobSummary TimeByName".Split(' '), name => new TimeReportType(name));
		/// <summary>
		/// Default is TimeByItem.
		/// </summary>
		public static readonly TimeReportType Default = Values[0];

		private TimeReportType(string name) : base("TimeReportType", name) {
		}

		public static TimeReportType Parse(string text) {
			return Parse(Values, text);
		}

		public static string GetAllNames() {
			return JoinNames(Values);
		}
	}
}
