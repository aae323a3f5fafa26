/*
 * Runs a customer search for one IDocumentModel request and hands each accepted row to
 * ProcessResponse. An EXACT namematchtype does a single SessionProxy lookup and returns; any other
 * value builds a QueryRequest from the balance, date and paging inputs and stores it in the shared
 * QbRequestWriter.OpenConnections under connectionguid. A later Attach call carrying rows@next and
 * that same guid takes the stored QueryRequest back instead of building a new one, with rowCount
 * restarting from rows@next. Rows are filtered by includejobs and outputitem and counted against
 * maxresults, and F is called in several cases, among them query.S() being 0, a positive
 * maxresults being reached, and any error.
 */
using System;
using QuickBooksRequests;

namespace QuickBooksRequests
{
	/// <summary>
	/// Each Attach call works only on locals and the shared OpenConnections map, so an instance
	/// carries no per-request state between calls.
	/// </summary>
	internal class CustomerSearch: CustomerQbxmlConverter, ISessionContext
	
	{
		
		private static string componentName = "searchcustomers";
		
		/// <summary>
		/// Chooses one of three paths: an EXACT name lookup that returns early, a new QueryRequest,
		/// or the QueryRequest already stored under connectionguid. The choice rests on rows@next,
		/// connectionguid and namematchtype.
		/// </summary>
		public void Attach(IDocumentModel document)
		{
			var rowCount = 0;
			var nextToken = document.Yh("rows@next");
			var connectionGuid = document.Yh("connectionguid");
			Exception error = null;
			QueryRequest query = new QueryRequest();
			var includeRetElements = document.Yh("includeretelements");
			FieldSet<string> retElements = new FieldSet<string>();
			// retElements is filled before the try and passed to every ProcessResponse call, while
			// the raw includeretelements text is also sent to the query as IncludeRetElements.
			QbRequestWriter.SplitIntoList(includeRetElements, retElements);
			try
			{
				var maxResults = 0;
				var pageSize = 0;
				var qbxmlVersion = document.Yh("");
				var maxResultsText = document.Yh("maxresults");
				var pageSizeText = document.Yh("pagesize");
				// A parse failure becomes a PageSize message, which the outer catch then wraps
				// again through StringUtil.my.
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
				double version = this.ParseAmountOrNegative(qbxmlVersion);
				// A QBXML version below 5.0 forces pageSize to 0. For example, version 4.0 with
				// pagesize 50 gives 0, so maxresults is never read and query.F(pageSize) is never
				// called.
				flag = version < 5.0;
				if (flag)
				{
					pageSize = 0;
				}
				flag = pageSize > 0;
				if (flag)
				{
					// maxResults is read only when pageSize is positive; otherwise it stays 0 and
					// the row loops apply no cap, though maxResultsText still reaches
					// ConfigureQueryFilters. A bad value here gets no specific message, unlike
					// pagesize.
					flag = !StringUtil.wG(maxResultsText);
					if (flag)
					{
						maxResults = (int)BoolParser.Q(maxResultsText);
					}
					// query.F(pageSize) is called only when maxResults is not positive or exceeds
					// pageSize. With pagesize 50, maxresults 20 skips the call, while maxresults
					// 100 or 0 makes it.
					flag = (maxResults <= 0 || maxResults > pageSize);
					if (flag)
					{
						query.F(pageSize);
					}
				}
				var startNewQuery = true;
				// Continuing needs wG false for nextToken, wG false for connectionGuid, and
				// connectionGuid present in OpenConnections. Otherwise a new query starts, except
				// that wG false on nextToken throws the closed-connection error, and a registered
				// connectionGuid throws the starting-point error.
				flag = StringUtil.wG(nextToken) || StringUtil.wG(connectionGuid) || !QbRequestWriter.OpenConnections.ContainsKey(connectionGuid);
				if (!flag)
				{
					startNewQuery = false;
				}
				else
				{
					flag = !StringUtil.wG(nextToken);
					if (flag)
					{
						throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
					}
					flag = !StringUtil.wG(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid);
					if (flag)
					{
						throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");
					}
				}
				var includeJobs = BoolParser.I(document.Yh("includeJobs"));
				flag = startNewQuery;
				if (flag)
				{
					var nameMatchType = document.Yh("namematchtype");
					var customer = new SessionProxy();
					customer.SetFormat(document.Yh(""));
					// An EXACT match never builds the QueryRequest: it requires a name, runs one
					// SessionProxy lookup, ignores errors that IsNotFoundError accepts, and
					// returns without touching OpenConnections. The comparison is case-sensitive,
					// so "exact" takes the QueryRequest path.
					flag = nameMatchType.Equals("EXACT");
					if (flag)
					{
						var name = document.Yh("name");
						flag = StringUtil.wG(name);
						if (flag)
						{
							throw new QbxmlException("Please enter the customer\'s fullname to search for in QuickBooks.");
						}
						try
						{
							UB(document, customer);
							LogRequest(document, customer);
							customer.Execute(name);
							QueryCustomers(document, customer);
						}
						catch (Exception lookupError)
						{
							flag = !IsNotFoundError(lookupError);
							if (flag)
							{
								throw new QbxmlException(lookupError);
							}
						}
						return;
					}
					// The query is stored under connectionGuid before any filter is set. The
					// continuation branch later casts what OpenConnections.a returns for that guid
					// back to QueryRequest.
					QbRequestWriter.OpenConnections.l(connectionGuid, query);
					ConfigureQuerySession(document, query, connectionGuid);
					query.e(12);
					flag = !StringUtil.wG(includeRetElements);
					if (flag)
					{
						query.dF("IncludeRetElements=" + includeRetElements);
					}
					var startDate = FormatDateTime(document.Yh("startdate"));
					var endDate = FormatDateTime(document.Yh("enddate"));
					// startmodifieddate and endmodifieddate replace the startdate and enddate
					// values whenever wG is false for them.
					flag = !StringUtil.wG(document.Yh("startmodifieddate"));
					if (flag)
					{
						startDate = FormatDateTime(document.Yh("startmodifieddate"));
					}
					flag = !StringUtil.wG(document.Yh("endmodifieddate"));
					if (flag)
					{
						endDate = FormatDateTime(document.Yh("endmodifieddate"));
					}
					var minBalance = document.Yh("minbalance");
					var maxBalance = document.Yh("maxbalance");
					var totalBalance = document.Yh("totalbalance");
					flag = !StringUtil.wG(totalBalance);
					if (flag)
					{
						query.dF("TotalBalance=" + totalBalance);
					}
					flag = !StringUtil.wG(maxBalance);
					if (flag)
					{
						query.dC(maxBalance);
					}
					flag = !StringUtil.wG(minBalance);
					if (flag)
					{
						query.@do(minBalance);
					}
					ConfigureQueryFilters(document, query, startDate, endDate, maxResultsText);
					LogSearchRequest(document, query);
					// Repeats the earlier pageSize rule, this time after ConfigureQueryFilters and
					// LogSearchRequest have run on query.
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
						// The cap is checked before each row; with maxResults 0, every row from
						// query.N is considered.
						flag = (maxResults <= 0 || rowCount < maxResults);
						if (!flag)
						{
							break;
						}
						customer = new SessionProxy();
						customer.SetFormat(document.Yh(""));
						customer.Query("EnforceMaxLength=False");
						customer.SetZone(query.N(index));
						document.Yr(null);
						// When includeJobs is true, every row gets past the GetCharset check.
						flag = (customer.GetCharset().Equals("") || includeJobs);
						if (flag)
						{
							// An outputitem of entity accepts every row, while shipto and note
							// need wI of their count field above 0. Any other value accepts none,
							// and all the comparisons are case-sensitive.
							flag = ((document.Yh("outputitem").Equals("shipto") && StringUtil.wI(customer.Query("ShipToAddressCount")) > 0) || (document.Yh("outputitem").Equals("note") && StringUtil.wI(customer.Query("AdditionalNotesCount")) > 0) || document.Yh("outputitem").Equals("entity"));
							if (flag)
							{
								rowCount++;
								// ProcessResponse gets rowCount as text unless rowCount equals
								// maxResults or query.S() is 0, in which case an empty string is
								// passed. With maxresults 3, the third accepted row gets the empty
								// string.
								flag = (maxResults != rowCount && query.S() != 0);
								if (flag)
								{
									ProcessResponse(document, customer, rowCount.ToString(), retElements);
								}
								else
								{
									ProcessResponse(document, customer, "", retElements);
								}
							}
							else
							{
								// A rejected row, while query.S() is above 0, writes the current
								// rowCount to rows@next and calls document.Ps().
								flag = query.S() > 0;
								if (flag)
								{
									document.Yw("rows@next", rowCount.ToString());
									document.Ps();
								}
							}
						}
						index++;
					}
					
					// F runs when query.S() is 0 or when rowCount equals a positive maxResults.
					// For example, maxresults 10 with 10 accepted rows calls F even when query.S()
					// is not 0.
					flag = ((maxResults != rowCount || maxResults == 0) && query.S() != 0);
					if (!flag)
					{
						F(document, query, connectionGuid);
					}
				}
				else
				{
					// The cast throws if the entry under connectionGuid is not a QueryRequest, and
					// that failure passes through the outer catch like any other.
					query = (QueryRequest)QbRequestWriter.OpenConnections.a(connectionGuid);
					// This branch pages only when this request's own pagesize is positive and
					// query.S() is above 0; otherwise F runs at once.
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
							// rowCount restarts from the rows@next input, so counting against
							// maxResults carries on across calls. A non-numeric value makes
							// int.Parse throw into the outer catch.
							rowCount = int.Parse(nextRowText);
							query.c();
							var index = 0;
							while (index < query.I())
							{
								flag = (maxResults <= 0 || rowCount < maxResults);
								if (!flag)
								{
									break;
								}
								var customer = new SessionProxy();
								customer.SetFormat(document.Yh(""));
								customer.Query("EnforceMaxLength=False");
								customer.SetZone(query.N(index));
								document.Yr(null);
								flag = (customer.GetCharset().Equals("") || includeJobs);
								if (flag)
								{
									flag = ((document.Yh("outputitem").Equals("shipto") && StringUtil.wI(customer.Query("ShipToAddressCount")) > 0) || (document.Yh("outputitem").Equals("note") && StringUtil.wI(customer.Query("AdditionalNotesCount")) > 0) || document.Yh("outputitem").Equals("entity"));
									if (flag)
									{
										rowCount++;
										flag = (maxResults != rowCount && query.S() != 0);
										if (flag)
										{
											ProcessResponse(document, customer, rowCount.ToString(), retElements);
										}
										else
										{
											ProcessResponse(document, customer, "", retElements);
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
				// Every exception from the try ends here, including the QbxmlException and
				// FileReadException thrown above: F is called and a new QbxmlException made from
				// StringUtil.my(error) replaces it. On success, including the EXACT early return,
				// nothing runs.
				var flag = error != null;
				if (flag)
				{
					F(document, query, connectionGuid);
					throw new QbxmlException(StringUtil.my(error));
				}
			}
		}
		
		/// <summary>
		/// Returns a fixed descriptor of the inputs Attach reads, with their defaults and allowed
		/// values, followed by CustomerQbxmlConverter.OutputFieldsXml; it reads no instance state.
		/// </summary>
		public string GetSessionId()
		{
			TextBuilder builder = new TextBuilder();
			builder.PL("<mirorel:info                        desc=\'Searches Customers in QuickBooks by name.\'>");
			builder.PL(QbRequestWriter.NamespaceDeclaration);
			builder.PL(QbRequestWriter.ConnectionInputSpecs);
			builder.PL("<input name=\'name\'               desc=\'Full or partial customer name.\' />");
			builder.PL("<input name=\'activestatus\'       desc=\'Whether or not the customer is active in the company file.\' values=\'ALL, ACTIVE, INACTIVE, NA\' default=\'ACTIVE\' />");
			builder.PL("<input name=\'isactive\'            desc=\'Alternative method of specifying the active status. Insert true, t, 1, false, f, or 0.\'/>");
			builder.PL("<input name=\'maxresults\'         desc=\'The maximum number of results to return.\' />");
			builder.PL("<input name=\'namematchtype\'      desc=\'Type of match to perform on name.\' values=\'EXACT, STARTSWITH, ENDSWITH, CONTAINS\' default=\'CONTAINS\' />");
			builder.PL("<input name=\'includejobs\'        desc=\'Whether or not to include jobs among the results.\' values=\'TRUE, FALSE\' Default=\'FALSE\' />");
			builder.PL("<input name=\'startdate\'          desc=\'An alias for startmodifieddate. This input is deprecated and will be removed in the next version.\'/>");
			builder.PL("<input name=\'enddate\'            desc=\'An alias for endmodifieddate. This input is deprecated and will be removed in the next version.\'/>");
			builder.PL("<input name=\'startmodifieddate\'  desc=\'Earliest modified datetime to search for.\'/>");
			builder.PL("<input name=\'endmodifieddate\'    desc=\'Latest modified datetime to search for.\'/>");
			builder.PL("<input name=\'totalbalance\'       desc=\'A total balance which returned records should have. Limits the search to records with balances equal to TotalBalance.\'/>");
			builder.PL("<input name=\'minbalance\'         desc=\'A minimum balance which returned records should have. Limits the search to records with balances greater than or equal to MinBalance.\'/>");
			builder.PL("<input name=\'maxbalance\'         desc=\'A maximum balance which returned records should have. Limits the search to records with balances less than or equal to MaxBalance.\'/>");
			builder.PL("<input name=\'pagesize\'           desc=\'Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.\' default=\'0\'/>");
			builder.PL("<input name=\'outputitem\'         desc=\'The type of item to output. Unless otherwise specified, each output item will be an entity.\' default=\'entity\' values=\'entity,shipto,note\'/>");
			builder.PL("<input name=\'simplifyaggregates\' desc=\'A boolean indicating if aggregates outputs should be simplified.\' default=\'true\'/>");
			builder.PL("<input name=\'includeretelements\' desc=\'Elements to include in the response.\' />");
			builder.PL("<input name=\'rows@next\'          desc=\'Token identifying the next set of results.\'/>");
			builder.PL("<input name=\'connectionguid\'     desc=\'A unique guid used to identify an individual connection to QuickBooks.\'/>");
			builder.PL(CustomerQbxmlConverter.OutputFieldsXml);
			builder.PL("</mirorel:info>");
			var result = builder.ToString();
			return result;
		}

	}

}
