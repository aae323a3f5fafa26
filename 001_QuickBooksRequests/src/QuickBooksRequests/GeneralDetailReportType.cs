/*
 * Names the detail reports a query can ask for, as one shared instance per report that is itself a
 * QbxmlElement, so a chosen report can be written directly as a child element. Each instance
 * passes the element name "GeneralDetailReportType" and its report name to the same two-argument
 * base constructor the filters use for their name-and-text children, and it also keeps the report
 * name for lookup. Parse maps text back to an instance case-insensitively, and GetAllNames returns
 * a precomputed, upper-case, comma-separated list of every report name. The private constructor on
 * a sealed class means the static fields are the only instances, so references compare reliably.
 */
using System; using System.Collections; using System.Collections.Generic; using System.Collections.Specialized; using System.Data; using System.Data.Common; using System.Drawing; using System.IO; using System.Net; using System.Net.Sockets; using System.Reflection; using System.Runtime.InteropServices; using System.Security.Cryptography; using System.Security.Principal; using System.Text; using System.Text.RegularExpressions; using System.Threading; using System.Transactions; using System.Windows.Forms; using System.Xml; using System.Xml.Schema; using System.Xml.Serialization;
using System.Management;
using System.Security.Permissions;
using System.Reflection.Emit;
namespace QuickBooksRequests
{
	internal sealed class GeneralDetailReportType : QbxmlElement
	{
		/// <summary>
		/// The report name starts with a digit, which a C# identifier cannot, so the field carries
		/// a Form prefix that the name lacks; Parse accepts "1099Detail" or "1099detail" but throws
		/// for "Form1099Detail".
		/// </summary>
		public static readonly GeneralDetailReportType Form1099Detail = new GeneralDetailReportType("1099Detail");

		public static readonly GeneralDetailReportType AuditTrail = new GeneralDetailReportType("AuditTrail");

		public static readonly GeneralDetailReportType BalanceSheetDetail = new GeneralDetailReportType("BalanceSheetDetail");

		public static readonly GeneralDetailReportType CheckDetail = new GeneralDetailReportType("CheckDetail");

		public static readonly GeneralDetailReportType CustomerBalanceDetail = new GeneralDetailReportType("CustomerBalanceDetail");

		public static readonly GeneralDetailReportType DepositDetail = new GeneralDetailReportType("DepositDetail");

		public static readonly GeneralDetailReportType EstimatesByJob = new GeneralDetailReportType("EstimatesByJob");

		public static readonly GeneralDetailReportType ExpenseByVendorDetail = new GeneralDetailReportType("ExpenseByVendorDetail");

		public static readonly GeneralDetailReportType GeneralLedger = new GeneralDetailReportType("GeneralLedger");

		public static readonly GeneralDetailReportType IncomeByCustomerDetail = new GeneralDetailReportType("IncomeByCustomerDetail");

		public static readonly GeneralDetailReportType IncomeTaxDetail = new GeneralDetailReportType("IncomeTaxDetail");

		public static readonly GeneralDetailReportType InventoryValuationDetail = new GeneralDetailReportType("InventoryValuationDetail");

		public static readonly GeneralDetailReportType JobProgressInvoicesVsEstimates = new GeneralDetailReportType("JobProgressInvoicesVsEstimates");

		public static readonly GeneralDetailReportType Journal = new GeneralDetailReportType("Journal");

		public static readonly GeneralDetailReportType MissingChecks = new GeneralDetailReportType("MissingChecks");

		public static readonly GeneralDetailReportType OpenInvoices = new GeneralDetailReportType("OpenInvoices");

		public static readonly GeneralDetailReportType OpenPOs = new GeneralDetailReportType("OpenPOs");

		public static readonly GeneralDetailReportType OpenPOsByJob = new GeneralDetailReportType("OpenPOsByJob");

		public static readonly GeneralDetailReportType OpenSalesOrderByCustomer = new GeneralDetailReportType("OpenSalesOrderByCustomer");

		public static readonly GeneralDetailReportType OpenSalesOrderByItem = new GeneralDetailReportType("OpenSalesOrderByItem");

		public static readonly GeneralDetailReportType PendingSales = new GeneralDetailReportType("PendingSales");

		public static readonly GeneralDetailReportType ProfitAndLossDetail = new GeneralDetailReportType("ProfitAndLossDetail");

		public static readonly GeneralDetailReportType PurchaseByItemDetail = new GeneralDetailReportType("PurchaseByItemDetail");

		public static readonly GeneralDetailReportType PurchaseByVendorDetail = new GeneralDetailReportType("PurchaseByVendorDetail");

		public static readonly GeneralDetailReportType SalesByCustomerDetail = new GeneralDetailReportType("SalesByCustomerDetail");

		public static readonly GeneralDetailReportType SalesByItemDetail = new GeneralDetailReportType("SalesByItemDetail");

		public static readonly GeneralDetailReportType SalesByRepDetail = new GeneralDetailReportType("SalesByRepDetail");

		public static readonly GeneralDetailReportType TxnDetailByAccount = new GeneralDetailReportType("TxnDetailByAccount");

		public static readonly GeneralDetailReportType TxnListByCustomer = new GeneralDetailReportType("TxnListByCustomer");

		public static readonly GeneralDetailReportType TxnListByDate = new GeneralDetailReportType("TxnListByDate");

		public static readonly GeneralDetailReportType TxnListByVendor = new GeneralDetailReportType("TxnListByVendor");

		public static readonly GeneralDetailReportType UnpaidBillsDetail = new GeneralDetailReportType("UnpaidBillsDetail");

		public static readonly GeneralDetailReportType UnbilledCostsByJob = new GeneralDetailReportType("UnbilledCostsByJob");

