/*
 * Defines the fixed set of summary report type values as shared instances built from one
 * space-separated list, whose order fixes their position in the upper-case name list. W(text)
 * parses a name, ignoring case, and throws for null or unknown text; W() lists every name.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// GeneralSummaryReportType values of GeneralSummaryReportQuery.
	/// </summary>
	internal sealed class SummaryReportTypes : ReportValue {
		private static readonly SummaryReportTypes[] Values = System.Array.ConvertAll("BalanceSheetByClass BalanceSheetPrevYearComp BalanceSheetStandard BalanceSheetSummary CustomerBalanceSummary ExpenseByVendorSummary IncomeByCustomerSummary IncomeTaxSummary InventoryStockStatusByItem InventoryStockStatusByVendor InventoryValuationSummary PhysicalInventoryWorksheet ProfitAndLossByClass ProfitAndLossByJob ProfitAndLossPrevYearComp ProfitAndLossStandard ProfitAndLossYTDComp PurchaseByItemSummary PurchaseByVendorSummary SalesByCustomerSummary SalesByItemSummary SalesByRepSummary SalesTaxLiability SalesTaxRevenueSummary TrialBalance VendorBalanceSummary".Split(' '), name => new SummaryReportTypes(name));
		/// <summary>
		/// p is the first listed value, BalanceSheetByClass.
		/// </summary>
		public static readonly SummaryReportTypes p = Values[0];

		private SummaryReportTypes(string name) : base("GeneralSummaryReportType", name) {
		}

		public static SummaryReportTypes W(string text) {
			return Parse(Values, text);
		}

		public static string W() {
			return JoinNames(Values);
		}

		public string y() {
			return this.GetName();
		}
	}
}
