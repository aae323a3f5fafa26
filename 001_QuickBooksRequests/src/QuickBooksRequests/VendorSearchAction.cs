/*
 * Runs a vendor search, either as a single EXACT name lookup or as a paged QueryRequest. The paged
 * query is passed to QbRequestWriter.OpenConnections.l under the connectionguid and read back with
 * OpenConnections.a on later calls. A first call configures the query from the document's filters,
 * writes up to maxresults rows and records a running row count in rows@next. A later call carrying
 * that rows@next and a connectionguid present in OpenConnections resumes from the count. Any
 * failure calls F on the document, query and connectionguid before being rethrown as a
 * QbxmlException.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Contains a class for a stored procedure that searches vendors.
	/// </summary>
	internal class VendorSearchAction : VendorRequestBase, ISessionContext
	{

		/// <summary>
		/// Constructs the qbXML VendorQueryRq element from values in the request document. 
		/// If there is any error processing, a QbxmlException is thrown.
		/// </summary>
		/// <param name="document">Document holding the request being executed.</param>
		public void Attach(IDocumentModel document)
		{
			int rowCount = 0;

			String nextToken = document.Yh("rows@next");
			String connectionGuid = document.Yh("connectionguid");
			Exception failure = null;

			QueryRequest query = new QueryRequest();
			 // includeretelements is split into retElements, which WriteOutputFields receives for
			 // every row, and is also given whole to the query as an IncludeRetElements setting.
			 String includeRetElements= document.Yh("includeretelements");

			FieldSet<String> retElements=new FieldSet<String>();
            QbRequestWriter.SplitIntoList(includeRetElements, retElements);

			try
			{
				int maxResults = 0;
				int pageSize = 0;
				String version = document.Yh("");
				String maxResultsText = document.Yh("maxresults");
				String pageSizeText = document.Yh("pagesize");

				if (!StringUtil.wG(pageSizeText))
				{
					try
					{	
						// pagesize is converted through BoolParser.Q and cast to int; any
						// exception there becomes a QbxmlException, which the outer catch wraps
						// again.
						pageSize = (int) BoolParser.Q(pageSizeText); 
					}
					catch  (Exception parseError)
					{
						throw new QbxmlException("A non-integral value was specified for PageSize, which must be an integer.");
					}
				}

				double versionNumber = this.ParseAmountOrNegative(version);

				// Paging needs qbXML 5.0 or later: for a lower version pageSize is forced to 0, so
				// every later pageSize > 0 test fails.
				if (versionNumber < 5.0)
				{
					pageSize = 0;				
				}

				if (pageSize > 0)
				{
					if (!StringUtil.wG(maxResultsText))
					{
						maxResults = (int) BoolParser.Q(maxResultsText);
					}

					// Example: pagesize 50 with maxresults 200 or unset passes 50 to query.F;
					// maxresults 20 skips that call.
					if (maxResults <= 0 || (maxResults > pageSize)) //Max results isn't currently specified or current value is too large
					{
						query.F(pageSize);
					}
				}

				Boolean startNew = true;

				// A continuation is chosen only when rows@next and connectionguid are both given
				// and OpenConnections contains that guid.
				if (!StringUtil.wG(nextToken) && !StringUtil.wG(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
				{
					startNew = false;
				}
				else
				{
					// Both checks run only when no continuation was chosen: a rows@next without a
					// live connection, or a live connection without rows@next, is rejected. Both
					// exceptions are caught below, so F still runs before the error surfaces.
					if (!StringUtil.wG(nextToken))
					{
						//if the user entered a value for "next", then the saved result is lost. This can't continue, so we
						//throw an exception.
						throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
					}
					else if (!StringUtil.wG(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
					{
						throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");
					}
				}

				if (startNew)
				{
					JournalRequest journal = new JournalRequest();
					String nameMatchType= document.Yh("namematchtype");
					// Only the exact string "EXACT" takes this branch. It requires name, uses a
					// JournalRequest through dy and Dg, writes the fields, and returns without
					// touching OpenConnections; not-found errors are swallowed.
					if (nameMatchType.Equals("EXACT"))
					{
						String name = document.Yh("name");
						if (StringUtil.wG(name))
						{
							throw new QbxmlException("Please enter the vendor's fullname to search for in QuickBooks.");
						} 
						else 
						{
							try
							{
								dy(document, journal);
								journal.Dg(name);								
								WriteOutputFields(document, journal, retElements);
							}
							catch (Exception e)
							{
								if (!this.IsNotFoundError(e))
								{
									throw new QbxmlException(e);
								}
							}
							return;
						}
					}

					// The query is registered before any configuration, so the finally block's F
					// call and later continuation calls refer to this same object.
					QbRequestWriter.OpenConnections.l(connectionGuid, query);

					this.ConfigureQuerySession(document, query, connectionGuid);
					query.e(1);


					String startDate = this.FormatDateTime(document.Yh("startdate"));
					String endDate= this.FormatDateTime(document.Yh("enddate"));

					// startmodifieddate and endmodifieddate, when given, override the older
					// startdate and enddate aliases.
					if (!StringUtil.wG(document.Yh("startmodifieddate")))
					{
						startDate = this.FormatDateTime(document.Yh("startmodifieddate"));
					}

					if (!StringUtil.wG(document.Yh("endmodifieddate")))
					{
						endDate = this.FormatDateTime(document.Yh("endmodifieddate"));
					}

					String minBalance= document.Yh("minbalance");
					String maxBalance= document.Yh("maxbalance");
					String totalBalance= document.Yh("totalbalance");
								

					if (!StringUtil.wG(totalBalance))
					{
						query.dF("TotalBalance=" + totalBalance);
					}

					if (!StringUtil.wG(maxBalance))
					{
						query.dC(maxBalance);
					}

					if (!StringUtil.wG(minBalance))
					{
						query.@do(minBalance);
					}
					if (!StringUtil.wG(includeRetElements))
				    {
				        query.dF("IncludeRetElements="+includeRetElements);
				    }
				
					ConfigureQueryFilters(document, query, startDate, endDate, maxResultsText);	
					LogSearchRequest(document, query);
					if (pageSize > 0)
					{
						if (maxResults <= 0 || (maxResults > pageSize)) //Max results isn't currently specified or current value is too large
						{
							query.F(pageSize);
						}
					}
				
					query.a();

					// Example: maxresults 3 with query.I() at 10 writes 3 rows, and maxresults 0
					// writes all 10.
					for (int i = 0; (maxResults <= 0 || rowCount < maxResults) && (i < query.I()); i++)
					{
						journal = new JournalRequest();
						journal.Dk("EnforceMaxLength=False");
						journal.SetFlagText14(query.N(i));

						document.Yr(null); // in case hang over

						rowCount++;

						// rows@next holds the running rowCount and is skipped once rowCount equals
						// maxResults or query.S() is 0. The last value written is the token a
						// caller passes back to resume, such as "50" after a full 50-row page.
						if ((maxResults != rowCount) && (query.S() != 0))
						{
							document.Yw("rows@next", "" + rowCount);
						}

						WriteOutputFields(document, journal, retElements);
					}

					// F is called once maxResults is reached or query.S() is 0; otherwise the
					// query remains in OpenConnections for the next call.
					if ((maxResults == rowCount && maxResults != 0) || query.S() == 0)
					{
						F(document, query, connectionGuid);
					}
				}
				else //Connection guid is valid and next indicator indicates a page of results needs retrieval
				{
					query = (QueryRequest) QbRequestWriter.OpenConnections.a(connectionGuid);

					// pageSize is recomputed from this call's own inputs, so a continuation call
					// must again carry pagesize and a version of 5.0 or higher, or the else branch
					// calls F without writing rows.
					if (pageSize > 0 && query.S() > 0)
					{
						if (maxResults > 0 && rowCount >= maxResults)
						{
							F(document, query, connectionGuid);
						}
						else
						{
							String next = document.Yh("rows@next");
							// rowCount resumes from the token, so maxresults counts across pages:
							// with maxresults 120 and rows@next "100", at most 20 more rows are
							// written. A non-numeric token makes Int32.Parse throw, which ends in
							// the finally block.
							rowCount = Int32.Parse(next);
							query.c();

							for (int i = 0; (maxResults <= 0 || rowCount < maxResults) && (i < query.I()); i++)
							{
								JournalRequest journal = new JournalRequest();
								journal.Dk("EnforceMaxLength=False");
								journal.SetFlagText14(query.N(i));

								document.Yr(null); // in case hang over
								rowCount++;

								if ((maxResults != rowCount) && (query.S() != 0))
								{
									document.Yw("rows@next", "" + rowCount);
								}

								WriteOutputFields(document, journal, retElements);
							}

							if ((maxResults == rowCount && maxResults != 0) || query.S() == 0)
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
			catch (Exception e)
			{
				failure = e;
			} 
			finally
			{
				// failure is set only in the catch, so a call that succeeds, including the EXACT
				// early return, passes through the finally block without calling F.
				if (failure != null)
				{
					F(document, query, connectionGuid);

					throw new QbxmlException(StringUtil.my(failure));
				}
			}
		}

		/// <summary>
		/// Constructs a String representing the dynamic metadata of the stored procedure.
		/// </summary>
		/// <returns>A String representing the metadata of the Stored Procedure.</returns>
		public String GetSessionId()
		{
			// rows@next and connectionguid listed below are the continuation inputs Attach reads
			// first. The output list comes from VendorRequestBase.OutputDescription.
			TextBuilder buffer = new TextBuilder();
			
			buffer.PL("<mirorel:info                desc='Searches Vendors in QuickBooks by name.'>");
			buffer.PL(QbRequestWriter.NamespaceDeclaration);
			buffer.PL(QbRequestWriter.ConnectionInputSpecs);
			buffer.PL("<input name='name'                desc='Vendor name. This can be entered in the following formats: namestartswith*, *nameendswith, or just namecontains.'/>");
			buffer.PL("<input name='namematchtype'       desc='Type of match to perform on name.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
			buffer.PL("<input name='maxresults'         desc='Maximum number of results to be returned from this search.'/>");
			buffer.PL("<input name='activestatus'       desc='Whether or not the vendor is active in the company file.' values='ALL, ACTIVE, INACTIVE, NA' default='ACTIVE' />");
			buffer.PL("<input name='isactive'            desc='Alternative method of specifying the active status. Insert true, t, 1, false, f, or 0.'/>");
			buffer.PL("<input name='startdate'          desc='An alias for startmodifieddate. This input is deprecated and will be removed in the next version.'/>");
			buffer.PL("<input name='enddate'            desc='An alias for endmodifieddate. This input is deprecated and will be removed in the next version.'/>");
			buffer.PL("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
			buffer.PL("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");
			buffer.PL("<input name='totalbalance'       desc='A total balance which returned records should have. Limits the search to records with balances equal to TotalBalance.'/>");
			buffer.PL("<input name='minbalance'         desc='A minimum balance which returned records should have. Limits the search to records with balances greater than or equal to MinBalance.'/>");
			buffer.PL("<input name='maxbalance'         desc='A maximum balance which returned records should have. Limits the search to records with balances less than or equal to MaxBalance.'/>");
			buffer.PL("<input name='pagesize'           desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
			buffer.PL("<input name='includeretelements' desc='Elements to include in the response.' />");
			
			buffer.PL("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
			buffer.PL("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
    
			buffer.PL(VendorRequestBase.OutputDescription);
			buffer.PL("</mirorel:info>");
			String info = buffer.ToString();
			return info;
		}
	}
}
