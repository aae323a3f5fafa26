/*
 * PayrollSummaryReportType values with one instance per name, in list order, and Default is
 * Values[0]. Inside the one-argument Parse, the two-argument call resolves to the base Parse by
 * its argument count.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// PayrollSummaryReportType values of PayrollSummaryReportQuery.
	/// </summary>
	internal sealed class PayrollSummaryReportType : ReportValue {
		private static readonly PayrollSummaryReportType[] Values = System.Array.ConvertAll("EmployeeEarningsSummary PayrollLiabilityBalances PayrollSummary".Split(' '), name => new PayrollSummaryReportType(name));
		public static readonly PayrollSummaryReportType Default = Values[0];

		private PayrollSummaryReportType(string name) : base("PayrollSummaryReportType", name) {
		}

		public static PayrollSummaryReportType Parse(string text) {
			return Parse(Values, text);
		}

		public static string GetAllNames() {
			return JoinNames(Values);
		}
	}
}
