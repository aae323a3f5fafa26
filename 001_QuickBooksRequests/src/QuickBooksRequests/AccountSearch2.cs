/*
 * Runs an account search against QuickBooks in one of two ways, chosen by the namematchtype input.
 * Any value other than EXACT builds a query request, narrows it by modified dates and filters, and
 * writes each built request as a numbered row until maxresults is reached. EXACT instead looks up
 * one record by its full name and writes it with an empty row id. GetSessionId returns the XML
 * description of the inputs this search accepts and the outputs it produces.
 */
using System;

namespace QuickBooksRequests
{
    internal class AccountSearch2 : PriceLevelRequestBase, ISessionContext
    {
        public void Attach(IDocumentModel invoke)
        {
            QueryRequest sb = new QueryRequest();
            string nameMatchType;
            nameMatchType = invoke.GetInput("namematchtype");
            DepositRequest qbp = new DepositRequest();
            string includeRet = invoke.GetInput("includeretelements");
            FieldSet<string> fields = new FieldSet<string>();
            QbRequestWriter.SplitIntoList(includeRet, fields);

            // A missing namematchtype takes the query path, so only the exact, case-sensitive
            // string EXACT selects the single-name lookup.
            if (nameMatchType == null || !nameMatchType.Equals("EXACT"))
            {
                // getting ready to run query; generate xml request
                sb.SetRequestType(22);

                //Set the dates
                string startDate = FormatRequestDate(invoke, invoke.GetInput("startdate"));
                string endDate = FormatRequestDate(invoke, invoke.GetInput("enddate"));
                // The modified-date inputs replace the startdate and enddate aliases when both are
                // given; an empty modified-date input leaves the alias value in place.
                if (!StringUtil.IsNullOrEmpty(invoke.GetInput("startmodifieddate")))
                {
                    startDate = FormatRequestDate(invoke, invoke.GetInput("startmodifieddate"));
                }
                if (!StringUtil.IsNullOrEmpty(invoke.GetInput("endmodifieddate")))
                {
                    endDate = FormatRequestDate(invoke, invoke.GetInput("endmodifieddate"));
                }
                if (!StringUtil.IsNullOrEmpty(includeRet))
                {
                    sb.AddOption("IncludeRetElements=" + includeRet);
                }

                string sMaxResults = invoke.GetInput("maxresults");
                ConfigureQueryFilters(invoke, sb, startDate, endDate, sMaxResults);
                OpenQueryConnection(invoke, sb);

                int maxResults = 0;
                int count = 0;
                if (!StringUtil.IsNullOrEmpty(sMaxResults))
                {
                    // maxResults stays 0 when the input is empty, and 0 turns off the row cap in
                    // the loop below.
                    maxResults = (int)BoolParser.ToNumber(sMaxResults);
                }

                LogSearchRequest(invoke, sb);
                sb.BuildRequests();

                // Rows are numbered from 1 because count is incremented before writing. With
                // maxresults 2 and five built requests, rows "1" and "2" are written and the check
                // at the top of the third pass breaks out.
                for (int i = 0; i < sb.GetRequestCount(); i++)
                {
                    if (maxResults > 0 && count >= maxResults) break;

                    // Each built request gets its own DepositRequest, which is configured and
                    // loaded before its row is written.
                    qbp = new DepositRequest();
                    qbp.FindNode("EnforceMaxLength=False");
                    qbp.SetNotes(sb.GetRequest(i));

                    // Cleanup the input buffer
                    invoke.SetCurrentInput(null);

                    count++;
                    WriteResponseFiltered(invoke, qbp, "" + count, fields);
                }
            }
            else
            {
                //Standard with exact filter
                //Get inputs
                string name = invoke.GetInput("name");
                // A name is required on the exact path; an empty or missing one fails before any
                // session is configured.
                if (StringUtil.IsNullOrEmpty(name))
                {
                    throw new QbxmlException("Please enter the price level's fullname to search for in QuickBooks.");
                }

                try
                {
                    // The session is configured and the request logged before SetKey supplies the
                    // name; WriteResponseFiltered then writes the match with an empty row id.
                    ConfigureDepositListSession(invoke, qbp);
                    LogRequest(invoke, qbp);
                    qbp.SetKey(name);
                    WriteResponseFiltered(invoke, qbp, "", fields);
                }
                catch (Exception e)
                {
                    // A not-found error is swallowed, so an exact search for a name that doesn't
                    // exist ends with no rows rather than an error. Any other failure is rethrown
                    // wrapped in a QbxmlException.
                    if (!IsNotFoundError(e))
                    {
                        throw new QbxmlException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the XML descriptor for this search: the mirorel:info element with the shared
        /// namespace and connection inputs, one input element per supported parameter, and the base
        /// class output spec, closed by the end tag.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder info = new TextBuilder();
            info.AppendLine("<mirorel:info                        desc='Searches Accounts in QuickBooks by name.'>");
            info.AppendLine(QbRequestWriter.NamespaceDeclaration);
            info.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            info.AppendLine("<input name='name'               desc='Full or partial customer name.' />");
            info.AppendLine("<input name='activestatus'       desc='Whether or not the account is active in the company file.' values='ALL, ACTIVE, INACTIVE, NA' default='ACTIVE' />");
            info.AppendLine("<input name='isactive'      \t\t  desc='Alternative method of specifying the active status. Insert true, t, 1, false, f, or 0.'/>");
            info.AppendLine("<input name='startdate'          desc='An alias for startmodifieddate. This input is deprecated and will be removed in the next version.'/>");
            info.AppendLine("<input name='enddate'            desc='An alias for endmodifieddate. This input is deprecated and will be removed in the next version.'/>");
            info.AppendLine("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
            info.AppendLine("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");
            info.AppendLine("<input name='includeretelements' desc='Elements to include in the response.' />");
            info.AppendLine("<input name='maxresults'         desc='Maximum number of results to be returned from this search.'/>");
            info.AppendLine(PriceLevelRequestBase.OutputSpec);
            info.AppendLine("</mirorel:info>");
            string result = info.ToString();
            return result;
        }

        public AccountSearch2()
        {
        }
    }
}
