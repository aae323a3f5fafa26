/*
 * Runs a filtered, optionally paged search through a QueryRequest and writes each result to the
 * document's output. Attach does one of two things. It can start a new search: store the query in
 * the shared QbRequestWriter.OpenConnections table under the caller's connectionguid and execute
 * it. Or, when a rows@next token arrives with a guid still in that table, it fetches the next page
 * of the stored query. Each result is loaded into an AccountRequest and written by
 * WriteResponsePage, and a running count becomes the next rows@next token. The stored query is
 * released when the cap is reached, nothing remains, or anything throws.
 */
namespace QuickBooksRequests {
  using System;
  class InvoiceSearchRequest2 : StatementChargeRequestBase, ISessionContext {
    /// <summary>
    /// Takes every setting from document inputs, so the caller must set connectionguid, rows@next,
    /// pagesize, maxresults and the filter inputs before calling.
    /// </summary>
    public void Attach(IDocumentModel document) {
      // Running count of written results; a continuation reseeds it from rows@next, so numbering
      // carries on across pages.
      int warNum = 0;
      string rowsNext = document.GetInput("rows@next");
      string connectionGuid = document.GetInput("connectionguid");
      // Holds any failure from the try block so the finally block can release the query before
      // rethrowing.
      System.Exception ex = null;
      // Created before the try so the finally block has a query to release even if the failure
      // comes before a stored one is looked up.
      QueryRequest query = new QueryRequest();
      string includeRetElements = document.GetInput("includeretelements");
      FieldSet<string> retElements = new FieldSet<string>();
      // retElements goes to every WriteResponsePage call, while the raw text is also added as a
      // query option on new searches.
      QbRequestWriter.SplitIntoList(includeRetElements, retElements);
      try {
        int maxResults = 0;
        int pageSize = 0;
        string version = document.GetInput("");
        string maxResultsText = document.GetInput("maxresults");
        string pageSizeText = document.GetInput("pagesize");
        if (!StringUtil.IsNullOrEmpty(pageSizeText)) {
          try {
            pageSize = (int)BoolParser.ParseNumber(pageSizeText);
          }
          catch (System.Exception) {
            // Any failure from ParseNumber is reported as this PageSize message instead.
            throw new QbxmlException("A non-integral value was specified for PageSize, which must be an integer.");
          }
        }
        // A version value under 5 from ParseAmountOrNegative forces pageSize to 0, so the search
        // runs as one unpaged query; for example, 4.0 disables paging.
        if (this.ParseAmountOrNegative(version) < 5d) {
          pageSize = 0;
        }
        if (pageSize > 0) {
          if (!StringUtil.IsNullOrEmpty(maxResultsText)) {
            maxResults = (int)BoolParser.ParseNumber(maxResultsText);
          }
          // The page size is applied only when there is no cap or the cap exceeds one page. For
          // example, pagesize 50 with maxresults 20 leaves the query unpaged, while maxresults 200
          // pages it 50 at a time.
          if (maxResults <= 0 || maxResults > pageSize) {
            query.SetPageSize(pageSize);
          }
        }
        bool newSearch = true;
        // A continuation needs all three: a rows@next token, a guid, and an entry for that guid in
        // OpenConnections.
        if (!StringUtil.IsNullOrEmpty(rowsNext) && !StringUtil.IsNullOrEmpty(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)) {
          newSearch = false;
        }
        else {
          if (!StringUtil.IsNullOrEmpty(rowsNext)) {
            // A token whose query is no longer stored means the earlier search was already
            // released.
            throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
          }
          if (!StringUtil.IsNullOrEmpty(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)) {
            // A guid that is still stored but arrives without a token is rejected rather than
            // replaced by a second search under the same key.
            throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");
          }
        }
        if (newSearch) {
          // Stored before running so later calls carrying rows@next can look this query up by
          // guid.
          QbRequestWriter.OpenConnections.Put(connectionGuid, query);
          this.ConfigureQuerySession(document, query, connectionGuid);
          query.SetQueryType(42);
          string referenceNumber = document.GetInput("referencenumber");
          string account = document.GetInput("account");
          string accountId = document.GetInput("accountid");
          string customerName = document.GetInput("customername");
          string customerId = document.GetInput("customerid");
          string startDate = FormatIsoDate(document.GetInput("startdate"));
          string endDate = FormatIsoDate(document.GetInput("enddate"));
          // Non-empty values from these two inputs override the dates taken from startdate and
          // enddate.
          if (!StringUtil.IsNullOrEmpty(document.GetInput(""))) {
            startDate = FormatIsoDate(document.GetInput(""));
          }
          if (!StringUtil.IsNullOrEmpty(document.GetInput(""))) {
            endDate = FormatIsoDate(document.GetInput(""));
          }
          string startModifiedDate = FormatRequestDate(document, document.GetInput("startmodifieddate"));
          string endModifiedDate = FormatRequestDate(document, document.GetInput("endmodifieddate"));
          if (!StringUtil.IsNullOrEmpty(includeRetElements)) {
            query.AddOption("IncludeRetElements=" + includeRetElements);
          }
          // The raw maxresults text is passed on separately from maxResults, which stays 0
          // whenever paging is off.
          this.ApplyQueryFilters(document, query, referenceNumber, customerName, customerId, account, accountId, startDate, endDate, startModifiedDate, endModifiedDate, maxResultsText);
          // ToLower makes paidstatus case-insensitive; any value other than all, paid or unpaid
          // selects status 0.
          string paidStatus = document.GetInput("paidstatus").ToLower();
          if (paidStatus.Equals("all")) query.SetPaidStatus(1);
          else if (paidStatus.Equals("paid")) query.SetPaidStatus(2);
          else if (paidStatus.Equals("unpaid")) query.SetPaidStatus(3);
          else query.SetPaidStatus(0);
          // When ispaid is present it overrides paidstatus. true, t or 1 selects the paid status,
          // false, f or 0 the unpaid one, and other text leaves paidstatus in force; these checks
          // are case-sensitive.
          if (!StringUtil.IsNullOrEmpty(document.GetInput("ispaid"))) {
            string isPaid = document.GetInput("ispaid");
            if (isPaid.Equals("true") || isPaid.Equals("t") || isPaid.Equals("1")) {
              query.SetPaidStatus(2);
            }
            else if (isPaid.Equals("false") || isPaid.Equals("f") || isPaid.Equals("0")) {
              query.SetPaidStatus(3);
            }
          }
          LogSearchRequest(document, query);
          if (pageSize > 0) {
            if (maxResults <= 0 || maxResults > pageSize) {
              query.SetPageSize(pageSize);
            }
          }
          query.Execute();
          for (int index = 0; index < query.GetResultCount(); index++) {
            // The cap check runs before each result; with maxResults 0 there is no cap.
            if (maxResults > 0 && warNum >= maxResults) break;
            AccountRequest invoice = new AccountRequest();
            invoice.ReadSettingText("EnforceMaxLength=False");
            invoice.SetSetting28(query.GetResultXml(index));
            document.ResetOutput(null);
            // transaction and lineitem write every result, and linkedtxn writes only results whose
            // GetSettingCount is above zero. The comparisons are exact, so other spellings write
            // nothing.
            if ((document.GetInput("outputitem").Equals("linkedtxn") && invoice.GetSettingCount() > 0) || document.GetInput("outputitem").Equals("transaction") || document.GetInput("outputitem").Equals("lineitem")) {
              warNum++;
              // The count is passed on as the continuation value, except on the last row (cap
              // reached or nothing remaining), which gets an empty one. For example, maxresults 3
              // gives 1, 2, then empty.
              if (maxResults != warNum && query.GetRemainingCount() != 0) this.WriteResponsePage(document, invoice, System.Convert.ToString(warNum), retElements);
              else this.WriteResponsePage(document, invoice, "", retElements);
            }
            else if (query.GetRemainingCount() > 0) {
              // A skipped result still pushes a row carrying the current count as rows@next while
              // results remain, so the caller keeps a point to resume from.
              document.SetOutput("rows@next", System.Convert.ToString(warNum));
              document.PushOutput();
            }
          }
          // Otherwise the query stays stored for the caller's next rows@next call.
          if ((maxResults == warNum && maxResults != 0) || query.GetRemainingCount() == 0) {
            ReleaseConnection(document, query, connectionGuid);
          }
        }
        else {
          // Continues with the query stored by the first call instead of the fresh one.
          query = (QueryRequest)QbRequestWriter.OpenConnections.Get(connectionGuid);
          // pageSize comes from this call's own inputs, so a continuation must send pagesize and a
          // qualifying version again, or the stored query is released without fetching.
          if (pageSize > 0 && query.GetRemainingCount() > 0) {
            if (maxResults > 0 && warNum >= maxResults) {
              ReleaseConnection(document, query, connectionGuid);
            }
            else {
              string nextRow = document.GetInput("rows@next");
              // int.Parse throws on non-numeric text, which the outer catch turns into a release
              // and a QbxmlException.
              warNum = int.Parse(nextRow);
              query.FetchNextPage();
              for (int index = 0; index < query.GetResultCount(); index++) {
                if (maxResults > 0 && warNum >= maxResults) break;
                AccountRequest invoice = new AccountRequest();
                invoice.ReadSettingText("EnforceMaxLength=False");
                invoice.SetSetting28(query.GetResultXml(index));
                document.ResetOutput(null);
                if ((document.GetInput("outputitem").Equals("linkedtxn") && invoice.GetSettingCount() > 0) || document.GetInput("outputitem").Equals("transaction") || document.GetInput("outputitem").Equals("lineitem")) {
                  warNum++;
                  if (maxResults != warNum && query.GetRemainingCount() != 0) this.WriteResponsePage(document, invoice, System.Convert.ToString(warNum), retElements);
                  else this.WriteResponsePage(document, invoice, "", retElements);
                }
                else if (query.GetRemainingCount() > 0) {
                  document.SetOutput("rows@next", System.Convert.ToString(warNum));
                  document.PushOutput();
                }
              }
              if ((maxResults == warNum && maxResults != 0) || query.GetRemainingCount() == 0) {
                ReleaseConnection(document, query, connectionGuid);
              }
            }
          }
          else {
            // With paging off or nothing remaining there is nothing to fetch, so the stored query
            // is dropped.
            ReleaseConnection(document, query, connectionGuid);
          }
        }
      }
      catch (System.Exception e) {
        // All exceptions are caught here, the PageSize and FileReadException ones included, so
        // every failure passes through the single release in finally.
        ex = e;
      }
      finally {
        if (ex != null) {
          ReleaseConnection(document, query, connectionGuid);
          // The failure reaches callers only as a QbxmlException carrying
          // StringUtil.GetErrorMessage's text.
          throw new QbxmlException(StringUtil.GetErrorMessage(ex));
        }
      }
    }
    