		/// <summary>
		/// Static field initializers run in textual order, so this last instance exists before
		/// allNames, declared below, reads every field.
		/// </summary>
		public static readonly GeneralDetailReportType VendorBalanceDetail = new GeneralDetailReportType("VendorBalanceDetail");

		/// <summary>
		/// Kept alongside the value handed to the base so that GetName can return it directly.
		/// </summary>
		private string typeName = ("");

		/// <summary>
		/// Must stay below the instance fields, or its initializer would read null references and
		/// the type initializer would throw. It begins "1099DETAIL, AUDITTRAIL,
		/// BALANCESHEETDETAIL", since upper-casing leaves digits as they are. Its order follows the
		/// field declarations rather than strict alphabetical order, so UNPAIDBILLSDETAIL comes
		/// before UNBILLEDCOSTSBYJOB.
		/// </summary>
		private static readonly string allNames = Form1099Detail.GetName().ToUpper() + (", ") + AuditTrail.GetName().ToUpper() + (", ") + BalanceSheetDetail.GetName().ToUpper() + (", ") + CheckDetail.GetName().ToUpper() + (", ") + CustomerBalanceDetail.GetName().ToUpper() + (", ") + DepositDetail.GetName().ToUpper() + (", ") + EstimatesByJob.GetName().ToUpper() + (", ") + ExpenseByVendorDetail.GetName().ToUpper() + (", ") + GeneralLedger.GetName().ToUpper() + (", ") + IncomeByCustomerDetail.GetName().ToUpper() + (", ") + IncomeTaxDetail.GetName().ToUpper() + (", ") + InventoryValuationDetail.GetName().ToUpper() + (", ") + JobProgressInvoicesVsEstimates.GetName().ToUpper() + (", ") + Journal.GetName().ToUpper() + (", ") + MissingChecks.GetName().ToUpper() + (", ") + OpenInvoices.GetName().ToUpper() + (", ") + OpenPOs.GetName().ToUpper() + (", ") + OpenPOsByJob.GetName().ToUpper() + (", ") + OpenSalesOrderByCustomer.GetName().ToUpper() + (", ") + OpenSalesOrderByItem.GetName().ToUpper() + (", ") + PendingSales.GetName().ToUpper() + (", ") + ProfitAndLossDetail.GetName().ToUpper() + (", ") + PurchaseByItemDetail.GetName().ToUpper() + (", ") + PurchaseByVendorDetail.GetName().ToUpper() + (", ") + SalesByCustomerDetail.GetName().ToUpper() + (", ") + SalesByItemDetail.GetName().ToUpper() + (", ") + SalesByRepDetail.GetName().ToUpper() + (", ") + TxnDetailByAccount.GetName().ToUpper() + (", ") + TxnListByCustomer.GetName().ToUpper() + (", ") + TxnListByDate.GetName().ToUpper() + (", ") + TxnListByVendor.GetName().ToUpper() + (", ") + UnpaidBillsDetail.GetName().ToUpper() + (", ") + UnbilledCostsByJob.GetName().ToUpper() + (", ") + VendorBalanceDetail.GetName().ToUpper();

		/// <summary>
		/// The same constant element name goes to the base for every report; only the second
		/// argument varies between instances.
		/// </summary>
		private GeneralDetailReportType(string b) : base("GeneralDetailReportType", b)
		{
			typeName = b;
		}

		public string GetName()
		{
			string b = typeName;
			return b;
		}

		public static GeneralDetailReportType Parse(string b)
		{
			// Null is rejected up front with a QbxmlException, before ToLower would fail on it.
			if (b == null)
			{
				throw new QbxmlException("QBENGeneralDetailReportTypeType parsing error. The value cannot be null.");
			}
			// Both the input and each candidate name are lowered, so "generalledger",
			// "GeneralLedger" and "GENERALLEDGER" all return GeneralLedger.
			string f = b.ToLower();
			// Lookup walks this array rather than the fields, so a report added as a field but not
			// listed here exists yet never parses; keep this array matched to the field list and
			// allNames.
			GeneralDetailReportType[] values = new GeneralDetailReportType[]
			{
				Form1099Detail, AuditTrail, BalanceSheetDetail, CheckDetail, CustomerBalanceDetail, DepositDetail,
				EstimatesByJob, ExpenseByVendorDetail, GeneralLedger, IncomeByCustomerDetail, IncomeTaxDetail,
				InventoryValuationDetail, JobProgressInvoicesVsEstimates, Journal, MissingChecks, OpenInvoices,
				OpenPOs, OpenPOsByJob, OpenSalesOrderByCustomer, OpenSalesOrderByItem, PendingSales,
				ProfitAndLossDetail, PurchaseByItemDetail, PurchaseByVendorDetail, SalesByCustomerDetail,
				SalesByItemDetail, SalesByRepDetail, TxnDetailByAccount, TxnListByCustomer, TxnListByDate,
				TxnListByVendor, UnpaidBillsDetail, UnbilledCostsByJob, VendorBalanceDetail
			};
			// The scan returns the first match in array order; because no two names differ only by
			// case, at most one entry can match.
			foreach (GeneralDetailReportType j in values)
			{
				if (j.GetName().ToLower().Equals(f))
				{
					return j;
				}
			}
			// The message repeats the caller's original text, not the lowered copy.
			throw new QbxmlException("QBENGeneralDetailReportTypeType parsing error. The value [" + b + "] is not recognized as a valid value.");
		}

		/// <summary>
		/// Returns the string built once during type initialization rather than assembling a fresh
		/// list on each call.
		/// </summary>
		public static string GetAllNames()
		{
			string b = allNames;
			return b;
		}
	}
}
