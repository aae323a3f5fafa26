/*
 * Defines a closed set of named summary choices as shared static instances and maps text back to
 * them. Parse lower-cases its input and each candidate name, then tests the names one after
 * another in declaration order. It returns the matching shared instance, so callers can compare
 * results by reference, as ColumnSummary does with None. Null or unmatched text ends in a
 * QbxmlException; for unmatched text, the message includes the rejected value.
 */
using System;
namespace QuickBooksRequests
{
    /// <summary>
    /// Each value is an object carrying a name rather than an enum member. Because the constructor
    /// is public, extra instances can also be created that are none of the static fields.
    /// </summary>
    internal sealed class SummaryOption {
        /// <summary>
        /// The empty default never survives, since the constructor always assigns the given value.
        /// </summary>
        private string name = "";
        public SummaryOption(string value) {
            name = value;
        }
        /// <summary>
        /// Returns the name exactly as passed at construction, which for the static instances is
        /// PascalCase text such as "HalfMonth".
        /// </summary>
        public string GetName() {
            string result = name;
            return result;
        }
        public static SummaryOption Parse(string value) {
            string lower;
            SummaryOption result;
            // Despite its name, the flag is true here when the value is not null. The branch below
            // therefore runs only for null input, before ToLower is ever called on it.
            bool mismatch = !(value == null);
            if (!mismatch) {
                string nullMessage = "SummarizeRowsBy parsing error. The value cannot be null.";
                throw new QbxmlException(nullMessage);
            }
            // The input is lowered once and reused. Every candidate name is lowered the same way,
            // so matching ignores case: "MONTH", "month" and "Month" all return Month.
            lower = value.ToLower();
            // Every block reuses the same flag. False means the names are equal, and the shared
            // instance is returned at once without checking later blocks.
            mismatch = (!None.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = None;
                return result;
            }
            mismatch = (!Account.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Account;
                return result;
            }
            mismatch = (!BalanceSheet.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = BalanceSheet;
                return result;
            }
            mismatch = (!Class.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Class;
                return result;
            }
            mismatch = (!Customer.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Customer;
                return result;
            }
            mismatch = (!CustomerType.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = CustomerType;
                return result;
            }
            mismatch = (!Day.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Day;
                return result;
            }
            mismatch = (!Employee.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Employee;
                return result;
            }
            mismatch = (!FourWeek.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = FourWeek;
                return result;
            }
            mismatch = (!HalfMonth.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = HalfMonth;
                return result;
            }
            // Matching compares whole names, so "Income" or "income statement" with a space does
            // not match IncomeStatement and falls through to the error.
            mismatch = (!IncomeStatement.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = IncomeStatement;
                return result;
            }
            mismatch = (!ItemDetail.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = ItemDetail;
                return result;
            }
            mismatch = (!ItemType.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = ItemType;
                return result;
            }
            mismatch = (!Month.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Month;
                return result;
            }
            mismatch = (!Payee.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Payee;
                return result;
            }
            mismatch = (!PaymentMethod.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = PaymentMethod;
                return result;
            }
            mismatch = (!PayrollItemDetail.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = PayrollItemDetail;
                return result;
            }
            mismatch = (!Quarter.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Quarter;
                return result;
            }
            mismatch = (!SalesRep.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = SalesRep;
                return result;
            }
            mismatch = (!SalesTaxCode.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = SalesTaxCode;
                return result;
            }
            mismatch = (!ShipMethod.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = ShipMethod;
                return result;
            }
            // The order of blocks does not change the outcome, because the names all differ after
            // lowering and at most one block can match.
            mismatch = (!TaxLine.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = TaxLine;
                return result;
            }
            mismatch = (!Terms.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Terms;
                return result;
            }
            mismatch = (!TotalOnly.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = TotalOnly;
                return result;
            }
            mismatch = (!TwoWeek.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = TwoWeek;
                return result;
            }
            mismatch = (!Vendor.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Vendor;
                return result;
            }
            mismatch = (!VendorType.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = VendorType;
                return result;
            }
            mismatch = (!Week.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Week;
                return result;
            }
            // Year is the last candidate; getting past this block means no name matched.
            mismatch = (!Year.GetName().ToLower().Equals(lower));
            if (!mismatch) {
                result = Year;
                return result;
            }
            // The message repeats the caller's original text with its own casing. For example,
            // input "Monthly" reports "[Monthly]" and is not treated as Month.
            string message = "SummarizeRowsBy parsing error. The value [" + value + "] is not recognized as a valid value.";
            throw new QbxmlException(message);
        }
        /// <summary>
        /// These static readonly instances are created during type initialization, before any of
        /// them is read by Parse. Each one is the single object Parse hands back for its name,
        /// which is what lets callers compare by reference.
        /// </summary>
        public static readonly SummaryOption None = new SummaryOption("None");
        public static readonly SummaryOption Account = new SummaryOption("Account");
        public static readonly SummaryOption BalanceSheet = new SummaryOption("BalanceSheet");
        public static readonly SummaryOption Class = new SummaryOption("Class");
        public static readonly SummaryOption Customer = new SummaryOption("Customer");
        public static readonly SummaryOption CustomerType = new SummaryOption("CustomerType");
        public static readonly SummaryOption Day = new SummaryOption("Day");
        public static readonly SummaryOption Employee = new SummaryOption("Employee");
        public static readonly SummaryOption FourWeek = new SummaryOption("FourWeek");
        public static readonly SummaryOption HalfMonth = new SummaryOption("HalfMonth");
        public static readonly SummaryOption IncomeStatement = new SummaryOption("IncomeStatement");
        public static readonly SummaryOption ItemDetail = new SummaryOption("ItemDetail");
        public static readonly SummaryOption ItemType = new SummaryOption("ItemType");
        public static readonly SummaryOption Month = new SummaryOption("Month");
        public static readonly SummaryOption Payee = new SummaryOption("Payee");
        public static readonly SummaryOption PaymentMethod = new SummaryOption("PaymentMethod");
        public static readonly SummaryOption PayrollItemDetail = new SummaryOption("PayrollItemDetail");
        public static readonly SummaryOption Quarter = new SummaryOption("Quarter");
        public static readonly SummaryOption SalesRep = new SummaryOption("SalesRep");
        public static readonly SummaryOption SalesTaxCode = new SummaryOption("SalesTaxCode");
        public static readonly SummaryOption ShipMethod = new SummaryOption("ShipMethod");
        public static readonly SummaryOption TaxLine = new SummaryOption("TaxLine");
        public static readonly SummaryOption Terms = new SummaryOption("Terms");
        public static readonly SummaryOption TotalOnly = new SummaryOption("TotalOnly");
        public static readonly SummaryOption TwoWeek = new SummaryOption("TwoWeek");
        public static readonly SummaryOption Vendor = new SummaryOption("Vendor");
        public static readonly SummaryOption VendorType = new SummaryOption("VendorType");
        public static readonly SummaryOption Week = new SummaryOption("Week");
        /// <summary>
        /// A new value needs a field here plus a matching block in Parse, or Parse rejects its
        /// name. To show up in ColumnSummary's listing, it also needs a line in BuildOptionList.
        /// </summary>
        public static readonly SummaryOption Year = new SummaryOption("Year");
    }
}
