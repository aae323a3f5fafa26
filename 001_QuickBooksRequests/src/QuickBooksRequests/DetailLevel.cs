/*
 * DetailLevelFilter values with one instance per name, in list order. V and Default are both
 * Values[0], All. The private constructor keeps these the only instances, so values compare by
 * reference.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// DetailLevelFilter values of the report requests.
	/// </summary>
	internal sealed class DetailLevel : ReportValue {
		private static readonly DetailLevel[] Values = System.Array.ConvertAll("All AllExceptSummary SummaryOnly".Split(' '), name => new DetailLevel(name));
		public static readonly DetailLevel V = Values[0], Default = Values[0];

		private DetailLevel(string name) : base("DetailLevelFilter", name) {
		}

		public static DetailLevel R(string text) {
			return Parse(Values, text);
		}

		public static string S() {
			return JoinNames(Values);
		}

		public static string GetAllNames() {
			return JoinNames(Values);
		}

		public string N() {
			return this.GetName();
		}
	}
}
