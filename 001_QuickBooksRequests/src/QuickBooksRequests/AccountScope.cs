/*
 * Fixed set of AccountTypeFilter values. The name list is split on single spaces into one instance
 * per name, in list order. Only this initializer calls the private constructor, so no other
 * instances exist and values can be compared by reference.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// AccountTypeFilter values of ReportAccountFilter; All (no type filter) is the default.
	/// </summary>
	internal sealed class AccountScope : ReportValue {
		private static readonly AccountScope[] Values = System.Array.ConvertAll("All AccountsPayable AccountsReceivable AllowedFor1099 APAndSalesTax APOrCreditCard ARAndAP Asset BalanceSheet Bank BankAndARAndAPAndUF BankAndUF CostOfSales CreditCard CurrentAsset CurrentAssetAndExpense CurrentLiability Equity EquityAndIncomeAndExpense ExpenseAndOtherExpense FixedAsset IncomeAndExpense IncomeAndOtherIncome Liability LiabilityAndEquity LongTermLiability NonPosting OrdinaryExpense OrdinaryIncome OrdinaryIncomeAndCOGS OrdinaryIncomeAndExpense OtherAsset OtherCurrentAsset OtherCurrentLiability OtherExpense OtherIncome OtherIncomeOrExpense".Split(' '), name => new AccountScope(name));
		/// <summary>
		/// eH and Default are the same instance, Values[0], which is All. Values must stay declared
		/// above this line, or it would still be null when these fields initialize.
		/// </summary>
		public static readonly AccountScope eH = Values[0], Default = Values[0];

		private AccountScope(string name) : base("AccountTypeFilter", name) {
		}

		public static AccountScope R(string text) {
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

		public void c(TextBuilder builder) {
			this.WriteTo(builder);
		}
	}
}
