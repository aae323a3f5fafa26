/*
 * Defines the three budget row groupings as shared instances; PZ parses text without regard to
 * case, e lists the names, l returns one value's name, and c hands the value to WriteTo on a
 * builder.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// SummarizeBudgetRowsBy values of BudgetSummaryReportQuery.
	/// </summary>
	internal sealed class lNV : ReportValue {
		private static readonly lNV[] Values = System.Array.ConvertAll("Account Class Customer".Split(' '), name => new lNV(name));
		public static readonly lNV I = Values[0];

		private lNV(string name) : base("SummarizeBudgetRowsBy", name) {
		}

		public static lNV PZ(string text) {
			return Parse(Values, text);
		}

		public static string e() {
			return JoinNames(Values);
		}

		public string l() {
			return this.GetName();
		}

		public void c(TextBuilder builder) {
			this.WriteTo(builder);
		}
	}
}
