/*
 * Keeps the three row and column filter values as fixed shared instances; c parses text to one of
 * them, ignoring case, and l and GetAllNames both return the same upper-case list of names.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// ReturnRows / ReturnColumns values (written by ReturnFilter); ActiveOnly is the default.
	/// </summary>
	internal sealed class ReturnFilterParser : ReportValue {
		private static readonly ReturnFilterParser[] Values = System.Array.ConvertAll("ActiveOnly NonZero All".Split(' '), name => new ReturnFilterParser(name));
		/// <summary>
		/// U and Default are the same instance, ActiveOnly.
		/// </summary>
		public static readonly ReturnFilterParser U = Values[0], Default = Values[0];

		private ReturnFilterParser(string name) : base("ReturnRows", name) {
		}

		public static ReturnFilterParser c(string text) {
			return Parse(Values, text);
		}

		public static string l() {
			return JoinNames(Values);
		}

		public static string GetAllNames() {
			return JoinNames(Values);
		}

		public string R() {
			return this.GetName();
		}
	}
}
