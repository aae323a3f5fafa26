/*
 * Holds one shared instance per calendar value, built once from a space-separated name list;
 * parsing returns one of those instances, so callers can compare values by reference.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// ReportCalendar values of the summary report requests.
	/// </summary>
	internal sealed class ReportCalendar : ReportValue {
		private static readonly ReportCalendar[] Values = System.Array.ConvertAll("CalendarYear FiscalYear TaxYear".Split(' '), name => new ReportCalendar(name));
		/// <summary>
		/// Both fields name the first value, CalendarYear.
		/// </summary>
		public static readonly ReportCalendar blh = Values[0], Default = Values[0];

		private ReportCalendar(string name) : base("ReportCalendar", name) {
		}

		public static ReportCalendar O(string text) {
			return Parse(Values, text);
		}

		public static string v() {
			return JoinNames(Values);
		}

		public static string GetAllNames() {
			return JoinNames(Values);
		}

		public string a() {
			return this.GetName();
		}
	}
}
