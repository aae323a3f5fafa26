/*
 * Runs a deleted-entity search and writes each returned entry to the document as a row. Attach
 * reads the maxresults, date range and pagesize inputs, configures a QueryRequest and opens the
 * connection. It then calls SearchDeletionType once for the requested type, or once per entry of
 * itemTypes when the type is Item. The count field is reset in Attach and, together with
 * MaxResults, is shared across those calls, so the cap covers the whole search rather than each
 * type.
 */
using System;
using QuickBooksRequests;

namespace QuickBooksRequests
{
	internal class DeletedEntitySearch2: ReportEntryWriter, ISessionContext

	{
		
		/// <summary>
		/// The twelve deletion types searched, in this order, when querytype is Item; each one gets
		/// its own SearchDeletionType pass.
		/// </summary>
		private string[] itemTypes = new string[]

		{
			"ItemDiscount",
			"ItemFixedAsset",
			"ItemGroup",
			"ItemInventory",
			"ItemInventoryAssembly",
			"ItemNonInventory",
			"ItemOtherCharge",
			"ItemPayment",
			"ItemSalesTax",
			"ItemSalesTaxGroup",
			"ItemService",
			"ItemSubtotal"
		};
		
		/// <summary>
		/// Row cap for the whole search; zero or a negative value means no cap, because every check
		/// tests MaxResults &lt;= 0 first.
		/// </summary>
		internal int MaxResults;
		
		/// <summary>
		/// Returns the XML description of this search's inputs and outputs, built line by line with
		/// TextBuilder; no query is performed.
		/// </summary>
		public string GetSessionId()
		{
			TextBuilder builder = new TextBuilder();
			builder.PL("<mirorel:info                   desc=\'Searches deleted entities in QuickBooks.\'>");
			builder.PL(QbRequestWriter.NamespaceDeclaration);
			builder.PL(QbRequestWriter.ConnectionInputSpecs);
			builder.PL("<input name=\'querytype\'              desc=\'The type of search to perform. Available inputs include: Vendor,Employee,Bill,Invoice,CreditMemo,DateDrivenTerms,VendorCredit,SalesReceipt,PurchaseOrder,CCCredit,CCCharge,Customer,Currency,CustomerMsg,Estimate,SalesOrder,TimeTracking,ReceivePayment,JournalEntry,Item,Account,Deposit,InventoryAdjustment,PriceLevel,Class,CustomerType,JobType,PaymentMethod,PayrollItemWage,SalesTaxCode,ShipMethod,SalesRep,StandardTerms,VendorType,BillToPay,ItemAssembliesCanBuild,ListDeleted,Preferences,ReceivePaymentToDeposit,SalesTaxPaymentCheck,TxnDeleted,ItemReceipt,BillPaymentCheck,BillPaymentCharge,StatementCharge,VehicleMileage,UnitOfMeasureSet,InventorySite,OtherName,PayrollItemNonWage,PayrollItemWage,ItemSalesTax\' />");
			builder.PL("<input name=\'maxresults\'             desc=\'Maximum number of results to be returned from this search.\'/>");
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
				// An empty maxresults leaves MaxResults at 0, which means unlimited; any exception
				// from parsing or casting the text is reported as a QbxmlException instead.
				bool flag = !StringUtil.wG(maxResultsText);
				if (flag)
				{
					try
					{
						MaxResults = (int)BoolParser.Q(maxResultsText);
					}
					catch (Exception)
					{
						throw new QbxmlException("A non-integral value was specified for MaxResults, which must be an integer.");
					}
				}
				else
				{
					MaxResults = 0;
				}
				query.F(MaxResults);
				query.e(34);
				// A date that is empty after FormatDateTime adds no bound, so either end of the
				// range can stay open.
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
				// Paging is turned off entirely when the parsed label is below 5.0, whatever
				// pagesize was given.
				double version = this.ParseAmountOrNegative(query.GetLabel());
				flag = version < 5.0;
				if (flag)
				{
					pageSize = 0;
				}
				flag = pageSize > 0 && query.p();
				if (flag)
				{
					// The page size replaces the value already passed to F only when no cap is set
					// or the cap is larger. For example, maxresults 500 with pagesize 100 passes
					// 100, while maxresults 50 with pagesize 100 keeps 50.
					flag = (MaxResults <= 0 || MaxResults > pageSize);
					if (flag)
					{
						query.F(pageSize);
					}
				}
				OpenQueryConnection(document, query);
				var queryType = document.Yh("querytype");
				// Reset once before the first pass, so rows from all item types count toward the
				// same MaxResults.
				count = 0;
				// The comparison ignores case, so ITEM also fans out over itemTypes.
				flag = queryType.ToLower().Equals("item");
				if (flag)
				{
					var index = 0;
					while (index < itemTypes.Length)
					{
						SearchDeletionType(document, query, itemTypes[index], pageSize);
						index++;
					}
					
				}
				else
				{
					SearchDeletionType(document, query, queryType, pageSize);
				}
			}
			finally
			{
				// Runs on every exit, including the QbxmlException paths that throw before
				// OpenQueryConnection is reached.
				CloseQueryDefault(document, query);
			}
		}
		
		// the rows written so far, counted across the item types of one search
		private int count;

		/// <summary>
		/// Writes entries for one deletion type and stops as soon as count reaches a positive
		/// MaxResults. With MaxResults 10 and seven ItemDiscount rows, ItemFixedAsset writes three
		/// more and every later item type writes none.
		/// </summary>
		private void SearchDeletionType(IDocumentModel document, QueryRequest query, string deletionType, int pageSize)
		{
			query.dF("DeletionType=" + deletionType);
			query.a();
			var index = 0;
			while (index < query.I())
			{
				var flag = MaxResults <= 0 || count < MaxResults;
				if (!flag)
				{
					break;
				}
				WriteEntry(document, query.N(index));
				count++;
				index++;
			}
			
			// Further passes run only when paging is enabled. Each pass calls c, restarts the
			// index at 0 and writes under the same cap, and the loop ends when S returns 0 or the
			// cap is hit.
			while (pageSize > 0 && query.S() > 0)
			{
				var flag = MaxResults <= 0 || count < MaxResults;
				if (!flag)
				{
					break;
				}
				query.c();
				index = 0;
				while (index < query.I())
				{
					flag = MaxResults <= 0 || count < MaxResults;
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

	}

}
