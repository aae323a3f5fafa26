/*
 * Runs a credit-memo search against QuickBooks for one request document and writes each matching
 * memo out as response rows, with optional paging across calls. Attach reads its settings from the
 * document. It then either starts a new QueryRequest, which it stores in
 * QbRequestWriter.OpenConnections under the caller's connection guid, or resumes that stored query
 * when a rows@next token and an open guid are both given. In both cases it walks the results with
 * the same row loop. The rows@next value written back to the document is what a later call hands
 * in to resume, so paging needs the same guid on every call. GetSessionId returns the XML
 * descriptor of the accepted inputs and emitted output fields.
 */
using System;
using QuickBooksRequests;

namespace QuickBooksRequests
{
	internal class CreditMemoSearch: CreditMemoQbxml, ISessionContext

	{
		
		private static string componentName = "searchcreditmemos";
		
		public void Attach(IDocumentModel document)
		{
			var rowCount = 0;
			var nextToken = document.Yh("rows@next");
			var connectionGuid = document.Yh("connectionguid");
			Exception error = null;
			QueryRequest query = new QueryRequest();
			var includeRetElements = document.Yh("includeretelements");
			// retElements is filled once here and handed to every WriteResponseRows call, while
			// the raw includeretelements text is also sent on a new query as IncludeRetElements.
			FieldSet<string> retElements = new FieldSet<string>();
			QbRequestWriter.SplitIntoList(includeRetElements, retElements);
			try
			{
				var maxResults = 0;
				var pageSize = 0;
				var qbxmlVersion = document.Yh("");
				var maxResultsText = document.Yh("maxresults");
				var pageSizeText = document.Yh("pagesize");
				// PageSize is parsed only when StringUtil.wG is false for its text; any failure
				// from BoolParser.Q, whatever its cause, is reported with the non-integral message
				// and then rewrapped by the finally block.
				bool flag = !StringUtil.wG(pageSizeText);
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
				// Paging needs qbXML 5.0 or higher, so a lower value from ParseAmountOrNegative
				// forces pageSize to 0 and the request runs as a single query whatever pagesize
				// says.
				double version = this.ParseAmountOrNegative(qbxmlVersion);
				flag = version < 5.0;
				if (flag)
				{
					pageSize = 0;
				}
				// maxResults is read only when paging is on; with pageSize 0 it stays 0, which the
				// row loops treat as no cap, and the maxresults text then reaches the query only
				// through ApplyQueryFilters.
				flag = pageSize > 0;
				if (flag)
				{
					flag = !StringUtil.wG(maxResultsText);
					if (flag)
					{
						maxResults = (int)BoolParser.Q(maxResultsText);
					}
					// query.F(pageSize) is called only when the cap does not fit inside one page:
					// pageSize 50 with maxResults 20 skips it, while maxResults 0 or 100 calls
					// F(50).
					flag = maxResults <= 0 || maxResults > pageSize;
					if (flag)
					{
						query.F(pageSize);
					}
				}
				var startNewQuery = true;
				// Resuming needs all three: wG false for the token, wG false for the guid, and the
				// guid present in OpenConnections; any other mix starts a new query or throws
				// below.
				flag = StringUtil.wG(nextToken) || StringUtil.wG(connectionGuid) || !QbRequestWriter.OpenConnections.ContainsKey(connectionGuid);
				if (!flag)
				{
					startNewQuery = false;
				}
				else
				{
					// Reaching here with a token means the guid is empty or not open, so no stored
					// query exists to continue.
					flag = !StringUtil.wG(nextToken);
					if (flag)
					{
						throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
					}
					// Reaching here means there is no token; an already open guid without one is
					// refused instead of starting a second query under that guid.
					flag = !StringUtil.wG(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid);
					if (flag)
					{
						throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");
					}
				}
				flag = startNewQuery;
				if (flag)
				{
					// The query is stored under the guid before it is configured and run, so the F
					// calls on failure and any later resume call refer to this same object.
					QbRequestWriter.OpenConnections.l(connectionGuid, query);
					ConfigureQuerySession(document, query, connectionGuid);
					query.e(5);
					var referenceNumber = document.Yh("referencenumber");
					var customerName = document.Yh("customername");
					var customerId = document.Yh("customerid");
					var accountsReceivable = document.Yh("accountsreceivable");
					var accountsReceivableId = document.Yh("accountsreceivableid");
					// The older startdate and enddate inputs give the defaults; starttxndate and
					// endtxndate replace them whenever wG is false for those inputs.
					var startDate = FormatIsoDate(document.Yh("startdate"));
					var endDate = FormatIsoDate(document.Yh("enddate"));
					flag = !StringUtil.wG(document.Yh("starttxndate"));
					if (flag)
					{
						startDate = FormatIsoDate(document.Yh("starttxndate"));
					}
					flag = !StringUtil.wG(document.Yh("endtxndate"));
					if (flag)
					{
						endDate = FormatIsoDate(document.Yh("endtxndate"));
					}
					var startModifiedDate = FormatRequestDate(document, document.Yh("startmodifieddate"));
					var endModifiedDate = FormatRequestDate(document, document.Yh("endmodifieddate"));
					flag = !StringUtil.wG(includeRetElements);
					if (flag)
					{
						query.dF("IncludeRetElements=" + includeRetElements);
					}
					ApplyQueryFilters(document, query, referenceNumber, customerName, customerId, accountsReceivable, accountsReceivableId, startDate, endDate, startModifiedDate, endModifiedDate, maxResultsText);
					LogSearchRequest(document, query);
					// Same page-size rule as earlier, applied again after the filters are set and
					// before query.a() runs the query.
					flag = pageSize > 0;
					if (flag)
					{
						flag = (maxResults <= 0 || maxResults > pageSize);
						if (flag)
						{
							query.F(pageSize);
						}
					}
					query.a();
					var index = 0;
					while (index < query.I())
					{
						// A maxResults of 0 or less means no cap; otherwise the loop stops as soon
						// as rowCount reaches it, even with items left on the page.
						flag = (maxResults <= 0 || rowCount < maxResults);
						if (!flag)
						{
							break;
						}
						var creditMemo = new CreditMemoRequest();
						creditMemo.cS("EnforceMaxLength=False");
						creditMemo.SetResponseAggregate(query.N(index));
						document.Yr(null);
						// Only memos matching the outputitem mode count as rows: lineitem needs
						// t() above 0, linkedtxn needs GetLinkedTxnCount above 0, and transaction
						// takes every memo.
						flag = ((document.Yh("outputitem").Equals("lineitem") && creditMemo.t() > 0) || (document.Yh("outputitem").Equals("linkedtxn") && creditMemo.GetLinkedTxnCount() > 0) || document.Yh("outputitem").Equals("transaction"));
						if (flag)
						{
							rowCount++;
							// The row gets rowCount as its label only when rowCount differs from
							// maxResults and query.S() is not 0; otherwise an empty label is
							// passed.
							flag = (maxResults != rowCount && query.S() != 0);
							if (flag)
							{
								WriteResponseRows(document, creditMemo, rowCount.ToString(), retElements);
							}
							else
							{
								WriteResponseRows(document, creditMemo, "", retElements);
							}
						}
						else
						{
							// A skipped memo writes the current rowCount to rows@next when
							// query.S() is above 0, and that number is where a later call resumes
							// its count.
							flag = query.S() > 0;
							if (flag)
							{
								document.Yw("rows@next", rowCount.ToString());
								document.Ps();
							}
						}
						index++;
					}
					
					// F runs when query.S() is 0 or a positive maxResults has been hit exactly;
					// e.g. maxResults 10 with rowCount 10 calls F, while maxResults 0 with a
					// nonzero S() keeps the query stored for the next page.
					flag = ((maxResults != rowCount || maxResults == 0) && query.S() != 0);
					if (!flag)
					{
						F(document, query, connectionGuid);
					}
				}
				else
				{
					// Continuation reuses the QueryRequest that the earlier call stored under this
					// guid.
					query = (QueryRequest)QbRequestWriter.OpenConnections.a(connectionGuid);
					flag = pageSize > 0 && query.S() > 0;
					if (flag)
					{
						flag = (maxResults <= 0 || rowCount < maxResults);
						if (!flag)
						{
							F(document, query, connectionGuid);
						}
						else
						{
							var nextRowText = document.Yh("rows@next");
							// The count resumes from the rows@next value the previous page wrote,
							// so labels carry on from there; a non-numeric token makes int.Parse
							// throw, which ends up as a QbxmlException.
							rowCount = int.Parse(nextRowText);
							// Resuming calls query.c() where starting called query.a().
							query.c();
							var index = 0;
							while (index < query.I())
							{
								flag = (maxResults <= 0 || rowCount < maxResults);
								if (!flag)
								{
									break;
								}
								var creditMemo = new CreditMemoRequest();
								creditMemo.cS("EnforceMaxLength=False");
								creditMemo.SetResponseAggregate(query.N(index));
								document.Yr(null);
								flag = ((document.Yh("outputitem").Equals("lineitem") && creditMemo.t() > 0) || (document.Yh("outputitem").Equals("linkedtxn") && creditMemo.GetLinkedTxnCount() > 0) || document.Yh("outputitem").Equals("transaction"));
								if (flag)
								{
									rowCount++;
									flag = (maxResults != rowCount && query.S() != 0);
									if (flag)
									{
										WriteResponseRows(document, creditMemo, rowCount.ToString(), retElements);
									}
									else
									{
										WriteResponseRows(document, creditMemo, "", retElements);
									}
								}
								else
								{
									flag = query.S() > 0;
									if (flag)
									{
										document.Yw("rows@next", rowCount.ToString());
										document.Ps();
									}
								}
								index++;
							}
							
							flag = ((maxResults != rowCount || maxResults == 0) && query.S() != 0);
							if (!flag)
							{
								F(document, query, connectionGuid);
							}
						}
					}
					else
					{
						// With paging off or query.S() at 0, there is nothing left to page through
						// and F is called.
						F(document, query, connectionGuid);
					}
				}
			}
			catch (Exception caught)
			{
				error = caught;
			}
			finally
			{
				// Any caught error first runs F with the current query and guid, then surfaces as
				// a QbxmlException built from StringUtil.my of the original.
				var flag = error != null;
				if (flag)
				{
					F(document, query, connectionGuid);
					throw new QbxmlException(StringUtil.my(error));
				}
			}
		}
		
