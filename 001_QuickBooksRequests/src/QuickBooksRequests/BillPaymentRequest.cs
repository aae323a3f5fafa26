/*
 * Shared logic for adding or updating bill payments: it holds the input and output descriptors,
 * copies document inputs onto a ChargeRequest, and turns the processed request back into output
 * rows. Subclasses call WritePaymentFields, which ends by applying the AppliedTo entries, then
 * LogRequest, then, after flushing, WriteCustomFields and ProcessAndRespond. GetQbXmlMode drives
 * the branches: 0 clears and rebuilds the AppliedTo entries and logs an Add request, while 1 edits
 * existing entries by behavior and can delete absent ones.
 */
using System;
using System.Xml.Xsl;

namespace QuickBooksRequests
{
	internal class BillPaymentRequest:QbRequestWriter {
		/// <summary>
		/// Output descriptor, built once at class initialization. Names ending in # are the
		/// per-entry AppliedTo values that WriteAppliedToRows writes.
		/// </summary>
		public static String OutputSchema = BuildAddressOutputDefault("", "BillPayment")+"<output name='amount'                          desc='The amount of the payment received from the Customer.' /><output name='accountspayableid'               desc='A reference to the Accounts Payable account where the money received from this transaction will go.' /><output name='accountspayable'                 desc='A reference to the Accounts Payable account where the money received from this transaction will go.' /><output name='appliedtoamount#'                desc='The amount to be applied.'/><output name='appliedtobalanceremaining#'      desc='The balance remaining to be applied.'/><output name='appliedtocreditamount#'          desc='The credit applied amount to be applied.'/><output name='appliedtocreditmemoid#'          desc='The credit memo id to be applied.'/><output name='appliedtodiscountaccountid#'     desc='The discount account id to be applied.'/><output name='appliedtodiscountaccountname#'   desc='The discount account name to be applied.'/><output name='appliedtodiscountamount#'        desc='The discount amount to be applied.'/><output name='appliedtorefid#'                 desc='The ref id to be applied.'/><output name='appliedtoreferencenumber#'       desc='The ref number to be applied.'/><output name='appliedtotxndate#'               desc='The txn date to be applied.'/><output name='appliedtotxntype#'               desc='The txn type to be applied.'/><output name='bankaccountid'                   desc='A refers to the account from which the funds are being drawn for this bill payment. This property is only applicable to the Check PaymentMethod.' /><output name='bankaccountname'                 desc='A refers to the account from which the funds are being drawn for this bill payment. This property is only applicable to the Check PaymentMethod.' /><output name='creditcardid'                    desc='A refers to the credit card account to which this payment is being charged. This property is only applicable to the CreditCard PaymentMethod' /><output name='creditcardname'                  desc='A refers to the credit card account to which this payment is being charged. This property is only applicable to the CreditCard PaymentMethod' /><output name='istobeprinted'                   desc='Indicates whether or not the transaction is to be printed. If set to true, the \"To Be Printed\" box in the QuickBooks user interface will be checked. This only works for check payment.' /><output name='memo'                            desc='A memo to appear on internal reports.'/><output name='payeeid'                         desc='A reference to entity from whom merchandise was purchased.' /><output name='payeename'                       desc='A reference to entity from whom merchandise was purchased.' /><output name='paymentmethod'                   desc='Indicates whether the Bill Payment is being made with a check or a credit card.' /><output name='id'                              desc='An Id is an alphanumerical identifier assigned by the server whenever an object is added to QuickBooks. '/><output name='referencenumber'                 desc='The reference number assigned to a transaction.'/><output name='date'                            desc='The date of the transaction.'/><output name='timecreated'                     desc='The time the invoice was created.'/><output name='timemodified'                    desc='The time the invoice was modified.'/>"+CustomFieldOutputSpec;
		/// <summary>
		/// Input descriptor. The appliedto_behavior# input is inserted only when GetQbXmlMode
		/// returns 1, matching ApplyAppliedTo's demand for a behavior on every entry in that mode.
		/// </summary>
		protected internal virtual String GetAppliedToInputs() {
			String inputs="<input name='accountspayableid'          desc='A reference to the Accounts Payable account where the money received from this transaction will go.' /><input name='accountspayable'                 desc='A reference to the Accounts Payable account where the money received from this transaction will go.' /><input name='appliedtorefid#'                 desc='The ref id to be applied. In a ReceivePayment message, each AppliedTo aggregate represents the transaction that this part of the payment is being applied to.' /><input name='appliedtocreditamount#'          desc='The credit applied amount to be applied.' /><input name='appliedtocreditmemoid#'          desc='The credit memo id to be applied.' /><input name='appliedtodiscountaccountid#'     desc='The discount account id to be applied.' /><input name='appliedtodiscountaccountname#'   desc='The discount account name to be applied.' /><input name='appliedtodiscountamount#'        desc='The discount amount to be applied.' /><input name='appliedtoamount#'                desc='The payment amount to be applied.' />"+(GetQbXmlMode() == 1?"<input name=appliedto_behavior#".Trim()+"  desc='The behavior for the appliedto. This is required for updating appliedto. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>":"")+"<input name='bankaccountid'                    desc='A refers to the account from which the funds are being drawn for this bill payment. This property is only applicable to the Check PaymentMethod.' /><input name='bankaccountname'                  desc='A refers to the account from which the funds are being drawn for this bill payment. This property is only applicable to the Check PaymentMethod.' /><input name='creditcardid'                     desc='A refers to the credit card account to which this payment is being charged. This property is only applicable to the CreditCard PaymentMethod' /><input name='creditcardname'                   desc='A refers to the credit card account to which this payment is being charged. This property is only applicable to the CreditCard PaymentMethod' /><input name='istobeprinted'                    desc='Indicates whether or not the transaction is to be printed. If set to true, the \"To Be Printed\" box in the QuickBooks user interface will be checked.' default='false' /><input name='memo'                             desc='A memo to appear on internal reports.' /><input name='payeeid'                          desc='A reference to entity from whom merchandise was purchased. Either PayeeId or PayeeName is required.' /><input name='payeename'                        desc='A reference to entity from whom merchandise was purchased. Either PayeeId or PayeeName is required.' /><input name='referencenumber'                  desc='The reference number assigned to a transaction.'/><input name='date'                           desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.' />";
			return inputs;
		}

