/*
 * Builds a qbXML TransactionQueryRq string from the inputs of a request document, passes it to
 * QueueBridge.Lookup, and writes the fields of each returned transaction back into the document.
 * Attach builds the request by string concatenation. An id alone yields a TxnID query. Otherwise
 * reference-number, modified-date, transaction-date, list, type, posting and paid-status filters
 * are appended in turn, with BuildFilter producing the entity, account, item and class filters.
 * ParseResponse walks the TransactionQueryRs results and reads each field through SendSafely, so
 * an absent element becomes an empty string instead of an error. GetSessionId returns the metadata
 * text describing the accepted inputs and produced outputs.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Contains a class for a stored procedure that searches transactions.
	/// </summary>
	internal class TransactionQueryAction : QbRequestWriter, ISessionContext
	{
        private static readonly String ProcedureName = "searchtransactions";
		
		/// <summary>
		/// Constructs the qbXML TransactionQueryRq element from values in the request document.
		/// </summary>
		/// <param name="document">Document holding the request being executed.</param>
		public void Attach(IDocumentModel document)
		{
			QueueBridge bridge = new QueueBridge();

			String version = document.Yh("");
			// The version is checked against 4.0 before any XML is built, and the same string goes
			// into the qbxml processing instruction, so the request declares whatever version was
			// supplied.
			RequireMinQbXmlVersion(version, 4.0);
			String request = "<?xml version=\"1.0\" ?><?qbxml version=\"" + version + "\"?>"; 
			// onError="stopOnError" tells QuickBooks to halt the message set at the first request
			// that fails.
			request = request + "<QBXML><QBXMLMsgsRq onError=\"stopOnError\"><TransactionQueryRq>";
			
			try
			{
                // Ur runs inside the try, so an exception from it reaches the same catch as the
                // element building below.
                Ur(document, bridge);

				// An id takes precedence: when StringUtil.wG gives false for it, only a TxnID
				// element is added and every filter in the else branch is skipped, as the id input
				// description in GetSessionId states.
				String id= document.Yh("id");
				if (!StringUtil.wG(id))
				{
					request = request + WrapXmlElement("TxnID", id);
				} 
				else
				{

					// qbXML expects child elements in schema order, and the appends below follow
					// it (MaxReturned, reference filter, modified and transaction date filters,
					// entity, account, item and class filters, type, posting, paid status), so a
					// new filter must be placed at its schema position.
					String maxResults = document.Yh("maxresults");
					if (!StringUtil.wG(maxResults))
					{
						request = request + WrapXmlElement("MaxReturned", maxResults);
					}

					String referenceNumber = document.Yh("referencenumber");
					if (!StringUtil.wG(referenceNumber))
					{
						// The reference number is added only when a match type is also present; if
						// StringUtil.wG gives true for the match type, referencenumber is dropped.
						// The match type is compared after ToUpper, so "startsWith" selects the
						// STARTSWITH branch.
						String matchType = document.Yh("referencenumbermatchtype");
						if (!StringUtil.wG(matchType))
						{	
							matchType = matchType.ToUpper();
							if (matchType.Equals("EXACT"))
							{
								// EXACT maps to RefNumberCaseSensitive instead of a
								// RefNumberFilter with a MatchCriterion.
								request = request + WrapXmlElement("RefNumberCaseSensitive", referenceNumber);
							} 
							else if (matchType.Equals("STARTSWITH")) 
							{
								request = request + WrapXmlElementWithValue("RefNumberFilter", WrapXmlElement("MatchCriterion", "StartsWith"), WrapXmlElement("RefNumber", referenceNumber));
							} 
							else if (matchType.Equals("ENDSWITH")) 
							{
								request = request + WrapXmlElementWithValue("RefNumberFilter", WrapXmlElement("MatchCriterion", "EndsWith"), WrapXmlElement("RefNumber", referenceNumber));
							} 
							else if (matchType.Equals("CONTAINS")) 
							{
								request = request + WrapXmlElementWithValue("RefNumberFilter", WrapXmlElement("MatchCriterion", "Contains"), WrapXmlElement("RefNumber", referenceNumber));
							} 
							else if (matchType.Equals("RANGE")) 
							{
								try 
								{
									// Example: "501:505" splits into FromRefNumber 501 and
									// ToRefNumber 505, and "5:" yields an empty ToRefNumber. "5"
									// has no second part, so range[1] throws
									// IndexOutOfRangeException, and the catch turns it into a
									// QbxmlException that quotes the input.
									String[] range = referenceNumber.Split(':');
									request = request + WrapXmlElementWithValue("RefNumberRangeFilter", WrapXmlElement("FromRefNumber", range[0]), 
										WrapXmlElement("ToRefNumber", range[1]));
								}
								catch (Exception e) 
								{
									
									throw new QbxmlException("A matchtype of RANGE was specified, but an invalid range was specified in referencenumber: " + referenceNumber);
								}
							}
							else
							{
								// Any unrecognised match type rejects the whole request.
								throw new QbxmlException("An unknown matchtype was specified: " + matchType);
							}
						}
					}
				
					String modifiedDateMacro = document.Yh("modifieddatemacro");
					// Both modified-date bounds go through FormatRequestDate first, so the tests
					// below see the formatted values.
					String startModified = FormatRequestDate(document, document.Yh("startmodifieddate"));
					String endModified = FormatRequestDate(document, document.Yh("endmodifieddate"));
					// A range filter is built only when at least one bound is set and
					// TextHelper.W(modifiedDateMacro, "All") is true; otherwise a DateMacro
					// element carrying the modifieddatemacro value is appended.
					if (!(StringUtil.wG(startModified) && StringUtil.wG(endModified)) && TextHelper.W(modifiedDateMacro, "All"))
					{
						// With both bounds, From and To are both written; with one, the filter
						// holds only that bound. For example, start S with no end gives
						// FromModifiedDate S alone.
						if (!StringUtil.wG(startModified) && !StringUtil.wG(endModified))
						{
							request = request + WrapXmlElementWithValue("TransactionModifiedDateRangeFilter", WrapXmlElement("FromModifiedDate", startModified), WrapXmlElement("ToModifiedDate", endModified));
						} 
						else if (!StringUtil.wG(startModified)) 
						{
							request = request + WrapXmlElement("TransactionModifiedDateRangeFilter", WrapXmlElement("FromModifiedDate", startModified));
						} 
						else 
						{
							request = request + WrapXmlElement("TransactionModifiedDateRangeFilter", WrapXmlElement("ToModifiedDate", endModified));
						}
					} 
					else 
					{
						request = request + WrapXmlElement("TransactionModifiedDateRangeFilter", WrapXmlElement("DateMacro", modifiedDateMacro));
					}

					String transactionDateMacro = document.Yh("transactiondatemacro");
					String startTxnDate = FormatIsoDate(document.Yh(""));
					String endTxnDate  = FormatIsoDate(document.Yh(""));
					// The two dates are joined around a colon, with null read as nothing. Two
					// nulls give exactly ":", which the next test treats as no range, while start
					// S with end null gives "S:".
					String dateRange = (startTxnDate == null ? "" : startTxnDate) + ":" + (endTxnDate == null ? "" : endTxnDate);
					if (!StringUtil.wG(dateRange) && !dateRange.Equals(":") && TextHelper.W(transactionDateMacro, "All"))
					{
						try
						{
							String[] dates = StringUtil.O(dateRange, false, ":");
							// dates[0] and dates[1] become FromTxnDate and ToTxnDate. If
							// StringUtil.O returns fewer than two parts, the index throws and the
							// catch reports the combined range text.
							request = request + WrapXmlElementWithValue("TransactionDateRangeFilter", WrapXmlElement("FromTxnDate", dates[0]), WrapXmlElement("ToTxnDate", dates[1]));
						}
						catch (Exception e)
						{
							throw new QbxmlException("A daterange was specified, but an invalid range was specified: " + dateRange);
						}
					}
					else
					{
						request = request + WrapXmlElement("TransactionDateRangeFilter", WrapXmlElement("DateMacro", transactionDateMacro));
					}

					// Each call reads the lowercased name and its "type" companion, such as entity
					// and entitytype, and appends the returned element or an empty string.
					request = request + BuildFilter(document, "Entity");
					request = request + BuildFilter(document, "Account");				
					request = request + BuildFilter(document, "Item");				
					request = request + BuildFilter(document, "Class");			

					String type= document.Yh("type");
					if (!StringUtil.wG(type))
					{
						// The type value is placed unchanged inside TxnTypeFilter, so it must
						// already be one of the qbXML names listed in GetSessionId.
						request = request + WrapXmlElement("TransactionTypeFilter", WrapXmlElement("TxnTypeFilter", type));
					}

					String postingStatus= document.Yh("postingstatus");
					if (!StringUtil.wG(postingStatus))
					{
						// postingstatus is likewise passed through unchanged.
						request = request + WrapXmlElement("TransactionPostingStatusFilter", postingStatus);
					}

					String paidStatus= document.Yh("paidstatus");
					if (!StringUtil.wG(paidStatus))
					{
						// Paid status is translated after ToUpper: ALL to Either, PAID to Closed,
						// UNPAID to Open. Any other value adds no element.
						if (paidStatus.ToUpper().Equals("ALL"))
						{
							request = request + WrapXmlElement("TransactionPaidStatusFilter", "Either");
						}
						else if (paidStatus.ToUpper().Equals("PAID"))
						{
							request = request + WrapXmlElement("TransactionPaidStatusFilter", "Closed");
						}
						else if (paidStatus.ToUpper().Equals("UNPAID"))
						{
							request = request + WrapXmlElement("TransactionPaidStatusFilter", "Open");
						}
					}
				}
				// The closing tags are appended only when every step above has completed without
				// an exception.
				request = request + "</TransactionQueryRq></QBXMLMsgsRq></QBXML>";

			} 
			catch (Exception e)
			{
				// Any exception that IsNotFoundError does not accept is rethrown wrapped in a
				// QbxmlException, including QbxmlExceptions raised above.
				if (!this.IsNotFoundError(e))
				{
					throw new QbxmlException(e);
				}
			}
			// The string returned by bridge.Lookup for the built request is handed to
			// ParseResponse, which writes results into the same document.
			ParseResponse(document, bridge.Lookup(request));
		}

		/// <summary>
		/// Constructs a String representing the dynamic metadata of the stored procedure.
		/// </summary>
		/// <returns>A String representing the metadata of the Stored Procedure.</returns>
		public String GetSessionId()
		{
			// Input names listed here, such as referencenumber, entity, entitytype and paidstatus,
			// are the keys Attach and BuildFilter read. Outputs such as id, type and memo are keys
			// ParseResponse writes, so a rename on one side needs the same change on the other.
			TextBuilder buffer = new TextBuilder();
			buffer.PL("<mirorel:info                     desc='Performs a generic Transaction Query in QuickBooks. Allows broad searches, but does not return fully populated transactions. Not supported when using QuickBooks Online Edition.'>");
			buffer.PL(QbRequestWriter.NamespaceDeclaration);
			buffer.PL(QbRequestWriter.ConnectionInputSpec);
			buffer.PL("<input name=qbxmlversion       desc='The version of QBXML used. It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 4.0.'  def='4.0' />");
			buffer.PL("<input name=id             		desc='Quickbooks-assigned ID for a single transaction. Overrides all other search criteria. Will return only 1 result.'/>");
			buffer.PL("<input name=referencenumber       		desc='The number for transaction (e.g.: Invoice #, PO #, etc.). Case sensitive. Use a colon (ex: 501:505) to input the referencenumber as a range.'/>");
			buffer.PL("<input name=referencenumbermatchtype       		desc='The type of match to perform with referencenumber. If setting RANGE, referencenumber should be in the form (from:to), and either value may be omitted for an open ended range (e.g. 5:).' values='EXACT,STARTSWITH,ENDSWITH,CONTAINS,RANGE' default='EXACT' />");
			buffer.PL("<input name=transactiondatemacro   desc='Filters results based on date of transaction.' values='All, LastCalendarQuarter, LastCalendarQuarterToDate, LastCalendarYear, LastCalendarYearToDate, LastFiscalQuarterToDate, LastFiscalYearToDate, LastMonthToDate, LastWeekToDate, NextCalendarQuarter, NextCalendarYear, NextFiscalQuarter, NextFiscalYear, NextFourWeeks, NextMonth, NextWeek, ThisCalendarQuarter, ThisCalendarQuarterToDate, ThisCalendarYear, ThisCalendarYearToDate, ThisFiscalQuarter, ThisFiscalYear, ThisMonth, ThisWeek, ThisWeekToDate, Today, Yesterday' default='All' />");
			buffer.PL("<input name=modifieddatemacro    	desc='Filters results based on the last modified date of transaction in Quickbooks. Overrides moddaterange.' values='All, LastCalendarQuarter, LastCalendarQuarterToDate, LastCalendarYear, LastCalendarYearToDate, LastFiscalQuarterToDate, LastFiscalYearToDate, LastMonthToDate, LastWeekToDate, NextCalendarQuarter, NextCalendarYear, NextFiscalQuarter, NextFiscalYear, NextFourWeeks, NextMonth, NextWeek, ThisCalendarQuarter, ThisCalendarQuarterToDate, ThisCalendarYear, ThisCalendarYearToDate, ThisFiscalQuarter, ThisFiscalYear, ThisMonth, ThisWeek, ThisWeekToDate, Today, Yesterday' default='All' />");
			buffer.PL("<input name=entity          		desc='The customer, employee, vendor, or other name associated with the transaction. '/>");
			buffer.PL("<input name=entitytype      		desc='The type of match to perform with entity. ID refers to Quickbooks-assigned ListID for entity. WithChildren returns results matching children of the entity as well (i.e., matches a customer and the jobs for that customer).' values='Name, ID, NameWithChildren, IDWithChildren' default='Name' />");
			buffer.PL("<input name=account         		desc='The account associated with the transaction. '/>");
			buffer.PL("<input name=accounttype     		desc='The type of match to perform with account.' values='Name, ID, NameWithChildren, IDWithChildren' default='Name' />");
			buffer.PL("<input name=item            		desc='An item appearing on the transaction. '/>");
			buffer.PL("<input name=itemtype        		desc='The type of match to perform with item.' values='Name, ID, NameWithChildren, IDWithChildren' default='Name' />");
			buffer.PL("<input name=class           		desc='The class applied to the transaction. '/>");
			buffer.PL("<input name=classtype       		desc='The type of match to perform with class.' values='Name, ID, NameWithChildren, IDWithChildren' default='Name' />");
			buffer.PL("<input name=maxresults     		desc='Maximum number of results to be returned from this search.'/>");
			buffer.PL("<input name=type         		  desc='Type of transaction to return.' values='All, ARRefundCreditCard, Bill, BillPaymentCheck, BillPaymentCreditCard, BuildAssembly, Charge, Check, CreditCardCharge, CreditCardCredit, CreditMemo, Deposit, Estimate, InventoryAdjustment, Invoice, ItemReceipt, JournalEntry, LiabilityAdjustment, Paycheck, PayrollLiabilityCheck, PurchaseOrder, ReceivePayment, SalesOrder, SalesReceipt, SalesTaxPaymentCheck, Transfer, VendorCredit, YTDAdjustment' default='All'/>");
			buffer.PL("<input name=postingstatus   		desc='Posting status of transactions to return.' values='Either, NonPosting, Posting' default='Either' />");
			buffer.PL("<input name=paidstatus      		desc='Paid status of transactions to return.' values='ALL, PAID, UNPAID' default='ALL' />");
			buffer.PL("<input name=endmodifieddate     	desc='Latest modified date to search for. Limits the search to records modified on or before this date. Supported date format: yyyy-MM-dd.'/>");
			buffer.PL("<input name=startmodifieddate   	desc='Earliest modified date to search for. Limits the search to records modified on or after this date. Supported date format: yyyy-MM-dd.'/>");
			buffer.PL("<input name=endtxndate  	      desc='Latest transaction date to search for. Limits the search to transactions with a date on or before TransactionDateEnd. Supported date format: yyyy-MM-dd.'/>");
			buffer.PL("<input name=starttxndate  	    desc='Earliest transaction date to search for. Limits the search to transactions with a date on or after TransactionDateStart. Supported date format: yyyy-MM-dd.'/>");
			
			buffer.PL("<output name=type        		  desc='The transaction type of the result.' />");
			buffer.PL("<output name=id          		  desc='The Quickbooks-assigned unique ID of the transaction.' />");
			buffer.PL("<output name=timecreated       desc='The date the transaction was created in Quickbooks.' />");
			buffer.PL("<output name=timemodified      desc='The time the transaction was last modified in Quickbooks.' />");
			buffer.PL("<output name=entity        		desc='The name of the entity (customer, vendor, employee, other name) appearing on the transaction.' />");
			buffer.PL("<output name=entityid       		desc='The Quickbooks-assigned unique ID of the transaction entity.' />");
			buffer.PL("<output name=accountname    		desc='The name of the account appearing on the transaction.' />");
			buffer.PL("<output name=accountid      		desc='The Quickbooks-assigned unique ID of the transaction account.' />");
			buffer.PL("<output name=date        	   	desc='The date of the transaction.' />");
			buffer.PL("<output name=referencenumber      		desc='The reference number (Invoice #, PO #, etc.) of the transaction.' />");
			buffer.PL("<output name=amount         		desc='The amount of the transaction.' />");
			buffer.PL("<output name=memo           		desc='The memo appearing on the transaction.' />");
			buffer.PL("</mirorel:info>");
			String info = buffer.ToString();
			return info;
		}

		/// <summary>
		/// Builds one Transaction&lt;filterName&gt;Filter element around the value after
		/// StringUtil.wK. Example: "Account" with accounttype "namewithchildren" gives
		/// TransactionAccountFilter containing FullNameWithChildren. If the value is unset, or set
		/// with no type, "" is returned. An unrecognised type throws a QbxmlException such as "An
		/// unknown ACCOUNTtype was specified: ...".
		/// </summary>
		internal String BuildFilter(IDocumentModel document, String filterName) 
		{
			String value = document.Yh(filterName.ToLower());
			String filter = "";
			if (!StringUtil.wG(value))
			{
				value = StringUtil.wK(value);
				String matchType = document.Yh(filterName.ToLower() + "type");
				if (!StringUtil.wG(matchType))
				{
					// Upper-casing makes the match type case-insensitive, so "idWithChildren"
					// selects IDWITHCHILDREN.
					matchType = matchType.ToUpper();
					if (matchType.Equals("ID"))
					{
						filter = WrapXmlElement("Transaction" + filterName + "Filter", WrapXmlElement("ListID", value));
					} 
					else if (matchType.Equals("IDWITHCHILDREN"))
					{
						filter = WrapXmlElement("Transaction" + filterName + "Filter", WrapXmlElement("ListIDWithChildren", value));
					}
					else if (matchType.Equals("NAME"))
					{
						filter = WrapXmlElement("Transaction" + filterName + "Filter", WrapXmlElement("FullName", value));
					}
					else if (matchType.Equals("NAMEWITHCHILDREN"))
					{
						filter = WrapXmlElement("Transaction" + filterName + "Filter", WrapXmlElement("FullNameWithChildren", value));
					}
					else
					{
						throw new QbxmlException("An unknown " + filterName.ToUpper() + "type was specified: " + matchType);
					}
				}
			}
			return filter;
		}

		/// <summary>
		/// Uses its own QueueBridge: the response goes to SetBegin, basePath to SetKey, and
		/// GetIndex's value bounds the loop. Each result is then addressed by a 1-based index, as
		/// in basePath + "[1]/TxnID".
		/// </summary>
		internal void ParseResponse(IDocumentModel document, String response)
		{
			QueueBridge bridge = new QueueBridge();
			bridge.TransformText("EnforceMaxLength=False");
			bridge.SetBegin(response);
			String basePath = "/QBXML/QBXMLMsgsRs/TransactionQueryRs/";
			bridge.SetKey(basePath);
			int count = bridge.GetIndex();
			// Indices run from 1 to count inclusive, so a count of 0 writes nothing to the
			// document.
			for (int i = 1; i <= count; i++)
			{
				// Every field is fetched through SendSafely, so a result lacking an element, such
				// as a transaction with no Memo, gets "" for that field instead of ending the
				// loop.
				document.Yw("id", this.SendSafely(bridge, basePath + "[" + i + "]/TxnID"));
				document.Yw("timecreated", this.SendSafely(bridge, basePath + "[" + i + "]/TimeCreated"));
				document.Yw("timemodified", this.SendSafely(bridge, basePath + "[" + i + "]/TimeModified"));
				String type = this.SendSafely(bridge, basePath + "[" + i + "]/TxnType");
				document.Yw("type", type);
				document.Yw("entity", this.SendSafely(bridge, basePath + "[" + i + "]/EntityRef/FullName"));
				document.Yw("entityid", this.SendSafely(bridge, basePath + "[" + i + "]/EntityRef/ListID"));
				document.Yw("accountname", this.SendSafely(bridge, basePath + "[" + i + "]/AccountRef/FullName"));
				document.Yw("accountid", this.SendSafely(bridge, basePath + "[" + i + "]/AccountRef/ListID"));
				document.Yw("date", this.SendSafely(bridge, basePath + "[" + i + "]/TxnDate"));
				String referenceNumber = this.SendSafely(bridge, basePath + "[" + i + "]/RefNumber");
				document.Yw("referencenumber", referenceNumber);
				document.Yw("amount", this.SendSafely(bridge, basePath + "[" + i + "]/Amount"));
				document.Yw("currencyname", this.SendSafely(bridge, basePath + "[" + i + "]/CurrencyRef/FullName"));
        		document.Yw("currencyid", this.SendSafely(bridge, basePath + "[" + i + "]/CurrencyRef/ListID"));
        		document.Yw("exchangerate", this.SendSafely(bridge, basePath + "[" + i + "]/ExchangeRate"));
				document.Yw("memo", this.SendSafely(bridge, basePath + "[" + i + "]/Memo"));
				// document.Ps() is called once per result, after all of that result's fields are
				// written, so any new field must be written before it.
				document.Ps();
			}
		}

		/// <summary>
		/// Points the bridge at path and returns GetKey's value. Any exception from either call is
		/// replaced with "", which is what lets ParseResponse request optional elements without
		/// guarding each one.
		/// </summary>
		internal String SendSafely(QueueBridge bridge, String path)
		{
			try
			{
				bridge.SetKey(path);
				return bridge.GetKey();
			}
			catch(Exception e)
			{
				return "";
			}
		}

	}
}
