    using System;
    using System.Data.OleDb;
    using System.Linq;

    namespace QuickBooksRequests
    {

        /* - - - - - - - - - - - - - - - - - - - - - - */
        /// <summary> Class for the EntitySearch_v15 Command </summary>
        internal class EntityQueryHandler : ReportEntryWriter, ISessionContext
        {
            /// <summary>
            /// A MaxResults of zero or less means no cap. The count spans pages, because paged
            /// requests restore it from rows@next.
            /// </summary>
            internal int MaxResults;

            #region ISessionContext Members

            //-------------------------------------------------
            // Attach()
            //-------------------------------------------------
            /// <summary> Build a EntitySearchRq (the Rq portion) </summary>
            /// <param name="rq"> The request. </param>
            /// <exception cref="QbxmlException"> if the search could not be completed. </exception>
            public void Attach(IDocumentModel rq)
            {
                string pageiteratorToken = rq.Yh("rows@next");  // A token from the InputParams collection. Used with query operations to facilitate multiple page results. Not required, defaults to null.
                string connectionGuid = rq.Yh("connectionguid");  // A guid to identify a specific connection (used in conjunction with Next to retrieve multiple results sets).
                Exception dataSourceException = null;

                // Build the request.
                QueryRequest hnd = new QueryRequest();

                int numResults = 0;
                try
                {
                    // Get our page size for retrieval
                    string pageSizeStr = rq.Yh("pagesize");
                    int pageSize = 0;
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

                    double qbxVersion = this.ParseAmountOrNegative(rq.Yh("qbxmlversion"));

                    // If we are running an older QBXML version (below 5.0), then set PageSize to zero.
                    if (qbxVersion < 5.0)
                    {
                        // For any qbxmlversion below 5.0, such as 4.1, pagesize is ignored and
                        // results come back in one query, matching the pagesize input spec.
                        pageSize = 0;
                    }

                    // Whether or not we have enough info to start running the query.
                    if (pageSize > 0 && hnd.p())
                    {
                        // If MaxResults does not fit within PageSize, PageSize is sent as it is.
                        if (this.MaxResults <= 0 || this.MaxResults > pageSize)
                        {
                            // This is reached only when pageSize > 0 and hnd.p() holds. With
                            // MaxResults 5 and pagesize 10, nothing is passed and the loop stops
                            // at 5. With MaxResults 0 or 20 and pagesize 10, 10 is passed.
                            hnd.F(pageSize);
                        }
                    }

                    // Check for a MetaData value.
                    if (rq.Yh("metadata") != null)
                    {
                        hnd.Q(rq.Yh("metadata"));
                    }

                    // Check if we should use a previous data set (or if we should get a fresh data set).
                    bool getFreshDataset = true;
                    if ((!StringUtil.wG(pageiteratorToken)) && (!StringUtil.wG(connectionGuid)) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid))
                    {
                        // Only a request carrying both rows@next and a connectionguid already in
                        // OpenConnections reuses the cached query. That request must repeat
                        // pagesize, with a qbxmlversion of 5.0 or above. Otherwise pageSize is 0
                        // in the cached branch and the query is closed without writing rows.
                        getFreshDataset = false;
                    }
                    else
                    {
                        // A connectionguid that is not yet cached and comes with no token falls
                        // through to a fresh query.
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

                        // Handle LineItems and ActiveStatus input (QBFC properties) values.
                        if (!StringUtil.wG(rq.Yh("includelineitems")))
                        {
                            // Any non-empty value other than "false", in any case, turns line
                            // items on.
                            if (rq.Yh("includelineitems").ToLower().Equals("false"))
                            {
                                hnd.y(false);
                            }
                            else
                            {
                                hnd.y(true);
                            }
                        }

                        string activeStatus = rq.Yh("activestatus");
                        // Matching is case-sensitive. Values other than ALL, ACTIVE or INACTIVE,
                        // such as NA or "active", make no sW call at all.
                        if (StringUtil.wG(activeStatus))
                        {
                            // If no ActiveStatus is set, we probably manually set IncludeRetElements, but still want to allow active/inactive queries
                            hnd.sW(0);
                        }
                        else if (activeStatus.Equals("ALL"))
                        {
                            hnd.sW(3);
                        }
                        else if (activeStatus.Equals("ACTIVE"))
                        {
                            hnd.sW(1);
                        }
                        else if (activeStatus.Equals("INACTIVE"))
                        {
                            hnd.sW(2);
                        }

                        // Handle an alternative method of specifying active status (true, t, 1, false, f, or 0).
                        if (!StringUtil.wG(rq.Yh("isactive")))
                        {
                            // isactive is applied after activestatus, so a recognised value
                            // overrides it. Any other value leaves the activestatus setting in
                            // place.
                            string isActive = rq.Yh("isactive").ToLower();
                            if (isActive.Equals("true") || isActive.Equals("t") || isActive.Equals("1"))
                            {
                                hnd.sW(1);
                            }
                            else if (isActive.Equals("false") || isActive.Equals("f") || isActive.Equals("0"))
                            {
                                hnd.sW(2);
                            }
                        }


                        // Handle RefNumber and RefNumberMatchType input (QBFC properties) values.
                        string refNumber = rq.Yh("referencenumber");
                        if (!StringUtil.wG(refNumber))
                        {
                            string refNumberMatchType = rq.Yh("referencenumbermatchtype");
                            if (!StringUtil.wG(refNumberMatchType))
                            {
                                // Only the match type is uppercased; referencenumber keeps its
                                // case. When referencenumbermatchtype is empty, referencenumber
                                // adds no filter.
                                refNumberMatchType = refNumberMatchType.ToUpper();
                                if (refNumberMatchType.Equals("EXACT"))
                                {
                                    hnd.AddEntryColor(refNumber);
                                }
                                else if (refNumberMatchType.Equals("STARTSWITH"))
                                {
                                    hnd.AddEntryGroup(refNumber);
                                }
                                else if (refNumberMatchType.Equals("ENDSWITH"))
                                {
                                    hnd.AddEntryFormat(refNumber);
                                }
                                else if (refNumberMatchType.Equals("CONTAINS"))
                                {
                                    hnd.AddEntryStyle(refNumber);
                                }
                                else if (refNumberMatchType.Equals("RANGE"))
                                {
                                    try
                                    {
                                        // RANGE needs exactly one colon. "501:505" sets 501 and
                                        // 505, while "5:" sets 5 and an empty upper bound. Values
                                        // such as "501" or "1:2:3" add no range and raise no
                                        // error.
                                        string[] bounds = refNumber.Split(new char[] { ':' });
                                        if (bounds.Length == 2)
                                        {
                                            hnd.AddEntryAlias(bounds[0]);
                                            hnd.AddEntryTooltip(bounds[1]);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        throw new QbxmlException("A matchtype of RANGE was specified, but an invalid range was specified in referencenumber: " + refNumber);
                                    }
                                }
                                else
                                {
                                    throw new QbxmlException("An unknown matchtype was specified: " + refNumberMatchType);
                                }
                            }
                        }

                        string queryType = rq.Yh("querytype");
                        if (!StringUtil.wG(queryType))
                        {
                            int querytypei = FormatIsoDate(queryType);
                            hnd.e(querytypei);
                            // A querytype converting to 100 also sets the transaction
                            // modified-date filter name, except when objectname is BuildAssembly.
                            if (querytypei == 100 && !rq.Yh("objectname").Equals("BuildAssembly"))
                            {
                                hnd.dF("ModifiedDateRangeFilterName=TransactionModifiedDateRangeFilter");
                            }
                        }

                        // The cast sends these calls to QbRequestWriter's FormatIsoDate, which
                        // yields a string. The unqualified FormatIsoDate used for querytype yields
                        // an int.
                        string endModifiedDate = ((QbRequestWriter)this).FormatIsoDate(rq.Yh("endmodifieddate"));
                        string startModifiedDate = ((QbRequestWriter)this).FormatIsoDate(rq.Yh("startmodifieddate"));
                        string startTxnDate = ((QbRequestWriter)this).FormatIsoDate(rq.Yh("starttxndate"));
                        string endTxnDate = ((QbRequestWriter)this).FormatIsoDate(rq.Yh("endtxndate"));
                        string maxTotalBalance = rq.Yh("maxtotalbalance");
                        string minTotalBalance = rq.Yh("mintotalbalance");
                        string specialquerytype = rq.Yh("specialquerytype");
                        if (!StringUtil.kh(specialquerytype, "ItemSites"))  //cascaded calls doesn't support these filters.
                        {
                            // Handle modified dates, transaction dates and balances.

                            if (!StringUtil.wG(startModifiedDate))
                            {
                                hnd.se(startModifiedDate);
                            }

                            if (!StringUtil.wG(endModifiedDate))
                            {
                                hnd.sQ(endModifiedDate);
                            }

                            if (!StringUtil.wG(startTxnDate))
                            {
                                hnd.AddEntryFlag(startTxnDate);
                            }

                            if (!StringUtil.wG(endTxnDate))
                            {
                                hnd.AddEntryBadge(endTxnDate);
                            }

                            if (!StringUtil.wG(maxTotalBalance))
                            {
                                hnd.dC(maxTotalBalance);
                            }

                            if (!StringUtil.wG(minTotalBalance))
                            {
                                hnd.@do(minTotalBalance);
                            }
                        }

                        // Handle name filter options.
                        ApplyNameFilter(rq, hnd);

                        if (!StringUtil.wG(specialquerytype))
                        {
                            hnd.SetDefaultKey(specialquerytype);
                        }

                        // Handle special query types.
                        string specialQueryTypeLower = rq.Yh("specialquerytype");
                        // The lower-cased copy makes the comparisons below case-insensitive, while
                        // SetDefaultKey receives specialquerytype as entered.
                        if (!StringUtil.wG(specialQueryTypeLower))
                        {
                            specialQueryTypeLower = specialQueryTypeLower.ToLower();
                            if (specialQueryTypeLower.Equals("account")
                              || specialQueryTypeLower.Equals("accounttaxlineinfo")
                              || specialQueryTypeLower.Equals("billtopay")
                              || specialQueryTypeLower.Equals("billingrate")
                              || specialQueryTypeLower.Equals("class")
                              || specialQueryTypeLower.Equals("companyactivity")
                              || specialQueryTypeLower.Equals("company")
                              || specialQueryTypeLower.Equals("currency")
                              || specialQueryTypeLower.Equals("customermsg")
                              || specialQueryTypeLower.Equals("customertype")
                              || specialQueryTypeLower.Equals("dataeventrecoveryinfo")
                              || specialQueryTypeLower.Equals("dataextdef")
                              || specialQueryTypeLower.Equals("datedriventerms")
                              || specialQueryTypeLower.Equals("employee")
                              || specialQueryTypeLower.Equals("form1099categoryaccountmapping")
                              || specialQueryTypeLower.Equals("host")
                              || specialQueryTypeLower.Equals("inventorysite")
                              || specialQueryTypeLower.Equals("itemassembliescanbuild")
                              || specialQueryTypeLower.Equals("listdeleted")
                              || specialQueryTypeLower.Equals("othername")
                              || specialQueryTypeLower.Equals("paymentmethod")
                              || specialQueryTypeLower.Equals("payrollitemnonwage")
                              || specialQueryTypeLower.Equals("payrollitemwage")
                              || specialQueryTypeLower.Equals("preferences")
                              || specialQueryTypeLower.Equals("pricelevel")
                              || specialQueryTypeLower.Equals("receivepaymenttodeposit")
                              || specialQueryTypeLower.Equals("salesrep")
                              || specialQueryTypeLower.Equals("salestaxcode")
                              || specialQueryTypeLower.Equals("salestaxpayable")
                              || specialQueryTypeLower.Equals("shipmethod")
                              || specialQueryTypeLower.Equals("standardterms")
                              || specialQueryTypeLower.Equals("template")
                              || specialQueryTypeLower.Equals("terms")
                              || specialQueryTypeLower.Equals("todo")
                              || specialQueryTypeLower.Equals("txndeleted")
                              || specialQueryTypeLower.Equals("unitofmeasureset")
                              || specialQueryTypeLower.Equals("vehicle")
                              || specialQueryTypeLower.Equals("vendortype")
                              || specialQueryTypeLower.Equals("workerscompcode"))
                            {
                                // These calls come after the page-size step, so for these types
                                // hnd.F is last called with 0 whatever pagesize was.
                                hnd.SetFlagC(false);
                                hnd.F(0);
                            }

                            // If we have a include ret elments, add "IncludeRetElements=XXXX" to the filter.
                            string includeRetElements = rq.Yh("includeretelements");
                            // IncludeRetElements is sent only when specialquerytype is set, since
                            // this check sits inside that branch.
                            if (!StringUtil.wG(includeRetElements))
                            {
                                hnd.dF("IncludeRetElements=" + includeRetElements);
                            }

                            if (specialQueryTypeLower.Equals("buildassembly"))
                            {
                                // hnd.y(false) replaces the includelineitems setting made earlier.
                                // For buildassembly that input maps to IncludeComponentLineItems
                                // instead, and values other than true or false add nothing.
                                hnd.y(false);
                                // Handle IncludeComponentLineItems, which is a special case we have to handle for BuildAssemblies.
                                if (!StringUtil.wG(rq.Yh("includelineitems")))
                                {
                                    if (rq.Yh("includelineitems").ToLower().Equals("false"))
                                    {
                                        hnd.dF("IncludeComponentLineItems=False");
                                    }
                                    else if (rq.Yh("includelineitems").ToLower().Equals("true"))
                                    {
                                        hnd.dF("IncludeComponentLineItems=True");
                                    }
                                }
                            }

                            if (specialQueryTypeLower.Equals("transfer"))
                            {
                                hnd.y(false);
                            }
                            if (specialQueryTypeLower.Equals("template") || specialQueryTypeLower.Equals("preferences") || specialQueryTypeLower.Equals("host"))
                            {
                                // This runs after activestatus and isactive are applied, so for
                                // these three types both inputs are overridden with sW(0).
                                hnd.sW(0);
                            }
                            if (specialQueryTypeLower.Equals("listdeleted") || specialQueryTypeLower.Equals("txndeleted"))
                            {
                                // DelType is appended as given, so a missing value still adds
                                // "DeletionType=".
                                hnd.dF("DeletionType=" + rq.Yh("DelType"));
                            }
                        }

                        LogSearchRequest(rq, hnd);
                        this.OpenQueryConnection(rq, hnd);
                        hnd.a();

                        string qd = "";
                        // For each output item we need to write, build the response
                        for (int i = 0; i < hnd.I(); i++)
                        {
                            // If we have reached our max results, exit this loop.
                            if ((this.MaxResults > 0) && (numResults >= this.MaxResults))
                            {
                                break;
                            }

                            // Check to see whether or not there are more items to return.
                            if (hnd.S() > 0)
                            {
                                // Each entry carries the running count from before it is
                                // incremented, so the tenth entry written carries "9". The caller
                                // sends that value back as rows@next, and the cached-page branch
                                // resumes counting from it. qd is reassigned only while hnd.S() is
                                // positive, so once set it keeps its last value.
                                qd = "" + numResults;
                            }

                            rq.Yr(null);

                            this.WriteEntryWithNext(rq, hnd.N(i), qd);
                            numResults++;
                        }

                        // Check to see if we've reached the maximum amount of results possible with this iterator.
                        if (((this.MaxResults == numResults) && (this.MaxResults != 0)) || hnd.S() == 0)
                        {
                            // The query stays cached for the next page unless exactly MaxResults
                            // rows have been written or hnd.S() is zero. Either case calls F with
                            // this guid.
                            F(rq, hnd, connectionGuid);
                        }
                    }
                    else // Use a dataset already retrieved.
                    {
                        // Update the hnd to the latest instance in the cache.
                        hnd = (QueryRequest)QbRequestWriter.OpenConnections.a(connectionGuid);

                        // Check to see we are intending only to return one page query at a time, and if there are any items left in the query results.
                        if (pageSize > 0 && hnd.S() > 0)
                        {
                            // Check to see if we've reached the maximum amount of results possible with this iterator.
                            // This can only happen if the MaxResults is set for the entire query (and not just the pageSize).
                            if ((this.MaxResults == numResults) && (this.MaxResults != 0))
                            {
                                F(rq, hnd, connectionGuid);
                            }
                            else
                            {
                                // There are more entries to be processed. Change the value of the RowsNext element first.
                                string qd = "";
                                // numResults restarts from the rows@next token, so MaxResults caps
                                // the total across all pages, not each page. A non-numeric token
                                // throws here and lands in the outer catch, which calls F for this
                                // guid before rethrowing.
                                numResults = Int32.Parse(pageiteratorToken);
                                hnd.c();

                                // For each output item we need to write, build the response
                                for (int i = 0; i < hnd.I(); i++)
                                {
                                    // If we have reached our max results, exit this loop.
                                    if ((this.MaxResults > 0) && (numResults >= this.MaxResults))
                                    {
                                        break;
                                    }

                                    // Check to see whether or not there are more items to return. 
                                    if (hnd.S() > 0)
                                    {
                                        qd = "" + numResults;
                                    }

                                    rq.Yr(null);

                                    this.WriteEntryWithNext(rq, hnd.N(i), qd);
                                    numResults++;
                                }

                                // Check to see if we've reached the maximum amount of results possible with this iterator.
                                // This can only happen if the MaxResults is set for the entire query (and not just the pageSize).
                                if (((this.MaxResults == numResults) && (this.MaxResults != 0)) || hnd.S() == 0)
                                {
                                    // Remove the query processor from the cache.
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
                    // Any exception is held here, including the input errors raised above. The
                    // finally block can then call F for this guid before rethrowing it as a
                    // QbxmlException. After a successful run the finally block does nothing.
                    dataSourceException = ex;
                }
                finally
                {
                    // If an exception was thrown, finish cleaning up.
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
                ret.PL("<mirorel:info                   desc='Searches Entities in QuickBooks.'>");
                ret.PL(QbRequestWriter.NamespaceDeclaration);
                ret.PL(QbRequestWriter.ConnectionInputSpecs);
                ret.PL("<input name='querytype'              desc='The type of search to perform.' value='DataExtDef,Vendor,Employee,Bill,Invoice,CreditMemo,VendorCredit,SalesReceipt,PurchaseOrder,CCCredit,CCCharge,Customer,Estimate,SalesOrder,TimeTracking,ReceivePayment,JournalEntry,Item,Account,Deposit,InventoryAdjustment,PriceLevel,Class,CustomerType,JobType,PaymentMethod,PayrollItemWage,SalesTaxCode,ShipMethod,SalesRep,VendorType,BillToPay,ItemAssembliesCanBuild,ListDeleted,Preferences,ReceivePaymentToDeposit,SalesTaxPaymentCheck,TxnDeleted,ItemReceipt,BillPaymentCheck,BillPaymentCharge,StatementCharge,VehicleMileage,OtherTransaction,OtherList' />");
                ret.PL("<input name='maxresults'             desc='Maximum number of results to be returned from this search.'/>");
                ret.PL("<input name='endmodifieddate'        desc='Latest modified date to search for. Limits the search to records modified on or before this date.  When setting the value of a date property, the formats MM-DD-YY, MM-DD-YYYY, MM/DD/YY, and MM/DD/YYYY are also acceptable. Dates in these formats will be automatically parsed and stored in YYYY-MM-DD format.'/>");
                ret.PL("<input name='startmodifieddate'      desc='Earliest modified date to search for. Limits the search to records modified on or after this date. When setting the value of a date property, the formats MM-DD-YY, MM-DD-YYYY, MM/DD/YY, and MM/DD/YYYY are also acceptable. Dates in these formats will be automatically parsed and stored in YYYY-MM-DD format.'/>");
                ret.PL("<input name='starttxndate'           desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");
                ret.PL("<input name='endtxndate'             desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
                ret.PL("<input name='name'                   desc='Name to search for. Use in conjunction with MatchType for more granular control over the entries returned.'/>");
                ret.PL("<input name='namematch'               desc='The type of match to use for this entity.' value='EXACT,CONTAINS,ENDSWITH,RANGEEND,RANGESTART,STARTSWITH'/>");
                ret.PL("<input name='maxtotalbalance'        desc='A maximum balance which returned records should have. Limits the search to records with balances less than or equal to TotalBalanceMaximum. The amount should be formatted as a string in dollars.'/>");
                ret.PL("<input name='mintotalbalance'        desc='A minimum balance which returned records should have. Limits the search to records with balances greater than or equal to TotalBalanceMinimum.'/>");
                ret.PL("<input name='specialquerytype'        desc='The special query type; for example ItemService. When performing a special query the QueryType property should be set to qtOtherTransactionSearch or qtOtherListSearch, as appropriate.'/>");
                ret.PL("<input name='activestatus'           desc='Whether or not the entity is active in the company file.' values='ALL, ACTIVE, INACTIVE, NA' default='ACTIVE' />");
                ret.PL("<input name='isactive'            desc='Alternative method of specifying the active status. Insert true, t, 1, false, f, or 0.'/>");
                ret.PL("<input name='pagesize'               desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
                ret.PL("<input name='includelineitems'       desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
                ret.PL("<input name=referencenumber           desc='The number for transaction (e.g.: Invoice #, PO #, etc.). Case sensitive. Use a colon (ex: 501:505) to input the referencenumber as a range.'/>");
                ret.PL("<input name=referencenumbermatchtype           desc='The type of match to perform with referencenumber. If setting RANGE, referencenumber should be in the form (from:to), and either value may be omitted for an open ended range (e.g. 5:).' values='EXACT,STARTSWITH,ENDSWITH,CONTAINS,RANGE' default='EXACT' />");
                ret.PL("<input name='includeretelements'     desc='Elements to include in the response.' />");
                ret.PL("<output name='xmlentry'              desc='A entry in the result collection encoded in XML from QuickBooks.'/>");
                ret.PL("<output name='qb:*'                  desc='Output varies based upon the type of entity queried.'/>");
                ret.PL("</mirorel:info>");
                string str = ret.ToString();
                return str;
            }

            #endregion ISessionContext Members
        }
    }
