/*
 * Runs paged searches for bills and bill payments: caller inputs become a QueryRequest, which is
 * executed or resumed, and each returned record is written as output rows. Each Attach either
 * starts a new query and stores it in the shared QbRequestWriter.OpenConnections map under the
 * caller's connectionguid, or resumes that stored query with Continue when a rows@next token
 * arrives with a guid still in the map. The rows@next value written with each record is the count
 * of records emitted so far, and a later call sends it back so counting carries on across pages. A
 * query is handed to CleanUpQBXMLInfo once maxresults is reached, no results remain, or any step
 * inside the try fails. GetSessionId returns a fixed descriptor string listing the inputs each
 * search accepts.
 */
using System;
using System.Linq;
using System.Text;

namespace QuickBooksRequests{
    /// <summary>
    /// Bill search: Attach does the work for one call and GetSessionId describes its inputs, while
    /// helpers such as ConfigureQuerySession, ApplyQueryFilters and WriteFilteredOutput are
    /// inherited through QbxmlTransactionBuilder.
    /// </summary>
    class BillSearch : QbxmlTransactionBuilder, ISessionContext{


        /// <summary>
        /// Handles one page request: it uses rows@next and connectionguid to decide whether to
        /// start or resume a query, emits matching bills as rows, and decides whether the query
        /// stays open for another call. A failure inside the try cleans up the query and is then
        /// reported as a QbxmlException.
        /// </summary>
        public void Attach(IDocumentModel b)
        {
			// Running count of emitted records across pages; on a resumed call it is reloaded from
			// rows@next, and it is the value written as each row's next token.
			int recordCount = 0;
			string nextToken = b.GetInput("rows@next");	//if null, find all that match search paramaters
			string connectionGuid = b.GetInput("connectionguid");
			Exception exception = null;
			// A new query object is made on every call, but on a resumed call it is replaced by
			// the stored one, so this instance is used only for a new search or for cleanup after
			// an early failure.
			QueryRequest qbInputItem = new QueryRequest();

			// The element names are split into a list that goes to WriteFilteredOutput for every
			// record, and the raw string also becomes a query config entry when a new search
			// starts.
			string includeRetElements = b.GetInput("includeretelements");
			FieldSet<string> includeRetElementsList = new FieldSet<string>();
			// These steps run before the try, so a failure here is neither wrapped in
			// QbxmlException nor followed by cleanup.
			QbRequestWriter.SplitIntoList(includeRetElements, includeRetElementsList);

            try{
                //Open input and limit to maximum size
                int maximum = 0;
                // A pageSize of 0 means one unpaged query; it stays 0 unless pagesize is given and
                // the qbXML version check allows paging.
                int pageSize = 0;
                string error = b.GetInput("");
                string tempMaximum = b.GetInput("maxresults");
                string tempPageSize = b.GetInput("pagesize");
                if(!string.IsNullOrEmpty(tempPageSize))
				{
                    try{
                        pageSize = (int)Convert.ToDouble(tempPageSize);
                    }
                    catch(Exception e){
                        // This exception is itself caught by the outer catch, so the caller
                        // receives it wrapped again through StringUtil.ComposeMessage after
                        // cleanup.
                        throw (new QbxmlException("A non-integral value was specified for PageSize, which must be an integer."));
                    }
                }
                // Paging needs qbXML 5.0 or higher; below that the requested page size is dropped
                // and the search runs as a single query, and because the next block runs only for
                // a positive page size, maximum also stays 0.
                double qbXMLVersionRequired = GetQbXMLVersionsNeeded(error);
                if(qbXMLVersionRequired < 5.0) {
                    pageSize = 0;
                }
                // With paging on, MaxReturned is set to the page size unless maxresults is
                // positive and fits in one page: pagesize 20 with maxresults 50 or none sets
                // MaxReturned to 20, while maxresults 10 leaves it unset and the output loop stops
                // after 10 records.
                if(pageSize > 0){
                    if(! string.IsNullOrEmpty(tempMaximum)){
                        // Unlike pagesize, a non-numeric maxresults has no message of its own and
                        // surfaces through the outer catch as a wrapped conversion error.
                        maximum = (int)Convert.ToDouble(tempMaximum);
					}
                    if(maximum <= 0 || maximum > pageSize){
                        qbInputItem.SetMaxReturned(pageSize);
                    }
                }

                // Resuming needs all three: a rows@next token, a connectionguid, and that guid
                // still present in OpenConnections.
                bool startingResultRetrieval = true;
                if(! string.IsNullOrEmpty(nextToken) &&
                    !string.IsNullOrEmpty(connectionGuid) &&
                    QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)){
                    startingResultRetrieval = false;
                }
                else{
                    // A token whose guid is missing or no longer in OpenConnections is rejected
                    // instead of starting a new search.
                    if(! string.IsNullOrEmpty(nextToken)){
                        throw(new FileReadException("500","Unable to retrieve next page of results from a closed connection."));
                    }
                    else if(! string.IsNullOrEmpty(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)){
                        throw(new FileReadException("500","Attempted to retrieve next page of results without a starting point."));
                    }
                }

                if(startingResultRetrieval){
                    //Setup query request
                    QbRequestWriter.OpenConnections.Put(connectionGuid, qbInputItem);
                    // Session setup runs after the query is registered and before its request
                    // type, filters and paid status are set.
                    ConfigureQuerySession(b, qbInputItem, connectionGuid);
                    // Each class sets its own request code: 3 here, 40 and 41 in the two bill
                    // payment searches.
                    qbInputItem.SetRequestType(3);	//Query
                    string referenceNumber = b.GetInput("referencenumber");
                    string vendorName = b.GetInput("vendorname");
                    string vendorId = b.GetInput("vendorid");
                    string accRef = b.GetInput("accountspayable");
                    string accRefId = b.GetInput("accountspayableid");
                    // startdate and enddate are the older aliases; they fill the transaction date
                    // range first and are replaced below only when starttxndate or endtxndate is
                    // non-empty, so if both are given the newer input wins.
                    string txndate1 = FormatIsoDate(b.GetInput("startdate"));
                    string txndate2 = FormatIsoDate(b.GetInput("enddate"));
                    string lmodDate1 = "";
                    string lmodDate2 = "";
                    if(!string.IsNullOrEmpty(b.GetInput("starttxndate"))){
                        txndate1 = FormatIsoDate(b.GetInput("starttxndate"));
                    }
                    if(!string.IsNullOrEmpty(b.GetInput("endtxndate"))){
                        txndate2 = FormatIsoDate(b.GetInput("endtxndate"));
                    }
                    // Modified dates go through FormatRequestDate, which also receives the
                    // document, whereas transaction dates go through FormatIsoDate alone.
                    lmodDate1 = FormatRequestDate(b, b.GetInput("startmodifieddate"));
                    lmodDate2 = FormatRequestDate(b, b.GetInput("endmodifieddate"));
                    // An element list is sent to the query as an IncludeRetElements config string
                    // only when it is non-empty.
                    if(! string.IsNullOrEmpty(includeRetElements)){
                        qbInputItem.AddConfig("IncludeRetElements=" + includeRetElements);
                    }
                    // All search filters, including the raw maxresults text, go to
                    // ApplyQueryFilters in one call; paid status is set separately afterwards.
                    ApplyQueryFilters(b, qbInputItem, referenceNumber, vendorName, vendorId, accRef, accRefId,
                        txndate1, txndate2, lmodDate1, lmodDate2, tempMaximum);
                    // paidstatus is lowercased, so ALL, Paid and unpaid all match; any other value
                    // leaves paid status at 0.
                    string paidStatus = b.GetInput("paidstatus").ToLower();
                    // Codes used here: 0 for unrecognised input, 1 for all, 2 for paid, 3 for
                    // unpaid; ispaid below reuses 2 and 3.
                    qbInputItem.SetPaidStatus(0);
                    if(paidStatus.Equals("all")){
                        qbInputItem.SetPaidStatus(1);
                    }
                    else if(paidStatus.Equals("paid")){
                        qbInputItem.SetPaidStatus(2);
                    }
                    else if(paidStatus.Equals("unpaid")){
                        qbInputItem.SetPaidStatus(3);
                    }
                    else{
                        qbInputItem.SetPaidStatus(0);
					}

					// ispaid overrides paidstatus when it matches one of its six values, which are
					// compared case-sensitively: paidstatus=all with ispaid=t ends at 2, while
					// ispaid=True is ignored and leaves 1.
					if(! string.IsNullOrEmpty(b.GetInput("ispaid"))) {
						string tempIsPaid = b.GetInput("ispaid");
						if(tempIsPaid.Equals("true") || tempIsPaid.Equals("t") || tempIsPaid.Equals("1")) {
							qbInputItem.SetPaidStatus(2);
						}
						else if(tempIsPaid.Equals("false") || tempIsPaid.Equals("f") || tempIsPaid.Equals("0")) {
							qbInputItem.SetPaidStatus(3);
						}
					}
                    // The search is logged once every filter and the paid status are set, before
                    // the page size is applied again and the query runs.
                    LogSearchRequest(b, qbInputItem);

                    // Because MaxReturned is set here, after ApplyQueryFilters has seen
                    // maxresults, the page size is the last value set whenever this branch
                    // applies.
                    if(pageSize > 0){
                        if(! string.IsNullOrEmpty(tempMaximum)){
                            maximum = (int)Convert.ToDouble(tempMaximum);
						}
                        if(maximum <= 0 || maximum > pageSize){
                            qbInputItem.SetMaxReturned(pageSize);
                        }
                    }

                    // The first page is fetched here; the loop below reads ResultCount,
                    // GetResultXml and RemainingCount from this same object.
                    qbInputItem.Execute();

                    // Walks the records of this page; the check at the top stops once maxresults
                    // records have been emitted, and on a resumed call that count includes earlier
                    // pages.
                    for(int k = 0; k < qbInputItem.ResultCount(); k++){
                        if(maximum > 0 && recordCount >= maximum){
                            break;
                        }
                        // Each result XML is loaded into a new BillRequest with EnforceMaxLength
                        // turned off, so its line, expense and linked-transaction counts can be
                        // tested below.
                        BillRequest qbx = new BillRequest();
                        qbx.ResolveText("EnforceMaxLength=False");
                        qbx.SetDirectory(qbInputItem.GetResultXml(k));
                        // Output is cleared once per record, before anything is written for it,
                        // whether or not the record matches.
                        b.ClearOutput(null);

                        // A record counts only if it holds something for the chosen output item:
                        // lineitem needs GetSecondaryCount above 0, expenseitem needs
                        // GetItemCount, linkedtxn needs GetTertiaryCount, and transaction always
                        // matches; the tests are case-sensitive, so any other outputitem value
                        // emits no record rows.
                        if((b.GetInput("outputitem").Equals("lineitem") && qbx.GetSecondaryCount() > 0)
                            || (b.GetInput("outputitem").Equals("expenseitem") && qbx.GetItemCount() > 0)
                            || (b.GetInput("outputitem").Equals("linkedtxn") && qbx.GetTertiaryCount() > 0)
                            || b.GetInput("outputitem").Equals("transaction")){
                            ++recordCount;
                            // The record that reaches maxresults, or the last one when nothing
                            // remains, gets an empty token; every other record gets the running
                            // count, so the third matching record is written with token 3.
                            if(maximum == recordCount || qbInputItem.RemainingCount() == 0){
                                WriteFilteredOutput(b, qbx, "", includeRetElementsList);
                            }
                            else{
                                WriteFilteredOutput(b, qbx, "" + recordCount, includeRetElementsList);
                            }
                        }
                        else{
                            // A skipped record still pushes a row with the unchanged count as
                            // rows@next while results remain, so the caller keeps a token even
                            // when a whole page is filtered out.
                            if(qbInputItem.RemainingCount() > 0){
                                b.SetOutput("rows@next", "" + recordCount);
                                b.PushRow();
                            }
                        }
                    }
                    // The query stays in OpenConnections for a later call unless a nonzero
                    // maxresults was reached or nothing remains; in those cases it is handed to
                    // CleanUpQBXMLInfo.
                    if((maximum == recordCount && maximum != 0) || qbInputItem.RemainingCount() == 0){
                        CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                    }
                }
                else{
                    // Resumed call: the stored query is fetched by guid and cast back to
                    // QueryRequest, and the instance made at the top of the method is dropped.
                    qbInputItem = (QueryRequest)QbRequestWriter.OpenConnections.Get(connectionGuid);
                    // pageSize comes from this call's inputs, so each continuation must send
                    // pagesize again and pass the qbXML 5.0 check; otherwise, or when no results
                    // remain, the stored query is cleaned up and no rows are written.
                    if(pageSize <= 0 || qbInputItem.RemainingCount() <= 0){
                        CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                    }
                    else{
                        if(maximum > 0 && recordCount >= maximum){
                            CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                        }
                        else{
                            // The token is the count written with the last row pushed, so after a
                            // first page that emitted 20 records with more remaining, counting
                            // resumes from 20; a non-integer token makes Int32.Parse throw into
                            // the outer catch.
                            string temp = b.GetInput("rows@next");
                            recordCount = Int32.Parse(temp);
                            // The next page is loaded into the same stored query, and the loop
                            // below handles it exactly as the first-page loop does.
                            qbInputItem.Continue();
                            for(int k = 0; k < qbInputItem.ResultCount(); k++){
                                if(maximum > 0 && recordCount >= maximum){
                                    break;
                                }
                                BillRequest qbx = new BillRequest();
                                qbx.ResolveText("EnforceMaxLength=False");
                                qbx.SetDirectory(qbInputItem.GetResultXml(k));
                                b.ClearOutput(null);

                                if((b.GetInput("outputitem").Equals("lineitem") && qbx.GetSecondaryCount() > 0)
                                    || (b.GetInput("outputitem").Equals("expenseitem") && qbx.GetItemCount() > 0)
                                    || (b.GetInput("outputitem").Equals("linkedtxn") && qbx.GetTertiaryCount() > 0)
                                    || b.GetInput("outputitem").Equals("transaction")){
                                        ++recordCount;
                                        if(maximum == recordCount || qbInputItem.RemainingCount() == 0){
                                            WriteFilteredOutput(b, qbx, "", includeRetElementsList);
                                        }
                                        else{
                                            WriteFilteredOutput(b, qbx, "" + recordCount, includeRetElementsList);
                                        }
                                    }
                                else{
                                    if(qbInputItem.RemainingCount() > 0){
                                        b.SetOutput("rows@next", "" + recordCount);
                                        b.PushRow();
                                    }
                                }
                            }
                            // Same closing rule as for the first page: a nonzero maxresults
                            // reached or no results remaining ends the stored query.
                            if((maximum == recordCount && maximum != 0) || qbInputItem.RemainingCount() == 0){
                                CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                            }
                        }
                    }
                }
            }
            catch(Exception e){
                // Any failure, including the PageSize and page-token errors thrown above, is held
                // so the finally block can clean up before rethrowing.
                exception = e;
            }
            finally{
                // Cleanup runs here only after a failure, since successful paths decide cleanup
                // themselves; the new QbxmlException carries only the message composed from the
                // caught exception.
                if(exception != null){
                    CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                    throw(new QbxmlException(StringUtil.ComposeMessage(exception)));
                }
            }
        }


