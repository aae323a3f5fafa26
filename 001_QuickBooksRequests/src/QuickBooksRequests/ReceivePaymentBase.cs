/*
 * Builds and reads back ReceivePayment requests for derived commands. It produces input and output
 * specs as text, copies document inputs onto a RecordBridge, and writes the bridge's results back
 * into the document. ReceivePaymentRequest.Attach calls ReadPaymentFields, which ends by building
 * applied-to rows in ProcessAppliedTo, then LogRequest; after the bridge's Flush it calls
 * ReadCustomFields and then ProcessResponse. GetQbXmlMode, 0 for Insert and 1 for Update, decides
 * whether existing rows are cleared or merged and which log header is written. The response path
 * writes either one transaction with its rows or a repeated set of fields per applied-to row.
 */
using System.Runtime.InteropServices;

namespace QuickBooksRequests
{
	/// <summary>
	/// Shared input handling and output for ReceivePayment commands.
	/// </summary>
    internal class ReceivePaymentBase : QbRequestWriter
    {
        /// <summary>
        /// Builds the input spec text by concatenation. The appliedto_behavior# entry is included
        /// only when GetQbXmlMode returns 1, so a derived class that overrides the mode changes the
        /// documented inputs. Names ending in # are the indexed inputs that ProcessAppliedTo reads
        /// per row.
        /// </summary>
        protected internal virtual string GetInputSpecs()
        {
            string val = "<input name='customername'               desc='The name of the customer. Either id or name must be provided.' />" +
						"<input name='customerid'                      desc='The id of the customer. Either id or name must be provided.' />" +
						"<input name='autoapply'                       desc='How the payment should be applied.' value='ExistingTransactions,FutureTransactions,Custom' />" +
						"<input name='appliedtorefid#'                 desc='The ref id to be applied. In a ReceivePayment message, each AppliedTo aggregate represents the transaction that this part of the payment is being applied to.' />" +
						"<input name='appliedtocreditappliedamount#'   desc='The credit applied amount to be applied.' />" +
						"<input name='appliedtocreditmemoid#'          desc='The credit memo id to be applied.' />" +
						"<input name='appliedtodiscountaccountid#'     desc='The discount account id to be applied.' />" +
						"<input name='appliedtodiscountaccountname#'   desc='The discount account name to be applied.' />" +
						"<input name='appliedtodiscountamount#'        desc='The discount amount to be applied.' />" +
						"<input name='appliedtopaymentamount#'         desc='The payment amount to be applied.' />" + 
						((GetQbXmlMode() == 1 /*Update*/) ?
						"<input name=appliedto_behavior#  desc='The behavior for the appliedto. This is required for updating appliedto. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") +
						"<input name='accountsreceivableid'            desc='A reference to the Accounts Receivable account where the money received from this transaction will go. This may be done with its Id or its full Name.' />" +
						"<input name='accountsreceivablename'          desc='A reference to the Accounts Receivable account where the money received from this transaction will go. This may be done with its Id or its full Name.' />" +
						"<input name='deposittoaccountid'              desc='The account id that the payment should be deposited to.' />" +
						"<input name='deposittoaccountname'            desc='The account name that the payment should be deposited to.' />" +
						"<input name='memo'                            desc='A memo to appear on internal reports.' />" +
						"<input name='referencenumber'                 desc='The number of the ReceivePayment' />" +
						"<input name='paymentmethodid'                 desc='The id of the paymentmethod to update.' />" +
						"<input name='paymentmethodname'               desc='A reference to the method of payment used. e.g. Cash.' />" +
						"<input name='date'                            desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.' />";
            return val;
        }

