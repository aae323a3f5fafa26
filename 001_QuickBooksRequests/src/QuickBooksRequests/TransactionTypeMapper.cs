/*
 * Defines every transaction type filter value as a shared instance built with TxnTypeFilter as its
 * type name; y parses text without regard to case, Xg lists all names in upper case and Xk returns
 * a value's own name.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// TxnTypeFilter values of TransactionTypeFilter.
	/// </summary>
	internal sealed class TransactionTypeMapper : ReportValue {
		private static readonly TransactionTypeMapper[] Values = System.Array.ConvertAll("All ARRefundCreditCard Bill BillPaymentCheck BillPaymentCreditCard BuildAssembly Charge Check CreditCardCharge CreditCardCredit CreditMemo Deposit Estimate InventoryAdjustment Invoice ItemReceipt JournalEntry LiabilityAdjustment Paycheck PayrollLiabilityCheck PurchaseOrder ReceivePayment SalesOrder SalesReceipt SalesTaxPaymentCheck Transfer VendorCredit YTDAdjustment".Split(' '), name => new TransactionTypeMapper(name));
		/// <summary>
		/// C is the first value, All, rather than a specific transaction type.
		/// </summary>
		public static readonly TransactionTypeMapper C = Values[0];

		private TransactionTypeMapper(string name) : base("TxnTypeFilter", name) {
		}

		public static TransactionTypeMapper y(string text) {
			return Parse(Values, text);
		}

		public static string Xg() {
			return JoinNames(Values);
		}

		public string Xk() {
			return this.GetName();
		}
	}
}