        /// <summary>
        /// Builds a fixed descriptor: a mirorel:info element with a description, the shared
        /// namespace and connection input specs, one input element per search input, and the shared
        /// output field lists for transactions, expenses, items and linked transactions. The input
        /// names are the keys Attach reads through GetInput.
        /// </summary>
        public string GetSessionId()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<mirorel:info                        desc='Searches Bills in QuickBooks by ref number, transaction dates, paid status, account name, and/or customer name.'>");
            sb.Append(QbRequestWriter.NamespaceDeclaration);
            sb.Append(QbRequestWriter.ConnectionInputSpecs);
            sb.Append("<input name='referencenumber'          desc='Full or partial Bill reference number. This can be entered in the following formats: refstartswith*, *refendswith, or just refcontains.' />");
            sb.Append("<input name='vendorname'         desc='Vendor name Bill are recorded under.'/>");
            sb.Append("<input name='vendorid'           desc='Vendor id Bills are recorded under.'/>");
            sb.Append("<input name='accountspayable'    desc='Reference to the Accounts Payable account.'/>");
            sb.Append("<input name='accountspayableid'  desc='Reference to the Accounts Payable account.'/>");
            sb.Append("<input name='startdate'          desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
            sb.Append("<input name='enddate'            desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
            sb.Append("<input name='starttxndate'       desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");       
            sb.Append("<input name='endtxndate'         desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
            sb.Append("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
            sb.Append("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");
            sb.Append("<input name='maxresults'         desc='Maximum number of results to be returned from this search.'/>");
            // In Attach the default ALL lowercases to all and gives paid status 1.
            sb.Append("<input name='paidstatus'         desc='Limits the search to paid or unpaid transactions only. Possible values to be entered: ALL, PAID, UNPAID.' default = 'ALL'/>");
            sb.Append("<input name='ispaid'              desc='Alternative method of specifying the paid status. Insert true, t, 1, false, f, or 0.'/>");
            sb.Append("<input name='includelinkedtxns'  desc='Whether or not to include linked transactions in the response. Set to either true or false.' default='true'/>");
            sb.Append("<input name='includelineitems'   desc='Whether or not to include line items in the response. Set to either true or false.' default='true'/>");
            sb.Append("<input name='pagesize'           desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
            // These four values are the only outputitem strings Attach tests, and they must match
            // exactly as written here.
            sb.Append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
            sb.Append("<input name='includeretelements' desc='Elements to include in the response.' />");
            // rows@next is both an input and a value Attach writes on each row, so the last row's
            // value is what a caller sends back for the next page.
            sb.Append("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
            sb.Append("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            sb.Append(QbxmlTransactionBuilder.OutputTransactionFields);
            sb.Append(QbxmlTransactionBuilder.OutputExpenseFields);
            sb.Append(QbxmlTransactionBuilder.OutputItemFields);
            sb.Append(QbxmlTransactionBuilder.OutputLinkedTxnFields);
            sb.Append("</mirorel:info>");
            String temp = sb.ToString();
            return (temp);
        }
    }



    /// <summary>
    /// Bill payment search: its Attach uses request code 40 and parses each result with
    /// ChargeRequest, and its descriptor is the same text that BillPaymentSearch returns.
    /// </summary>
    class BillPaymentMatchSearch : BillPaymentRequest, ISessionContext
    {
        /// <summary>
        /// Declares the payee, account, date, paging and token inputs, plus
        /// referencenumbermatchtype, and appends BillPaymentRequest.OutputSchema for the output
        /// side.
        /// </summary>
        public string GetSessionId()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<mirorel:info                   desc='Searches BillPayment in QuickBooks by ref number, payment status, transaction dates.'>");
            sb.Append(QbRequestWriter.NamespaceDeclaration);
            sb.Append(QbRequestWriter.ConnectionInputSpecs);
            sb.Append("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
            sb.Append("<input name='referencenumber'            desc='The BillPayment reference number.' />");
            sb.Append("<input name='payeename'            desc='Payee name BillPayment(s) are recorded under.'/>");
            sb.Append("<input name='payeeid'              desc='Payee name BillPayment(s) are recorded under.'/>");
            sb.Append("<input name='accountspayable'      desc='Reference to the Accounts Payable account.'/>");
            sb.Append("<input name='accountspayableid'    desc='Reference to the Accounts Payable account.'/>");
            sb.Append("<input name='startdate'            desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
            sb.Append("<input name='enddate'              desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
            sb.Append("<input name='starttxndate'         desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");       
            sb.Append("<input name='endtxndate'           desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
            sb.Append("<input name='startmodifieddate'    desc='Earliest modified datetime to search for.'/>");
            sb.Append("<input name='endmodifieddate'      desc='Latest modified datetime to search for.'/>");
            sb.Append("<input name='maxresults'           desc='Maximum number of results to be returned from this search.'/>");
            sb.Append("<input name='includelinkedtxns'    desc='Whether or not to include linked transactions in the response. Set to either true or false.' default='true'/>");
            sb.Append("<input name='pagesize'             desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
            // Attach tests only transaction and applyto; applyto keeps records whose
            // AppliedToCount is above 0.
            sb.Append("<input name='outputitem'           desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,applyto'/>");
            sb.Append("<input name='includeretelements' desc='Elements to include in the response.' />");
            sb.Append("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
            sb.Append("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            sb.Append(BillPaymentRequest.OutputSchema);
            sb.Append("</mirorel:info>");
            String temp = sb.ToString();
            return (temp);
        }

        /// <summary>
        /// Follows the same start-or-resume flow as BillSearch.Attach, but differs in the payee
        /// inputs it reads, its request code, having no paid-status step, and handling each record
        /// with ChargeRequest and ProcessRows.
        /// </summary>
        public void Attach(IDocumentModel b)
        {
			// Running count of emitted payments across pages, reloaded from rows@next on a resumed
			// call.
			int recordCount = 0;
			string nextToken = b.GetInput("rows@next");	//if null, find all that match search paramaters
			string connectionGuid = b.GetInput("connectionguid");
			Exception exception = null;
			QueryRequest qbInputItem = new QueryRequest();

			string includeRetElements = b.GetInput("includeretelements");
			FieldSet<string> includeRetElementsList = new FieldSet<string>();
			// Splitting runs before the try, so a failure here skips cleanup and is not wrapped.
			QbRequestWriter.SplitIntoList(includeRetElements, includeRetElementsList);

            try{
                int maximum = 0;
                int pageSize = 0;
                string error = b.GetInput("");
                string tempMaximum = b.GetInput("maxresults");
                string tempPageSize = b.GetInput("pagesize");
                if(!string.IsNullOrEmpty(tempPageSize)){
                    try{
                        pageSize = (int)Convert.ToDouble(tempPageSize);
                    }
                    catch(Exception e){
                        throw (new QbxmlException("A non-integral value was specified for PageSize, which must be an integer."));
                    }
                }
                double qbXMLVersionRequired = GetQbXMLVersionsNeeded(error);
                // Below qbXML 5.0 paging is switched off, maximum stays 0 and the query runs once.
                if(qbXMLVersionRequired < 5.0) {
                    pageSize = 0;
                }
                // pagesize 25 with maxresults 0, absent or 30 sets MaxReturned to 25; maxresults
                // 10 leaves it unset and the loop stops after 10 emitted records.
                if(pageSize > 0){
                    if(! string.IsNullOrEmpty(tempMaximum)){
                        maximum = (int)Convert.ToDouble(tempMaximum);
					}
                    if(maximum <= 0 || maximum > pageSize){
                        qbInputItem.SetMaxReturned(pageSize);
                    }
                }
				// Resume only with a token, a guid and that guid still in OpenConnections; a token
				// alone, or an open guid without a token, is rejected and then cleaned up in
				// finally.
				bool startingResultRetrieval = true;
				if(!string.IsNullOrEmpty(nextToken) &&
					!string.IsNullOrEmpty(connectionGuid) &&
					QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)) {
					startingResultRetrieval = false;
				}
				else {
					if(!string.IsNullOrEmpty(nextToken)) {
						throw (new FileReadException("500", "Unable to retrieve next page of results from a closed connection."));
					}
					else if(!string.IsNullOrEmpty(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)) {
						throw (new FileReadException("500", "Attempted to retrieve next page of results without a starting point."));
					}
				}

				if(startingResultRetrieval) {
                    // Registered before execution so that a later call with this guid and a token
                    // can continue it.
                    QbRequestWriter.OpenConnections.Put(connectionGuid, qbInputItem);
                    ConfigureQuerySession(b, qbInputItem, connectionGuid);
                    // Request code 40; BillPaymentSearch sets 41 here.
                    qbInputItem.SetRequestType(40);    //Query
                    string accRef = b.GetInput("accountspayable");
                    string accRefId = b.GetInput("accountspayableid");
                    // payeename and payeeid fill the same ApplyQueryFilters slots that BillSearch
                    // fills from vendorname and vendorid.
                    string vendorName = b.GetInput("payeename");
                    string vendorId = b.GetInput("payeeid");
                    string referenceNumber = b.GetInput("referencenumber");
                    // startdate and enddate are defaults that a non-empty starttxndate or
                    // endtxndate replaces.
                    string txndate1 = FormatIsoDate(b.GetInput("startdate"));
                    string txndate2 = FormatIsoDate(b.GetInput("enddate"));
                    string lmodDate1 = "";
                    string lmodDate2 = "";
					if(!string.IsNullOrEmpty(b.GetInput("starttxndate"))) {
						txndate1 = FormatIsoDate(b.GetInput("starttxndate"));
					}
					if(!string.IsNullOrEmpty(b.GetInput("endtxndate"))) {
						txndate2 = FormatIsoDate(b.GetInput("endtxndate"));
					}
					lmodDate1 = FormatRequestDate(b, b.GetInput("startmodifieddate"));
					lmodDate2 = FormatRequestDate(b, b.GetInput("endmodifieddate"));
					if(!string.IsNullOrEmpty(includeRetElements)) {
						qbInputItem.AddConfig("IncludeRetElements=" + includeRetElements);
					}
                    ApplyQueryFilters(b, qbInputItem, referenceNumber, vendorName, vendorId, accRef, accRefId,
                        txndate1, txndate2, lmodDate1, lmodDate2, tempMaximum);
                    // With no paid-status step, the search is logged right after the filters are
                    // applied.
                    LogSearchRequest(b, qbInputItem);
                    // MaxReturned is set after ApplyQueryFilters, so the page size is the last
                    // value set whenever paging applies.
                    if(pageSize > 0){
                        if(! string.IsNullOrEmpty(tempMaximum)){
                            maximum = (int)Convert.ToDouble(tempMaximum);
                        }
                        if(maximum <= 0 || maximum > pageSize){
                            qbInputItem.SetMaxReturned(pageSize);
                        }
                    }
                    qbInputItem.Execute();

                    for(int k = 0; k < qbInputItem.ResultCount(); k++){
                        if(maximum > 0 && recordCount >= maximum){
                            break;
                        }
                        // Each result XML is parsed into a ChargeRequest with EnforceMaxLength
                        // off, and its AppliedToCount drives the applyto test.
                        ChargeRequest qbx = new ChargeRequest();
                        qbx.Config("EnforceMaxLength=False");
                        qbx.ParseResponse(qbInputItem.GetResultXml(k));
                        b.ClearOutput(null);

                        // Case-sensitive test: transaction keeps every record, applyto keeps only
                        // records whose AppliedToCount is above 0, and any other value emits no
                        // record rows.
                        if((b.GetInput("outputitem").Equals("applyto") && qbx.AppliedToCount() > 0) || b.GetInput("outputitem").Equals("transaction")){
                            ++recordCount;
                            if(maximum == recordCount || qbInputItem.RemainingCount() == 0){
                                // The label uses k + 1, the position within the current page, so
                                // the second record of any page is labelled BillPayment 2; the
                                // token argument is empty for the final record and the running
                                // count otherwise.
                                ProcessRows(b, qbx, "BillPayment " + (k + 1), "", includeRetElementsList);
                            }
                            else{
                                ProcessRows(b, qbx, "BillPayment " + (k + 1), "" + recordCount, includeRetElementsList);
                            }
                        }
                        else{
                            // A skipped payment still pushes a row with the current count as
                            // rows@next while results remain.
                            if(qbInputItem.RemainingCount() > 0){
                                b.SetOutput("rows@next", "" + recordCount);
                                b.PushRow();
                            }
                        }
                    }
                    // The query is closed once a nonzero maxresults is reached or nothing remains,
                    // and is otherwise left open for the next call.
                    if((maximum == recordCount && maximum != 0) || qbInputItem.RemainingCount() == 0){
                        CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                    }
                }
                else{
                    // Fetches the stored query; each continuation must send pagesize again, or the
                    // query is cleaned up without output.
                    qbInputItem = (QueryRequest)QbRequestWriter.OpenConnections.Get(connectionGuid);
                    if(pageSize <= 0 || qbInputItem.RemainingCount() <= 0){
                        CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                    }
                    else{
                        if(maximum > 0 && recordCount >= maximum){
                            CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                        }
                        else{
                            string temp = b.GetInput("rows@next");
                            // Restores the count from the token; a non-integer token fails here
                            // and is wrapped by the outer catch.
                            recordCount = Int32.Parse(temp);
                            // The next page is loaded into the stored query and processed like the
                            // first page.
                            qbInputItem.Continue();
                            for(int k = 0; k < qbInputItem.ResultCount(); k++){
                                if(maximum > 0 && recordCount >= maximum){
                                    break;
                                }
                                ChargeRequest qbx = new ChargeRequest();
                                qbx.Config("EnforceMaxLength=False");
                                qbx.ParseResponse(qbInputItem.GetResultXml(k));
                                b.ClearOutput(null);

                               	if((b.GetInput("outputitem").Equals("applyto") && qbx.AppliedToCount() > 0) || b.GetInput("outputitem").Equals("transaction")){
                                    ++recordCount;
                                    if(maximum == recordCount || qbInputItem.RemainingCount() == 0){
                                        ProcessRows(b, qbx, "BillPayment " + (k + 1), "", includeRetElementsList);
                                    }
                                    else{
                                        ProcessRows(b, qbx, "BillPayment " + (k + 1), "" + recordCount, includeRetElementsList);
                                    }
                                }
                                else{
                                    if(qbInputItem.RemainingCount() > 0){
                                        b.SetOutput("rows@next", "" + recordCount);
                                        b.PushRow();
                                    }
                                }
                            }
                            // Same closing rule as after the first page.
                            if((maximum == recordCount && maximum != 0) || qbInputItem.RemainingCount() == 0){
                                CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                            }
                        }
                    }
                }
            }
            catch(Exception e){
                // Held for the finally block, which cleans up the query under this guid before
                // rethrowing.
                exception = e;
            }
            finally{
                // Only a failure triggers cleanup here, and the caller sees a QbxmlException built
                // from the composed message.
                if(exception != null){
                    CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                    throw(new QbxmlException(StringUtil.ComposeMessage(exception)));
                }
            }
        }


    }


    /// <summary>
    /// In the shown code this search differs from BillPaymentMatchSearch only in the request code
    /// that its Attach sets, 41 instead of 40.
    /// </summary>
    class BillPaymentSearch : BillPaymentRequest, ISessionContext
    {
        /// <summary>
        /// Returns the same descriptor text as BillPaymentMatchSearch, ending with
        /// BillPaymentRequest.OutputSchema.
        /// </summary>
        public string GetSessionId()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<mirorel:info                   desc='Searches BillPayment in QuickBooks by ref number, payment status, transaction dates.'>");
            sb.Append(QbRequestWriter.NamespaceDeclaration);
            sb.Append(QbRequestWriter.ConnectionInputSpecs);
            sb.Append("<input name='referencenumbermatchtype' desc='Type of match to perform on reference number.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
            sb.Append("<input name='referencenumber'            desc='The BillPayment reference number.' />");
            sb.Append("<input name='payeename'            desc='Payee name BillPayment(s) are recorded under.'/>");
            sb.Append("<input name='payeeid'              desc='Payee name BillPayment(s) are recorded under.'/>");
            sb.Append("<input name='accountspayable'      desc='Reference to the Accounts Payable account.'/>");
            sb.Append("<input name='accountspayableid'    desc='Reference to the Accounts Payable account.'/>");
            sb.Append("<input name='startdate'            desc='An alias for starttxndate. This input is deprecated and will be removed in the next version.'/>");
            sb.Append("<input name='enddate'              desc='An alias for endtxndate. This input is deprecated and will be removed in the next version.'/>");
            sb.Append("<input name='starttxndate'         desc='Earliest transaction date to search for (ex: 2011-01-01).'/>");       
            sb.Append("<input name='endtxndate'           desc='Latest transaction date to search for (ex: 2011-03-03).'/>");
            sb.Append("<input name='startmodifieddate'    desc='Earliest modified datetime to search for.'/>");
            sb.Append("<input name='endmodifieddate'      desc='Latest modified datetime to search for.'/>");
            sb.Append("<input name='maxresults'           desc='Maximum number of results to be returned from this search.'/>");
            sb.Append("<input name='includelinkedtxns'    desc='Whether or not to include linked transactions in the response. Set to either true or false.' default='true'/>");
            sb.Append("<input name='pagesize'             desc='Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.' default='0'/>");
            // As in the other payment search, only transaction and applyto are tested by Attach.
            sb.Append("<input name='outputitem'           desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,applyto'/>");
            sb.Append("<input name='includeretelements' desc='Elements to include in the response.' />");
            sb.Append("<input name='rows@next'          desc='Token identifying the next set of results.'/>");
            sb.Append("<input name='connectionguid'     desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            sb.Append(BillPaymentRequest.OutputSchema);
            sb.Append("</mirorel:info>");
            String temp = sb.ToString();
            return (temp);
        }

        /// <summary>
        /// Start-or-resume flow for bill payments with request code 41, emitting rows through
        /// ProcessRows.
        /// </summary>
        public void Attach(IDocumentModel b)
        {
			// Count of emitted payments, carried between pages through the rows@next token.
			int recordCount = 0;
			string nextToken = b.GetInput("rows@next");	//if null, find all that match search paramaters
			string connectionGuid = b.GetInput("connectionguid");
			Exception exception = null;
			QueryRequest qbInputItem = new QueryRequest();

			string includeRetElements = b.GetInput("includeretelements");
			FieldSet<string> includeRetElementsList = new FieldSet<string>();
			// Runs before the try, so a failure here is not wrapped and skips cleanup.
			QbRequestWriter.SplitIntoList(includeRetElements, includeRetElementsList);

            try{
                int maximum = 0;
                int pageSize = 0;
                string error = b.GetInput("");
                string tempMaximum = b.GetInput("maxresults");
                string tempPageSize = b.GetInput("pagesize");
                if(!string.IsNullOrEmpty(tempPageSize)){
                    try{
                        // A fractional value is truncated; text that cannot be converted raises
                        // the PageSize error, which is wrapped again by the outer catch.
                        pageSize = (int)Convert.ToDouble(tempPageSize);
                    }
                    catch(Exception e){
                        throw (new QbxmlException("A non-integral value was specified for PageSize, which must be an integer."));
                    }
                }
                double qbXMLVersionRequired = GetQbXMLVersionsNeeded(error);
                // Paging needs qbXML 5.0 or higher; below that the search runs once with no page
                // size.
                if(qbXMLVersionRequired < 5.0) {
                    pageSize = 0;
                }
                // MaxReturned becomes the page size unless maxresults is positive and no larger
                // than one page.
                if(pageSize > 0){
                    if(! string.IsNullOrEmpty(tempMaximum)){
                        maximum = (int)Convert.ToDouble(tempMaximum);
					}
                    if(maximum <= 0 || maximum > pageSize){
                        qbInputItem.SetMaxReturned(pageSize);
                    }
                }
				bool startingResultRetrieval = true;
				// A token, a guid and an open guid are all needed to resume; either one alone is
				// rejected.
				if(!string.IsNullOrEmpty(nextToken) &&
					!string.IsNullOrEmpty(connectionGuid) &&
					QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)) {
					startingResultRetrieval = false;
				}
				else {
					if(!string.IsNullOrEmpty(nextToken)) {
						throw (new FileReadException("500", "Unable to retrieve next page of results from a closed connection."));
					}
					else if(!string.IsNullOrEmpty(connectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(connectionGuid)) {
						throw (new FileReadException("500", "Attempted to retrieve next page of results without a starting point."));
					}
				}

				if(startingResultRetrieval) {
                    // Stored before execution so a later call with this guid can continue the same
                    // query.
                    QbRequestWriter.OpenConnections.Put(connectionGuid, qbInputItem);
                    ConfigureQuerySession(b, qbInputItem, connectionGuid);
                    // Request code 41; this is the value that sets this search apart from
                    // BillPaymentMatchSearch.
                    qbInputItem.SetRequestType(41);    //Query
                    string accRef = b.GetInput("accountspayable");
                    string accRefId = b.GetInput("accountspayableid");
                    // Payee inputs fill the vendor name and id arguments of ApplyQueryFilters.
                    string vendorName = b.GetInput("payeename");
                    string vendorId = b.GetInput("payeeid");
                    string referenceNumber = b.GetInput("referencenumber");
                    // Transaction dates start from the startdate and enddate aliases and are
                    // replaced by non-empty starttxndate and endtxndate.
                    string txndate1 = FormatIsoDate(b.GetInput("startdate"));
                    string txndate2 = FormatIsoDate(b.GetInput("enddate"));
                    string lmodDate1 = "";
                    string lmodDate2 = "";
					if(!string.IsNullOrEmpty(b.GetInput("starttxndate"))) {
						txndate1 = FormatIsoDate(b.GetInput("starttxndate"));
					}
					if(!string.IsNullOrEmpty(b.GetInput("endtxndate"))) {
						txndate2 = FormatIsoDate(b.GetInput("endtxndate"));
					}
					lmodDate1 = FormatRequestDate(b, b.GetInput("startmodifieddate"));
					lmodDate2 = FormatRequestDate(b, b.GetInput("endmodifieddate"));
					if(!string.IsNullOrEmpty(includeRetElements)) {
						qbInputItem.AddConfig("IncludeRetElements=" + includeRetElements);
					}
                    ApplyQueryFilters(b, qbInputItem, referenceNumber, vendorName, vendorId, accRef, accRefId,
                        txndate1, txndate2, lmodDate1, lmodDate2, tempMaximum);
                    // Logged after the filters, before the page size is applied again and the
                    // query runs.
                    LogSearchRequest(b, qbInputItem);
                    if(pageSize > 0){
                        if(! string.IsNullOrEmpty(tempMaximum)){
                            maximum = (int)Convert.ToDouble(tempMaximum);
                        }
                        // Set after ApplyQueryFilters, so the page size is the last MaxReturned
                        // value when paging applies.
                        if(maximum <= 0 || maximum > pageSize){
                            qbInputItem.SetMaxReturned(pageSize);
                        }
                    }
                    qbInputItem.Execute();

                    for(int k = 0; k < qbInputItem.ResultCount(); k++){
                        if(maximum > 0 && recordCount >= maximum){
                            break;
                        }
                        // Each result becomes a ChargeRequest with EnforceMaxLength off, parsed
                        // from its XML.
                        ChargeRequest qbx = new ChargeRequest();
                        qbx.Config("EnforceMaxLength=False");
                        qbx.ParseResponse(qbInputItem.GetResultXml(k));
                        b.ClearOutput(null);

                        // transaction keeps every payment and applyto keeps only those with
                        // AppliedToCount above 0, compared case-sensitively.
                        if((b.GetInput("outputitem").Equals("applyto") && qbx.AppliedToCount() > 0) || b.GetInput("outputitem").Equals("transaction")){
                            ++recordCount;
                            if(maximum == recordCount || qbInputItem.RemainingCount() == 0){
                                // The label counts from 1 within the current page; the final
                                // record gets an empty token and the others get the running count.
                                ProcessRows(b, qbx, "BillPayment " + (k + 1), "", includeRetElementsList);
                            }
                            else{
                                ProcessRows(b, qbx, "BillPayment " + (k + 1), "" + recordCount, includeRetElementsList);
                            }
                        }
                        else{
                            // A token-only row keeps the caller able to ask for the next page when
                            // a record is skipped.
                            if(qbInputItem.RemainingCount() > 0){
                                b.SetOutput("rows@next", "" + recordCount);
                                b.PushRow();
                            }
                        }
                    }
                    // The query is closed when a nonzero maxresults is reached or no results
                    // remain.
                    if((maximum == recordCount && maximum != 0) || qbInputItem.RemainingCount() == 0){
                        CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                    }
                }
                else{
                    // The stored query is fetched by guid; without a positive pagesize on this
                    // call, or with nothing remaining, it is cleaned up and no rows are written.
                    qbInputItem = (QueryRequest)QbRequestWriter.OpenConnections.Get(connectionGuid);
                    if(pageSize <= 0 || qbInputItem.RemainingCount() <= 0){
                        CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                    }
                    else{
                        if(maximum > 0 && recordCount >= maximum){
                            CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                        }
                        else{
                            string temp = b.GetInput("rows@next");
                            // Restores the running count from the token; Int32.Parse failures go
                            // to the outer catch.
                            recordCount = Int32.Parse(temp);
                            // Loads the next page into the stored query, which the loop then
                            // processes like the first page.
                            qbInputItem.Continue();
                            for(int k = 0; k < qbInputItem.ResultCount(); k++){
                                if(maximum > 0 && recordCount >= maximum){
                                    break;
                                }
                                ChargeRequest qbx = new ChargeRequest();
                                qbx.Config("EnforceMaxLength=False");
                                qbx.ParseResponse(qbInputItem.GetResultXml(k));
                                b.ClearOutput(null);

                               	if((b.GetInput("outputitem").Equals("applyto") && qbx.AppliedToCount() > 0) || b.GetInput("outputitem").Equals("transaction")){
                                    ++recordCount;
                                    if(maximum == recordCount || qbInputItem.RemainingCount() == 0){
                                        ProcessRows(b, qbx, "BillPayment " + (k + 1), "", includeRetElementsList);
                                    }
                                    else{
                                        ProcessRows(b, qbx, "BillPayment " + (k + 1), "" + recordCount, includeRetElementsList);
                                    }
                                }
                                else{
                                    if(qbInputItem.RemainingCount() > 0){
                                        b.SetOutput("rows@next", "" + recordCount);
                                        b.PushRow();
                                    }
                                }
                            }
                            // Same closing rule as after the first page.
                            if((maximum == recordCount && maximum != 0) || qbInputItem.RemainingCount() == 0){
                                CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                            }
                        }
                    }
                }
            }
            catch(Exception e){
                // Kept so the finally block can clean up the query before reporting the failure.
                exception = e;
            }
            finally{
                // After a failure the query under this guid is cleaned up, and a QbxmlException
                // carrying the composed message is thrown.
                if(exception != null){
                    CleanUpQBXMLInfo(b, qbInputItem, connectionGuid);
                    throw(new QbxmlException(StringUtil.ComposeMessage(exception)));
                }
            }
        }
    }
}
