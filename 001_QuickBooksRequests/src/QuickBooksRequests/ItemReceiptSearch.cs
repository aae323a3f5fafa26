/*
 * Searches item receipts in QuickBooks and writes them out as rows, with optional paging that
 * spans several calls. A first call registers its QueryRequest in the shared
 * QbRequestWriter.OpenConnections map under the connectionguid input, applies filters, builds the
 * requests and writes rows. A later call that passes the same guid with a rows@next token fetches
 * that saved QueryRequest and hands it to SetResults, which continues the numbering. The session
 * is closed once a nonzero cap is met exactly, when nothing remains, or on any exception, which is
 * then rethrown as a QbxmlException.
 */
using System;

namespace QuickBooksRequests
{
    internal class ItemReceiptSearch : ItemReceiptMapper, ISessionContext
    {
        private static string table_itemreceipt = "searchitemreceipt";

        public void Attach(IDocumentModel invoke)
        {
            int count = 0;
            // rows@next carries the row count reached on an earlier call; together with
            // connectionguid it decides whether this call starts a new search or continues one.
            string nextNumber = invoke.GetInput("rows@next");
            string connectionGuid = invoke.GetInput("connectionguid");
            Exception lastException = null;
            QueryRequest sb = new QueryRequest();
            string includeRet = invoke.GetInput("includeretelements");
            FieldSet<string> fields = new FieldSet<string>();
            QbRequestWriter.SplitIntoList(includeRet, fields);

            // Every exception inside this block, including the QbxmlException and
            // FileReadException thrown on purpose, is caught below and rethrown from finally as a
            // QbxmlException after CloseSession.
            try
            {
                // Settings.
                int maxResults = 0;
                int pageSize = 0;

                // All queries require a company file version to be defined.
                string companyfileversion = invoke.GetInput("");

                // Max results.
                string sMaxResults = invoke.GetInput("maxresults");

                // Page size.
                string sPageSize = invoke.GetInput("pagesize");

                // An empty pagesize leaves pageSize at 0, which means no paging; a value
                // BoolParser cannot convert ends the call with the integer message.
                if (!StringUtil.IsNullOrEmpty(sPageSize))
                {
                    try
                    {
                        pageSize = (int)BoolParser.ToNumber(sPageSize);
                    }
                    catch (Exception)
                    {
                        throw new QbxmlException("A non-integral value was specified for PageSize, which must be an integer.");
                    }
                }

                // Paging needs a parsed version of at least 5; a lower value forces pageSize to 0,
                // so every later paging branch is skipped.
                double iVersion = ParseAmountOrNegative(companyfileversion);

                // Do not enumerate the items if support doesn't exist.
                if (iVersion < 5)
                {
                    pageSize = 0;
                }

                // maxresults is parsed only when paging is on. Otherwise maxResults stays 0, the
                // local row cap is off, and the limit is left to whatever ApplyQueryFilters does
                // with the raw sMaxResults string.
                if (pageSize > 0)
                {
                    if (!StringUtil.IsNullOrEmpty(sMaxResults))
                    {
                        maxResults = (int)BoolParser.ToNumber(sMaxResults);
                    }

                    // A page size is set only when the cap won't fit in one page. With pagesize
                    // 50, maxresults 20 leaves paging off because one page already covers it,
                    // while maxresults 100 or none gives pages of 50.
                    if (maxResults <= 0 || maxResults > pageSize)
                    {
                        sb.SetPageSize(pageSize);
                    }
                }

                //if back, do not run number one
                bool standard = true;

                // A continuation needs all three: a rows@next token, a connectionguid, and that
                // guid still present in OpenConnections. A token whose connection is gone, or a
                // live guid without a token, raises an error instead of starting over; a first
                // call passes neither.
                if (!StringUtil.IsNullOrEmpty(nextNumber) && !StringUtil.IsNullOrEmpty(connectionGuid) &&
                    QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
                {
                    standard = false;
                }
                else
                {
                    if (!StringUtil.IsNullOrEmpty(nextNumber))
                    {
                        throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
                    }
                    if (!StringUtil.IsNullOrEmpty(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
                    {
                        throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");
                    }
                }

                if (standard)
                {
                    // The QueryRequest is registered under the guid before it is configured or
                    // run, so a later call with the same guid can retrieve this same object.
                    QbRequestWriter.OpenConnections.Put(connectionGuid, sb);
                    ConfigureQuerySession(invoke, sb, connectionGuid);
                    sb.SetRequestType(39);

                    //Get the inputs
                    string referenceNumber = invoke.GetInput("referencenumber");
                    string vendorName = invoke.GetInput("vendorname");
                    string vendorID = invoke.GetInput("vendorid");
                    string accountsPayable = invoke.GetInput("accountspayable");
                    string accountsPayableID = invoke.GetInput("accountspayableid");

                    //Grab the user's input, whether that's startdate/enddate, or startTxnDate/endTxnDate
                    string startDate = FormatIsoDate(invoke.GetInput("startdate"));
                    string endDate = FormatIsoDate(invoke.GetInput("enddate"));

                    if (!StringUtil.IsNullOrEmpty(invoke.GetInput("")))
                    {
                        startDate = FormatIsoDate(invoke.GetInput(""));
                    }

                    if (!StringUtil.IsNullOrEmpty(invoke.GetInput("")))
                    {
                        endDate = FormatIsoDate(invoke.GetInput(""));
                    }

                    // Modified dates go through FormatRequestDate with the invoke context, while
                    // the transaction dates above use FormatIsoDate.
                    string startModifiedDate = FormatRequestDate(invoke, invoke.GetInput("startmodifieddate"));
                    string endModifiedDate = FormatRequestDate(invoke, invoke.GetInput("endmodifieddate"));

                    if (!StringUtil.IsNullOrEmpty(includeRet))
                    {
                        sb.AddOption("IncludeRetElements=" + includeRet);
                    }

                    ApplyQueryFilters(invoke, sb, referenceNumber, vendorName, vendorID, accountsPayable, accountsPayableID,
                        startDate, endDate, startModifiedDate, endModifiedDate, sMaxResults);

                    LogSearchRequest(invoke, sb);

                    //Set some functionality if pagesize is set to be above 0.
                    if (pageSize > 0 && (maxResults <= 0 || maxResults > pageSize))
                    {
                        sb.SetPageSize(pageSize);
                    }

                    // BuildRequests must run after all filters and the page size are set, because
                    // the loop below reads only the requests it produced.
                    sb.BuildRequests();

                    for (int i = 0; i < sb.GetRequestCount(); i++)
                    {
                        // This is checked before any work on the request, so once count reaches a
                        // positive maxResults, no further proxy is created and no further row is
                        // written.
                        if (maxResults > 0 && count >= maxResults) break;

                        // Each built request is loaded into its own ServerProxy, whose child,
                        // entry and record counts decide below whether the row is written.
                        ServerProxy xmlp = new ServerProxy();

                        xmlp.Translate("EnforceMaxLength=False");
                        xmlp.SetDefaultEndpoint(sb.GetRequest(i));

                        // Cleanup the input buffer
                        invoke.SetCurrentInput(null);

                        // lineitem, expenseitem and linkedtxn rows are written only when the
                        // receipt has at least one element of that kind, while transaction writes
                        // every receipt; any other outputitem value writes nothing. A null
                        // outputitem makes Equals throw, which ends the call through the catch
                        // below.
                        if ((invoke.GetInput("outputitem").Equals("lineitem") &&
                             xmlp.GetChildCount() > 0)
                            || (invoke.GetInput("outputitem").Equals("expenseitem") &&
                                xmlp.GetEntryCount() > 0)
                            || (invoke.GetInput("outputitem").Equals("linkedtxn") &&
                                xmlp.GetRecordCount() > 0)
                            || (invoke.GetInput("outputitem").Equals("transaction")))
                        {
                            count++;

                            // The row id is the running number, except that the row that reaches
                            // maxResults, or is written when nothing remains, gets an empty id.
                            // With maxresults 3, the ids are 1, 2 and an empty one.
                            if (maxResults != count && sb.GetRemainingCount() != 0)
                                WriteResponse(invoke, xmlp, "" + count, fields);
                            else
                                WriteResponse(invoke, xmlp, "", fields);
                        }
                        else
                        {
                            // For a skipped receipt, the current count is still emitted as
                            // rows@next and pushed while more results remain, giving the caller a
                            // token to resume from.
                            if (sb.GetRemainingCount() > 0)
                            {
                                invoke.SetOutput("rows@next", "" + count);
                                invoke.PushResults();
                            }
                        }
                    }

                    //Do the final cleanup in case there were exactly maxResults and the final query didn't return any items to cleanup sessions.
                    if (maxResults == count && maxResults != 0 || sb.GetRemainingCount() == 0)
                        CloseSession(invoke, sb, connectionGuid);
                }
                else
                {
                    // The cast assumes the stored object is the QueryRequest saved by an earlier
                    // first call; the QueryRequest this call constructed is discarded.
                    sb = (QueryRequest)QbRequestWriter.OpenConnections.Get(connectionGuid);

                    // pageSize comes from this call's own inputs, so a continuation must pass
                    // pagesize again and a version of at least 5, or the saved session is closed
                    // with no rows.
                    if (pageSize > 0 && sb.GetRemainingCount() > 0)
                    {
                        if (maxResults > 0 && count >= maxResults)
                        {
                            CloseSession(invoke, sb, connectionGuid);
                        }
                        else
                        {
                            nextNumber = invoke.GetInput("rows@next");
                            // The token is the count written so far; int.Parse throws on a
                            // non-numeric token, and the catch then closes the session. With
                            // rows@next 50, the first resumed row is numbered 51.
                            count = int.Parse(nextNumber);

                            // ResetIterator is called on the saved request before SetResults loops
                            // over its requests again.
                            sb.ResetIterator();

                            SetResults(invoke, sb, maxResults, count, connectionGuid, fields);
                        }
                    }
                    else
                    {
                        CloseSession(invoke, sb, connectionGuid);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception is kept here; the close and rethrow happen in finally, so
                // CloseSession runs for every failing call.
                lastException = e;
            }
            finally
            {
                if (lastException != null)
                {
                    CloseSession(invoke, sb, connectionGuid);
                    // StringUtil.GetExceptionText supplies the message, so callers see a
                    // QbxmlException whatever the original exception type was.
                    throw new QbxmlException(StringUtil.GetExceptionText(lastException));
                }
            }
        }

        /// <summary>
        /// Continues a paged search with the same loop as the first call, but count starts at the
        /// value from rows@next, so numbering and the maxResults cap pick up where the earlier call
        /// stopped. It closes the session on the same terms: cap reached exactly and nonzero, or
        /// nothing remaining.
        /// </summary>
        private void SetResults(IDocumentModel invoke, QueryRequest sb, int maxResults, int count, string connectionGuid, FieldSet<string> fields)
        {
            for (int i = 0; i < sb.GetRequestCount(); i++)
            {
                if (maxResults > 0 && count >= maxResults) break;

                ServerProxy xmlp = new ServerProxy();

                xmlp.Translate("EnforceMaxLength=False");
                xmlp.SetDefaultEndpoint(sb.GetRequest(i));

                // Cleanup the input buffer
                invoke.SetCurrentInput(null);

                if ((invoke.GetInput("outputitem").Equals("lineitem") &&
                     xmlp.GetChildCount() > 0)
                    || (invoke.GetInput("outputitem").Equals("expenseitem") &&
                        xmlp.GetEntryCount() > 0)
                    || (invoke.GetInput("outputitem").Equals("linkedtxn") &&
                        xmlp.GetRecordCount() > 0)
                    || (invoke.GetInput("outputitem").Equals("transaction")))
                {
                    count++;

                    if (maxResults != count && sb.GetRemainingCount() != 0)
                        WriteResponse(invoke, xmlp, "" + count, fields);
                    else
                        WriteResponse(invoke, xmlp, "", fields);
                }
                else
                {
                    if (sb.GetRemainingCount() > 0)
                    {
                        invoke.SetOutput("rows@next", "" + count);
                        invoke.PushResults();
                    }
                }
            }
            //Do the final cleanup in case there were exactly maxResults and the final query didn't return any items to cleanup sessions.
            if (maxResults == count && maxResults != 0 || sb.GetRemainingCount() == 0)
                CloseSession(invoke, sb, connectionGuid);
        }

        public string GetSessionId()
        {
            // Builds the XML descriptor listing every input this search reads, together with the
            // shared namespace and connection inputs and the item receipt header output schema.
            TextBuilder info = new TextBuilder();
            info.AppendLine("<mirorel:info                        desc='Searches Item Receipts in QuickBooks by ref number, transaction dates, and/or vendor name.'>");
            info.AppendLine(QbRequestWriter.NamespaceDeclaration);
            info.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            info.AppendLine("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
            info.AppendLine("<input name='referencenumber'          desc='The item receipt reference number.' />");
            info.AppendLine("<input name='vendorname'         desc='Vendor name item receipt(s) are recorded under.'/>");
            info.AppendLine("<input name='vendorid'           desc='Vendor id item receipt(s) are recorded under.'/>");
            info.AppendLine("<input name='accountspayable'    desc='Reference to the Accounts Payable account.'/>");
            info.AppendLine("<input name='accountspayableid'  desc='Reference to the Accounts Payable account.'/>");
            info.AppendLine("<input name='startdate'          desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
            info.AppendLine("<input name='enddate'            desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
            info.AppendLine("<input name='starttxndate'       desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");
            info.AppendLine("<input name='endtxndate'         desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
            info.AppendLine("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
            info.AppendLine("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");
            info.AppendLine("<input name='maxresults'         desc='Maximum number of results to be returned from this search.'/>");
            info.AppendLine("<input name='includelinkedtxns'  desc='Whether or not to include linked transactions in the response. Set to either true or false.' default='true'/>");
            info.AppendLine("<input name='includelineitems'   desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
            info.AppendLine("<input name='pagesize'           desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
            info.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
            info.AppendLine("<input name='includeretelements' desc='Elements to include in the response.' />");
            info.AppendLine("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
            info.AppendLine("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            info.AppendLine(ItemReceiptMapper.HeaderOutputSchema);
            info.AppendLine("</mirorel:info>");
            string result = info.ToString();
            return result;
        }

        public ItemReceiptSearch()
        {
        }
    }
}