		/// <summary>
		/// Rebuilds the bridge's applied-to records from the indexed appliedto inputs. On insert
		/// the existing records are cleared and one record is appended per input index. Otherwise
		/// each input carries a behavior: ADD appends, other values find the record whose
		/// GetRecordSize equals the ref id (appending one if none matches), and DELETE then removes
		/// that record. Example: records A, B, C with inputs UPDATE B and ADD with ref D leave A,
		/// B, C, D, or B, D when deleteabsentlines names receivepaymentlineitems.
		/// </summary>
		protected internal void ProcessAppliedTo(IDocumentModel pRsCtx, RecordBridge pReq)
		{
			string[] originalAppliedTo = null;
			int overallAppliedtoCount = pRsCtx.Yd("appliedtorefid");
			// totalNewAdd is 0 for mode 0 and for mode 1 with no existing records, so both take
			// the insert path. Mode 1 with records, or any other mode, gives 1 and takes the merge
			// path.
			int totalNewAdd = (GetQbXmlMode() == 0 /*Insert*/) ? 0 : ((GetQbXmlMode() == 1 /*Update*/ && pReq.GetRecordCount() == 0) ? 0 : 1);

			if (totalNewAdd == 1)
			{
				// Snapshot of the ref ids held before any change, used at the end to find records
				// the inputs did not mention. It stays null on the insert path, which never reads
				// it.
				originalAppliedTo = new string[pReq.GetRecordCount()];
				for(int z = 0; z < pReq.GetRecordCount(); z++)
					originalAppliedTo[z] = pReq.GetRecordSize(z);
			}
			else
			{
				// Clearing makes record indexes line up with input indexes, since the insert path
				// then appends exactly one record per input.
				if (totalNewAdd == 0)
					pReq.ClearRecords();
			}

			// Comma-joined ref ids of every non-ADD input, DELETE ones included. The absent-line
			// pass treats an original ref found in this string as mentioned.
			string allAppliedLine = "";
			for(int u = 0; u < overallAppliedtoCount; u++)
			{
				string refID = pRsCtx.Ym("appliedtorefid", u);
				string appliedCreditAppliedAmount = pRsCtx.Ym("appliedtocreditappliedamount", u);
				string appliedCreditMemoID = pRsCtx.Ym("appliedtocreditmemoid", u);
				string appliedDiscountAccountID = pRsCtx.Ym("appliedtodiscountaccountid", u);
				string appliedDiscountAccountName = pRsCtx.Ym("appliedtodiscountaccountname", u);
				string appliedDiscountAmount = pRsCtx.Ym("appliedtodiscountamount", u);
				string appliedPaymentAmount = pRsCtx.Ym("appliedtopaymentamount", u);
				string appliedtoBehavior = pRsCtx.Ym("appliedto_behavior", u);
				// Defaults to the input index, which names the right record only on the insert
				// path, where records were cleared first.
				int matchedIndex = u;

				if (totalNewAdd == 1)
				{
					// On the merge path a missing behavior throws, which stops the whole request
					// before later inputs are applied.
					if (StringUtil.wG(appliedtoBehavior))
						throw new QbxmlException("The appliedto_behavior must be specified for Update items.");

					// The behavior is uppercased before comparing, so add, Add and ADD all append.
					// Any value other than ADD or DELETE is handled as an update of a matching
					// record.
					if (appliedtoBehavior.ToUpper().Equals("ADD"))
					{
						pReq.AddRecord();
						matchedIndex = pReq.GetRecordCount() - 1;
					}
					else
					{
						allAppliedLine = allAppliedLine + refID + ",";

						int z;
						for(z = 0; z < pReq.GetRecordCount(); z++)
						{
							if (refID.Equals(pReq.GetRecordSize(z)))
							{
								matchedIndex = z;
								break;
							}
						}
						
						// When the search runs off the end, z equals the count before AddRecord,
						// so matchedIndex points at the record just appended. Example: with 3
						// records and no match, z = 3 and the fourth record, at index 3, is
						// filled.
						if (z == pReq.GetRecordCount())
						{
							matchedIndex = z;
							pReq.AddRecord();
						}
					}

					// DELETE reuses the lookup above, so a ref with no matching record is appended
					// and then removed at once. The continue skips the field setters for the
					// removed record.
					if (appliedtoBehavior.ToUpper().Equals("DELETE"))
					{
						pReq.RemoveRecord(matchedIndex);
						continue;
					}
				}
				else
				{
					if (totalNewAdd == 0)
					{
						// The check reads autoapply from the document exactly as typed, so only
						// the value ExistingTransactions is rejected when rows are given on
						// insert.
						if (!StringUtil.wG(pRsCtx.Yh("autoapply")) && pRsCtx.Yh("autoapply").Equals("ExistingTransactions"))
							throw new QbxmlException("AutoApply must be set to either Custom or FutureTransactions if ApplyTo level details are specified when inserting a ReceivePayment!");

						pReq.AddRecord();
					}
				}					
					
				// Each setter runs only when HasRequestValue accepts the input, so on update a
				// field left out keeps the value the record already had.
				if(this.HasRequestValue(refID))
					pReq.SetRecordSize(matchedIndex, refID);

				if(this.HasRequestValue(appliedCreditAppliedAmount))
					pReq.SetRecordNote(matchedIndex, appliedCreditAppliedAmount);

				if(this.HasRequestValue(appliedCreditMemoID))
					pReq.SetRecordTitle(matchedIndex, appliedCreditMemoID);

				if(this.HasRequestValue(appliedDiscountAccountID))
					pReq.SetRecordTag(matchedIndex, appliedDiscountAccountID);

				if(this.HasRequestValue(appliedDiscountAccountName))
					pReq.SetRecordOwner(matchedIndex, appliedDiscountAccountName);

				if(this.HasRequestValue(appliedDiscountAmount))
					pReq.SetRecordStamp(matchedIndex, appliedDiscountAmount);

				if(this.HasRequestValue(appliedPaymentAmount))
					pReq.SetRecordColor(matchedIndex, appliedPaymentAmount);
			}

			// Runs only on the merge path, and only when deleteabsentlines contains
			// receivepaymentlineitems in any letter case; it removes original records that no
			// input named.
			if (totalNewAdd == 1 && !StringUtil.wG(pRsCtx.Yh("deleteabsentlines")))
			{
				string delLineStr = pRsCtx.Yh("deleteabsentlines").ToLower();
				if (delLineStr.Contains("receivepaymentlineitems"))
				{
					for (int u = 0; u < originalAppliedTo.Length; u++)
					{
						string origRef = originalAppliedTo[u];
						// IndexOf searches the comma-joined string, so this is a substring test
						// against that list.
						if (allAppliedLine.IndexOf(origRef) == -1)
						{
							for (int matchedLineIndex = 0; matchedLineIndex < pReq.GetRecordCount(); matchedLineIndex++)
							{
								// Only the first record carrying that ref is removed. The inner
								// loop starts from index 0 for each original ref, so earlier
								// removals do not shift the search.
								if (origRef.Equals(pReq.GetRecordSize(matchedLineIndex)))
								{
									pReq.RemoveRecord(matchedLineIndex);
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies the top-level payment inputs onto the bridge, each only when HasRequestValue
		/// accepts it, then builds the applied-to rows. ProcessAppliedTo reads autoapply from the
		/// document, not the bridge.
		/// </summary>
		protected internal void ReadPaymentFields(IDocumentModel pRsCtx, RecordBridge pReq)
		{
			string customer = pRsCtx.Yh("customername");
			if (this.HasRequestValue(customer))
				pReq.SetMarker(customer);

			string customerid = pRsCtx.Yh("customerid");
			if (this.HasRequestValue(customerid))
				pReq.SetOffset(customerid);

			string amount = pRsCtx.Yh("amount");
			if (this.HasRequestValue(amount))
				pReq.SetBuffer(amount);

			string autoapply = pRsCtx.Yh("autoapply");
			if (!StringUtil.wG(autoapply))
			{
				// autoapply is mapped to a number by case-sensitive match: ExistingTransactions to
				// 2, FutureTransactions to 1, Custom to 3. Any other text leaves the limit unset.
				// WriteTransactionFields maps the same numbers back, so the two tables must change
				// together.
				if (autoapply.Equals("ExistingTransactions"))
					pReq.SetLimit(2);
				else
					if (autoapply.Equals("FutureTransactions"))
					pReq.SetLimit(1);
				else
					if(autoapply.Equals("Custom"))
					pReq.SetLimit(3);
			}

			string accountsreceivableid = pRsCtx.Yh("accountsreceivableid");
			if(this.HasRequestValue(accountsreceivableid))
				pReq.SetPrimary(accountsreceivableid);

			string accountsreceivablename = pRsCtx.Yh("accountsreceivablename");
			if (this.HasRequestValue(accountsreceivablename))
				pReq.SetSecondary(accountsreceivablename);

			string deposittoaccountid = pRsCtx.Yh("deposittoaccountid");
			if (this.HasRequestValue(deposittoaccountid))
				pReq.SetSeparator(deposittoaccountid);

			string deposittoaccountname = pRsCtx.Yh("deposittoaccountname");
			if (this.HasRequestValue(deposittoaccountname))
				pReq.SetTerminator(deposittoaccountname);			

			string memo = pRsCtx.Yh("memo");
			if (this.HasRequestValue(memo))
				pReq.SetEncoding(memo);

			string referencenumber = pRsCtx.Yh("referencenumber");
			if (this.HasRequestValue(referencenumber))
				pReq.SetFirstToken(referencenumber);

			string paymentmethodname = pRsCtx.Yh("paymentmethodname");
			if (this.HasRequestValue(paymentmethodname))
				pReq.SetEscape(paymentmethodname);

			string paymentmethodid = pRsCtx.Yh("paymentmethodid");
			if (this.HasRequestValue(paymentmethodid))
				pReq.SetDelimiter(paymentmethodid);

			string date = pRsCtx.Yh("date");
			// The date passes through FormatIsoDate before it is stored on the bridge.
			if (this.HasRequestValue(date))
				pReq.SetNextToken(this.FormatIsoDate(date));

			this.ProcessAppliedTo(pRsCtx, pReq);
		}

		/// <summary>
		/// Sets IncludeRetElements through TransformText first. When customfield_name inputs are
		/// counted, it calls ResetText with GetFirstToken before the pairs are set and again after
		/// them. Names for which StringUtil.wG is true are skipped, and a null value is sent as an
		/// empty string. The second ResetText runs only if at least one pair was set.
		/// </summary>
		protected internal void ReadCustomFields(IDocumentModel pRsCtx, RecordBridge pRs)
		{
			int overallcount = pRsCtx.Yd("customfield_name");
			bool custFieldPopulated = false;

			pRs.TransformText("IncludeRetElements=TxnID,EditSequence,DataExtRet");

			if (overallcount > 0)
				pRs.ResetText(pRs.GetFirstToken());

			for(int u = 0; u < overallcount; u++)
			{
				string fieldName = pRsCtx.Ym("customfield_name", u);

				if (!StringUtil.wG(fieldName))
				{
					string fieldValue = pRsCtx.Ym("customfield_value", u);
					fieldValue = fieldValue == null ? "" : fieldValue;

					pRs.SetPair(fieldName, fieldValue);
					custFieldPopulated = true;
				}
			}

			if (custFieldPopulated)
				pRs.ResetText(pRs.GetFirstToken());				
		}

		/// <summary>
		/// Writes the response with a newly constructed FieldSet and an empty rows name.
		/// </summary>
		protected internal void ProcessResponse(IDocumentModel pRsCtx, RecordBridge pRs, string successmessage)
		{
			this.WriteResponse(pRsCtx, pRs, successmessage, new FieldSet<string>());
		}

		protected internal void WriteResponse(IDocumentModel pRsCtx, RecordBridge pRs, string successmessage, FieldSet<string> fields)
		{
			WriteResponseBody(pRsCtx, pRs, successmessage, "", fields);
		}

		/// <summary>
		/// Logs the raw response and sets IsInitialized before any output is written. Unless
		/// outputitem is exactly applyto, it writes the transaction fields once, then the indexed
		/// values of every applied-to row, then rows@next and the success message through Yf. With
		/// applyto, WriteAppliedToRows repeats the transaction fields per row, and Yf is not
		/// called.
		/// </summary>
		protected internal void WriteResponseBody(IDocumentModel pRsCtx, RecordBridge pRs, string successmessage, string rowsName, FieldSet<string> fields)
		{
			LogResponse(pRsCtx, pRs);
			this.IsInitialized = true;

			string outputitemtype = pRsCtx.Yh("outputitem");
			if (StringUtil.wG(outputitemtype) || !outputitemtype.Equals("applyto"))
			{
				this.WriteTransactionFields(pRsCtx, pRs, fields);
				this.WriteAppliedToRows(pRsCtx, pRs, false, rowsName, fields);

				pRsCtx.Yw("rows@next", rowsName);
				pRsCtx.Yf(successmessage, null);
			}
			else
				this.WriteAppliedToRows(pRsCtx, pRs, true, rowsName, fields);
		}

		/// <summary>
		/// Each field is written when fieldcount, taken from fields.B(), is 0, or when fields
		/// contains its element name, such as TxnID for id. Time created, time modified and date
		/// are also skipped when StringUtil.wG is true for their values. Custom fields come from
		/// GetTrailText, the same text LogResponse logs.
		/// </summary>
		private void WriteTransactionFields(IDocumentModel pRsCtx, RecordBridge pRs, FieldSet<string> fields)
		{
			int fieldcount = fields.B();

			// ReceivePayment basic fields
			if (fieldcount == 0 || fields.Contains("TxnID"))
				pRsCtx.Yw("id", pRs.GetFirstToken());

			if (fieldcount == 0 || fields.Contains("RefNumber"))
				pRsCtx.Yw("referencenumber", pRs.GetLastToken());

			if (fieldcount == 0 || fields.Contains("UnusedPayment"))
				pRsCtx.Yw("unusedpayment", pRs.GetPreviousToken());

			if (fieldcount == 0 || fields.Contains("TotalAmount"))
				pRsCtx.Yw("amount", pRs.GetBuffer());

			if (fieldcount == 0 || fields.Contains("TxnNumber"))
				pRsCtx.Yw("txnnumber", pRs.TransformText("TransactionNumber"));

			if (fieldcount == 0 || fields.Contains("Memo"))
				pRsCtx.Yw("memo", pRs.GetEncoding());

			// Reverse of the autoapply mapping in ReadPaymentFields. This block is not filtered by
			// fields, and a limit other than 1, 2 or 3 writes no autoapply output.
			if (pRs.GetLimit() == 2)
				pRsCtx.Yw("autoapply", "ExistingTransactions");
			else if (pRs.GetLimit() == 1)
				pRsCtx.Yw("autoapply", "FutureTransactions");
			else if (pRs.GetLimit() == 3)
				pRsCtx.Yw("autoapply", "Custom");

			if (fieldcount == 0 || fields.Contains("ARAccountRef"))
			{
				pRsCtx.Yw("accountsreceivablename", pRs.GetSecondary());
				pRsCtx.Yw("accountsreceivableid", pRs.GetPrimary());
			}

			if (fieldcount == 0 || fields.Contains("CustomerRef"))
			{
				pRsCtx.Yw("customername", pRs.GetMarker());
				pRsCtx.Yw("customerid", pRs.GetOffset());
			}

			if (fieldcount == 0 || fields.Contains("DepositToAccountRef"))
			{
				pRsCtx.Yw("deposittoaccountname", pRs.GetTerminator());
				pRsCtx.Yw("deposittoaccountid", pRs.GetSeparator());
			}

			if (fieldcount == 0 || fields.Contains("PaymentMethodRef"))
			{
				pRsCtx.Yw("paymentmethodname", pRs.GetEscape());
				pRsCtx.Yw("paymentmethodid", pRs.GetDelimiter());
			}

			if ((fieldcount == 0 || fields.Contains("TimeCreated")) && !StringUtil.wG(pRs.TransformText("TimeCreated")))
				pRsCtx.Yw("timecreated", pRs.TransformText("TimeCreated"));

			if ((fieldcount == 0 || fields.Contains("TimeModified")) && !StringUtil.wG(pRs.TransformText("TimeModified")))
				pRsCtx.Yw("timemodified", pRs.TransformText("TimeModified"));

			if ((fieldcount == 0 || fields.Contains("TxnDate")) && !StringUtil.wG(pRs.GetNextToken()))
				pRsCtx.Yw("date", pRs.GetNextToken());

			AddCustomFieldsFromXml(pRsCtx, pRs.GetTrailText());
		}

		/// <summary>
		/// Writes the per-row outputs for each bridge record in record order. appliedtotxndate# is
		/// written only when StringUtil.wG is false for the record's value. When silent is true,
		/// each row is followed by the full transaction fields, rows@next and a Ps call, so every
		/// row also carries the payment's own values.
		/// </summary>
		private void WriteAppliedToRows(IDocumentModel pRsCtx, RecordBridge pRs, bool silent, string nextrowname, FieldSet<string> fields)
		{
			int overallcount = pRs.GetRecordCount();
			for (int u = 0; u < overallcount; u++)
			{
				pRsCtx.Yw("appliedtoamount#", pRs.GetRecordKey(u));
				pRsCtx.Yw("appliedtobalanceremaining#", pRs.GetRecordValue(u));
				pRsCtx.Yw("appliedtocreditappliedamount#", pRs.GetRecordNote(u));
				pRsCtx.Yw("appliedtocreditmemoid#", pRs.GetRecordTitle(u));
				pRsCtx.Yw("appliedtodiscountaccountid#", pRs.GetRecordTag(u));
				pRsCtx.Yw("appliedtodiscountaccountname#", pRs.GetRecordOwner(u));
				pRsCtx.Yw("appliedtodiscountamount#", pRs.GetRecordStamp(u));
				pRsCtx.Yw("appliedtopaymentamount#", pRs.GetRecordColor(u));
				pRsCtx.Yw("appliedtorefid#", pRs.GetRecordSize(u));
				pRsCtx.Yw("appliedtoreferencenumber#", pRs.GetRecordWeight(u));
				if (!StringUtil.wG(pRs.GetRecordRank(u)))
					pRsCtx.Yw("appliedtotxndate#", pRs.GetRecordRank(u));
				pRsCtx.Yw("appliedtotxntype#", pRs.GetRecordScore(u));

				if (silent)
				{
					this.WriteTransactionFields(pRsCtx, pRs, fields);
					pRsCtx.Yw("rows@next", nextrowname);
					pRsCtx.Ps();
				}
			}
		}

		/// <summary>
		/// Writes only when StringUtil.wG is false for the logfile input. Mode 1 logs an update
		/// header with GetLeadText, mode 0 an add header with the same text, and any other mode a
		/// single line built from StringUtil.mL on this command.
		/// </summary>
		protected internal void LogRequest(IDocumentModel pRsCtx, RecordBridge pReq)
		{
			string logFilename = pRsCtx.Yh("logfile");
			if (!StringUtil.wG(logFilename))
			{
				string fileContents = "";
				if (GetQbXmlMode() == 1)
					fileContents = fileContents + "Update request:\r\n" + pReq.GetLeadText() + "\r\n";
				else if (GetQbXmlMode() == 0)
					fileContents = fileContents + "Add request:\r\n" + pReq.GetLeadText() + "\r\n";				
				else
					fileContents = fileContents + StringUtil.mL(this) + " request sent\r\n";

				Logger.I(logFilename).e(3, "\r\n" + fileContents);
			}
		}

		/// <summary>
		/// Logs GetTrailText under a Response header, under the same logfile condition as
		/// LogRequest.
		/// </summary>
		protected internal void LogResponse(IDocumentModel pRsCtx, RecordBridge pRs)
		{
			string logFilename = pRsCtx.Yh("logfile");
			if (!StringUtil.wG(logFilename))
				Logger.I(logFilename).e(3, "\r\nResponse:\r\n" + pRs.GetTrailText());
		}

		/// <summary>
		/// Lists every output name that WriteTransactionFields and WriteAppliedToRows write, with
		/// indexed names ending in #, followed by the shared custom field output spec.
		/// ReceivePaymentRequest places it in its documentation text.
		/// </summary>
		public static string OutputSpecs = "<output name='unusedpayment'                     desc='This property will contain the amount of the payment that was not applied to existing invoices.' />" +
"<output name='amount'                          desc='The amount of the payment received from the Customer.' />" +
"<output name='autoapply'                       desc='How the payment should be applied.' />" +
"<output name='appliedtoamount#'                desc='The amount to be applied.'/>" +
"<output name='appliedtobalanceremaining#'      desc='The balance remaining to be applied.'/>" +
"<output name='appliedtocreditappliedamount#'   desc='The credit applied amount to be applied.'/>" +
"<output name='appliedtocreditmemoid#'          desc='The credit memo id to be applied.'/>" +
"<output name='appliedtodiscountaccountid#'     desc='The discount account id to be applied.'/>" +
"<output name='appliedtodiscountaccountname#'   desc='The discount account name to be applied.'/>" +
"<output name='appliedtodiscountamount#'        desc='The discount amount to be applied.'/>" +
"<output name='appliedtopaymentamount#'         desc='The credit memo id to be applied.'/>" +
"<output name='appliedtorefid#'                 desc='The ref id to be applied.'/>" +
"<output name='appliedtoreferencenumber#'       desc='The ref number to be applied.'/>" +
"<output name='appliedtotxndate#'               desc='The txn date to be applied.'/>" +
"<output name='appliedtotxntype#'               desc='The txn type to be applied.'/>" +
"<output name='accountsreceivableid'            desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
"<output name='accountsreceivablename'          desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
"<output name='customerid'                      desc='The Customer id property indicates the Customer who has purchased goods or services from the company.'/>" +
"<output name='customername'                    desc='The Customer name property indicates the Customer who has purchased goods or services from the company.'/>" +
"<output name='deposittoaccountid'              desc='The account that the payment should be deposited to.'/>" +
"<output name='deposittoaccountname'            desc='The account that the payment should be deposited to.'/>" +
"<output name='paymentmethodid'                 desc='This property is used to reference an object that is already done within QuickBooks. '/>" +
"<output name='paymentmethodname'               desc='This property is used to reference an object that is already done within QuickBooks. '/>" +
"<output name='memo'                            desc='A memo to appear on internal reports.'/>" +
"<output name='id'                              desc='An Id is an alphanumerical identifier assigned by the server whenever an object is added to QuickBooks. '/>" +
"<output name='txnnumber'                       desc='The transaction number.' />" +
"<output name='referencenumber'                 desc='This is the reference number assigned to a transaction. '/>" +
"<output name='timecreated'                     desc='The time the payment was created.'/>" +
"<output name='timemodified'                    desc='The time the payment was modified.'/>" +
"<output name='date'                            desc='The date of the transaction.'/>" + QbRequestWriter.CustomFieldOutputSpec;
	}
}
