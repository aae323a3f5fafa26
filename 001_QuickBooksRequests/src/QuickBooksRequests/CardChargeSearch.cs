/*
 * Runs a search for CCCharge records and writes each matching record into the document as an
 * output item, optionally one page at a time. Attach reads its inputs from the document. It then
 * either starts a new QueryRequest and stores it in the shared QbRequestWriter.OpenConnections map
 * under the connection guid, or takes the stored query back to fetch the next page. Each result's
 * XML is loaded into an EntryProxy and written through WriteOutputs with a rows@next token.
 * CloseConnection runs once the result cap is reached, RemainingCount reports 0, or any step
 * throws. A next-page call must send the same connection guid and the rows@next token from the
 * previous call.
 */
using System;

namespace QuickBooksRequests {
    /// <summary>
    /// Attach performs the search, and GetSessionId returns the descriptor of the inputs Attach
    /// reads and the outputs it writes.
    /// </summary>
    internal class CardChargeSearch : TransactionRequestBuilder, ISessionContext {

		/// <summary>
		/// Any exception raised inside the try block, including the input errors thrown there,
		/// closes the connection and is rethrown as a QbxmlException carrying its message.
		/// </summary>
		public void Attach(IDocumentModel document) {
            // Counts the records written so far. It numbers the rows@next tokens and is checked
            // against maxResults, and on a next-page call it is restored from the incoming token.
            int rowCount = 0;
            string nextToken = document.GetInput("rows@next");
            string connectionGuid = document.GetInput("connectionguid");
            // Holds the caught exception so the connection can be closed before the error is
            // rethrown.
            Exception error = null;
            // Created on every call so the error path always has a query to pass to
            // CloseConnection; on a next-page call it is replaced by the stored query.
            QueryRequest query = new QueryRequest();
            string includeRetElements = document.GetInput("includeretelements");
            FieldSet<string> retElements = new FieldSet<string>();
            // The parsed element list goes to every WriteOutputs call, while the raw text is also
            // sent to the query as a config string further down.
            QbRequestWriter.SplitIntoList(includeRetElements, retElements);
            try {
                int maxResults = 0;
                int pageSize = 0;
                string versionText = document.GetInput("");
                string maxResultsText = document.GetInput("maxresults");
                string pageSizeText = document.GetInput("pagesize");
                if (!StringUtil.IsNullOrEmpty(pageSizeText)) {
                    // A page size that fails to parse becomes a QbxmlException here, which the
                    // outer catch wraps again after closing the connection.
                    try {
                        pageSize = (int)BoolParser.ParseNumber(pageSizeText);
                    }
                    catch (Exception) {
                        throw new QbxmlException("A non-integral value was specified for PageSize, which must be an integer.");
                    }
                }
                double version = this.ParseAmountOrNegative(versionText);
                // Paging needs a version of 5 or higher. For any lower value pageSize becomes 0,
                // so SetMaxReturned is never called and a next-page call only closes the
                // connection.
                if (version >=5) {
                }
                else {
                    pageSize = 0;
                }
                // The maxresults input is parsed only when paging is active; with pageSize 0,
                // maxResults stays 0 and the loops below apply no cap. The page limit is set only
                // when maxResults would not already keep a page within pageSize: pageSize 50 with
                // maxResults 20 leaves it unset, while maxResults 80 or none limits each page to
                // 50.
                if (pageSize > 0) {
                    if (!StringUtil.IsNullOrEmpty(maxResultsText)) {
                        maxResults = (int)BoolParser.ParseNumber(maxResultsText);
                    }
                    if (maxResults <= 0 || maxResults > pageSize) {
                        query.SetMaxReturned(pageSize);
                    }
                }
                bool isNewSearch = true;
                // A next-page call needs both a rows@next token and the guid of a stored query. A
                // token without a stored query is reported as a closed connection, and a stored
                // guid without a token is rejected. Both throw, so the catch below closes the
                // connection.
                if (!StringUtil.IsNullOrEmpty(nextToken) && !StringUtil.IsNullOrEmpty(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)) {
                    isNewSearch = false;
                }
                else {
                    if (!StringUtil.IsNullOrEmpty(nextToken)) {
                        throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
                    }
                    if (!StringUtil.IsNullOrEmpty(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)) {
                        throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");
                    }
                }
                if (isNewSearch) {
                    // Registering the query first lets the next call with this guid find it; if
                    // configuration then fails, the catch closes it.
                    QbRequestWriter.OpenConnections.Put(connectionGuid, query);
                    this.ConfigureQuerySession(document, query, connectionGuid);
                    query.SetQueryType(11);
                    string referenceNumber = document.GetInput("referencenumber");
                    string payeeName = document.GetInput("payeename");
                    string payeeId = document.GetInput("payeeid");
                    string accountName = document.GetInput("accountname");
                    string accountId = document.GetInput("accountid");
                    // The deprecated startdate and enddate inputs fill the transaction-date range
                    // first; the two checks below replace them whenever their input is non-empty.
                    string startDate = FormatIsoDate(document.GetInput("startdate"));
                    string endDate = FormatIsoDate(document.GetInput("enddate"));
                    if (!StringUtil.IsNullOrEmpty(document.GetInput(""))) {
                        startDate = FormatIsoDate(document.GetInput(""));
                    }
                    if (!StringUtil.IsNullOrEmpty(document.GetInput(""))) {
                        endDate = FormatIsoDate(document.GetInput(""));
                    }
                    // Modified dates are formatted through FormatRequestDate with the document,
                    // unlike the transaction dates, which go through FormatIsoDate.
                    string startModified = FormatRequestDate(document, document.GetInput("startmodifieddate"));
                    string endModified = FormatRequestDate(document, document.GetInput("endmodifieddate"));
                    if (!StringUtil.IsNullOrEmpty(includeRetElements)) {
                        query.SetConfig("IncludeRetElements=" + includeRetElements);
                    }
                    this.ApplyQueryFilters(document, query, referenceNumber, payeeName, payeeId, accountName, accountId, startDate, endDate, startModified, endModified, maxResultsText);
                    // Automatic iteration is off, so each page is fetched explicitly, by Search
                    // here or by SearchNext on a later call.
                    query.SetAutoIterate(false);
                    // The paidstatus text is lower-cased so ALL, Paid and unpaid all match. all
                    // maps to 1, paid to 2, unpaid to 3, and any other text leaves 0.
                    string paidStatus = document.GetInput("paidstatus").ToLower();
                    query.SetPaidStatus(0);
                    if (paidStatus.Equals("all")) {
                        query.SetPaidStatus(1);
                    }
                    else {
                        if (paidStatus.Equals("paid")) {
                            query.SetPaidStatus(2);
                        }
                        else {
                            if (paidStatus.Equals("unpaid")) {
                                query.SetPaidStatus(3);
                            }
                            else {
                                query.SetPaidStatus(0);
                            }
                        }
                    }
                    // A non-empty ispaid overrides paidstatus, matched case-sensitively. true, t
                    // or 1 select 2; false, f or 0 select 3; any other value keeps the paidstatus
                    // choice.
                    if (!StringUtil.IsNullOrEmpty(document.GetInput("ispaid"))) {
                        string isPaid = document.GetInput("ispaid");
                        if (isPaid.Equals("true") || isPaid.Equals("t") || isPaid.Equals("1")) {
                            query.SetPaidStatus(2);
                        }
                        else {
                            if (isPaid.Equals("false") || isPaid.Equals("f") || isPaid.Equals("0")) {
                                query.SetPaidStatus(3);
                            }
                        }
                    }
                    LogSearchRequest(document, query);
                    // The page limit is applied again with the same rule as above, after the
                    // filters and logging and right before the first page is requested.
                    if (pageSize > 0) {
                        if (maxResults > 0 && maxResults <= pageSize) {
                        }
                        else {
                            query.SetMaxReturned(pageSize);
                        }
                    }
                    query.Search();
                    // Walks the current page's results and stops early once rowCount reaches a
                    // positive maxResults; a maxResults of 0 or less means no cap.
                    for (int index = 0; index < query.ResultCount() && (maxResults <= 0 || rowCount < maxResults); index++) {
                        EntryProxy charge = new EntryProxy();
                        charge.Translate("EnforceMaxLength=False");
                        charge.SetDescriptionText(query.GetResultXml(index));
                        document.BeginItem(null);
                        // A record is written only if it fits outputitem: lineitem needs at least
                        // one item line, expenseitem needs at least one expense entry, and
                        // transaction takes every record. Only written records raise rowCount.
                        if ((document.GetInput("outputitem").Equals("lineitem") && charge.ItemCount() > 0) || (document.GetInput("outputitem").Equals("expenseitem") && charge.EntryCount() > 0) || document.GetInput("outputitem").Equals("transaction")) {
                            rowCount++;
                            // The token given to WriteOutputs is the new rowCount unless this row
                            // ends the output, because the cap was hit or RemainingCount is 0; in
                            // that case the token is empty. With maxresults 3, the rows get "1",
                            // "2" and then "".
                            if (maxResults != rowCount && query.RemainingCount() != 0) {
                                this.WriteOutputs(document, charge, "" + rowCount, retElements);
                            }
                            else {
                                this.WriteOutputs(document, charge, "", retElements);
                            }
                        }
                        else {
                            // For a skipped record, while more results remain, rows@next is set to
                            // the current rowCount and the item started above is pushed, so the
                            // caller still receives a point to resume from.
                            if (query.RemainingCount() > 0) {
                                document.SetOutput("rows@next", "" + rowCount);
                                document.PushItem();
                            }
                        }
                    }
                    // && binds tighter than ||, so this reads as (cap hit and cap nonzero) or
                    // nothing remaining, and either case closes the connection. With maxResults 0,
                    // only RemainingCount 0 closes it.
                    if (maxResults == rowCount && maxResults != 0 || query.RemainingCount() == 0) {
                        CloseConnection(document, query, connectionGuid);
                    }
                }
                else {
                    // Resumes the query stored under this guid by the earlier call.
                    query = (QueryRequest)QbRequestWriter.OpenConnections.Get(connectionGuid);
                    // Another page is fetched only if paging is active on this call and the stored
                    // query has results left; otherwise the connection is closed and nothing is
                    // written.
                    if (pageSize > 0 && query.RemainingCount() > 0) {
                        if (maxResults > 0 && rowCount >= maxResults) {
                            CloseConnection(document, query, connectionGuid);
                        }
                        else {
                            string nextRows = document.GetInput("rows@next");
                            // Restores the count from the token so numbering and the maxresults
                            // cap continue from the previous page: a token of "50" makes the next
                            // written row number 51.
                            rowCount = int.Parse(nextRows);
                            // Fetches the next page into the same query, whose results the loop
                            // below reads by index from 0.
                            query.SearchNext();
                            for (int index = 0; index < query.ResultCount() && (maxResults <= 0 || rowCount < maxResults); index++) {
                                EntryProxy charge = new EntryProxy();
                                charge.Translate("EnforceMaxLength=False");
                                charge.SetDescriptionText(query.GetResultXml(index));
                                document.BeginItem(null);
                                if ((document.GetInput("outputitem").Equals("lineitem") && charge.ItemCount() > 0) || (document.GetInput("outputitem").Equals("expenseitem") && charge.EntryCount() > 0) || document.GetInput("outputitem").Equals("transaction")) {
                                    rowCount++;
                                    if (maxResults != rowCount && query.RemainingCount() != 0) {
                                        this.WriteOutputs(document, charge, "" + rowCount, retElements);
                                    }
                                    else {
                                        this.WriteOutputs(document, charge, "", retElements);
                                    }
                                }
                                else {
                                    if (query.RemainingCount() > 0) {
                                        document.SetOutput("rows@next", "" + rowCount);
                                        document.PushItem();
                                    }
                                }
                            }
                            if (maxResults == rowCount && maxResults != 0 || query.RemainingCount() == 0) {
                                CloseConnection(document, query, connectionGuid);
                            }
                        }
                    }
                    else {
                        CloseConnection(document, query, connectionGuid);
                    }
                }
            }
            catch (Exception ex) {
                // Every failure in the try block ends here, whichever branch raised it.
                error = ex;
            }
            if (error != null) {
                // The connection is closed before the error is rethrown as a QbxmlException with
                // the original exception's message.
                CloseConnection(document, query, connectionGuid);
                throw new QbxmlException(StringUtil.GetMessage(error));
            }
        }

