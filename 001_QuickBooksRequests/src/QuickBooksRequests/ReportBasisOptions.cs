/*
 * ReportBasis values with one instance per name, in list order. w is Values[2], None, so inserting
 * a name before None would change which value w holds.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// ReportBasis values of the report requests.
	/// </summary>
	internal sealed class ReportBasisOptions : ReportValue {
		private static readonly ReportBasisOptions[] Values = System.Array.ConvertAll("Accrual Cash None".Split(' '), name => new ReportBasisOptions(name));
		public static readonly ReportBasisOptions w = Values[2];

		private ReportBasisOptions(string name) : base("ReportBasis", name) {
		}

		public static ReportBasisOptions p(string text) {
			return Parse(Values, text);
		}

		public static string t() {
			return JoinNames(Values);
		}

		public string a() {
			return this.GetName();
		}
	}
}
