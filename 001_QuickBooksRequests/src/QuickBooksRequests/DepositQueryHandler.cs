    using System;
    using System.Data.OleDb;

    namespace QuickBooksRequests
    {

        /* - - - - - - - - - - - - - - - - - - - - - - */
        /// <summary> Class for the DepositSearch Command </summary>
        internal class DepositQueryHandler : DepositRequestBase, ISessionContext
        {
            #region ISessionContext Members

            //-------------------------------------------------
            // Attach()
            //-------------------------------------------------
            /// <summary> Build a DepositSearchRq (the Rq portion) </summary>
            /// <param name="rq"> The request. </param>
            /// <exception cref="QbxmlException"> if the search could not be completed. </exception>
            public void Attach(IDocumentModel rq)
            {
                int numActuallyRetrieved = 0;
                string pageiteratorToken = rq.Yh("rows@next");  // A token from the InputParams collection. Used with query operations to facilitate multiple page results. Not required, defaults to null.
                string connectionGuid = rq.Yh("connectionguid");  // A guid to identify a specific connection (used in conjunction with Next to retrieve multiple results sets).
                Exception dataSourceException = null;

                // Build the request.
                QueryRequest hnd = new QueryRequest();
                string includeRetElements = rq.Yh("includeretelements");

                FieldSet<string> includeRetElementList = new FieldSet<string>();
                QbRequestWriter.SplitIntoList(includeRetElements, includeRetElementList);

                try
                {
                    // Handle logic for how we determine the number of results to return, based on inputs and versioning.
                    int maxResults = 0;
                    int pageSize = 0;
                    string qbXMLVersion = rq.Yh("qbxmlversion");
                    string maxResultsStr = rq.Yh("maxresults");
                    string pageSizeStr = rq.Yh("pagesize");

                    if (!StringUtil.wG(pageSizeStr))
                    {
                        try
                        {
                            pageSize = (int)BoolParser.Q(pageSizeStr);
                        }
                        catch (Exception)
                        {
                            throw new QbxmlException("A non-integral value was specified for PageSize, which must be an integer.");
                        }
                    }


                    double qbxVersion = this.ParseAmountOrNegative(qbXMLVersion);

                    // If we are running an older QBXML version (below 5.0), then set PageSize to zero.
                    if (qbxVersion < 5.0)
                    {
                        pageSize = 0;
                    }

                    // Whether or not we have enough info to start running the query.
                    if (pageSize > 0)
                    {
                        if (!StringUtil.wG(maxResultsStr))
                        {
                            maxResults = (int)BoolParser.Q(maxResultsStr);
                        }

                        // If MaxResults does not fit within PageSize, PageSize is sent as it is.
                        if (maxResults <= 0 || maxResults > pageSize)
                        {
                            hnd.F(pageSize);
                        }
                    }


                    // Check if we should use a previous data set (or if we should get a fresh data set).
                    bool getFreshDataset = true;
                    if ((!StringUtil.wG(pageiteratorToken)) && (!StringUtil.wG(connectionGuid)) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
                    {
                        getFreshDataset = false;
                    }
                    else
                    {
                        if (!StringUtil.wG(pageiteratorToken))
                        {
                            // If the connectionGuid was empty OR the connection was not empty but not cached...
                            throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
                        }
                        else if (!StringUtil.wG(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
                        {
                            // If the connection guid is already cached but no page token was given.
                            throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");
                        }
                    }

                    // Check the data source for the (cached) data, or hit the data source anew
                    if (getFreshDataset)
                    {
                        // Save the connection guid for future use
                        QbRequestWriter.OpenConnections.l(connectionGuid, hnd);

                        // Build out the specific elements of the request
                        this.ConfigureQuerySession(rq, hnd, connectionGuid);
                        hnd.e(20);

                        // Parse relevant Input Parameters 
                        string refNumber = rq.Yh("referencenumber");
                        string entity = rq.Yh("entity");
                        string entityId = rq.Yh("entityid");
                        string depositToAccount = rq.Yh("deposittoaccount");
                        string depositToAccountId = rq.Yh("deposittoaccountid");
                        string startDate = FormatIsoDate(rq.Yh("startdate"));
                        string endDate = FormatIsoDate(rq.Yh("enddate"));
                        if (!StringUtil.wG(rq.Yh("starttxndate")))
                        {
                            startDate = FormatIsoDate(rq.Yh("starttxndate"));
                        }
                        if (!StringUtil.wG(rq.Yh("endtxndate")))
                        {
                            endDate = FormatIsoDate(rq.Yh("endtxndate"));
                        }
                        string startModifiedDate = FormatRequestDate(rq, rq.Yh("startmodifieddate"));
                        string endModifiedDate = FormatRequestDate(rq, rq.Yh("endmodifieddate"));

                        // If we have a included ret elements, add "IncludeRetElements=XXXX" to the filter.
                        if (!StringUtil.wG(includeRetElements))
                        {
                            hnd.dF("IncludeRetElements=" + includeRetElements);
                        }

                        this.ApplyQueryFilters(rq, hnd, refNumber, entity, entityId, depositToAccount, depositToAccountId, startDate, endDate, startModifiedDate, endModifiedDate, maxResultsStr);
                        hnd.W(false);

                        LogSearchRequest(rq, hnd);
                        // If we have a page size, we should send it to QuickBooks.
                        if (pageSize > 0)
                        {
                            // Send the page size if MaxResults does not fit within it.
                            if (maxResults <= 0 || maxResults > pageSize)
                            {
                                hnd.F(pageSize);
                            }
                        }
                        hnd.a();

                        // Because we are building N results at a time, we need to keep track of how many actually were written out to the live request.

                        // For each output item we need to write, build the response
                        for (int i = 0; i < hnd.I(); i++)
                        {
                            if (maxResults > 0 && numActuallyRetrieved >= maxResults)
                                break;
                            // Handle transaction output type. Write a <transaction> tag for each item
                            RecordListProxy f = new RecordListProxy();
                            f.Query("EnforceMaxLength=False");
                            f.SetPath(hnd.N(i));
                            rq.Yr(null);
                            numActuallyRetrieved++;

                            if (maxResults != numActuallyRetrieved && hnd.S() != 0)
                            {
                                this.WriteResponseBody(rq, f, numActuallyRetrieved + "", includeRetElementList);
                            }
                            else
                            {
                                this.WriteResponseBody(rq, f, "", includeRetElementList);
                            }
                        }

                        // If we are out of deposits to handle, remove it from the list.
                        if (((maxResults == numActuallyRetrieved) && (maxResults != 0)) || hnd.S() == 0)
                        {
                            F(rq, hnd, connectionGuid);
                        }
                    }
                    else // Use a dataset already retrieved.
                    {
                        // Update the hnd to the latest instance in the cache.
                        hnd = (QueryRequest)QbRequestWriter.OpenConnections.a(connectionGuid);

                        // If we have (a) a non-zero page size, (b) no pages left to get and (c) deposits left to parse out...
                        if (pageSize > 0 && hnd.S() > 0)
                        {
                            // If we are out of deposits to handle, remove it and stop.
                            if ((maxResults == numActuallyRetrieved) && (maxResults != 0))
                            {
                                F(rq, hnd, connectionGuid);
                            }
                            else
                            {
                                // There are more deposits to be processed. Change the value of the RowsNext element first.
                                string rowsReturnedNext = rq.Yh("rows@next");
                                numActuallyRetrieved = Int32.Parse(rowsReturnedNext);
                                hnd.c();

                                // For each transaction output type, any output items we need to write, build the response
                                for (int i = 0; i < hnd.I(); i++)
                                {
                                    // If we have reached our max results, exit this loop.
                                    if ((maxResults > 0) && (numActuallyRetrieved >= maxResults))
                                    {
                                        break;
                                    }

                                    // Handle transaction output type. Write a <transaction> tag for each item
                                    RecordListProxy f = new RecordListProxy();
                                    f.Query("EnforceMaxLength=False");
                                    f.SetPath(hnd.N(i));
                                    rq.Yr(null);
                                    numActuallyRetrieved++;

                                    if (maxResults != numActuallyRetrieved && hnd.S() != 0)
                                    {
                                        this.WriteResponseBody(rq, f, numActuallyRetrieved + "", includeRetElementList);
                                    }
                                    else
                                    {
                                        this.WriteResponseBody(rq, f, "", includeRetElementList);
                                    }
                                }

                                // If we are out of deposits to handle, remove it.
                                if (((maxResults == numActuallyRetrieved) && (maxResults != 0)) || hnd.S() == 0)
                                {
                                    F(rq, hnd, connectionGuid);
                                }
                            }
                        }
                        else
                        {
                            // Remove the handler from future use.
                            F(rq, hnd, connectionGuid);
                        }
                    }

                    // If we've reached here, the transaction was successful.
                }
                catch (Exception ex)
                {
                    dataSourceException = ex;
                }
                finally
                {
                    if (dataSourceException != null)
                    {
                        // Remove the query processor from the cache.
                        F(rq, hnd, connectionGuid);
                        throw new QbxmlException(StringUtil.my(dataSourceException));
                    }
                }
            }

            //-------------------------------------------------
            // GetSessionId()
            //-------------------------------------------------
            /// <summary> retrieves a description of this object </summary>
            /// <returns> a description string </returns>
            public string GetSessionId()
            {
                TextBuilder ret = new TextBuilder();
                ret.PL("<mirorel:info                        desc='Searches Deposits in QuickBooks by ref number, transaction dates, and/or customer name. Not supported when using QuickBooks Online Edition.'>");
                ret.PL(QbRequestWriter.NamespaceDeclaration);
                ret.PL(QbRequestWriter.ConnectionInputSpecs);
                ret.PL("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
                ret.PL("<input name='referencenumber'    desc='The Deposits reference number.' />");
                ret.PL("<input name='entity'             desc='An entity associated with the deposit.'/>");
                ret.PL("<input name='entityid'           desc='An entity associated with the deposit.'/>");
                ret.PL("<input name='deposittoaccount'            desc='Account to deposit funds to.' /> ");
                ret.PL("<input name='deposittoaccountid'          desc='Account to deposit funds to.' /> ");
                ret.PL("<input name='startdate'          desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
                ret.PL("<input name='enddate'            desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
                ret.PL("<input name='starttxndate'       desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");
                ret.PL("<input name='endtxndate'         desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
                ret.PL("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
                ret.PL("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");
                ret.PL("<input name='maxresults'         desc='Maximum number of results to be returned from this search.'/>");
                ret.PL("<input name='includelineitems'   desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
                ret.PL("<input name='pagesize'           desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
                ret.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
                ret.PL("<input name='includeretelements' desc='Elements to include in the response.' />");
                ret.PL("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
                ret.PL("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
                ret.PL(DepositRequestBase.OutputFields);
                ret.PL(DepositRequestBase.LineItemOutputFields);
                ret.PL("</mirorel:info>");
                string str = ret.ToString();
                return str;
            }

            #endregion ISessionContext Members
        }
    }
