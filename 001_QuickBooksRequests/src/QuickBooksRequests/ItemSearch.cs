/*
 * Searches items in QuickBooks either by one exact name or by a paged query filtered by dates,
 * item type and other inputs. The exact path maps a single ClientProxy result and returns before
 * anything is registered. The query path registers its QueryRequest in
 * QbRequestWriter.OpenConnections under connectionguid and writes rows; a later call carrying the
 * same guid and a rows@next token resumes through SetResults. Sessions close when a nonzero cap is
 * hit exactly, when nothing remains, or on any error, which is rethrown as a QbxmlException.
 */
using System;

namespace QuickBooksRequests
{
    internal class ItemSearch : ItemRequestMapper, ISessionContext
    {
        public void Attach(IDocumentModel invoke)
        {
            int count = 0;
            // On a first call rows@next is empty; on a continuation it holds the count of rows
            // already written by the earlier call.
            string nextNumber = invoke.GetInput("rows@next");
            string connectionGuid = invoke.GetInput("connectionguid");
            Exception lastException = null;
            QueryRequest sb = new QueryRequest();

            // All failures in this block, including the exact-name validation and the not-found
            // rethrow, land in the catch below and leave through finally as a QbxmlException.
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

                // An empty pagesize means no paging; a value BoolParser cannot convert stops the
                // call with the integer message.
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

                // A parsed version below 5 turns paging off by forcing pageSize to 0.
                double iVersion = ParseAmountOrNegative(companyfileversion);

                if (iVersion < 5)
                {
                    pageSize = 0;
                }

                // maxresults is read only when paging is on. Without paging, maxResults stays 0,
                // so the loop applies no cap and only ConfigureQueryFilters sees the raw string.
                if (pageSize > 0)
                {
                    if (!StringUtil.IsNullOrEmpty(sMaxResults))
                    {
                        maxResults = (int)BoolParser.ToNumber(sMaxResults);
                    }

                    // For example, pagesize 25 with maxresults 10 sets no page size, since one
                    // page covers the cap; maxresults 0 or 40 pages by 25.
                    if (maxResults <= 0 || maxResults > pageSize)
                    {
                        sb.SetPageSize(pageSize);
                    }
                }

                //run first if rows@next is null
                bool standard = true;

                // A continuation needs a token, a guid, and that guid present in OpenConnections.
                // The two mismatched cases throw instead of quietly starting a new search.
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
                    string nameMatchType;
                    // This is read only on a first call; a null value makes the Equals below
                    // throw, which ends the call through the catch.
                    nameMatchType = invoke.GetInput("namematchtype");
                    ClientProxy qbp = new ClientProxy();
                    //name search.
                    if (nameMatchType.Equals("EXACT"))
                    {
                        string name = invoke.GetInput("name");
                        // EXACT requires a name; an empty one fails before any session work.
                        if (StringUtil.IsNullOrEmpty(name))
                        {
                            throw new QbxmlException("Please enter the item's fullname to search for in QuickBooks.");
                        }

                        try
                        {
                            // The session is configured and the request logged before Import
                            // receives the name; MapOutput then writes the single result.
                            ConfigurePaymentSession(invoke, qbp);
                            LogRequest(invoke, qbp);
                            qbp.Import(name);
                            MapOutput(invoke, qbp);
                        }
                        catch (Exception e)
                        {
                            // A not-found error leaves no output instead of failing. Other errors
                            // are wrapped here, then caught by the outer handler and wrapped again
                            // after CloseSession.
                            if (!IsNotFoundError(e))
                            {
                                throw new QbxmlException(e);
                            }
                        }

                        // Returning here skips the OpenConnections registration, so an exact
                        // search cannot be resumed through rows@next. finally still runs but does
                        // nothing when no exception was stored.
                        return;
                    }

                    // The request is registered before configuration so that a later call with the
                    // same guid can retrieve this object and resume it.
                    QbRequestWriter.OpenConnections.Put(connectionGuid, sb);
                    ConfigureQuerySession(invoke, sb, connectionGuid);
                    sb.SetRequestType(18);

                    //Get the inputs.
                    string startDate = FormatRequestDate(invoke, invoke.GetInput("startdate"));
                    string endDate = FormatRequestDate(invoke, invoke.GetInput("enddate"));
                    // The modified-date inputs replace the startdate and enddate aliases when they
                    // are nonempty.
                    if (!StringUtil.IsNullOrEmpty(invoke.GetInput("startmodifieddate")))
                    {
                        startDate = FormatRequestDate(invoke, invoke.GetInput("startmodifieddate"));
                    }
                    if (!StringUtil.IsNullOrEmpty(invoke.GetInput("endmodifieddate")))
                    {
                        endDate = FormatRequestDate(invoke, invoke.GetInput("endmodifieddate"));
                    }
                    string includeRetElements = invoke.GetInput("includeretelements");
                    if (!StringUtil.IsNullOrEmpty(includeRetElements))
                    {
                        sb.AddOption("IncludeRetElements=" + includeRetElements);
                    }
                    // ConfigureQueryFilters receives the raw maxresults string alongside the
                    // dates.
                    ConfigureQueryFilters(invoke, sb, startDate, endDate, sMaxResults);
                    //Get the type of item to search for.
                    string type = invoke.GetInput("type").ToLower();
                    // The lowercased type picks one SetItemType code, so matching ignores case; a
                    // type not in this list makes no SetItemType call. A null type makes ToLower
                    // throw.
                    if (type.Equals("all"))
                        sb.SetItemType(0);
                    else if (type.Equals("discount"))
                        sb.SetItemType(5);
                    else if (type.Equals("group"))
                        sb.SetItemType(10);
                    else if (type.Equals("inventory"))
                        sb.SetItemType(2);
                    else if (type.Equals("inventoryassembly"))
                        sb.SetItemType(9);
                    else if (type.Equals("noninventory"))
                        sb.SetItemType(3);
                    else if (type.Equals("othercharge"))
                        sb.SetItemType(8);
                    else if (type.Equals("payment"))
                        sb.SetItemType(4);
                    else if (type.Equals("salestax"))
                        sb.SetItemType(6);
                    else if (type.Equals("salestaxgroup"))
                        sb.SetItemType(11);
                    else if (type.Equals("service"))
                        sb.SetItemType(1);
                    else if (type.Equals("subtotal"))
                        sb.SetItemType(7);

                    LogSearchRequest(invoke, sb);

                    if (pageSize > 0 && (maxResults <= 0 || maxResults > pageSize))
                    {
                        sb.SetPageSize(pageSize);
                    }

                    // The requests are built only after every filter and the page size are set;
                    // the loop reads only what this call produced.
                    sb.BuildRequests();

                    //handle results
                    for (int i = 0; i < sb.GetRequestCount(); i++)
                    {
                        // A positive cap stops the loop before the next proxy is created.
                        if (maxResults > 0 && count >= maxResults)
                            break;

                        // Each built request gets its own ClientProxy, whose entry count decides
                        // whether a lineitem row is written.
                        ClientProxy xmlp = new ClientProxy();

                        xmlp.Translate("EnforceMaxLength=False");
                        xmlp.SetEndpoint(sb.GetRequest(i));

                        // Cleanup the input buffer
                        invoke.SetCurrentInput(null);

                        // This is read as (lineitem and at least one entry) or entity, because &&
                        // binds tighter than ||. entity writes every item, and any other value
                        // writes none.
                        if (invoke.GetInput("outputitem").Equals("lineitem") &&
                            xmlp.GetEntryCount() > 0 ||
                            invoke.GetInput("outputitem").Equals("entity"))
                        {
                            count++;
                            // The row that reaches maxResults, or is written when nothing remains,
                            // gets an empty id; other rows get their running number. For
                            // maxresults 3, the ids are 1, 2 and an empty one.
                            if (maxResults != count && sb.GetRemainingCount() != 0)
                                MapOutputToRows(invoke, xmlp, "" + count);
                            else
                                MapOutputToRows(invoke, xmlp, "");
                        }
                        else
                        {
                            // Only lineitem output emits a rows@next token for a skipped item, and
                            // only while results remain; a skipped item under any other outputitem
                            // produces nothing.
                            if (sb.GetRemainingCount() > 0 && invoke.GetInput("outputitem").Equals("lineitem"))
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
                    // Retrieves the QueryRequest saved by the first call; the one constructed at
                    // the top of this call is replaced.
                    sb = (QueryRequest)QbRequestWriter.OpenConnections.Get(connectionGuid);

                    // pageSize is recomputed from this call's inputs. A continuation without
                    // pagesize, or with a version below 5, closes the saved session and writes
                    // nothing.
                    if (pageSize > 0 && sb.GetRemainingCount() > 0)
                    {
                        if (maxResults > 0 && count >= maxResults)
                        {
                            CloseSession(invoke, sb, connectionGuid);
                        }
                        else
                        {
                            nextNumber = invoke.GetInput("rows@next");
                            // rows@next must be an integer; otherwise int.Parse throws and the
                            // catch closes the session.
                            count = int.Parse(nextNumber);

                            sb.ResetIterator();

                            // SetResults continues numbering from count; with rows@next 25, the
                            // next row written is 26.
                            SetResults(invoke, sb, maxResults, count, connectionGuid);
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
                lastException = e;
            }
            finally
            {
                if (lastException != null)
                {
                    // CloseSession runs for every caught failure, including those from the
                    // exact-name path, which never registered this request.
                    CloseSession(invoke, sb, connectionGuid);
                    throw new QbxmlException(StringUtil.GetExceptionText(lastException));
                }
            }
        }

        /// <summary>
        /// This is the resumed form of the query loop. The output rules are identical, but count
        /// starts from rows@next, so numbering and the maxResults cap continue across calls, and
        /// the session closes on the same terms.
        /// </summary>
        private void SetResults(IDocumentModel invoke, QueryRequest sb, int maxResults, int count, string connectionGuid)
        {
            for (int i = 0; i < sb.GetRequestCount(); i++)
            {
                if (maxResults > 0 && count >= maxResults) break;

                ClientProxy xmlp = new ClientProxy();

                xmlp.Translate("EnforceMaxLength=False");
                xmlp.SetEndpoint(sb.GetRequest(i));

                // Cleanup the input buffer
                invoke.SetCurrentInput(null);

                if (invoke.GetInput("outputitem").Equals("lineitem") &&
                    xmlp.GetEntryCount() > 0 ||
                    invoke.GetInput("outputitem").Equals("entity"))
                {
                    count++;
                    if (maxResults != count && sb.GetRemainingCount() != 0)
                        MapOutputToRows(invoke, xmlp, "" + count);
                    else
                        MapOutputToRows(invoke, xmlp, "");
                }
                else
                {
                    if (sb.GetRemainingCount() > 0 && invoke.GetInput("outputitem").Equals("lineitem"))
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
            // Builds the XML descriptor: the shared namespace and connection inputs, each
            // supported input with its values or default, and the item output specification.
            TextBuilder info = new TextBuilder();
            info.AppendLine("<mirorel:info              desc='Searches Items in QuickBooks by name and/or type.'>");
            info.AppendLine(QbRequestWriter.NamespaceDeclaration);
            info.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            info.AppendLine("<input name='name'               desc='Full or partial item name.' />");
            info.AppendLine("<input name='type'               desc='Item type to search for.' required=true default='ALL'/>");
            info.AppendLine("<input name='activestatus'       desc='Whether or not the item is active in the company file.' values='ALL, ACTIVE, INACTIVE, NA' default='ACTIVE' />");
            info.AppendLine("<input name='isactive'            desc='Alternative method of specifying the active status. Insert true, t, 1, false, f, or 0.'/>");
            info.AppendLine("<input name='startdate'          desc='An alias for startmodifieddate. This input is deprecated and will be removed in the next version.'/>");
            info.AppendLine("<input name='enddate'            desc='An alias for endmodifieddate. This input is deprecated and will be removed in the next version.'/>");
            info.AppendLine("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
            info.AppendLine("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");
            info.AppendLine("<input name='maxresults'         desc='The maximum number of results to return.' />");
            info.AppendLine("<input name='namematchtype'      desc='Type of match to perform on name.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
            info.AppendLine("<input name='pagesize'           desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
            info.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,lineitem'/>");
            info.AppendLine("<input name='includeretelements' desc='Elements to include in the response.' />");
            info.AppendLine("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
            info.AppendLine("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            info.AppendLine(ItemRequestMapper.OutputSpecification);
            info.AppendLine("</mirorel:info>");
            string result = info.ToString();
            return result;
        }

        public ItemSearch()
        {
        }
    }
}