		/// <summary>
		/// Returns the descriptor XML rather than an id: namespace, connection inputs, the search
		/// inputs with their defaults and allowed values, and CreditMemoQbxml.OutputFields; names
		/// such as maxresults and rows@next are the keys Attach passes to document.Yh.
		/// </summary>
		public string GetSessionId()
		{
			TextBuilder builder = new TextBuilder();
			builder.PL("<mirorel:info                        desc=\'Searches Credit Memos in QuickBooks by ref number, transaction dates, and/or customer name.\'>");
			builder.PL(QbRequestWriter.NamespaceDeclaration);
			builder.PL(QbRequestWriter.ConnectionInputSpecs);
			builder.PL("<input name=\'referencenumbermatchtype\' desc=\'Type of match to perform on reference number.\' values=\'EXACT, STARTSWITH, ENDSWITH, CONTAINS\' default=\'CONTAINS\' />");
			builder.PL("<input name=\'referencenumber\'          desc=\'The Credit Memo reference number.\' />");
			builder.PL("<input name=\'customername\'       desc=\'Customer name Credit Memo(s) are recorded under.\'/>");
			builder.PL("<input name=\'customerid\'         desc=\'Customer id Credit Memo(s) are recorded under.\'/>");
			builder.PL("<input name=\'accountsreceivable\'         desc=\'A reference to the name of the Accounts Receivable account where the money received from this transaction will go.\' /> ");
			builder.PL("<input name=\'accountsreceivableid\'       desc=\'A reference to the name of the Accounts Receivable account where the money received from this transaction will go.\' /> ");
			builder.PL("<input name=\'startdate\'          desc=\'An alias for starttxndate. This input is deprecated and will be removed in the next version.\'/>");
			builder.PL("<input name=\'enddate\'            desc=\'An alias for endtxndate. This input is deprecated and will be removed in the next version.\'/>");
			builder.PL("<input name=\'starttxndate\'       desc=\'Earliest transaction date to search for (ex: 2011-01-01).\'/>");
			builder.PL("<input name=\'endtxndate\'         desc=\'Latest transaction date to search for (ex: 2011-03-03).\'/>");
			builder.PL("<input name=\'startmodifieddate\'  desc=\'Earliest modified datetime to search for.\'/>");
			builder.PL("<input name=\'endmodifieddate\'    desc=\'Latest modified datetime to search for.\'/>");
			builder.PL("<input name=\'maxresults\'         desc=\'Maximum number of results to be returned from this search.\'/>");
			builder.PL("<input name=\'includelinkedtxns\'  desc=\'Whether or not to include linked transactions in the response. Set to either true or false.\' default=\'true\'/>");
			builder.PL("<input name=\'includelineitems\'   desc=\'Whether or not to include line items in the response. Set to either true or false.\' default=\'true\'/>");
			builder.PL("<input name=\'pagesize\'           desc=\'Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.\' default=\'0\'/>");
			builder.PL("<input name=\'outputitem\'         desc=\'The type of item to output. Unless otherwise specified, each output item will be a transaction.\' default=\'transaction\' values=\'transaction,lineitem,linkedtxn\'/>");
			builder.PL("<input name=\'includeretelements\' desc=\'Elements to include in the response.\' />");
			builder.PL("<input name=\'rows@next\'          desc=\'Token identifying the next set of results.\'/>");
			builder.PL("<input name=\'connectionguid\'     desc=\'A unique guid used to identify an individual connection to QuickBooks.\'/>");
			builder.PL(CreditMemoQbxml.OutputFields);
			builder.PL("</mirorel:info>");
			var result = builder.ToString();
			return result;
		}

	}

}
