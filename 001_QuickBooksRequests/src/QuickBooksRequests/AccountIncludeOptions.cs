/*
 * Fixed set of IncludeAccounts values with one instance per name, in list order. Y is Values[1],
 * InUse, and it must stay declared after Values because static fields initialize in textual order.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// IncludeAccounts values of the report requests.
	/// </summary>
	internal sealed class AccountIncludeOptions : ReportValue {
		private static readonly AccountIncludeOptions[] Values = System.Array.ConvertAll("All InUse".Split(' '), name => new AccountIncludeOptions(name));
		public static readonly AccountIncludeOptions Y = Values[1];

		private AccountIncludeOptions(string name) : base("IncludeAccounts", name) {
		}

		public static AccountIncludeOptions B(string text) {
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