        /// <summary>
        /// Builds the descriptor document that lists this search's inputs, with their defaults and
        /// allowed values, followed by its output fields. The namespace, connection inputs and
        /// output fields come from shared static strings.
        /// </summary>
        public string GetSessionId() {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                        desc='Searches CCCharges in QuickBooks by ref number, transaction dates, paid status, account name, and/or payee name.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
            builder.AppendLine("<input name='referencenumber'    desc='The CCCharge reference number.' />");
            builder.AppendLine("<input name='payeename'          desc='Reference to entity from whom merchandise was purchased.'/>");
            builder.AppendLine("<input name='payeeid'            desc='Reference to entity from whom merchandise was purchased.'/>");
            builder.AppendLine("<input name='accountname'        desc='Reference to the Account name.'/>");
            builder.AppendLine("<input name='accountid'          desc='Reference to the Account id.'/>");
            builder.AppendLine("<input name='startdate'          desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
            builder.AppendLine("<input name='enddate'            desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
            builder.AppendLine("<input name='starttxndate'       desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");
            builder.AppendLine("<input name='endtxndate'         desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
            builder.AppendLine("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
            builder.AppendLine("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");
            builder.AppendLine("<input name='maxresults'         desc='Maximum number of results to be returned from this search.'/>");
            builder.AppendLine("<input name='paidstatus'         desc='Limits the search to paid or unpaid transactions only. Possible values to be entered: ALL, PAID, UNPAID.' default = 'ALL'/>");
            builder.AppendLine("<input name='ispaid'              desc='Alternative method of specifying the paid status. Insert true, t, 1, false, f, or 0.'/>");
            builder.AppendLine("<input name='includelineitems'   desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
            builder.AppendLine("<input name='pagesize'           desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
            builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
            builder.AppendLine("<input name='includeretelements' desc='Elements to include in the response.' />");
            builder.AppendLine("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
            builder.AppendLine("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            // The output field list is appended from a static string on TransactionRequestBuilder
            // instead of being listed here.
            builder.AppendLine(TransactionRequestBuilder.TransactionOutputFields);
            builder.AppendLine("</mirorel:info>");
            return builder.ToString();
        }    }
}
