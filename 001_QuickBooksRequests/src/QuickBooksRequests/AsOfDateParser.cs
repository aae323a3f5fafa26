/*
 * ReportAsOf values with one instance per name, in list order. a is Values[0], ReportEndDate.
 * AsOfFilter compares against a by reference and skips writing the element when it matches.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// ReportAgingAsOf / ReportOpenBalanceAsOf values (written by AsOfFilter); ReportEndDate is the default.
	/// </summary>
	internal sealed class AsOfDateParser : ReportValue {
		private static readonly AsOfDateParser[] Values = System.Array.ConvertAll("ReportEndDate Today".Split(' '), name => new AsOfDateParser(name));
		public static readonly AsOfDateParser a = Values[0];

		private AsOfDateParser(string name) : base("ReportAsOf", name) {
		}

		public static AsOfDateParser B(string text) {
			return Parse(Values, text);
		}

		public static string e() {
			return JoinNames(Values);
		}

		public string l() {
			return this.GetName();
		}
	}
}
