/*
 * Fixed set of IncludeColumn values with one instance per name, in list order. Only this
 * initializer calls the private constructor, so these are the only instances.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// IncludeColumn values of the report requests (each one written as an IncludeColumn element).
	/// </summary>
	internal sealed class ColumnFilter : ReportValue {
		/// <summary>
		/// Names are split on single spaces, so a doubled space would add an empty name. Inserting
		/// a name shifts the index of every later one.
		/// </summary>
		private static readonly ColumnFilter[] Values = System.Array.ConvertAll("Account Aging Amount AmountDifference AverageCost BilledDate BillingStatus CalculatedAmount Class ClearedStatus CostPrice Credit Currency Date Debit DeliveryDate DueDate EstimateActive ExchangeRate FOB IncomeSubjectToTax Invoiced Item ItemDesc LastModifiedBy LatestOrPriorState Memo ModifiedTime Name NameAccountNumber NameAddress NameCity NameContact NameEmail NameFax NamePhone NameState NameZip OpenBalance OriginalAmount PaidAmount PaidStatus PaidThroughDate PaymentMethod PayrollItem PONumber PrintStatus ProgressAmount ProgressPercent Quantity QuantityAvailable QuantityOnHand QuantityOnSalesOrder ReceivedQuantity RefNumber RunningBalance SalesRep SalesTaxCode SerialOrLotNumber ShipDate ShipMethod SourceName SplitAccount SSNOrTaxID TaxLine TaxTableVersion Terms TxnID TxnNumber TxnType UnitPrice UserEdit ValueOnHand WageBase WageBaseTips".Split(' '), name => new ColumnFilter(name));
		/// <summary>
		/// n is Values[0], the Account column. It must follow Values, because static initialization
		/// runs in textual order.
		/// </summary>
		public static readonly ColumnFilter n = Values[0];

		private ColumnFilter(string name) : base("IncludeColumn", name) {
		}

		public static ColumnFilter W(string text) {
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