    /// <summary>
    /// Builds the mirorel:info description: shared namespace and connection inputs from
    /// QbRequestWriter, one input element per accepted name, then
    /// StatementChargeRequestBase.OutputFieldDefinitions.
    /// </summary>
    public string GetSessionId() {
      TextBuilder builder = new TextBuilder();
      builder.AppendLine("<mirorel:info                        desc='Searches Invoices in QuickBooks by ref number, payment status, transaction dates, and/or customer name.'>");
      builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
      builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
      builder.AppendLine("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
      builder.AppendLine("<input name='referencenumber'          desc='The invoice reference number.' />");
      builder.AppendLine("<input name='customername'             desc='Customer name invoice(s) are recorded under.'/>");
      builder.AppendLine("<input name='customerid'               desc='Customer id invoice(s) are recorded under.'/>");
      builder.AppendLine("<input name='account'                  desc='Account name referencing the accounts receivable account.'/>");
      builder.AppendLine("<input name='accountid'                desc='Account id referencing the accounts receivable account.'/>");
      builder.AppendLine("<input name='startdate'                desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
      builder.AppendLine("<input name='enddate'                  desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
      builder.AppendLine("<input name='starttxndate'             desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");
      builder.AppendLine("<input name='endtxndate'               desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
      builder.AppendLine("<input name='startmodifieddate'        desc='Earliest modified datetime to search for.'/>");
      builder.AppendLine("<input name='endmodifieddate'          desc='Latest modified datetime to search for.'/>");
      builder.AppendLine("<input name='paidstatus'               desc='Limits the search to paid or unpaid transactions only. Possible values to be entered: All, Paid, Unpaid.' default = 'All'/>");
      builder.AppendLine("<input name='ispaid'                   desc='Alternative method of specifying the paid status. Insert true, t, 1, false, f, or 0.'/>");
      builder.AppendLine("<input name='maxresults'               desc='Maximum number of results to be returned from this search.'/>");
      builder.AppendLine("<input name='includelinkedtxns'        desc='Whether or not to include linked transactions in the response. Set to either true or false.' default='true'/>");
      builder.AppendLine("<input name='includelineitems'         desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
      builder.AppendLine("<input name='pagesize'                 desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
      builder.AppendLine("<input name='outputitem'               desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
      builder.AppendLine("<input name='includeretelements'       desc='Elements to include in the response.' />");
      builder.AppendLine("<input name='rows@next'                desc='Token identifying the next set of results.'/>");
      builder.AppendLine("<input name='connectionguid'           desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
      builder.AppendLine(StatementChargeRequestBase.OutputFieldDefinitions);
      builder.AppendLine("</mirorel:info>");
      string result = builder.ToString();
      return result;
    }
    
    private static string OperationName = "searchstatementcharge";
  }
}
