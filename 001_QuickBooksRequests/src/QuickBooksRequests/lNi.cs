/*
 * Defines the three budget criterion values as shared instances; a parses text ignoring case, p
 * lists the names, B returns one value's name and c hands the value to WriteTo on a builder.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// BudgetCriterion values of BudgetSummaryReportQuery.
	/// </summary>
	internal sealed class lNi : ReportValue {
		private static readonly lNi[] Values = System.Array.ConvertAll("Accounts AccountsAndClasses AccountsAndCustomers".Split(' '), name => new lNi(name));
		public static readonly lNi i = Values[0];

		private lNi(string name) : base("BudgetCriterion", name) {
		}

		public static lNi a(string text) {
			return Parse(Values, text);
		}

		public static string p() {
			return JoinNames(Values);
		}

		public string B() {
			return this.GetName();
		}

		public void c(TextBuilder builder) {
			this.WriteTo(builder);
		}
	}
}
