/*
 * Defines the five budget summary report types as shared instances; B parses text without regard
 * to case and throws for null or unknown text, S lists the names in upper case, and W returns one
 * value's name.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// BudgetSummaryReportType values of BudgetSummaryReportQuery.
	/// </summary>
	internal sealed class lNy : ReportValue {
		private static readonly lNy[] Values = System.Array.ConvertAll("BalanceSheetBudgetOverview BalanceSheetBudgetVsActual ProfitAndLossBudgetOverview ProfitAndLossBudgetPerformance ProfitAndLossBudgetVsActual".Split(' '), name => new lNy(name));
		public static readonly lNy c = Values[0];

		private lNy(string name) : base("BudgetSummaryReportType", name) {
		}

		public static lNy B(string text) {
			return Parse(Values, text);
		}

		public static string S() {
			return JoinNames(Values);
		}

		public string W() {
			return this.GetName();
		}
	}
}
