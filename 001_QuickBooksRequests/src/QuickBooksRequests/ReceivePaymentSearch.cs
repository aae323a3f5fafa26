/*
 * Runs a ReceivePayment search in QuickBooks, using the same start-or-resume paging as the
 * purchase-order and sales-order searches. A call without rows@next stores a new QueryRequest
 * under connectionguid in QbRequestWriter.OpenConnections, and a call with rows@next and an open
 * guid continues from that count on the stored request. This search adds deposit-account filters,
 * calls W(false) before logging, counts records for outputitem applyto through
 * RecordBridge.GetRecordCount, and writes each counted record through WriteResponseBody with a
 * label built from its index. includeretelements is split into forbiddenRetElements once, before
 * the try block, and passed to every write; F is called with the guid when the cap is reached,
 * when S() returns 0, or after any exception.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Data.Common;
namespace QuickBooksRequests {
	/// <summary>
	/// Helpers called without a receiver, such as ApplyQueryFilters, WriteResponseBody and F, are
	/// not declared here and resolve through ReceivePaymentBase.
	/// </summary>
	internal class ReceivePaymentSearch : ReceivePaymentBase, ISessionContext {
		
		
		/// <summary>
		/// Returns descriptor markup: the info element, the shared namespace and connection specs,
		/// one input element per parameter, then ReceivePaymentBase.OutputSpecs before the closing
		/// tag.
		/// </summary>
		public string GetSessionId() {
			TextBuilder retstring = new TextBuilder();
			
			retstring.PL("<mirorel:info                          desc=\'Searches ReceivePayments in QuickBooks by ref number, payment status, transaction dates, and/or customer name.\'>");
			retstring.PL(QbRequestWriter.NamespaceDeclaration);
			retstring.PL(QbRequestWriter.ConnectionInputSpecs);
			retstring.PL("<input name=\'referencenumbermatchtype\' desc=\'Type of match to perform on reference number.\' values=\'EXACT, STARTSWITH, ENDSWITH, CONTAINS\' default=\'CONTAINS\' />");
			retstring.PL("<input name=\'referencenumber\'            desc=\'The ReceivePayments reference number.\' />");
			retstring.PL("<input name=\'customername\'         desc=\'Customer name receivepayment(s) are recorded under.\'/>");
			retstring.PL("<input name=\'customerid\'           desc=\'Customer id receivepayment(s) are recorded under.\'/>");
			retstring.PL("<input name=\'deposittoaccountname\'        desc=\'Account to deposit funds to.\' /> ");
			retstring.PL("<input name=\'deposittoaccountid\'          desc=\'Account to deposit funds to.\' /> ");
			retstring.PL("<input name=\'startdate\'            desc=\'An alias for starttxndate. This input is deprecated and will be removed in the next version.\'/>");
			retstring.PL("<input name=\'enddate\'              desc=\'An alias for endtxndate. This input is deprecated and will be removed in the next version.\'/>");
			retstring.PL("<input name=\'starttxndate\'         desc=\'Earliest transaction date to search for (ex: 2011-01-01).\'/>");
			retstring.PL("<input name=\'endtxndate\'           desc=\'Latest transaction date to search for (ex: 2011-03-03).\'/>");
			retstring.PL("<input name=\'startmodifieddate\'    desc=\'Earliest modified datetime to search for.\'/>");
			retstring.PL("<input name=\'endmodifieddate\'      desc=\'Latest modified datetime to search for.\'/>");
			retstring.PL("<input name=\'maxresults\'           desc=\'Maximum number of results to be returned from this search.\'/>");
			retstring.PL("<input name=\'includelineitems\'     desc=\'Whether or not to include line items in the response. Set to either true or false.\' default=\'true\'/>");
			retstring.PL("<input name=\'pagesize\'             desc=\'Page size used for retrieving results in multiple pages. Defaults to 0, which means results will be retrieved in one query. This requires QBXML Version 5.0 or higher to be used.\' default=\'0\'/>");
			// outputitem offers only transaction and applyto, the two values Attach compares
			// against.
			retstring.PL("<input name=\'outputitem\'         desc=\'The type of item to output. Unless otherwise specified, each output item will be a transaction.\' default=\'transaction\' values=\'transaction,applyto\'/>");
			retstring.PL("<input name=\'includeretelements\' desc=\'Elements to include in the response.\' />");
			retstring.PL("<input name=\'rows@next\'          desc=\'Token identifying the next set of results.\'/>");
			retstring.PL("<input name=\'connectionguid\'     desc=\'A unique guid used to identify an individual connection to QuickBooks.\'/>");
			retstring.PL(ReceivePaymentBase.OutputSpecs);
			retstring.PL("</mirorel:info>");
			
			string result = retstring.ToString();
			
			return result;
		}
		
		/// <summary>
		/// Each call either starts or resumes a search; only rows@next carries the running count
		/// from one call to the next.
		/// </summary>
		public void Attach(IDocumentModel mirorelResult) {
			int nTotalResponses = 0;
			string paramrowsnext = mirorelResult.Yh("rows@next");
			string paramConnectionGuid = mirorelResult.Yh("connectionguid");
			Exception checkForException = null;
			QueryRequest qbXmlCtrl = new QueryRequest();
			
			// Read outside the try and used twice: by the dF call in the new-search branch and by
			// the forbiddenRetElements list given to every WriteResponseBody.
			string strIncludeRetElements = mirorelResult.Yh("includeretelements");
			
			// build list of special params that could be used to retrieve data (for errors and warnings)
			FieldSet<string>
			forbiddenRetElements = new FieldSet<string>();
			// This runs before the try, so a failure here is not caught and F is not called for
			// the guid.
			QbRequestWriter.SplitIntoList(strIncludeRetElements, forbiddenRetElements);
			
			
			try {
				int nPageSize = 0;
				int nMaxResults = 0;
				// As in the other search classes, this value feeds only the version check, not a
				// date filter.
				string strstartdate = mirorelResult.Yh("");
				string strmaxresults = mirorelResult.Yh("maxresults");
				
				// handle pagesize
				string strPageSize = mirorelResult.Yh("pagesize");
				if (!StringUtil.wG(strPageSize)) {
					try {
						nPageSize = (int)BoolParser.Q(strPageSize);
					} catch (Exception ex) {
						// Any parse failure gets this fixed message and is then rewrapped by the
						// outer catch after F runs.
						throw new QbxmlException("A non-integral value was specified for PageSize, which must be an integer.");
					}
				}
				//check if version is supported
				double version = ParseAmountOrNegative(strstartdate);
				
				//minimum supported QBXML version for paging
				if (version < 5.0) {
					// Below 5.0, for example 4.0, paging is off, so maxresults is never parsed and
					// the loops run without a cap.
					nPageSize = 0;
				}
				
				//if paging is enabled
				
				if (nPageSize > 0) {
					
					if (!StringUtil.wG(strmaxresults)) {
						// maxresults is parsed only with paging on; a bad value has no message of
						// its own and surfaces through the outer catch.
						nMaxResults = (int)BoolParser.Q(strmaxresults);
					}
					
					// With pagesize 10, maxresults 30 calls F(10), while maxresults 5 skips it.
					if (nMaxResults <= 0 || nMaxResults > nPageSize) {
						qbXmlCtrl.F(nPageSize);
					}
					
				}
				
				
				// ensure we don't request data for a closed connection
				
				bool bProceed = true;
				// check if we're requesting results from an open connection.
				// if not, we'll want to start a new search and cache the results for
				// use with later requests.
				if ((!StringUtil.wG(paramrowsnext))
				    &&
				    (!StringUtil.wG(paramConnectionGuid))
				    &&
				    QbRequestWriter.OpenConnections.ContainsKey(paramConnectionGuid)
				   ) {
					// Resuming needs rows@next, a connectionguid and an OpenConnections entry for
					// that guid, all at once.
					bProceed = false;
				} else {
					// error out if we're trying to fetch the next page
					// from a connection that is no longer open,
					// or if we're starting a new search on a connection that is still open.
					if (!StringUtil.wG(paramrowsnext)) {
						// Any rows@next without a stored entry for the guid ends here.
						throw new FileReadException("500", "Unable to retrieve next page of results from a closed connection.");
					} else if (!StringUtil.wG(paramConnectionGuid) && QbRequestWriter.OpenConnections.ContainsKey(paramConnectionGuid)) {
						// A stored guid with no rows@next ends here, so a new search never starts
						// under a guid OpenConnections already holds.
						throw new FileReadException("500", "Attempted to retrieve next page of results without a starting point.");
					}
				}
				
				if (bProceed) {
					// Stored before any query work, so the next call with this guid and rows@next
					// finds it.
					QbRequestWriter.OpenConnections.l(paramConnectionGuid, qbXmlCtrl);
					ConfigureQuerySession(mirorelResult, qbXmlCtrl, paramConnectionGuid);
					
					qbXmlCtrl.e(16);
					string refnum = mirorelResult.Yh("referencenumber");
					string customername = mirorelResult.Yh("customername");
					string customerid = mirorelResult.Yh("customerid");
					string deptoacctname = mirorelResult.Yh("deposittoaccountname");
					string deptoacctid = mirorelResult.Yh("deposittoaccountid");
					// A starttxndate or endtxndate that passes the !wG test overrides these older
					// aliases.
					string startdate = FormatIsoDate(mirorelResult.Yh("startdate"));
					string enddate = FormatIsoDate(mirorelResult.Yh("enddate"));
					if( ! StringUtil.wG(mirorelResult.Yh("starttxndate")) ) {
						startdate = FormatIsoDate(mirorelResult.Yh("starttxndate"));
					}
					if( ! StringUtil.wG(mirorelResult.Yh("endtxndate")) ) {
						enddate = FormatIsoDate(mirorelResult.Yh("endtxndate"));
					}
					string startmoddate = FormatRequestDate(mirorelResult, mirorelResult.Yh("startmodifieddate"));
					string endmoddate = FormatRequestDate(mirorelResult, mirorelResult.Yh("endmodifieddate"));
					
					if (!StringUtil.wG(strIncludeRetElements)) {
						qbXmlCtrl.dF("IncludeRetElements=" + strIncludeRetElements);
					}
					
					// Unlike the purchase-order and sales-order searches, this call fills the
					// deposit account name and id slots.
					this.ApplyQueryFilters(mirorelResult, qbXmlCtrl, refnum, customername, customerid, deptoacctname, deptoacctid, startdate, enddate, startmoddate, endmoddate, strmaxresults);
					
					// Only this search calls W(false); it runs after the filters and before
					// logging.
					qbXmlCtrl.W(false);
					LogSearchRequest(mirorelResult, qbXmlCtrl);
					
					if (nPageSize > 0) {
						if (nMaxResults <= 0 || nMaxResults > nPageSize) {
							qbXmlCtrl.F(nPageSize);
						}
						
					}
					// a() begins a new search; the resume branch calls c() on the stored request
					// instead.
					qbXmlCtrl.a();
					int i;
					for (i = 0; i < qbXmlCtrl.I() ; i++) {
						// With maxresults 2, the pass after the second counted record breaks.
						if (nMaxResults > 0 && nTotalResponses >= nMaxResults ) {
							break;
						}
						
						RecordBridge resultCtrl = new RecordBridge();
						resultCtrl.TransformText("EnforceMaxLength=False");
						resultCtrl.SetLeadText(qbXmlCtrl.N(i));
						
						mirorelResult.Yr(null);
						// applyto counts a record only when GetRecordCount() is above 0,
						// transaction counts every record, and any other outputitem value,
						// lineitem included, counts none.
						if ((mirorelResult.Yh("outputitem").Equals("applyto") && resultCtrl.GetRecordCount() > 0)  ||
						    mirorelResult.Yh("outputitem").Equals("transaction")
						   ) {
							nTotalResponses++;
							
							// The last record, where the cap is reached or S() returns 0, gets an
							// empty count string. The label uses the index within this call, so i
							// = 0 gives "ReceivePayment 1".
							if (nMaxResults == nTotalResponses || qbXmlCtrl.S() == 0) {
								WriteResponseBody(mirorelResult, resultCtrl, "ReceivePayment " + (i + 1), "", forbiddenRetElements);
							} else {
								// Earlier records pass their running count, for example "2" for
								// the second counted one.
								WriteResponseBody(mirorelResult, resultCtrl, "ReceivePayment " + (i + 1), Convert.ToString(nTotalResponses), forbiddenRetElements);
							}
						} else {
							if (qbXmlCtrl.S() > 0) {
								// For an uncounted record while S() is above 0, the current count
								// is written under rows@next, the key the resume branch parses.
								mirorelResult.Yw("rows@next", Convert.ToString(nTotalResponses));
								mirorelResult.Ps();
							}
						}
					}
					// Reads as (cap reached and cap not 0) or S() is 0; otherwise F is not called
					// and the stored request is left for the next call.
					if (nMaxResults == nTotalResponses && nMaxResults != 0 ||
					    qbXmlCtrl.S() == 0) {
						F(mirorelResult, qbXmlCtrl, paramConnectionGuid);
					}
					
					
				} else {
					// The stored request replaces the one built at the top of this call, but this
					// call's pagesize and maxresults still apply.
					qbXmlCtrl = (QueryRequest)(QbRequestWriter.OpenConnections.a(paramConnectionGuid));
					// pageSize may have been updated since previous request
					if (nPageSize > 0 && qbXmlCtrl.S() > 0) {
						if (nMaxResults > 0 && nTotalResponses >= nMaxResults) {
							F(mirorelResult, qbXmlCtrl, paramConnectionGuid);
						} else {
							string strParamRowsNext = mirorelResult.Yh("rows@next");
							// With rows@next "7", counting resumes at 7; a non-numeric token
							// throws and goes through the outer catch.
							nTotalResponses = int.Parse(strParamRowsNext);
							
							qbXmlCtrl.c();
							int i;
							// i restarts at 0, so labels restart at "ReceivePayment 1" on each
							// call, while the running count continues from rows@next.
							for (i = 0; i < qbXmlCtrl.I() ; i++) {
								if (nMaxResults > 0 && nTotalResponses >= nMaxResults) {
									break;
								}
								
								RecordBridge resultCtrl = new RecordBridge();
								resultCtrl.TransformText("EnforceMaxLength=False");
								resultCtrl.SetLeadText(qbXmlCtrl.N(i));
								
								mirorelResult.Yr(null);
								if ((mirorelResult.Yh("outputitem").Equals("applyto")  && resultCtrl.GetRecordCount() > 0) ||
								    mirorelResult.Yh("outputitem").Equals("transaction")
								   ) {
									nTotalResponses++;
									
									if (nMaxResults == nTotalResponses || qbXmlCtrl.S() == 0) {
										WriteResponseBody(mirorelResult, resultCtrl, "ReceivePayment " + (i + 1), "", forbiddenRetElements);
									} else {
										WriteResponseBody(mirorelResult, resultCtrl, "ReceivePayment " + (i + 1), Convert.ToString(nTotalResponses), forbiddenRetElements);
									}
								} else {
									if (qbXmlCtrl.S() > 0) {
										mirorelResult.Yw("rows@next", Convert.ToString(nTotalResponses));
										mirorelResult.Ps();
									}
								}
							}
							
							if (nMaxResults == nTotalResponses &&
							    nMaxResults != 0 ||
							    qbXmlCtrl.S() == 0) {
								F(mirorelResult, qbXmlCtrl, paramConnectionGuid);
							}
							
							
						}
					} else {
						// Paging is off in this call or S() is 0, so no record is written.
						F(mirorelResult, qbXmlCtrl, paramConnectionGuid);
					}
				}
			}//end of try
			catch (Exception ex) {
				// Any exception from the try, including the FileReadException thrown above, is
				// kept so F runs before the rethrow.
				checkForException = ex;
			}
			finally {
				// close connection if exception was caught
				if (checkForException != null) {
					F(mirorelResult, qbXmlCtrl, paramConnectionGuid);
					
					// Callers get a QbxmlException with StringUtil.my's text; the original
					// exception type is not kept.
					throw new QbxmlException(StringUtil.my(checkForException));
				}
			}
		}
	}
}
