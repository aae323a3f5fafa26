/*
 * Searches deleted QuickBooks transactions for one IDocumentModel request. Attach builds a
 * QueryRequest from txntype and the modified-date inputs, passes it to OpenQueryConnection, and
 * hands each result from query.N to WriteEntry until MaxResults is reached. After the first batch,
 * a second loop calls query.c() and writes further batches while pageSize is positive and
 * query.S() is above 0. CloseQueryDefault runs in finally whether Attach succeeds or throws, and
 * GetSessionId returns the fixed descriptor of inputs and outputs.
 */
using System;
using QuickBooksRequests;

namespace QuickBooksRequests
{
	internal class DeletedTransactionSearch: ReportEntryWriter, ISessionContext

	{
		
		/// <summary>
		/// Set afresh at the start of each Attach and shared by both result loops; a value of 0 or
		/// less means no cap.
		/// </summary>
		internal int MaxResults;
		
		/// <summary>
		/// Builds the descriptor from fixed text plus QbRequestWriter.NamespaceDeclaration and
		/// ConnectionInputSpecs; it reads no instance state.
		/// </summary>
		public string GetSessionId()
		{
			TextBuilder builder = new TextBuilder();
			builder.PL("<mirorel:info                     desc=\'Searches deleted transactions in QuickBooks by transaction dates.\'>");
			builder.PL(QbRequestWriter.NamespaceDeclaration);
			builder.PL(QbRequestWriter.ConnectionInputSpecs);
			builder.PL("<input name=txntype         \t\tdesc=\'Type of transaction to return. Available inputs include: All, ARRefundCreditCard, Bill, BillPaymentCheck, BillPaymentCreditCard, BuildAssembly, Charge, Check, CreditCardCharge, CreditCardCredit, CreditMemo, Deposit, Estimate, InventoryAdjustment, Invoice, ItemReceipt, JournalEntry, LiabilityAdjustment, Paycheck, PayrollLiabilityCheck, PurchaseOrder, ReceivePayment, SalesOrder, SalesReceipt, SalesTaxPaymentCheck, StatementCharge, TimeTracking, Transfer, TransferInventory, VehicleMileage, VendorCredit, YTDAdjustment\' default=\'All\'/>");
			builder.PL("<input name=\'endmodifieddate\'        desc=\'Latest modified date to search for. Limits the search to records modified on or before this date.  When setting the value of a date property, the formats MM-DD-YY, MM-DD-YYYY, MM/DD/YY, and MM/DD/YYYY are also acceptable. Dates in these formats will be automatically parsed and stored in YYYY-MM-DD format.\'/>");
			builder.PL("<input name=\'startmodifieddate\'      desc=\'Earliest modified date to search for. Limits the search to records modified on or after this date. When setting the value of a date property, the formats MM-DD-YY, MM-DD-YYYY, MM/DD/YY, and MM/DD/YYYY are also acceptable. Dates in these formats will be automatically parsed and stored in YYYY-MM-DD format.\'/>");
			builder.PL("<output name=\'xmlentry\'              desc=\'A entry in the result collection encoded in XML from QuickBooks.\'/>");
			builder.PL("<output name=\'qb:*\'                  desc=\'Output varies based upon the type of entity queried.\'/>");
			builder.PL("</mirorel:info>");
			var result = builder.ToString();
			return result;
		}
		
		public void Attach(IDocumentModel document)
		{
			QueryRequest query = new QueryRequest();
			try
			{
				query.y(true);
				var maxResultsText = document.Yh("maxresults");
				bool flag = !StringUtil.wG(maxResultsText);
				if (flag)
				{
					try
					{
						this.MaxResults = (int)BoolParser.Q(maxResultsText);
					}
					catch (Exception)
					{
						throw new QbxmlException("A non-integral value was specified for MaxResults, which must be an integer.");
					}
				}
				else
				{
					this.MaxResults = 0;
				}
				// query.F first receives MaxResults and may be called again with pageSize further
				// down.
				query.F(this.MaxResults);
				query.e(38);
				var transactionType = document.Yh("txntype");
				// The match is case-insensitive, so StatementCharge or statementcharge is sent as
				// DeletionType=Charge; any other value is passed as given.
				flag = transactionType.ToLower().Equals("statementcharge");
				if (flag)
				{
					transactionType = "Charge";
				}
				query.dF("DeletionType=" + transactionType);
				var startModifiedDate = FormatDateTime(document.Yh("startmodifieddate"));
				var endModifiedDate = FormatDateTime(document.Yh("endmodifieddate"));
				flag = !StringUtil.wG(startModifiedDate);
				if (flag)
				{
					query.dF("TransactionDateStart=" + startModifiedDate);
				}
				flag = !StringUtil.wG(endModifiedDate);
				if (flag)
				{
					query.dF("TransactionDateEnd=" + endModifiedDate);
				}
				var pageSize = 0;
				var count = 0;
				var pageSizeText = document.Yh("pagesize");
				flag = !StringUtil.wG(pageSizeText);
				if (flag)
				{
					try
					{
						pageSize = (int)BoolParser.Q(pageSizeText);
					}
					catch (Exception)
					{
						throw new QbxmlException("A non-integral value was specified for PageSize, which must be an integer.");
					}
				}
				// The version comes from query.GetLabel() rather than from an input. Below 5.0,
				// pageSize is forced to 0, which keeps the second loop from running.
				double version = this.ParseAmountOrNegative(query.GetLabel());
				flag = version < 5.0;
				if (flag)
				{
					pageSize = 0;
				}
				// query.F(pageSize) also needs query.p() to hold, but the later loop checks only
				// pageSize and query.S().
				flag = pageSize > 0 && query.p();
				if (flag)
				{
					flag = (this.MaxResults <= 0 || this.MaxResults > pageSize);
					if (flag)
					{
						query.F(pageSize);
					}
				}
				OpenQueryConnection(document, query);
				query.a();
				var index = 0;
				while (index < query.I())
				{
					// count runs across the first batch and every later one, so MaxResults 25 with
					// batches of 10 writes 10, then 10, then 5.
					flag = (this.MaxResults <= 0 || count < this.MaxResults);
					if (!flag)
					{
						break;
					}
					WriteEntry(document, query.N(index));
					count++;
					index++;
				}
				
				while (pageSize > 0 && query.S() > 0)
				{
					flag = (this.MaxResults <= 0 || count < this.MaxResults);
					if (!flag)
					{
						break;
					}
					query.c();
					index = 0;
					while (index < query.I())
					{
						flag = (this.MaxResults <= 0 || count < this.MaxResults);
						if (!flag)
						{
							break;
						}
						WriteEntry(document, query.N(index));
						count++;
						index++;
					}
					
				}
				
			}
			finally
			{
				// There is no catch here: CloseQueryDefault runs on every exit, and any exception
				// then propagates unchanged.
				CloseQueryDefault(document, query);
			}
		}

	}

}
