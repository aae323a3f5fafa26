/*
 * Searches vendor credits and can return results in pages that stay open between calls. Attach
 * reads the page size and maxresults limits, then either starts a new query or resumes the one
 * that QbRequestWriter.OpenConnections.a returns for the connectionguid. A new query is given
 * reference, vendor, account, date and paid-status filters before its results are walked. Both
 * paths visit each result, count only those matching outputitem, number their outputs and stop at
 * maxresults. F(b, j, f) runs when the count reaches maxresults, when j.S() is 0, and after any
 * error, which is rethrown as a QbxmlException. GetSessionId returns the descriptor of these
 * inputs and outputs.
 */
using System;

namespace QuickBooksRequests
{
    internal class VendorCreditSearch2 : VendorCreditRequestBuilder, ISessionContext
    {
        public void Attach(IDocumentModel b)
        {
            // c counts the rows written so far. It numbers each output and is compared against
            // maxresults (ac) to stop the walk.
            int c = 0;
            string d = b.Yh("rows@next");
            string f = b.Yh("connectionguid");
            Exception i = null;
            QueryRequest j = new QueryRequest();
            string u = b.Yh("includeretelements");
            FieldSet<string> ab = new FieldSet<string>();
            // The includeretelements text is split into ab before the try, so an exception here
            // skips the finally block's F call and wrapping. ab is later passed to
            // WriteOutputsByType.
            QbRequestWriter.SplitIntoList(u, ab);
            try
            {
                int ac = 0,
                    ag = 0;
                string aj = b.Yh("");
                string ak = b.Yh("maxresults");
                string an = b.Yh("pagesize");
                bool bm = StringUtil.wG(an);
                if (!bm)
                {
                    // A pagesize value that cannot be parsed becomes a QbxmlException with a
                    // readable message; the outer catch then captures it like any other error.
                    try
                    {
                        ag = (int)BoolParser.Q(an);
                    }
                    catch (Exception)
                    {
                        throw new QbxmlException("A non-integral value was specified for PageSize, which must be an integer.");
                    }
                }
                // If aq is below 5, paging is forced off by zeroing ag, so a pagesize of 50 with
                // aq at 4.0 acts as pagesize 0. This matches the descriptor's note that paging
                // needs QBXML 5.0.
                double aq = this.ParseAmountOrNegative(aj);
                bm = !(aq < 5d);
                if (!bm)
                {
                    ag = 0;
                }
                // ac is parsed from maxresults only when paging is on, so with paging off ac stays
                // 0 and the loops below have no count limit. j.F(ag) runs unless 0 < ac <= ag. For
                // example, pagesize 50 with maxresults 20 skips it, while maxresults 100 or no
                // maxresults calls it.
                bm = ag <= 0;
                if (!bm)
                {
                    bm = StringUtil.wG(ak);
                    if (!bm)
                    {
                        ac = (int)BoolParser.Q(ak);
                    }
                    bm = ac > 0 && !(ac > ag);
                    if (!bm)
                    {
                        j.F(ag);
                    }
                }
                bool ar = true;
                // The search resumes (ar false) only when wG is false for both rows@next and
                // connectionguid and the guid is a key in OpenConnections. Otherwise, a rows@next
                // value without that open guid throws the closed-connection error, and an open
                // guid without rows@next throws the missing-starting-point error. All remaining
                // cases start a new search.
                bm = StringUtil.wG(d) || StringUtil.wG(f) || !QbRequestWriter.OpenConnections.ContainsKey(f);
                if (!bm)
                {
                    ar = false;
                }
                else
                {
                    bm = StringUtil.wG(d);
                    if (!bm)
                    {
                        // This FileReadException is thrown inside the try, so the catch below
                        // turns it into a QbxmlException after F runs.
                        throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
                    }
                    bm = StringUtil.wG(f) || !QbRequestWriter.OpenConnections.ContainsKey(f);
                    if (!bm)
                    {
                        throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");
                    }
                }
                bm = !ar;
                if (!bm)
                {
                    QbRequestWriter.OpenConnections.l(f, j);
                    // The query is configured with the document and the guid before any filter
                    // values are read.
                    this.ConfigureQuerySession(b, j, f);
                    j.e(6);
                    string @as = b.Yh("referencenumber");
                    string at = b.Yh("vendorname");
                    string av = b.Yh("vendorid");
                    string az = b.Yh("accountspayable");
                    string ba = b.Yh("accountspayableid");
                    // bb and bc start from the startdate and enddate inputs and may be replaced by
                    // the two branches that follow.
                    string bb = FormatIsoDate(b.Yh("startdate"));
                    string bc = FormatIsoDate(b.Yh("enddate"));
                    bm = StringUtil.wG(b.Yh(""));
                    if (!bm)
                    {
                        bb = FormatIsoDate(b.Yh(""));
                    }
                    bm = StringUtil.wG(b.Yh(""));
                    if (!bm)
                    {
                        bc = FormatIsoDate(b.Yh(""));
                    }
                    // Modified dates go through FormatRequestDate, which also receives the
                    // document, rather than FormatIsoDate.
                    string bd = FormatRequestDate(b, b.Yh("startmodifieddate"));
                    string be = FormatRequestDate(b, b.Yh("endmodifieddate"));
                    // When wG is false for includeretelements, the text is forwarded unchanged
                    // after the IncludeRetElements= prefix.
                    bm = StringUtil.wG(u);
                    if (!bm)
                    {
                        j.dF("IncludeRetElements=" + u);
                    }
                    this.ApplyQueryFilters(b, j, @as, at, av, az, ba, bb, bc, bd, be, ak);
                    // ToLower makes the match case-insensitive. "all" gives dd(1), "paid" gives
                    // dd(2), "unpaid" gives dd(3), and any other text gives dd(0); for example,
                    // "PAID" maps to 2.
                    string bf = b.Yh("paidstatus").ToLower();
                    bm = !bf.Equals("all");
                    if (!bm)
                    {
                        j.dd(1);
                    }
                    else
                    {
                        bm = !bf.Equals("paid");
                        if (!bm)
                        {
                            j.dd(2);
                        }
                        else
                        {
                            bm = !bf.Equals("unpaid");
                            if (!bm)
                            {
                                j.dd(3);
                            }
                            else
                            {
                                j.dd(0);
                            }
                        }
                    }
                    LogSearchRequest(b, j);
                    // The page-size test from above runs again here, after filters and logging,
                    // with the same rule: j.F(ag) runs unless 0 < ac <= ag.
                    bm = ag <= 0;
                    if (!bm)
                    {
                        bm = ac > 0 && !(ac > ag);
                        if (!bm)
                        {
                            j.F(ag);
                        }
                    }
                    j.a();
                    // The loop visits indices below j.I() and breaks once ac is positive and c has
                    // reached it; with ac at 0, every index is visited.
                    for (int bg = 0; bm = bg < j.I(); bg++)
                    {
                        bm = ac <= 0 || c < ac;
                        if (!bm)
                        {
                            break;
                        }
                        VendorCreditRequest bi = new VendorCreditRequest();
                        // Each result gets its own VendorCreditRequest, set with
                        // EnforceMaxLength=False before SetEntryListText03 loads j.N(bg).
                        bi.nP("EnforceMaxLength=False");
                        bi.SetEntryListText03(j.N(bg));
                        b.Yr(null);
                        // A row is counted when outputitem is "transaction", or when it is
                        // "lineitem", "expenseitem" or "linkedtxn" and R(), x() or z()
                        // respectively is above 0. For example, "lineitem" with R() at 0 is not
                        // counted, and an unlisted outputitem counts nothing.
                        bm = (!b.Yh("outputitem").Equals("lineitem") || bi.R() <= 0) && (!b.Yh("outputitem").Equals("expenseitem") || bi.x() <= 0) && (!b.Yh("outputitem").Equals("linkedtxn") || bi.z() <= 0) && !b.Yh("outputitem").Equals("transaction");
                        if (!bm)
                        {
                            c++;
                            // The row that reaches ac, and any row written while j.S() is 0, gets
                            // an empty suffix; other rows are suffixed with their count. With
                            // maxresults 3 and j.S() above 0, rows 1 and 2 get "1" and "2" and row
                            // 3 gets "".
                            bm = ac == c || j.S() == 0;
                            if (!bm)
                            {
                                this.WriteOutputsByType(b, bi, string.Concat(c), ab);
                            }
                            else
                            {
                                this.WriteOutputsByType(b, bi, "", ab);
                            }
                        }
                        else
                        {
                            // An uncounted row writes rows@next with the current count c, but only
                            // while j.S() is above 0.
                            bm = j.S() <= 0;
                            if (!bm)
                            {
                                b.Yw("rows@next", string.Concat(c));
                                b.Ps();
                            }
                        }
                    }
                    // F runs when ac is non-zero and c equals ac, or when j.S() is 0; otherwise it
                    // is not called on this path.
                    bm = (ac != c || ac == 0) && j.S() != 0;
                    if (!bm)
                    {
                        F(b, j, f);
                    }
                }
                else
                {
                    // The QueryRequest for f comes from OpenConnections.a(f); if that object is
                    // another type, the cast throws InvalidCastException, which the catch below
                    // captures.
                    j = (QueryRequest)QbRequestWriter.OpenConnections.a(f);
                    // With paging off (ag at 0 or below) or j.S() not above 0, there is nothing to
                    // resume and F runs at once.
                    bm = ag <= 0 || !(j.S() > 0);
                    if (!bm)
                    {
                        bm = ac <= 0 || c < ac;
                        if (!bm)
                        {
                            F(b, j, f);
                        }
                        else
                        {
                            string bj = b.Yh("rows@next");
                            // Counting resumes from the rows@next value, so with "20" the next
                            // counted row is numbered 21. A non-integer value throws
                            // FormatException, which the catch captures.
                            c = int.Parse(bj);
                            j.c();
                            for (int bk = 0; bm = bk < j.I(); bk++)
                            {
                                bm = ac <= 0 || c < ac;
                                if (!bm)
                                {
                                    break;
                                }
                                VendorCreditRequest bi = new VendorCreditRequest();
                                bi.nP("EnforceMaxLength=False");
                                bi.SetEntryListText03(j.N(bk));
                                b.Yr(null);
                                bm = (!b.Yh("outputitem").Equals("lineitem") || bi.R() <= 0) && (!b.Yh("outputitem").Equals("expenseitem") || bi.x() <= 0) && (!b.Yh("outputitem").Equals("linkedtxn") || bi.z() <= 0) && !b.Yh("outputitem").Equals("transaction");
                                if (!bm)
                                {
                                    c++;
                                    bm = ac == c || j.S() == 0;
                                    if (!bm)
                                    {
                                        this.WriteOutputsByType(b, bi, string.Concat(c), ab);
                                    }
                                    else
                                    {
                                        this.WriteOutputsByType(b, bi, "", ab);
                                    }
                                }
                                else
                                {
                                    bm = j.S() <= 0;
                                    if (!bm)
                                    {
                                        b.Yw("rows@next", string.Concat(c));
                                        b.Ps();
                                    }
                                }
                            }
                            // The same end test as on the first page: F runs when maxresults is
                            // reached or j.S() is 0.
                            bm = (ac != c || ac == 0) && j.S() != 0;
                            if (!bm)
                            {
                                F(b, j, f);
                            }
                        }
                    }
                    else
                    {
                        F(b, j, f);
                    }
                }
            }
            catch (Exception ch)
            {
                // The exception is kept rather than rethrown here so that the finally block can
                // call F before raising it.
                i = ch;
            }
            finally
            {
                // Only when an exception was captured does the finally block call F with the
                // current j and f and then throw a QbxmlException built from StringUtil.my(i). A
                // successful run leaves the finally block without further action.
                bool bm = i == null;
                if (!bm)
                {
                    F(b, j, f);
                    throw new QbxmlException(StringUtil.my(i));
                }
            }
        }

        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();
            b.PL("<mirorel:info                   desc='Searches VendorCredit in QuickBooks by ref number, transaction dates, paid status, account name, and/or customer name.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpecs);
            b.PL("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
            b.PL("<input name='referencenumber'            desc='The VendorCredit reference number.' />");
            b.PL("<input name='vendorname'           desc='Vendor name of VendorCredit are recorded under.'/>");
            b.PL("<input name='vendorid'             desc='Vendor id of VendorCredit are recorded under.'/>");
            b.PL("<input name='startdate'            desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
            b.PL("<input name='enddate'              desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
            b.PL("<input name='starttxndate'         desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");
            b.PL("<input name='endtxndate'           desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
            b.PL("<input name='startmodifieddate'    desc='Earliest modified datetime to search for.'/>");
            b.PL("<input name='endmodifieddate'      desc='Latest modified datetime to search for.'/>");
            b.PL("<input name='maxresults'           desc='Maximum number of results to be returned from this search.'/>");
            b.PL("<input name='paidstatus'           desc='Limits the search to paid or unpaid transactions only. Possible values to be entered: ALL, PAID, UNPAID.' default = 'ALL'/>");
            b.PL("<input name='accountspayable'              desc='The Accounts Payable account where the money received from the transaction will go.' />");
            b.PL("<input name='accountspayableid'            desc='The Accounts Payable account where the money received from the transaction will go.' />");
            b.PL("<input name='includelinkedtxns'    desc='Whether or not to include linked transactions in the response. Set to either true or false.' default='true'/>");
            b.PL("<input name='includelineitems'     desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
            b.PL("<input name='pagesize'             desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
            b.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
            b.PL("<input name='includeretelements' desc='Elements to include in the response.' />");
            b.PL("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
            b.PL("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            b.PL(VendorCreditRequestBuilder.HeaderOutputSpec);
            b.PL(VendorCreditRequestBuilder.ExpenseOutputSpec);
            b.PL(VendorCreditRequestBuilder.ItemOutputSpec);
            b.PL(VendorCreditRequestBuilder.LinkedTxnOutputSpec);
            b.PL("</mirorel:info>");
            string w = b.ToString();
            return w;
        }
    }
}
