/*
 * Represents a column-summary choice as an element named "SummarizeColumnsBy" that holds one
 * SummaryOption. FromText turns text into an instance through SummaryOption.Parse. The element is
 * skipped when it holds the shared None instance; otherwise its content is the option's name. A
 * static helper builds a list of upper-cased option names for display.
 */
using System;
namespace QuickBooksRequests
{
    internal sealed class ColumnSummary : QbxmlElement {
        /// <summary>
        /// Starts as the shared None instance, but the only constructor always overwrites it with
        /// the value it is given.
        /// </summary>
        private SummaryOption option = SummaryOption.None;
        public ColumnSummary(SummaryOption value) : base("SummarizeColumnsBy") {
            option = value;
        }
        public override bool ShouldWrite() {
            // This compares references, so only the shared SummaryOption.None object suppresses
            // output. Parse returns that object for "none" in any casing. A separately constructed
            // SummaryOption named "None" would still be written.
            bool isNone = ((object)option == (object)SummaryOption.None);
            return (!isNone);
        }
        protected override void WriteContent(TextBuilder builder) {
            // Writes the stored name with its original casing, such as "Month", not the
            // upper-cased form that BuildOptionList uses.
            builder.PL(option.GetName());
        }
        public SummaryOption GetOption() {
            SummaryOption result = option;
            return result;
        }
        public static string BuildOptionList() {
            TextBuilder builder = new TextBuilder();
            // Each name is upper-cased and followed by ", ", except Year at the end, which gets no
            // trailing separator.
            builder.PL(SummaryOption.None.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Account.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.BalanceSheet.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Class.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Customer.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.CustomerType.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Day.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Employee.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.FourWeek.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.HalfMonth.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.IncomeStatement.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.ItemDetail.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.ItemType.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Month.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Payee.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.PaymentMethod.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.PayrollItemDetail.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Quarter.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.SalesRep.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.SalesTaxCode.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.ShipMethod.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Terms.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.TotalOnly.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.TwoWeek.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Vendor.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.VendorType.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Week.GetName().ToUpper() + ", ");
            builder.PL(SummaryOption.Year.GetName().ToUpper());
            string result = builder.ToString();
            return result;
        }
        public static ColumnSummary FromText(string text) {
            // Parse throws QbxmlException for null or unrecognized text. "NONE" or "none" produces
            // an element whose ShouldWrite returns false.
            ColumnSummary result = new ColumnSummary(SummaryOption.Parse(text));
            return result;
        }
    }
}
