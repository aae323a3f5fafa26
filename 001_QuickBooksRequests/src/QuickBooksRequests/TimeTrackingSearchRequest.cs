/*
 * Runs a filtered, optionally paged search through a QueryRequest and writes every result, loaded
 * into a VendorRequest, through WriteTimeEntryFiltered. A new search is stored in
 * QbRequestWriter.OpenConnections under connectionguid and executed. A call with rows@next and the
 * same guid resumes that query with FetchNextPage, restoring the count from the token. Unlike
 * filtered outputs, every result here is counted and written. The query is released at the cap,
 * when nothing remains, or on any failure, which is rethrown as QbxmlException.
 */
namespace QuickBooksRequests {
  using System;
  class TimeTrackingSearchRequest : TimeTrackingRequestBase, ISessionContext {
    /// <summary>
    /// Reads all settings from document inputs; the caller sets them first and reads the written
    /// entries from the document output.
    /// </summary>
    public void Attach(IDocumentModel document) {
      // Number of entries written, used as the rows@next token and reseeded from it when
      // continuing.
      int warNum = 0;
      string rowsNext = document.GetInput("rows@next");
      string connectionGuid = document.GetInput("connectionguid");
      // Holds a caught failure so the finally block can release the query and rethrow.
      System.Exception ex = null;
      QueryRequest query = new QueryRequest();
      string includeRetElements = document.GetInput("includeretelements");
      FieldSet<string> retElements = new FieldSet<string>();
      // retElements is passed to every WriteTimeEntryFiltered call.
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
            // Any ParseNumber failure surfaces as this PageSize message.
            throw new QbxmlException("A non-integral value was specified for PageSize, which must be an integer.");
          }
        }
        // A version under 5 per ParseAmountOrNegative disables paging, so results come from one
        // query.
        if (this.ParseAmountOrNegative(version) < 5d) {
          pageSize = 0;
        }
        if (pageSize > 0) {
          if (!StringUtil.IsNullOrEmpty(maxResultsText)) {
            maxResults = (int)BoolParser.ParseNumber(maxResultsText);
          }
          // The page size applies only with no cap or a cap above one page; for example, pagesize
          // 20 with maxresults 5 stays unpaged.
          if (maxResults <= 0 || maxResults > pageSize) {
            query.SetPageSize(pageSize);
          }
        }
        bool newSearch = true;
        // Resuming needs a token, a guid and a stored query under that guid.
        if (!StringUtil.IsNullOrEmpty(rowsNext) && !StringUtil.IsNullOrEmpty(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)) {
          newSearch = false;
        }
        else {
          if (!StringUtil.IsNullOrEmpty(rowsNext)) {
            // A token arriving after its query was released cannot be resumed.
            throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
          }
          if (!StringUtil.IsNullOrEmpty(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)) {
            // A live guid without a token is refused instead of replacing the stored search.
            throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");
          }
        }
        if (newSearch) {
          // Stored first so rows@next calls with this guid can find it.
          QbRequestWriter.OpenConnections.Put(connectionGuid, query);
          this.ConfigureQuerySession(document, query, connectionGuid);
          query.SetQueryType(15);
          string employee = document.GetInput("employee");
          string employeeId = document.GetInput("employeeid");
          string startDate = FormatIsoDate(document.GetInput("startdate"));
          string endDate = FormatIsoDate(document.GetInput("enddate"));
          // Non-empty values here replace the startdate and enddate values.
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
          // Null reference number and empty account strings mean only employee, date and
          // modified-date filters are supplied.
          this.ApplyQueryFilters(document, query, null, employee, employeeId, "", "", startDate, endDate, startModifiedDate, endModifiedDate, maxResultsText);
          LogSearchRequest(document, query);
          if (pageSize > 0) {
            if (maxResults <= 0 || maxResults > pageSize) {
              query.SetPageSize(pageSize);
            }
          }
          query.Execute();
          for (int index = 0; index < query.GetResultCount(); index++) {
            if (maxResults > 0 && warNum >= maxResults) break;
            VendorRequest entry = new VendorRequest();
            entry.ReadCounterText("EnforceMaxLength=False");
            entry.SetCounterText09(query.GetResultXml(index));
            document.ResetOutput(null);
            // Every result is counted. rows@next is set before the entry is written, and only when
            // the row is not the last; for example, maxresults 2 gives 1 on the first row and none
            // on the second.
            warNum++;
            if (maxResults != warNum && query.GetRemainingCount() != 0) {
              document.SetOutput("rows@next", System.Convert.ToString(warNum));
            }
            this.WriteTimeEntryFiltered(document, entry, retElements);
          }
          // Otherwise the query remains stored for a later rows@next call.
          if ((maxResults == warNum && maxResults != 0) || query.GetRemainingCount() == 0) {
            ReleaseConnection(document, query, connectionGuid);
          }
        }
        else {
          query = (QueryRequest)QbRequestWriter.OpenConnections.Get(connectionGuid);
          // pageSize is recomputed from this call's inputs, so omitting pagesize releases the
          // stored query without fetching.
          if (pageSize > 0 && query.GetRemainingCount() > 0) {
            if (maxResults > 0 && warNum >= maxResults) {
              ReleaseConnection(document, query, connectionGuid);
            }
            else {
              string nextRow = document.GetInput("rows@next");
              // int.Parse throws on non-numeric tokens, which sends control to the release and
              // QbxmlException below.
              warNum = int.Parse(nextRow);
              query.FetchNextPage();
              for (int index = 0; index < query.GetResultCount(); index++) {
                if (maxResults > 0 && warNum >= maxResults) break;
                VendorRequest entry = new VendorRequest();
                entry.ReadCounterText("EnforceMaxLength=False");
                entry.SetCounterText09(query.GetResultXml(index));
                document.ResetOutput(null);
                warNum++;
                if (maxResults != warNum && query.GetRemainingCount() != 0) {
                  document.SetOutput("rows@next", System.Convert.ToString(warNum));
                }
                this.WriteTimeEntryFiltered(document, entry, retElements);
              }
              if ((maxResults == warNum && maxResults != 0) || query.GetRemainingCount() == 0) {
                ReleaseConnection(document, query, connectionGuid);
              }
            }
          }
          else {
            // No paging or nothing remaining, so the stored query is released.
            ReleaseConnection(document, query, connectionGuid);
          }
        }
      }
      catch (System.Exception e) {
        // Every exception is caught so the finally block's release runs for all failures.
        ex = e;
      }
      finally {
        if (ex != null) {
          ReleaseConnection(document, query, connectionGuid);
          throw new QbxmlException(StringUtil.GetErrorMessage(ex));
        }
      }
    }
    
    /// <summary>
    /// Builds the mirorel:info description from the shared QbRequestWriter parts, one input per
    /// accepted name, and TimeTrackingRequestBase.OutputFieldDefinitions; it has no outputitem
    /// input, as Attach writes every entry.
    /// </summary>
    public string GetSessionId() {
      TextBuilder builder = new TextBuilder();
      builder.AppendLine("<mirorel:info                   desc='Searches TimeTracking in QuickBooks by name.'>");
      builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
      builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
      builder.AppendLine("<input name='maxresults'          desc='The maximum number of results returned by this search.' />");
      builder.AppendLine("<input name='employee'            desc='The employee name the transaction is recorded under.'/>");
      builder.AppendLine("<input name='employeeid'          desc='The employee id the transaction is recorded under.'/>");
      builder.AppendLine("<input name='startdate'           desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
      builder.AppendLine("<input name='enddate'             desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
      builder.AppendLine("<input name='starttxndate'        desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");
      builder.AppendLine("<input name='endtxndate'          desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
      builder.AppendLine("<input name='startmodifieddate'   desc='Earliest modified datetime to search for.'/>");
      builder.AppendLine("<input name='endmodifieddate'     desc='Latest modified datetime to search for.'/>");
      builder.AppendLine("<input name='pagesize'            desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
      builder.AppendLine("<input name='includeretelements' desc='Elements to include in the response.' />");
      builder.AppendLine("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
      builder.AppendLine("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
      builder.AppendLine(TimeTrackingRequestBase.OutputFieldDefinitions);
      builder.AppendLine("</mirorel:info>");
      string result = builder.ToString();
      return result;
    }
    
    private static string OperationName = "searchtimetrackings";
  }
}
