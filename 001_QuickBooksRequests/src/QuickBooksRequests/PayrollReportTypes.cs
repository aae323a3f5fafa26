/*
 * PayrollDetailReportType values with one instance per name, in list order, and u is Values[0].
 * D(string) parses text and D() joins the names; C# chooses between them by argument count.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// PayrollDetailReportType values of PayrollDetailReportQuery.
	/// </summary>
	internal sealed class PayrollReportTypes : ReportValue {
		private static readonly PayrollReportTypes[] Values = System.Array.ConvertAll("EmployeeStateTaxesDetail PayrollItemDetail PayrollReviewDetail PayrollTransactionDetail PayrollTransactionsByPayee".Split(' '), name => new PayrollReportTypes(name));
		public static readonly PayrollReportTypes u = Values[0];

		private PayrollReportTypes(string name) : base("PayrollDetailReportType", name) {
		}

		public static PayrollReportTypes D(string text) {
			return Parse(Values, text);
		}

		public static string D() {
			return JoinNames(Values);
		}

		public string O() {
			return this.GetName();
		}
	}
}
