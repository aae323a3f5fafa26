    /*
     * Runs an employee search in one of two ways, picked by the namematchtype input. "EXACT" does
     * a single name lookup through a ProfileProxy. Any other value builds a QueryRequest from the
     * modified-date bounds, maxresults and includeretelements, then wraps each returned row in a
     * new ProfileProxy and writes it through ProcessResponseItems. GetSessionId returns a fixed
     * XML block that describes the accepted inputs and outputs.
     */
    using System;
    using System.Data.OleDb;

    namespace QuickBooksRequests
    {
        /* - - - - - - - - - - - - - - - - - - - - - - */
        /// <summary> Class for the EmployeeSearch Command </summary>
        internal class EmployeeQueryHandler : EmployeeQbxmlHandler, ISessionContext
        {
            #region ISessionContext Members

            //-------------------------------------------------
            // Attach()
            //-------------------------------------------------
            /// <summary> Build a EmployeeSearchRq (the Rq portion) </summary>
            /// <param name="rq"> The request. </param>
            /// <exception cref="QbxmlException"> if the name was missing or the search could not be completed. </exception>
            public void Attach(IDocumentModel rq)
            {
                // Build the request.
                ProfileProxy feg = new ProfileProxy();

                // Check to see if we are going to perform a full, live search, or not.
                string nameMatchType = rq.Yh("namematchtype");
                // The includeretelements value is split into a list once, here, and both branches
                // pass that list to ProcessResponseItems.
                string includeRetElements = rq.Yh("includeretelements");
                FieldSet<string> includeRetElementList = new FieldSet<string>();
                QbRequestWriter.SplitIntoList(includeRetElements, includeRetElementList);

                QueryRequest hnd;
                string id, sdk, maxs;
                int ms, rt;

                // string.Equals is ordinal and case-sensitive, so only the exact text "EXACT"
                // takes the single-lookup branch; "exact" or an empty value goes to the filtered
                // query.
                if (nameMatchType.Equals("EXACT"))
                {
                    string fn = rq.Yh("name");
                    // An empty name is rejected before any session is configured, so nothing is
                    // logged or sent for it.
                    if (StringUtil.wG(fn))
                    {
                        throw new QbxmlException("Please enter the vendor's fullname to search for in QuickBooks.");
                    }
                    try
                    {
                        // The session is configured and the request logged before feg.Apply(fn)
                        // runs; responses are processed only after Apply returns.
                        this.ConfigureEstimateSession(rq, feg);
                        LogRequest(rq, feg);
                        feg.Apply(fn);
                        this.ProcessResponseItems(rq, feg, includeRetElementList);
                    }
                    catch (Exception ex)
                    {
                        // Errors that IsNotFoundError accepts are swallowed, so an exact search
                        // for a missing employee produces no output instead of an exception. Any
                        // other error is rethrown wrapped in QbxmlException.
                        if (!this.IsNotFoundError(ex))
                        {
                            throw new QbxmlException(ex);
                        }
                    }
                }
                else
                {
                    hnd = new QueryRequest();
                    hnd.e(2);

                    id = FormatRequestDate(rq, rq.Yh("startdate"));
                    sdk = FormatRequestDate(rq, rq.Yh("enddate"));
                    // startmodifieddate and endmodifieddate replace the startdate and enddate
                    // values when they are non-empty. For example, startdate=2020-01-01 with
                    // startmodifieddate=2021-05-01 leaves id formatted from 2021-05-01.
                    if (!StringUtil.wG(rq.Yh("startmodifieddate")))
                    {
                        id = FormatRequestDate(rq, rq.Yh("startmodifieddate"));
                    }
                    if (!StringUtil.wG(rq.Yh("endmodifieddate")))
                    {
                        sdk = FormatRequestDate(rq, rq.Yh("endmodifieddate"));
                    }
                    maxs = rq.Yh("maxresults");

                    // Only this branch adds IncludeRetElements as a filter string on the query;
                    // the exact branch relies on the split list alone.
                    if (!StringUtil.wG(includeRetElements))
                    {
                        hnd.dF("IncludeRetElements=" + includeRetElements);
                    }

                    // The dates arrive here already formatted, while maxresults is passed as the
                    // raw input string.
                    ConfigureQueryFilters(rq, hnd, id, sdk, maxs);

                    // Handle results count amount.
                    ms = 0;
                    rt = 0;
                    // ms stays 0 when maxresults is empty, and 0 means no cap in the loop below.
                    if (!StringUtil.wG(maxs))
                    {
                        ms = (int)BoolParser.Q(maxs);
                    }

                    // Check for other search params and build the request.
                    OpenQueryConnection(rq, hnd);
                    // Logging runs after every filter and the connection have been set on hnd, and
                    // before hnd.a().
                    LogSearchRequest(rq, hnd);
                    hnd.a();

                    // For each output item we need to write, build the response
                    for (int i = 0; i < hnd.I(); i++)
                    {
                        // The cap is checked before a row is written. With ms=3 and 10 rows, rows
                        // 0 to 2 are written and the loop breaks at i=3 because rt=3. With ms=0
                        // every row is written.
                        if ((ms > 0) && (rt >= ms))
                        {
                            break;
                        }
                        // Handle employee output type. Write a <entity> tag for each item
                        feg = new ProfileProxy();
                        // A new ProfileProxy is created for each row, so every row is written from
                        // its own object rather than the one used earlier.
                        feg.Query("EnforceMaxLength=False");
                        feg.SetPattern(hnd.N(i));
                        rq.Yr(null);
                        // rt counts rows handed to ProcessResponseItems and feeds the cap check at
                        // the top of the loop.
                        rt++;

                        this.ProcessResponseItems(rq, feg, includeRetElementList);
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
                // The shared namespace declaration and connection input specs come first, then
                // this command's inputs, then EmployeeQbxmlHandler.OutputSpec, and last the
                // closing tag.
                TextBuilder ret = new TextBuilder();
                ret.PL("<mirorel:info                   desc='Searches Employees in QuickBooks by name.'>");
                ret.PL(QbRequestWriter.NamespaceDeclaration);
                ret.PL(QbRequestWriter.ConnectionInputSpecs);
                ret.PL("<input name='name'               desc='Full or partial employee name.' />");
                ret.PL("<input name='activestatus'       desc='Whether or not the employee is active in the company file.' values='ALL, ACTIVE, INACTIVE, NA' default='ACTIVE' />");
                ret.PL("<input name='isactive'      \t\t  desc='Alternative method of specifying the active status. Insert true, t, 1, false, f, or 0.'/>");
                ret.PL("<input name='maxresults'         desc='The maximum number of results to return.' />");
                ret.PL("<input name='namematchtype'      desc='Type of match to perform on name.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
                ret.PL("<input name='startdate'          desc='An alias for startmodifieddate. This input is deprecated and will be removed in the next version.'/>");
                ret.PL("<input name='enddate'            desc='An alias for endmodifieddate. This input is deprecated and will be removed in the next version.'/>");
                ret.PL("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
                ret.PL("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");
                ret.PL("<input name='minbalance'         desc='A minimum balance which returned records should have. Limits the search to records with balances greater than or equal to MinBalance.'/>");
                ret.PL("<input name='maxbalance'         desc='A maximum balance which returned records should have. Limits the search to records with balances less than or equal to MaxBalance.'/>");
                ret.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,earnings'/>");
                ret.PL("<input name='includeretelements' desc='Elements to include in the response.' />");
                ret.PL(EmployeeQbxmlHandler.OutputSpec);
                ret.PL("</mirorel:info>");
                string str = ret.ToString();
                return str;
            }

            #endregion ISessionContext Members
        }
    }
