/*
 * Defines the three budget column groupings as shared instances; PZ parses text without regard to
 * case, t lists the names, and c hands a value to WriteTo on a builder.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// SummarizeBudgetColumnsBy values of BudgetSummaryReportQuery.
	/// </summary>
	internal sealed class lNU : ReportValue {
		private static readonly lNU[] Values = System.Array.ConvertAll("Class Customer Date".Split(' '), name => new lNU(name));
		/// <summary>
		/// g picks index 2, Date, not the first value.
		/// </summary>
		public static readonly lNU g = Values[2];

		private lNU(string name) : base("SummarizeBudgetColumnsBy", name) {
		}

		public static lNU PZ(string text) {
			return Parse(Values, text);
		}

		public static string t() {
			return JoinNames(Values);
		}

		public string a() {
			return this.GetName();
		}

		public void c(TextBuilder builder) {
			this.WriteTo(builder);
		}
	}
}
