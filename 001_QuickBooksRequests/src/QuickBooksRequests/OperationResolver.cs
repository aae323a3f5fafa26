/*
 * Maps an operation name to a newly constructed ISessionContext handler. Resolve first sorts the
 * name by its prefix (qbAdd, qbDelete, qbGet, qbSearch, qbUpdate or qbReport) and then matches the
 * full name in that group's switch. Names with none of these prefixes go to a last group that
 * holds qbCloseConnections and qbTestQBConnection. No state is kept between calls, so every
 * successful call returns a separate object, and any name that matches no case ends in a
 * QbxmlException. The method c is a second entry point that forwards straight to Resolve.
 */
using System;

namespace QuickBooksRequests {
	/// <summary>
	/// Holds no fields, so the result depends only on the name passed in and one instance can serve
	/// any number of lookups.
	/// </summary>
	internal class OperationResolver {
		/// <summary>
		/// Returns a fresh handler for an exact, case-sensitive name, or throws QbxmlException when
		/// none matches. A null name throws NullReferenceException at the first StartsWith call,
		/// before the QbxmlException check is reached. Example: "qbAddBill" passes the qbAdd prefix
		/// test, skips the later else-if branches, and the switch there sets operation to a new
		/// AddBill.
		/// </summary>
		public ISessionContext Resolve(string operationName)
		{
			// Stays null unless some case matches. The check after all groups turns that null into
			// the exception, so no switch needs a default branch.
			ISessionContext operation = null;
			// StartsWith(string) without a comparison argument compares by the current culture and
			// is case-sensitive, so "QbAddBill" fails every prefix test, lands in the last group
			// and throws. No listed prefix begins another one, so the order of these tests does
			// not change which group a name reaches.
			if (operationName.StartsWith("qbAdd"))
			{
				// The prefix test only picks the group, and this switch still needs the whole
				// name. For example, "qbAddress" passes the prefix test but matches no case, so
				// operation stays null.
				switch (operationName)
				{
					// The bare prefix is itself a valid name here and yields GenericAddRequest.
					// The qbDelete, qbGet and qbUpdate groups do the same with their own generic
					// types.
					case "qbAdd":
						operation = new GenericAddRequest();
						break;
					case "qbAddAccount":
						operation = new AccountAddRequest();
						break;
					case "qbAddBill":
						operation = new AddBill();
						break;
					case "qbAddBillPaymentCheck":
						operation = new AddBillPaymentCheck();
						break;
					case "qbAddBillPaymentCreditCard":
						operation = new AddBillPaymentCreditCard();
						break;
					case "qbAddCheck":
						operation = new AddCheckCommand();
						break;
					case "qbAddCreditCardCharge":
						operation = new CreditCardChargeAction();
						break;
					case "qbAddCreditCardCredit":
						operation = new CreditCardCreditHandler();
						break;
					case "qbAddCreditMemo":
						operation = new CreditMemoRequest2();
						break;
					case "qbAddCustomer":
						operation = new AddCustomerProcessor();
						break;
					case "qbAddDeposit":
						operation = new AddDepositProcessor();
						break;
					case "qbAddEmployee":
						operation = new AddEmployeeCommand();
						break;
					case "qbAddEstimate":
						operation = new EstimateAddRequest();
						break;
					case "qbAddInventoryAdjustment":
						operation = new InventoryAdjustmentAddRequest();
						break;
					case "qbAddInvoice":
						operation = new InvoiceRequest();
						break;
					case "qbAddItem":
						operation = new AddItemCommand();
						break;
					case "qbAddItemReceipt":
						operation = new ItemReceiptAdd();
						break;
					case "qbAddJournalEntry":
						operation = new JournalEntryAdd();
						break;
					case "qbAddPriceLevel":
						operation = new AddPriceLevel();
						break;
					case "qbAddPurchaseOrder":
						operation = new PurchaseOrderRequest();
						break;
					case "qbAddReceivePayment":
						operation = new ReceivePaymentRequest();
						break;
					case "qbAddSalesOrder":
						operation = new SalesOrderMirorelHandler();
						break;
					case "qbAddSalesReceipt":
						operation = new SalesReceiptAddRequest();
						break;
					case "qbAddStatementCharge":
						operation = new StatementChargeAddRequest();
						break;
					case "qbAddTimeTracking":
						operation = new TimeTrackingAddRequest();
						break;
					case "qbAddVendor":
						operation = new AddVendorRequest();
						break;
					case "qbAddVendorCredit":
						operation = new AddVendorCredit();
						break;
				}
			}
			else if (operationName.StartsWith("qbDelete"))
			{
				// Delete names mirror the Add group entry for entry, including the bare
				// "qbDelete".
				switch (operationName)
				{
					case "qbDelete":
						operation = new DeleteObject();
						break;
					case "qbDeleteAccount":
						operation = new DeleteAccount();
						break;
					case "qbDeleteBill":
						operation = new DeleteBill();
						break;
					case "qbDeleteBillPaymentCheck":
						operation = new DeleteBillPaymentFirst();
						break;
					case "qbDeleteBillPaymentCreditCard":
						operation = new DeleteBillPaymentSecond();
						break;
					case "qbDeleteCheck":
						operation = new DeleteCheck();
						break;
					case "qbDeleteCreditCardCharge":
						operation = new DeleteCreditCardCharge();
						break;
					case "qbDeleteCreditCardCredit":
						operation = new DeleteCreditCardCredit();
						break;
					case "qbDeleteCreditMemo":
						operation = new DeleteCreditMemo();
						break;
					case "qbDeleteCustomer":
						operation = new DeleteCustomer();
						break;
					case "qbDeleteDeposit":
						operation = new DeleteDeposit();
						break;
					case "qbDeleteEmployee":
						operation = new DeleteEmployee();
						break;
					case "qbDeleteEstimate":
						operation = new DeleteEstimate();
						break;
					case "qbDeleteInventoryAdjustment":
						operation = new DeleteInventoryAdjustment();
						break;
					case "qbDeleteInvoice":
						operation = new DeleteInvoice();
						break;
					case "qbDeleteItem":
						operation = new DeleteItem();
						break;
					case "qbDeleteItemReceipt":
						operation = new DeleteItemReceipt();
						break;
					case "qbDeleteJournalEntry":
						operation = new DeleteJournalEntry();
						break;
					case "qbDeletePriceLevel":
						operation = new DeletePriceLevel();
						break;
					case "qbDeletePurchaseOrder":
						operation = new DeletePurchaseOrder();
						break;
					case "qbDeleteReceivePayment":
						operation = new DeleteReceivePayment();
						break;
					case "qbDeleteSalesOrder":
						operation = new DeleteSalesOrder();
						break;
					case "qbDeleteSalesReceipt":
						operation = new DeleteSalesReceipt();
						break;
					case "qbDeleteStatementCharge":
						operation = new DeleteStatementCharge();
						break;
					case "qbDeleteTimeTracking":
						operation = new DeleteTimeTracking();
						break;
					case "qbDeleteVendor":
						operation = new DeleteVendor();
						break;
					case "qbDeleteVendorCredit":
						operation = new DeleteVendorCredit();
						break;
				}
			}
			else if (operationName.StartsWith("qbGet"))
			{
				// Besides the record names shared with the Add group, this group also accepts
				// "qbGetCompany", which no other group has.
				switch (operationName)
				{
					case "qbGet":
						operation = new GetObject();
						break;
					case "qbGetAccount":
						operation = new SearchAccount();
						break;
					case "qbGetBill":
						operation = new SearchBill();
						break;
					case "qbGetBillPaymentCheck":
						operation = new GetBillPaymentById();
						break;
					case "qbGetBillPaymentCreditCard":
						operation = new GetBillPaymentByIdAlt();
						break;
					case "qbGetCheck":
						operation = new SearchCheck();
						break;
					case "qbGetCompany":
						operation = new GetCompanyInfo();
						break;
					case "qbGetCreditCardCharge":
						operation = new SearchCCCharge();
						break;
					case "qbGetCreditCardCredit":
						operation = new SearchCCChargeAlt();
						break;
					case "qbGetCreditMemo":
						operation = new GetCreditMemo();
						break;
					case "qbGetCustomer":
						operation = new GetCustomer();
						break;
					case "qbGetDeposit":
						operation = new SearchDeposit();
						break;
					case "qbGetEmployee":
						operation = new GetEmployee();
						break;
					case "qbGetEstimate":
						operation = new GetEstimate();
						break;
					case "qbGetInventoryAdjustment":
						operation = new GetInventoryAdjustment();
						break;
					case "qbGetInvoice":
						operation = new GetInvoice();
						break;
					case "qbGetItem":
						operation = new GetItem();
						break;
					case "qbGetItemReceipt":
						operation = new SearchItemReceipt();
						break;
					case "qbGetJournalEntry":
						operation = new JournalEntryGet();
						break;
					case "qbGetPriceLevel":
						operation = new PriceLevelSearch();
						break;
					case "qbGetPurchaseOrder":
						operation = new PurchaseOrderGet();
						break;
					case "qbGetReceivePayment":
						operation = new ReceivePaymentGet();
						break;
					case "qbGetSalesOrder":
						operation = new SalesOrderGet();
						break;
					case "qbGetSalesReceipt":
						operation = new SalesReceiptGet();
						break;
					case "qbGetStatementCharge":
						operation = new StatementChargeGet();
						break;
					case "qbGetTimeTracking":
						operation = new TimeTrackingGet();
						break;
					case "qbGetVendor":
						operation = new VendorGet();
						break;
					case "qbGetVendorCredit":
						operation = new VendorCreditSearch();
						break;
				}
			}
			else if (operationName.StartsWith("qbSearch"))
			{
				// Unlike the Add, Delete, Get and Update groups, there is no bare "qbSearch" case,
				// so that exact name throws. The group also adds four names that no other group
				// has: qbSearchDeletedEntities, qbSearchDeletedTransactions, qbSearchEntities and
				// qbSearchTransactions.
				switch (operationName)
				{
					case "qbSearchAccount":
						operation = new AccountSearch();
						break;
					case "qbSearchBill":
						operation = new BillSearch();
						break;
					case "qbSearchBillPaymentCheck":
						operation = new BillPaymentMatchSearch();
						break;
					case "qbSearchBillPaymentCreditCard":
						operation = new BillPaymentSearch();
						break;
					case "qbSearchCheck":
						operation = new CheckSearch();
						break;
					case "qbSearchCreditCardCharge":
						operation = new CardChargeSearch();
						break;
					case "qbSearchCreditCardCredit":
						operation = new CardCreditSearch();
						break;
					case "qbSearchCreditMemo":
						operation = new CreditMemoSearch();
						break;
					case "qbSearchCustomer":
						operation = new CustomerSearch();
						break;
					case "qbSearchDeletedEntities":
						operation = new DeletedEntitySearch2();
						break;
					case "qbSearchDeletedTransactions":
						operation = new DeletedTransactionSearch();
						break;
					case "qbSearchDeposit":
						operation = new DepositQueryHandler();
						break;
					case "qbSearchEmployee":
						operation = new EmployeeQueryHandler();
						break;
					case "qbSearchEntities":
						operation = new EntityQueryHandler();
						break;
					case "qbSearchEstimate":
						operation = new EstimateSearchRequest();
						break;
					case "qbSearchInventoryAdjustment":
						operation = new InventoryAdjustmentSearchRequest();
						break;
					case "qbSearchInvoice":
						operation = new InvoiceSearchRequest();
						break;
					case "qbSearchItem":
						operation = new ItemSearch();
						break;
					case "qbSearchItemReceipt":
						operation = new ItemReceiptSearch();
						break;
					case "qbSearchJournalEntry":
						operation = new JournalEntrySearch();
						break;
					case "qbSearchPriceLevel":
						operation = new AccountSearch2();
						break;
					case "qbSearchPurchaseOrder":
						operation = new PurchaseOrderSearch();
						break;
					case "qbSearchReceivePayment":
						operation = new ReceivePaymentSearch();
						break;
					case "qbSearchSalesOrder":
						operation = new SalesOrderSearch();
						break;
					case "qbSearchSalesReceipt":
						operation = new SalesReceiptSearchRequest();
						break;
					case "qbSearchStatementCharge":
						operation = new InvoiceSearchRequest2();
						break;
					case "qbSearchTimeTracking":
						operation = new TimeTrackingSearchRequest();
						break;
					case "qbSearchTransactions":
						operation = new TransactionQueryAction();
						break;
					case "qbSearchVendor":
						operation = new VendorSearchAction();
						break;
					case "qbSearchVendorCredit":
						operation = new VendorCreditSearch2();
						break;
				}
			}
			else if (operationName.StartsWith("qbUpdate"))
			{
				// There is no "qbUpdateInventoryAdjustment" case, so that name passes the prefix
				// test and then throws like any unknown name.
				switch (operationName)
				{
					case "qbUpdate":
						operation = new GenericUpdate();
						break;
					case "qbUpdateAccount":
						operation = new AccountUpdate();
						break;
					case "qbUpdateBill":
						operation = new BillUpdate();
						break;
					case "qbUpdateBillPaymentCheck":
						operation = new BillPaymentCheckUpdate();
						break;
					case "qbUpdateBillPaymentCreditCard":
						operation = new BillPaymentCreditCardUpdate();
						break;
					case "qbUpdateCheck":
						operation = new CheckUpdate();
						break;
					case "qbUpdateCreditCardCharge":
						operation = new CreditCardChargeUpdate();
						break;
					case "qbUpdateCreditCardCredit":
						operation = new CreditCardCreditUpdate();
						break;
					case "qbUpdateCreditMemo":
						operation = new CreditMemoUpdate();
						break;
					case "qbUpdateCustomer":
						operation = new CustomerUpdate();
						break;
					case "qbUpdateDeposit":
						operation = new DepositUpdate();
						break;
					case "qbUpdateEmployee":
						operation = new UpdateEmployeeRequest();
						break;
					case "qbUpdateEstimate":
						operation = new UpdateEstimateRequest();
						break;
					case "qbUpdateInvoice":
						operation = new UpdateInvoiceRequest();
						break;
					case "qbUpdateItem":
						operation = new UpdateItemRequest();
						break;
					case "qbUpdateItemReceipt":
						operation = new UpdateItemReceiptRequest();
						break;
					case "qbUpdateJournalEntry":
						operation = new UpdateJournalEntryRequest();
						break;
					case "qbUpdatePriceLevel":
						operation = new UpdatePriceLevelRequest();
						break;
					case "qbUpdatePurchaseOrder":
						operation = new UpdatePurchaseOrderRequest();
						break;
					case "qbUpdateReceivePayment":
						operation = new UpdateReceivePaymentRequest();
						break;
					case "qbUpdateSalesOrder":
						operation = new UpdateSalesOrderRequest();
						break;
					case "qbUpdateSalesReceipt":
						operation = new UpdateSalesReceiptRequest();
						break;
					case "qbUpdateStatementCharge":
						operation = new UpdateStatementChargeRequest();
						break;
					case "qbUpdateTimeTracking":
						operation = new UpdateTimeTrackingRequest();
						break;
					case "qbUpdateVendor":
						operation = new UpdateVendorRequest();
						break;
					case "qbUpdateVendorCredit":
						operation = new UpdateVendorCreditRequest();
						break;
				}
			}
			else if (operationName.StartsWith("qbReport"))
			{
				// There is no bare "qbReport" case; only the ten full names below resolve.
				switch (operationName)
				{
					case "qbReportAging":
						operation = new AgingReportQuery();
						break;
					case "qbReportBudgetSummary":
						operation = new BudgetSummaryReportQuery();
						break;
					case "qbReportCustomDetail":
						operation = new CustomDetailReportQuery();
						break;
					case "qbReportCustomSummary":
						operation = new CustomSummaryReportQuery();
						break;
					case "qbReportGeneralDetail":
						operation = new GeneralDetailReportQuery();
						break;
					case "qbReportGeneralSummary":
						operation = new GeneralSummaryReportQuery();
						break;
					case "qbReportJob":
						operation = new JobReportQuery();
						break;
					case "qbReportPayrollDetail":
						operation = new PayrollDetailReportQuery();
						break;
					case "qbReportPayrollSummary":
						operation = new PayrollSummaryReport();
						break;
					case "qbReportTime":
						operation = new TimeReport();
						break;
				}
			}
			else
			{
				// Every name that carries none of the six prefixes reaches this switch, including
				// an empty string, and only two exact names resolve here.
				switch (operationName)
				{
					// These are the only names resolved without a group prefix. A new name of this
					// kind must be added here, because any name that begins with a listed prefix
					// is routed to that prefix's group instead.
					case "qbCloseConnections":
						operation = new CloseConnections();
						break;
					case "qbTestQBConnection":
						operation = new ConnectionTester();
						break;
				}
			}
			// All failures end here: an unknown name in any branch, a bare "qbSearch" or
			// "qbReport", or a name with the right prefix but a wrong suffix or wrong case after
			// it.
			if (operation == null)
			{
				// The message embeds the requested name as given, so the caller can see exactly
				// which string failed to resolve.
				throw new QbxmlException("Unable to resolve an operation for " + operationName + ".");
			}
			// Always a new, non-null instance, since nothing here caches or reuses handlers.
			return operation;
		}
		/// <summary>
		/// Forwards to Resolve with no extra handling, so it returns and throws exactly as Resolve
		/// does.
		/// </summary>
		public ISessionContext c(string operationName) {
			return this.Resolve(operationName);
		}
	}
}
