/*
 * Three search handlers for estimates, inventory adjustments and invoices share one paged-query
 * flow in Attach. Attach reads its settings from the IDocumentModel and works out a page size and
 * a row limit. It then either starts a new QueryRequest, registers it in
 * QbRequestWriter.OpenConnections under the connection guid and applies filters, or, when a
 * rows@next token arrives with a guid already in that map, takes the registered query back and
 * resumes counting from the token. Records that fit the outputitem choice are counted and handed
 * to a writer. F gets the query and guid when the limit or S() == 0 ends the run, or when any
 * exception occurs. GetSessionId returns an XML text listing each handler's inputs.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Estimate search handler; its Attach and GetSessionId follow the shared paging flow using the
	/// EstimateQbxmlHandler helpers.
	/// </summary>
	internal class EstimateSearchRequest : EstimateQbxmlHandler, ISessionContext
	{
        private static string CommandName = "searchestimates";
		/// <summary>
		/// Runs one call of an estimate search: the first call starts and registers a query, and
		/// later calls with rows@next and the same connectionguid continue it. Results go out
		/// through WriteEstimate or WriteEstimateResponse, and nothing is returned.
		/// </summary>
		public void Attach(IDocumentModel input )
		{
            // Number of records accepted so far; it is compared against maxResults and passed to
            // the writer as text. On a continued call it is replaced by the number parsed from
            // rows@next.
            int rowCount = 0;

            // These two values choose between a new search and a continued one; both must pass the
            // wG test and the guid must already be a key in OpenConnections to continue.
            string nextToken = input.Yh("rows@next");
            string connectionGuid = input.Yh("connectionguid");
            // Holds any exception from the try block so the finally block can call F with the
            // query and guid before rethrowing.
            Exception failure = null;

            // Created before the try so the finally block always has a non-null query to give F,
            // even when parsing fails first.
            QueryRequest query = new QueryRequest();
            try
            {

                // Zero means no row cap in the loops and no page size sent to F.
                int maxResults = 0;
                int pageSize = 0;
                String qbxmlVersion = input.Yh("");
                String maxResultsText = input.Yh("maxresults");
                string pageSizeText = input.Yh("pagesize");
                // pagesize is parsed only when it passes the wG test; otherwise pageSize stays 0.
                if (!StringUtil.wG(pageSizeText))
                {
                    try
                    {
                        // Any fractional part of the parsed value is dropped by the int cast, so
                        // 25.9 becomes 25.
                        pageSize = (int)BoolParser.Q(pageSizeText);
                    }
                    catch (Exception)
                    {
                        // This exception is caught by the outer catch, so the caller finally
                        // receives a QbxmlException built from StringUtil.my of this one, after F
                        // has run.
                        throw new QbxmlException("A non-integral value was specified for PageSize, which must be an integer.");
                    }
                }

                double version = ParseAmountOrNegative(qbxmlVersion);
                // Paging is turned off below version 5: a parsed 4.5 leaves pageSize at 0, so
                // every later paging branch is skipped and the continuation path goes straight to
                // F.
                if (version < 5d)
                {
                    pageSize = 0;
                }
                // maxresults is only parsed when paging is on; without paging maxResults stays 0
                // and the loops below apply no cap of their own, although maxResultsText still
                // goes to ApplyQueryFilters.
                if (pageSize > 0)
                {
                    if (!StringUtil.wG(maxResultsText))
                    {
                        maxResults = (int)BoolParser.Q(maxResultsText);
                    }
                    // F(pageSize) is skipped only when the cap fits inside one page: maxResults 10
                    // with pageSize 50 skips it, while maxResults 0 or 80 with pageSize 50 calls
                    // it.
                    if (maxResults <= 0 || maxResults > pageSize)
                    {
                        query.F(pageSize);
                    }
                }
                bool isNewQuery = true;
                // A continuation needs all three conditions; any one missing makes this a new
                // search.
                if (!StringUtil.wG(nextToken) && !StringUtil.wG(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
                {
                    isNewQuery = false;
                }
                else
                {
                    // A token without a registered guid cannot continue, so the call fails here.
                    if (!StringUtil.wG(nextToken))
                    throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
                    // A registered guid sent without a token is also refused rather than starting
                    // a second query under the same guid.
                    if (!StringUtil.wG(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
                    {
                        throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");

                    }

                }

                if (isNewQuery)
                {
                    // The query is registered under the guid before any filters are set, so a
                    // later call with rows@next can retrieve this same object.
                    QbRequestWriter.OpenConnections.l(connectionGuid, query);

                    ConfigureQuerySession(input, query, connectionGuid);
                    // Each handler passes its own constant to e: 13 here, 21 for inventory
                    // adjustments and 4 for invoices.
                    query.e(13);
                    String referenceNumber = input.Yh("referencenumber");

                    String customerName = input.Yh("customername");

                    String customerId = input.Yh("customerid");

                    String startDate = FormatIsoDate(input.Yh("startdate"));

                    String endDate = FormatIsoDate(input.Yh("enddate"));

                    if (!StringUtil.wG(input.Yh("")))
                    {
                        startDate = FormatIsoDate(input.Yh(""));
                    }

                    if (!StringUtil.wG(input.Yh("")))
                    {
                        endDate = FormatIsoDate(input.Yh(""));
                    }

                    // Unlike FormatIsoDate, FormatRequestDate also receives the whole input model.
                    String startModified = FormatRequestDate(input, input.Yh("startmodifieddate"));
                    String endModified = FormatRequestDate(input, input.Yh("endmodifieddate"));
                    string includeRetElements = input.Yh("includeretelements");
                    // IncludeRetElements is forwarded only when the input passes the wG test, as a
                    // single name=value string.
                    if (!StringUtil.wG(includeRetElements))
                    {
                        query.dF("IncludeRetElements=" + includeRetElements);
                    }

                    // Estimates read no account inputs, so empty strings fill the account and
                    // account id slots of the shared filter method.
                    ApplyQueryFilters(input, query, referenceNumber, customerName, customerId, "", "", startDate, endDate, startModified, endModified, maxResultsText);
                    LogSearchRequest(input, query);
                    // The same page-size test as above is repeated after logging, just before the
                    // query runs.
                    if (pageSize > 0)
                    {
                        if (maxResults <= 0 || maxResults > pageSize)
                        {
                            query.F(pageSize);
                        }
                    }
                    // Records are then taken by index from N(index) for index below I(); a
                    // continued call uses c() in place of a().
                    query.a();
                    for (int index = 0; index < query.I(); index++)
                    {
                        // With maxResults 3 the loop stops once three records are accepted; with
                        // maxResults 0 it never stops early.
                        if (maxResults > 0 && rowCount >= maxResults)
                        {
                            break;
                        }


                        // A fresh wrapper is made for every record, and EnforceMaxLength=False is
                        // passed to Qf before the record is handed to ProcessResponse.
                        ItemRecordWrapper record = new ItemRecordWrapper();
                        record.Qf("EnforceMaxLength=False");
                        record.ProcessResponse(query.N(index));
                        input.Yr(null);
                        // The string comparisons are case-sensitive: lineitem needs K() > 0,
                        // linkedtxn needs ye() > 0, transaction always matches, and any other
                        // value, such as LineItem, matches nothing.
                        if (((input.Yh("outputitem").Equals("lineitem") && record.K() > 0) || (input.Yh("outputitem").Equals("linkedtxn") && record.ye() > 0)) || input.Yh("outputitem").Equals("transaction"))
                        {
                            rowCount++;
                            // The count goes to the writer as text except for the last row: with
                            // maxResults 3, rows 1 and 2 get "1" and "2", and row 3 gets an empty
                            // string because rowCount equals maxResults. Any row gets an empty
                            // string when S() is 0.
                            if (maxResults != rowCount && query.S() != 0)
                            {
                                WriteEstimate(input, record, "" + rowCount, new FieldSet<String>());
                            }
                            else
                            {
                                WriteEstimate(input, record, "", new FieldSet<String>());
                            }
                        }
                        else if (query.S() > 0)
                        {
                            input.Yw("rows@next", "" + rowCount);
                            input.Ps();
                        }
                    }

                    // F runs only when the cap is hit exactly or S() is 0; otherwise the query
                    // stays in OpenConnections for the next call with the same guid.
                    if ((rowCount == maxResults && maxResults != 0) || query.S() == 0)
                    {
                        F(input, query, connectionGuid);
                    }

                }
                else
                {

                    // Continuation path: the stored object is cast back to QueryRequest, so
                    // anything else stored under this guid throws InvalidCastException, which the
                    // catch handles.
                    query = (QueryRequest)QbRequestWriter.OpenConnections.a(connectionGuid);

                    // Without paging, or when S() is 0, there is nothing to continue, and the
                    // query goes straight to F in the else branch.
                    if (pageSize > 0 && query.S() > 0)
                    {
                        if (maxResults > 0 && rowCount >= maxResults)
                        {
                            F(input, query, connectionGuid);
                        }
                        else
                        {
                            String nextRows = input.Yh("rows@next");
                            // int.Parse throws FormatException on a token such as "abc" and
                            // OverflowException on one too large for int; both reach the catch,
                            // which calls F and rethrows.
                            rowCount = int.Parse(nextRows);

                            query.c();
                            for (int index = 0; index < query.I(); index++)
                            {
                                if (maxResults > 0 && rowCount >= maxResults)
                                {
                                    break;
                                }
                                ItemRecordWrapper record = new ItemRecordWrapper();
                                record.Qf("EnforceMaxLength=False");
                                record.ProcessResponse(query.N(index));
                                input.Yr(null);
                                if (((input.Yh("outputitem").Equals("lineitem") && record.K() > 0) || (input.Yh("outputitem").Equals("linkedtxn") && record.ye() > 0)) || input.Yh("outputitem").Equals("transaction"))
                                {
                                    rowCount++;
                                    if (maxResults != rowCount && query.S() != 0)
                                    {
                                        WriteEstimate(input, record, "" + rowCount, new FieldSet<String>());
                                    }
                                    else
                                    {
                                        // On a continued call the final record goes to
                                        // WriteEstimateResponse, while the first call passes it to
                                        // WriteEstimate with an empty token.
                                        WriteEstimateResponse(input, record);
                                    }
                                }
                                else if (query.S() > 0)
                                {
                                    input.Yw("rows@next", "" + rowCount);
                                    input.Ps();
                                }
                            }

                            // Same closing test as on the first call; if it fails, the query stays
                            // registered for yet another page.
                            if ((rowCount == maxResults && maxResults != 0) || query.S() == 0)
                            {
                                F(input, query, connectionGuid);
                            }
                        }
                    }
                    else
                    {
                        F(input, query, connectionGuid);
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception, including the FileReadException and QbxmlException thrown
                // above, is captured here and rethrown from finally.
                failure = e;
            }
            finally
            {
                // On success this block does nothing, so F runs only through the explicit calls
                // above.
                if (failure != null)
                {
                    F(input, query, connectionGuid);
                    // The new QbxmlException carries only the text from StringUtil.my, not the
                    // original exception as an inner one.
                    throw new QbxmlException(StringUtil.my(failure));
                }
            }
        }

		/// <summary>
		/// Despite its name, builds a mirorel:info XML text listing this handler's inputs and
		/// output, passing each line to PL and returning info.ToString().
		/// </summary>
		public string GetSessionId()
		{
			TextBuilder info = new TextBuilder();
			info.PL("<mirorel:info                   desc='Searches Estimates in QuickBooks by ref number, transaction dates, and/or customer name. Not supported when using QuickBooks Online Edition.'>");
			// The shared namespace declaration and connection input specs from QbRequestWriter
			// come first, before the estimate-specific inputs.
			info.PL(QbRequestWriter.NamespaceDeclaration);
			info.PL(QbRequestWriter.ConnectionInputSpecs);

			info.PL("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
			info.PL("<input name='referencenumber'          desc='The Estimate reference number.' />");
			info.PL("<input name='customername'       desc='Customer name Estimate(s) are recorded under.'/>");
			info.PL("<input name='customerid'         desc='Customer id Estimate(s) are recorded under.'/>");
            info.PL("<input name='startdate'          desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
            info.PL("<input name='enddate'            desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>"); 
			info.PL("<input name='starttxndate'       desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");
            info.PL("<input name='endtxndate'         desc='Latest transaction date to search for (ex: 2011-03-03).'/>");

			info.PL("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
            info.PL("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");

			info.PL("<input name='maxresults'         desc='Maximum number of results to be returned from this search.'/>");
			info.PL("<input name='includelinkedtxns'  desc='Whether or not to include linked transactions in the response. Set to either true or false.' default='true'/>");
			info.PL("<input name='includelineitems'   desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
			info.PL("<input name='pagesize'           desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
			info.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			info.PL("<input name='includeretelements' desc='Elements to include in the response.' />");

			// rows@next and connectionguid are listed here because together they drive the
			// continuation path in Attach.
			info.PL("<input name='rows@next'          desc='Token identifying the next set of results.'/>");

			info.PL("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
			// The output spec comes from EstimateQbxmlHandler, and the closing tag must follow it.
			info.PL(EstimateQbxmlHandler.OutputSpec);
			info.PL("</mirorel:info>");
			
			return info.ToString();
		}
	}

	/// <summary>
	/// Inventory adjustment search handler; it follows the estimate flow and adds account,
	/// paid-status and return-element filtering.
	/// </summary>
	internal class InventoryAdjustmentSearchRequest : InventoryAdjustmentBase, ISessionContext
	{

		/// <summary>
		/// Same paging flow as the estimate Attach, with DeleteRequest records passed to
		/// ProcessRequest together with the split return-element list.
		/// </summary>
		public void Attach(IDocumentModel input )
		{
            int rowCount = 0;
                       
            string nextToken = input.Yh("rows@next"); 
            string connectionGuid = input.Yh("connectionguid");

            Exception failure = null;

            QueryRequest query = new QueryRequest();

            // includeretelements is read once and used twice: split into retElements for the
            // writer and forwarded whole to dF.
            string includeRetElements = input.Yh("includeretelements");
            FieldSet<String> retElements = new FieldSet<String>();

            // This runs before the try, so an exception from SplitIntoList propagates directly
            // without the F call in finally.
            QbRequestWriter.SplitIntoList(includeRetElements, retElements);
            try
            {

                int maxResults = 0;
                int pageSize = 0;
                String qbxmlVersion = input.Yh("");
                String maxResultsText = input.Yh("maxresults");
                string pageSizeText = input.Yh("pagesize");
                if (!StringUtil.wG(pageSizeText))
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

                // As in the other handlers, a parsed version below 5 forces pageSize to 0 and
                // disables paging.
                double version = ParseAmountOrNegative(qbxmlVersion);
                if (version < 5d)
                {
                    pageSize = 0;
                }
                if (pageSize > 0)
                {
                    if (!StringUtil.wG(maxResultsText))
                    {
                        maxResults = (int)BoolParser.Q(maxResultsText);
                    }
                    if (maxResults <= 0 || maxResults > pageSize)
                    {
                        query.F(pageSize);
                    }
                }
                bool isNewQuery = true;
                // A continuation again requires a token, a guid and a guid already registered in
                // OpenConnections.
                if (!StringUtil.wG(nextToken) && !StringUtil.wG(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
                {
                    isNewQuery = false;
                }
                else
                {
                    if (!StringUtil.wG(nextToken))
                        throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
                    if (!StringUtil.wG(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
                    {
                        throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");

                    }

                }

                if (isNewQuery)
                {
                    // Registered before filters are applied, so the continuation path can find
                    // this query by guid.
                    QbRequestWriter.OpenConnections.l(connectionGuid, query);

                    ConfigureQuerySession(input, query, connectionGuid);
                    // The constant given to e here is 21.
                    query.e(21);
                    String referenceNumber = input.Yh("referencenumber");

                    String customerName = input.Yh("customername");

                    String customerId = input.Yh("customerid");

                    // Account name and id are read here and passed to ApplyQueryFilters; the
                    // estimate handler passes empty strings instead.
                    String account = input.Yh("account");
                    String accountId = input.Yh("accountid");

                    String startDate = FormatIsoDate(input.Yh("startdate"));

                    String endDate = FormatIsoDate(input.Yh("enddate"));

                    if (!StringUtil.wG(input.Yh("")))
                    {
                        startDate = FormatIsoDate(input.Yh(""));
                    }

                    if (!StringUtil.wG(input.Yh("")))
                    {
                        endDate = FormatIsoDate(input.Yh(""));
                    }

                    String startModified = FormatRequestDate(input, input.Yh("startmodifieddate"));
                    String endModified = FormatRequestDate(input, input.Yh("endmodifieddate"));

                    if (!StringUtil.wG(includeRetElements))
                    {
                        query.dF("IncludeRetElements=" + includeRetElements);
                    }

                    ApplyQueryFilters(input, query, referenceNumber, customerName, customerId, account, accountId, startDate, endDate, startModified, endModified, maxResultsText);

                    // paidstatus is lowercased first, so All, PAID and unpaid all match; an empty
                    // or unrecognised value falls through to dd(0).
                    string paidStatus = input.Yh("paidstatus").ToLower();
                    if (paidStatus.Equals("all"))
                    {
                        query.dd(1);
                    }
                    else if (paidStatus.Equals("paid"))
                    {
                        query.dd(2);
                    }
                    else if (paidStatus.Equals("unpaid"))
                    {
                        query.dd(3);
                    }
                    else
                    {
                        query.dd(0);
                    }

                    // "ispaid" input takes precedence
                    if (!StringUtil.wG(input.Yh("ispaid")))
                    {
                        // The flag values are compared case-sensitively: True or yes match neither
                        // list, so the paidstatus choice stays. With paidstatus Unpaid and ispaid
                        // 1, dd(3) is followed by dd(2).
                        string paidFlag = input.Yh("ispaid");
                        if (paidFlag.Equals("true") || paidFlag.Equals("t") || paidFlag.Equals("1"))
                        {
                            query.dd(2);
                        }
                        else if (paidFlag.Equals("false") || paidFlag.Equals("f") || paidFlag.Equals("0"))
                        {
                            query.dd(3);
                        }
                    }

                    // The page-size test is repeated after logging, just before query.a() runs the
                    // query.
                    LogSearchRequest(input, query);
                    if (pageSize > 0)
                    {
                        if (maxResults <= 0 || maxResults > pageSize)
                        {
                            query.F(pageSize);
                        }
                    }
                    query.a();
                    for (int index = 0; index < query.I(); index++)
                    {
                        if (maxResults > 0 && rowCount >= maxResults)
                        {
                            break;
                        }


                        // Each record gets a new DeleteRequest; EnforceMaxLength=False goes to RL
                        // before the record data goes to RQ.
                        DeleteRequest record = new DeleteRequest();
                        record.RL("EnforceMaxLength=False");
                        record.RQ(query.N(index));
                        input.Yr(null);
                        // Only lineitem, with t() > 0, and transaction are accepted here;
                        // linkedtxn matches nothing, so with that choice every record takes the
                        // else branch.
                        if ((input.Yh("outputitem").Equals("lineitem") && record.t() > 0) || input.Yh("outputitem").Equals("transaction"))
                        {
                            rowCount++;
                            // With maxResults 2 the first row is passed with "1" and the second
                            // with an empty string, as is every row while S() is 0.
                            if (maxResults != rowCount && query.S() != 0)
                            {
                                ProcessRequest(input, record, "" + rowCount, retElements);
                            }
                            else
                            {
                                ProcessRequest(input, record, "", retElements);
                            }
                        }
                        else if (query.S() > 0)
                        {
                            input.Yw("rows@next", "" + rowCount);
                            input.Ps();
                        }
                    }

                    // The query is released through F only when the cap is hit exactly or S() is
                    // 0.
                    if ((rowCount == maxResults && maxResults != 0) || query.S() == 0)
                    {
                        F(input, query, connectionGuid);
                    }

                }
                else
                {

                    query = (QueryRequest)QbRequestWriter.OpenConnections.a(connectionGuid);

                    // Continued calls need paging on and S() above 0; otherwise F is called at
                    // once.
                    if (pageSize > 0 && query.S() > 0)
                    {
                        if (maxResults > 0 && rowCount >= maxResults)
                        {
                            F(input, query, connectionGuid);
                        }
                        else
                        {
                            String nextRows = input.Yh("rows@next");
                            // The count resumes from the number carried in rows@next, so the cap
                            // applies across pages: a token of 40 with maxResults 50 leaves room
                            // for ten more rows.
                            rowCount = int.Parse(nextRows);

                            query.c();
                            for (int index = 0; index < query.I(); index++)
                            {
                                if (maxResults > 0 && rowCount >= maxResults)
                                {
                                    break;
                                }
                                DeleteRequest record = new DeleteRequest();
                                record.RL("EnforceMaxLength=False");
                                record.RQ(query.N(index));
                                input.Yr(null);
                                if ((input.Yh("outputitem").Equals("lineitem") && record.t() > 0) || input.Yh("outputitem").Equals("transaction"))
                                {
                                    rowCount++;
                                    if (maxResults != rowCount && query.S() != 0)
                                    {
                                        ProcessRequest(input, record, "" + rowCount, retElements);
                                    }
                                    else
                                    {
                                        // Unlike the estimate handler, the final row of a
                                        // continued page also goes to ProcessRequest with an empty
                                        // string.
                                        ProcessRequest(input, record, "", retElements);
                                    }
                                }
                                else if (query.S() > 0)
                                {
                                    input.Yw("rows@next", "" + rowCount);
                                    input.Ps();
                                }
                            }

                            if ((rowCount == maxResults && maxResults != 0) || query.S() == 0)
                            {
                                F(input, query, connectionGuid);
                            }
                        }
                    }
                    else
                    {
                        F(input, query, connectionGuid);
                    }
                }
            }
            catch (Exception w)
            {
                // Captured for the finally block, which calls F and then rethrows as
                // QbxmlException.
                failure = w;
            }
            finally
            {
                if (failure != null)
                {
                    F(input, query, connectionGuid);
                    throw new QbxmlException(StringUtil.my(failure));
                }
            }
        }

		/// <summary>
		/// Builds the mirorel:info text for inventory adjustments, including the paidstatus and
		/// ispaid inputs that Attach reads; line contents go to PL.
		/// </summary>
		public string GetSessionId()
		{
			TextBuilder info = new TextBuilder();
            info.PL("<mirorel:info                        desc='Searches InventoryAdjustments in QuickBooks by ref number, payment status, transaction dates, and/or customer name.'>");
			info.PL(QbRequestWriter.NamespaceDeclaration);
			info.PL(QbRequestWriter.ConnectionInputSpecs);
			
			info.PL("<input name='referencenumber'    desc='Full or partial inventory adjustments reference number. This can be entered in the following formats: refstartswith*, *refendswith, *refcontains*, or refrange:range.' />");
            info.PL("<input name='customername'       desc='Customer name inventory adjustment(s) are recorded under.'/>");
            info.PL("<input name='customerid'         desc='Customer id inventory adjustment(s) are recorded under.'/>");
            info.PL("<input name='account'            desc='Account name referencing the accounts recievable account.'/>");
            info.PL("<input name='accountid'          desc='Account id referencing the accounts recievable account.'/>");
            info.PL("<input name='startdate'          desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
            info.PL("<input name='enddate'            desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
			info.PL("<input name='starttxndate'       desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");
            info.PL("<input name='endtxndate'         desc='Latest transaction date to search for (ex: 2011-03-03).'/>");

			info.PL("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
            info.PL("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");

			info.PL("<input name='paidstatus'         desc='Limits the search to paid or unpaid transactions only. Possible values to be entered: All, Paid, Unpaid.' default = 'All'/>");
			info.PL("<input name='ispaid'              desc='Alternative method of specifying the paid status. Insert true, t, 1, false, f, or 0.'/>");
			info.PL("<input name='maxresults'         desc='Maximum number of results to be returned from this search.'/>");
			info.PL("<input name='includelinkedtxns'  desc='Whether or not to include linked transactions in the response. Set to either true or false.' default='true'/>");
			info.PL("<input name='includelineitems'   desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
			info.PL("<input name='pagesize'           desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
			// outputitem lists only transaction and lineitem, matching the two values Attach
			// accepts for this handler.
			info.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
			info.PL("<input name='includeretelements' desc='Elements to include in the response.' />");

			info.PL("<input name='rows@next'          desc='Token identifying the next set of results.'/>");

			info.PL("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
			// The output schema comes from InventoryAdjustmentBase, ahead of the closing tag.
			info.PL(InventoryAdjustmentBase.OutputSchema);
			info.PL("</mirorel:info>");
			return info.ToString();
		}
	}

	/// <summary>
	/// Invoice search handler; it uses the same flow as the inventory adjustment handler but
	/// accepts linkedtxn output and writes through WriteResponse.
	/// </summary>
	internal class InvoiceSearchRequest : InvoiceRequestAdapter, ISessionContext
	{
        private static string CommandName = "searchinvoices";

		/// <summary>
		/// Runs one call of the paged invoice search; ExtendedItemRecordWrapper records are passed
		/// to WriteResponse along with retElements.
		/// </summary>
		public void Attach(IDocumentModel input )
		{
            int rowCount = 0;

            string nextToken = input.Yh("rows@next");
            string connectionGuid = input.Yh("connectionguid");

            Exception failure = null;

            QueryRequest query = new QueryRequest();

            string includeRetElements = input.Yh("includeretelements");
            FieldSet<String> retElements = new FieldSet<String>();

            // Runs outside the try, so a failure here skips the F call in finally.
            QbRequestWriter.SplitIntoList(includeRetElements, retElements);
            try
            {

                int maxResults = 0;
                int pageSize = 0;
                String qbxmlVersion = input.Yh("");
                String maxResultsText = input.Yh("maxresults");
                string pageSizeText = input.Yh("pagesize");
                if (!StringUtil.wG(pageSizeText))
                {
                    try
                    {
                        pageSize = (int)BoolParser.Q(pageSizeText);
                    }
                    catch (Exception)
                    {
                        // Replaces any parse failure with a fixed message; the outer catch then
                        // wraps it again.
                        throw new QbxmlException("A non-integral value was specified for PageSize, which must be an integer.");
                    }
                }

                double version = ParseAmountOrNegative(qbxmlVersion);
                if (version < 5d)
                {
                    pageSize = 0;
                }
                if (pageSize > 0)
                {
                    if (!StringUtil.wG(maxResultsText))
                    {
                        maxResults = (int)BoolParser.Q(maxResultsText);
                    }
                    // F(pageSize) is skipped only when the cap fits inside one page, for example
                    // maxResults 20 with pageSize 100.
                    if (maxResults <= 0 || maxResults > pageSize)
                    {
                        query.F(pageSize);
                    }
                }
                bool isNewQuery = true;
                if (!StringUtil.wG(nextToken) && !StringUtil.wG(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
                {
                    isNewQuery = false;
                }
                else
                {
                    if (!StringUtil.wG(nextToken))
                        throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
                    if (!StringUtil.wG(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
                    {
                        // A registered guid arriving without a token is refused here.
                        throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");

                    }

                }

                if (isNewQuery)
                {
                    // Registered under the guid before configuration so that later calls can
                    // continue this query.
                    QbRequestWriter.OpenConnections.l(connectionGuid, query);

                    ConfigureQuerySession(input, query, connectionGuid);
                    // The constant given to e here is 4.
                    query.e(4);
                    String referenceNumber = input.Yh("referencenumber");

                    String customerName = input.Yh("customername");

                    String customerId = input.Yh("customerid");

                    String account = input.Yh("account");
                    String accountId = input.Yh("accountid");

                    String startDate = FormatIsoDate(input.Yh("startdate"));

                    String endDate = FormatIsoDate(input.Yh("enddate"));

                    if (!StringUtil.wG(input.Yh("")))
                    {
                        startDate = FormatIsoDate(input.Yh(""));
                    }

                    if (!StringUtil.wG(input.Yh("")))
                    {
                        endDate = FormatIsoDate(input.Yh(""));
                    }

                    String startModified = FormatRequestDate(input, input.Yh("startmodifieddate"));
                    String endModified = FormatRequestDate(input, input.Yh("endmodifieddate"));

                    if (!StringUtil.wG(includeRetElements))
                    {
                        query.dF("IncludeRetElements=" + includeRetElements);
                    }

                    ApplyQueryFilters(input, query, referenceNumber, customerName, customerId, account, accountId, startDate, endDate, startModified, endModified, maxResultsText);

                    // Lowercasing makes the paidstatus match case-insensitive; any other value,
                    // including an empty one, leads to dd(0).
                    string paidStatus = input.Yh("paidstatus").ToLower();
                    if (paidStatus.Equals("all"))
                    {
                        query.dd(1);
                    }
                    else if (paidStatus.Equals("paid"))
                    {
                        query.dd(2);
                    }
                    else if (paidStatus.Equals("unpaid"))
                    {
                        query.dd(3);
                    }
                    else
                    {
                        query.dd(0);
                    }

                    // "ispaid" input takes precedence
                    if (!StringUtil.wG(input.Yh("ispaid")))
                    {
                        // As in the adjustment handler, only the exact lowercase words and the
                        // digits 1 and 0 change the status.
                        string paidFlag = input.Yh("ispaid");
                        if (paidFlag.Equals("true") || paidFlag.Equals("t") || paidFlag.Equals("1"))
                        {
                            query.dd(2);
                        }
                        else if (paidFlag.Equals("false") || paidFlag.Equals("f") || paidFlag.Equals("0"))
                        {
                            query.dd(3);
                        }
                    }

                    LogSearchRequest(input, query);
                    if (pageSize > 0)
                    {
                        if (maxResults <= 0 || maxResults > pageSize)
                        {
                            query.F(pageSize);
                        }
                    }
                    query.a();
                    for (int index = 0; index < query.I(); index++)
                    {
                        if (maxResults > 0 && rowCount >= maxResults)
                        {
                            break;
                        }


                        ExtendedItemRecordWrapper record = new ExtendedItemRecordWrapper();
                        // EnforceMaxLength=False goes to bw on each new wrapper before
                        // ProcessResponse receives the record.
                        record.bw("EnforceMaxLength=False");
                        record.ProcessResponse(query.N(index));
                        input.Yr(null);
                        // lineitem needs Ak() > 0, linkedtxn needs AC() > 0, and transaction
                        // always matches; the comparisons are case-sensitive.
                        if (((input.Yh("outputitem").Equals("lineitem") && record.Ak() > 0) || (input.Yh("outputitem").Equals("linkedtxn") && record.AC() > 0)) || input.Yh("outputitem").Equals("transaction"))
                        {
                            rowCount++;
                            if (maxResults != rowCount && query.S() != 0)
                            {
                                // The row number goes to the writer as text, except for the row
                                // that reaches maxResults or any row while S() is 0.
                                WriteResponse(input, record, "" + rowCount, retElements);
                            }
                            else
                            {
                                WriteResponse(input, record, "", retElements);
                            }
                        }
                        else if (query.S() > 0)
                        {
                            // An unmatched record is not counted, but while S() is above 0 the
                            // current count is passed to Yw under rows@next before Ps is called.
                            input.Yw("rows@next", "" + rowCount);
                            input.Ps();
                        }
                    }

                    // If neither condition holds, the query stays registered and the caller is
                    // expected to come back with rows@next and the same guid.
                    if ((rowCount == maxResults && maxResults != 0) || query.S() == 0)
                    {
                        F(input, query, connectionGuid);
                    }

                }
                else
                {

                    // Any object under this guid that is not a QueryRequest throws
                    // InvalidCastException, which is captured by the catch.
                    query = (QueryRequest)QbRequestWriter.OpenConnections.a(connectionGuid);

                    if (pageSize > 0 && query.S() > 0)
                    {
                        if (maxResults > 0 && rowCount >= maxResults)
                        {
                            F(input, query, connectionGuid);
                        }
                        else
                        {
                            String nextRows = input.Yh("rows@next");
                            // A token that is not an int makes int.Parse throw, which ends the
                            // call through the catch and finally.
                            rowCount = int.Parse(nextRows);

                            // c() is used here instead of a(), which only the first call uses.
                            query.c();
                            for (int index = 0; index < query.I(); index++)
                            {
                                if (maxResults > 0 && rowCount >= maxResults)
                                {
                                    break;
                                }
                                ExtendedItemRecordWrapper record = new ExtendedItemRecordWrapper();
                                record.bw("EnforceMaxLength=False");
                                record.ProcessResponse(query.N(index));
                                input.Yr(null);
                                if (((input.Yh("outputitem").Equals("lineitem") && record.Ak() > 0) || (input.Yh("outputitem").Equals("linkedtxn") && record.AC() > 0)) || input.Yh("outputitem").Equals("transaction"))
                                {
                                    rowCount++;
                                    if (maxResults != rowCount && query.S() != 0)
                                    {
                                        WriteResponse(input, record, "" + rowCount, retElements);
                                    }
                                    else
                                    {
                                        // The invoice handler passes the final row of a continued
                                        // page to WriteResponse with an empty string, just as on
                                        // the first call.
                                        WriteResponse(input, record, "", retElements);
                                    }
                                }
                                else if (query.S() > 0)
                                {
                                    input.Yw("rows@next", "" + rowCount);
                                    input.Ps();
                                }
                            }

                            if ((rowCount == maxResults && maxResults != 0) || query.S() == 0)
                            {
                                F(input, query, connectionGuid);
                            }
                        }
                    }
                    else
                    {
                        // Reached when paging is off or S() is 0; F is called with nothing
                        // written.
                        F(input, query, connectionGuid);
                    }
                }
            }
            catch (Exception e)
            {
                failure = e;
            }
            finally
            {
                if (failure != null)
                {
                    // Runs only after a failure; the new exception keeps just the text from
                    // StringUtil.my.
                    F(input, query, connectionGuid);
                    throw new QbxmlException(StringUtil.my(failure));
                }
            }
        }

        /// <summary>
        /// Builds the mirorel:info description of invoice inputs, matching the keys Attach reads,
        /// such as referencenumber, paidstatus, ispaid, pagesize and outputitem, and returns the
        /// text built by PL.
        /// </summary>
        public string GetSessionId()
		{
			TextBuilder info = new TextBuilder();
			info.PL("<mirorel:info                        desc='Searches Invoices in QuickBooks by ref number, payment status, transaction dates, and/or customer name.'>");
			info.PL(QbRequestWriter.NamespaceDeclaration);
			info.PL(QbRequestWriter.ConnectionInputSpecs);

			info.PL("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
			info.PL("<input name='referencenumber'          desc='The invoice reference number.' />");
			info.PL("<input name='customername'       desc='Customer name invoice(s) are recorded under.'/>");
			info.PL("<input name='customerid'         desc='Customer id invoice(s) are recorded under.'/>");
			info.PL("<input name='account'            desc='Account name referencing the accounts recievable account.'/>");
			info.PL("<input name='accountid'          desc='Account id referencing the accounts recievable account.'/>");
            info.PL("<input name='startdate'          desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
            info.PL("<input name='enddate'            desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
			info.PL("<input name='starttxndate'       desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");
            info.PL("<input name='endtxndate'         desc='Latest transaction date to search for (ex: 2011-03-03).'/>");

			info.PL("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
			info.PL("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");

			info.PL("<input name='paidstatus'         desc='Limits the search to paid or unpaid transactions only. Possible values to be entered: All, Paid, Unpaid.' default = 'All'/>");
			info.PL("<input name='ispaid'              desc='Alternative method of specifying the paid status. Insert true, t, 1, false, f, or 0.'/>");
			info.PL("<input name='maxresults'         desc='Maximum number of results to be returned from this search.'/>");
			info.PL("<input name='includelinkedtxns'  desc='Whether or not to include linked transactions in the response. Set to either true or false.' default='true'/>");
			info.PL("<input name='includelineitems'   desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
			info.PL("<input name='pagesize'           desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
			// outputitem lists transaction, lineitem and linkedtxn, the three values the invoice
			// Attach accepts.
			info.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			info.PL("<input name='includeretelements' desc='Elements to include in the response.' />");

			info.PL("<input name='rows@next'          desc='Token identifying the next set of results.'/>");

			info.PL("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
			// The output spec comes from InvoiceRequestAdapter and must precede the closing tag.
			info.PL(InvoiceRequestAdapter.OutputSpec);
			info.PL("</mirorel:info>");
			return info.ToString();
		}
	}
}