		/// <summary>
		/// Copies each indexed appliedto input set onto the payment's AppliedTo entries. The loop
		/// runs document.Yd("appliedtorefid") times and reads the j-th value of every appliedto
		/// input.
		/// </summary>
		protected internal void ApplyAppliedTo(IDocumentModel document, ChargeRequest payment){
			String[]  existingRefIds=null;
			Int32  count=document.Yd("appliedtorefid");

			// In mode 1, the payment.a values of the existing positions are captured before any
			// edit so that deleteabsentlines can compare against them. In mode 0, the entries are
			// cleared first so the loop can use j as the entry index.
			if(GetQbXmlMode() == 1){
				existingRefIds=new String[payment.S()];
				for(Int32 o=0;o < payment.S();o++){
					existingRefIds[o]=payment.a(o);
				}
			}else if (GetQbXmlMode() == 0) {
				payment.ClearEntries();
			}
			// Comma-joined refids of sets that targeted an existing entry (update or delete),
			// checked later with IndexOf.
			String  keptRefIds="";
			for (int j = 0; j < count; j++) {
				String  refId=document.Ym("appliedtorefid", j);
				String  creditAmount=document.Ym("appliedtocreditamount", j);
				String  creditMemoId=document.Ym("appliedtocreditmemoid", j);
				String  discountAccountId=document.Ym("appliedtodiscountaccountid", j);
				String  discountAccountName=document.Ym("appliedtodiscountaccountname", j);
				String  discountAmount=document.Ym("appliedtodiscountamount", j);
				String  amount=document.Ym("appliedtoamount", j);
				String  behavior=document.Ym("appliedto_behavior", j);
				int  index = j;
				if (GetQbXmlMode() == 1) {
					// Mode 1 throws when StringUtil.wG holds for a set's behavior, so each set
					// must carry one.
					if(StringUtil.wG(behavior)){throw (new QbxmlException("The appliedto_behavior must be specified for Update items."));}
					// ADD appends an entry and targets the last position. Any other behavior must
					// match an existing position whose payment.a value equals the refid, or a
					// QbxmlException is thrown. Example: with "3" and "5" at positions 0 and 1,
					// ADD targets new position 2 and UPDATE of "5" targets position 1. Uppercasing
					// makes the behavior case-insensitive.
					if(behavior.ToUpper().Equals("ADD")){
						payment.AddEntry();
						index = payment.S() - 1;
					}else{
						keptRefIds+=refId+",";
						int q;
						for(q=0;q < payment.S();q++){
							if(payment.a(q).Equals(refId)){
								index = q;
								break;
							}
						}

						// q reaches payment.S() only when the search found no matching position.
						if(q == payment.S()){
							throw (new QbxmlException("The appliedto item of refid "+refId+" can not be found."));
						}
					}
					// DELETE removes the matched entry and skips the setters. Its refid is already
					// in keptRefIds, so the absent-line pass will not look for it again.
					if(behavior.ToUpper().Equals("DELETE")){
						payment.RemoveEntryAt(index);
						continue;
					}
				}else if (GetQbXmlMode() == 0) {
					// Mode 0 appends one entry per input set, and index stays j.
					payment.AddEntry();
				}

				// Each value is set only when HasRequestValue accepts it, so in mode 1 an omitted
				// input leaves that part of the entry untouched.
				if(this.HasRequestValue(refId)){
					payment.SetEntryLabel(index,refId);
				}

				if(this.HasRequestValue(creditAmount)){
					payment.SetEntryAlias(index,creditAmount);
				}

				if(this.HasRequestValue(creditMemoId)){
					payment.SetEntryRank(index,creditMemoId);
				}

				if(this.HasRequestValue(discountAccountId)){
					payment.SetEntryCode(index,discountAccountId);
				}

				if(this.HasRequestValue(discountAccountName)){
					payment.SetEntryNote(index,discountAccountName);
				}

				if(this.HasRequestValue(discountAmount)){
					payment.SetEntryOwner(index,discountAmount);
				}

				if(this.HasRequestValue(amount)){
					payment.SetEntryTitle(index,amount);
				}
			}

			// Runs only in mode 1, when deleteabsentlines names billpaymentchecksappliedto or
			// billpaymentcreditcardsappliedto (case-insensitive). Each snapshot id missing from
			// keptRefIds is removed, breaking after one removal so shifted positions are not
			// revisited. Example: ids 3, 5 and 7 with only 5 updated give keptRefIds "5,", so 3
			// and 7 are removed. Entries added by ADD are not in the snapshot and stay.
			if(GetQbXmlMode() == 1 && !StringUtil.wG(document.Yh("deleteabsentlines"))){
				String other = document.Yh("deleteabsentlines").ToLower();
				if(other.Contains("billpaymentchecksappliedto") || other.Contains("billpaymentcreditcardsappliedto")){
					for(int o=0;o < existingRefIds.Length;o++){
						String id = existingRefIds[o];
						if(keptRefIds.IndexOf(id) == -1){
							for(int j=0;j < payment.S();j++){
								if(id.Equals(payment.a(j))){
									payment.RemoveEntryAt(j);
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies the header inputs onto the payment, each only when HasRequestValue accepts it. It
		/// then sets the payment method, the reference number or print flag, and the date, and
		/// applies the AppliedTo entries last.
		/// </summary>
		protected internal void WritePaymentFields(IDocumentModel document, ChargeRequest payment, String out_paymentmethod){
			String  accountspayableid=document.Yh("accountspayableid");
			if(this.HasRequestValue(accountspayableid)){
				payment.SetBody(accountspayableid);
			}

			String  accountspayable=document.Yh("accountspayable");
			if(this.HasRequestValue(accountspayable)){
				payment.SetHeader(accountspayable);
			}

			String  bankaccountid=document.Yh("bankaccountid");
			if(this.HasRequestValue(bankaccountid)){
				payment.SetFooter(bankaccountid);
			}

			String  bankaccountname=document.Yh("bankaccountname");
			if(this.HasRequestValue(bankaccountname)){
				payment.SetStatus(bankaccountname);
			}

			String  creditcardid=document.Yh("creditcardid");
			if(this.HasRequestValue(creditcardid)){
				payment.SetSubtitle(creditcardid);
			}

			String  creditcardname=document.Yh("creditcardname");
			if(this.HasRequestValue(creditcardname)){
				payment.SetCaption(creditcardname);
			}

			String  memo=document.Yh("memo");
			if(this.HasRequestValue(memo)){
				payment.SetNotes(memo);
			}

			String  payeeid=document.Yh("payeeid");
			if(this.HasRequestValue(payeeid)){
				payment.SetDetails(payeeid);
			}

			String  payeename=document.Yh("payeename");
			if(this.HasRequestValue(payeename)){
				payment.SetPreview(payeename);
			}

			// Matching is case-insensitive: "check" passes 0 and "creditcard" passes 1 to mN, and
			// any other value leaves mN uncalled.
			if(this.HasRequestValue(out_paymentmethod)){
				if(out_paymentmethod.ToLower().Equals("check")){
					payment.mN(0);
				}else if (out_paymentmethod.ToLower().Equals("creditcard")) {
					payment.mN(1);
				}
			}

			String  refnumber=document.Yh("referencenumber");
			String  istobeprinted=document.Yh("istobeprinted");

			// Rejects a reference number combined with a true istobeprinted when payment.z() is 0,
			// the value WriteTransactionOutput reports as Check. istobeprinted is read through
			// StringUtil.kO with false as its second argument.
			if(payment.z() == 0 && StringUtil.kO(istobeprinted, false) && !StringUtil.wG(refnumber)){
				throw (new QbxmlException("Can not specify the referencenumber and set the istobeprinted to true for check payment at same time."));
			}

			// The reference number and the print flag are alternatives: when a reference number is
			// given, SetEnabled is never called; otherwise the parsed istobeprinted value is set.
			if(!StringUtil.wG(refnumber)){
				payment.SetSuffix(refnumber);
			}else{
				payment.SetEnabled(StringUtil.kO(istobeprinted, false));
			}

			String  date=document.Yh("date");
			if(this.HasRequestValue(date)){
				payment.SetLocale(FormatIsoDate(date));
			}

			this.ApplyAppliedTo(document,payment);
		}
		/// <summary>
		/// Emits output with an empty FieldSet and an empty row XPath, by way of ProcessWithRows
		/// and ProcessRows.
		/// </summary>
		protected internal void ProcessAndRespond(IDocumentModel document, ChargeRequest payment, String done_message){
			ProcessWithRows(document, payment, done_message, new FieldSet<String>());
		}
		protected internal void ProcessWithRows(IDocumentModel document, ChargeRequest payment, String done_message, FieldSet<String>  fields){
			this.ProcessRows(document, payment, done_message, "", fields);
		}
		/// <summary>
		/// Logs the response, sets IsInitialized, then picks the row layout from outputitem. Only
		/// the exact, case-sensitive value "applyto" gives one row per AppliedTo entry. Anything
		/// else, including no value, gives a single transaction row carrying every entry's #
		/// values, ended by rows@next and Ps.
		/// </summary>
		protected internal void ProcessRows(IDocumentModel document, ChargeRequest payment, String done_message, String rowXPath, FieldSet<String>  fields){
			LogResponse(document, payment);
			IsInitialized=true;
			String  outputItem=document.Yh("outputitem");

			if(StringUtil.wG(outputItem) || !(outputItem.Equals("applyto"))){
				this.WriteTransactionOutput(document, payment, fields);
				WriteAppliedToRows(document, payment, false, rowXPath, fields);
				document.Yw("rows@next", rowXPath);
				document.Ps();
			}else{
				WriteAppliedToRows(document, payment, true, rowXPath, fields);
			}
		}

		/// <summary>
		/// Writes the transaction's fields into the current row. When fields.B() is 0, every
		/// guarded field is written; otherwise each one is written only if fields contains its
		/// listed name, such as TxnID. istobeprinted and paymentmethod are always written, while
		/// date and the two time fields are written only when StringUtil.wG does not hold for their
		/// value.
		/// </summary>
		private void WriteTransactionOutput(IDocumentModel document, ChargeRequest payment, FieldSet<String>  fields){
			int  fieldCount=fields.B();
			if(fieldCount == 0 || fields.Contains("TxnID")){
				document.Yw("id", payment.vk());
			}

			if(fieldCount == 0 || fields.Contains("RefNumber")){
				document.Yw("referencenumber", payment.GetSuffix());
			}

			if(fieldCount == 0 || fields.Contains("BillAddress")){
				this.ExtractAddressFields(document, "", payment.GetTag());
			}

			if(fieldCount == 0 || fields.Contains("Amount")){
				document.Yw("amount", payment.GetSubject());
			}

			if(fieldCount == 0 || fields.Contains("Memo")){
				document.Yw("memo", payment.GetNotes());
			}

			if(fieldCount == 0 || fields.Contains("APAccountRef")){
				document.Yw("accountspayableid", payment.GetBody());
				document.Yw("accountspayable", payment.GetHeader());
			}

			if(fieldCount == 0 || fields.Contains("BankAccountRef")){
				document.Yw("bankaccountid", payment.GetFooter());
				document.Yw("bankaccountname", payment.GetStatus());
			}

			if(fieldCount == 0 || fields.Contains("CreditCardAccountRef")){
				document.Yw("creditcardid", payment.GetSubtitle());
				document.Yw("creditcardname", payment.GetCaption());
			}

			if(fieldCount == 0 || fields.Contains("PayeeEntityRef")){
				document.Yw("payeeid", payment.GetDetails());
				document.Yw("payeename", payment.GetPreview());
			}

			document.Yw("istobeprinted", payment.GetEnabled()?"true":"false");

			// z() of 0 is reported as Check and 1 as CreditCard, the same numbers
			// WritePaymentFields passes to mN. Any other value writes no paymentmethod.
			if(payment.z() == 0){
				document.Yw("paymentmethod", "Check");
			}else if (payment.z() == 1) {
				document.Yw("paymentmethod", "CreditCard");
			}

			if((fieldCount == 0 || fields.Contains("TxnDate")) && !StringUtil.wG(payment.GetLocale())){
				document.Yw("date", payment.GetLocale());
			}

			if((fieldCount == 0 || fields.Contains("TimeCreated")) && !StringUtil.wG(payment.mE("TimeCreated"))){
				document.Yw("timecreated", payment.mE("TimeCreated"));
			}

			if((fieldCount == 0 || fields.Contains("TimeModified")) && !StringUtil.wG(payment.mE("TimeModified"))){
				document.Yw("timemodified", payment.mE("TimeModified"));
			}

			// Custom fields are read from the text payment.GetFilter returns, which is the same
			// text LogResponse records as the response.
			AddCustomFieldsFromXml(document, payment.GetFilter());
		}
		/// <summary>
		/// Writes the # values for each AppliedTo position. With needappliedtoskeleton false, no
		/// row is ended per entry, so the caller's single row collects all entries. With true, each
		/// entry also gets the full transaction fields and is ended with rows@next and Ps, giving
		/// one row per entry.
		/// </summary>
		private void WriteAppliedToRows(IDocumentModel document, ChargeRequest payment, bool needappliedtoskeleton, String rowXPath, FieldSet<String>  fields){
			int  count=payment.S();
			for(int j=0;j < count;j++){
				document.Yw("appliedtoamount#", payment.GetEntryTitle(j));
				document.Yw("appliedtobalanceremaining#", payment.GetEntryCode(j));
				document.Yw("appliedtocreditamount#", payment.GetEntryKey(j));
				document.Yw("appliedtocreditmemoid#", payment.GetEntryAlias(j));
				document.Yw("appliedtodiscountaccountid#", payment.GetEntryRank(j));
				document.Yw("appliedtodiscountaccountname#", payment.GetEntryNote(j));
				document.Yw("appliedtodiscountamount#", payment.GetEntryOwner(j));
				document.Yw("appliedtorefid#", payment.a(j));
				document.Yw("appliedtoreferencenumber#", payment.GetEntryTag(j));
				if(!StringUtil.wG(payment.GetEntryLabel(j))){
					document.Yw("appliedtotxndate#", payment.GetEntryLabel(j));
				}
				document.Yw("appliedtotxntype#", payment.GetEntryValue(j));
				if(needappliedtoskeleton){
					this.WriteTransactionOutput(document, payment, fields);
					document.Yw("rows@next", rowXPath);
					document.Ps();
				}
			}
		}

		/// <summary>
		/// Asks through mE for TxnID, EditSequence and DataExtRet, then copies each
		/// customfield_name/customfield_value pair with AssignPair. Names for which StringUtil.wG
		/// holds are skipped, and a null value becomes an empty string. payment.ma(payment.vk())
		/// runs before the loop whenever any names are counted, and again after it when at least
		/// one pair was assigned.
		/// </summary>
		protected internal void WriteCustomFields(IDocumentModel document, ChargeRequest payment){
			Int32  count=document.Yd("customfield_name");
			Boolean  hasCustomFields=false;

			payment.mE("IncludeRetElements=TxnID,EditSequence,DataExtRet");
			
			if(count > 0){
				payment.ma(payment.vk());
			}

			for(int j=0;j < count;j++){
				String  name=document.Ym("customfield_name",j);
				if(!StringUtil.wG(name)){
					String  value=document.Ym("customfield_value",j);
					if(value == null){
						value="";
					}
					payment.AssignPair(name,value);
					hasCustomFields=true;
				}
			}
			if(hasCustomFields){
				payment.ma(payment.vk());
			}
		}

		/// <summary>
		/// Logs only when a logfile is given. The request text from vE is labelled Update for mode
		/// 1 and Add for mode 0; any other mode logs just the StringUtil.mL(this) result.
		/// Subclasses call this before choosing between submitting and saving to file, so both
		/// paths are logged.
		/// </summary>
		protected internal void LogRequest(IDocumentModel document, ChargeRequest payment){
			String logfile=document.Yh("logfile");

			if(!StringUtil.wG(logfile)){
				String tolog="";

				if(GetQbXmlMode() == 1){
					tolog+="Update request:\r\n"+payment.vE()+"\r\n";
				}else if(GetQbXmlMode() == 0){
					tolog+="Add request:\r\n"+payment.vE()+"\r\n";
				}else{
					tolog+=StringUtil.mL(this)+" request sent\r\n";
				}
				Logger.I(logfile).e(3,"\r\n"+tolog);
			}
		}

		/// <summary>
		/// ProcessRows calls this first, so the response is logged before any output rows are
		/// written.
		/// </summary>
		protected internal void LogResponse(IDocumentModel document, ChargeRequest payment) {
			String  logfile=document.Yh("logfile");

			if(!StringUtil.wG(logfile)){
				Logger.I(logfile).e(3,"\r\nResponse:\r\n"+payment.GetFilter());
			}
		}
	}
}
