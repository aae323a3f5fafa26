/*
 * Adds a bill payment paid by check. Attach builds a ChargeRequest, passes it to Uk, fills it
 * through WritePaymentFields with the method "check", and logs it. Depending on StringUtil.wG for
 * writetofile, it either flushes the request, writes custom fields and emits rows through
 * ProcessAndRespond, or saves the full request text to a file. GetSessionId returns the descriptor
 * and GetQbXmlMode selects mode 0.
 */
using System;
using System.Xml.Xsl;

namespace QuickBooksRequests
{
	internal class AddBillPaymentCheck:BillPaymentRequest,ISessionContext
	{
		public void Attach(IDocumentModel document){
			ChargeRequest  payment=new ChargeRequest();
			Uk(document,payment);
			WritePaymentFields(document,payment,"check");
			LogRequest(document,payment);

			if(StringUtil.wG(document.Yh("writetofile"))){
				payment.Flush();
				this.WriteCustomFields(document,payment);
				ProcessAndRespond(document,payment,"Add BillPayment Success.");
			}else{
				payment.mE("FullRequest=True");
				SaveRequestToFile(document, payment.vE());
			}
		}
		
		public String GetSessionId()
		{
			TextBuilder builder=new TextBuilder();
			
			builder.PL("<mirorel:info                   desc='Adds a BillPayment in QuickBooks.'>");
			builder.PL(NamespaceDeclaration);
			builder.PL(ConnectionInputSpecs);
			builder.PL(WriteToFileInputSpec);
			builder.PL("<input name='outputitem'           desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,applyto'/>");
			builder.PL(GetAppliedToInputs());
			builder.PL(CustomFieldInputSpec);
			builder.PL(OutputSchema);
			builder.PL("</mirorel:info>");
			return builder.ToString();
		}

		protected internal override int GetQbXmlMode(){
			int  mode=0;
			return mode;
		}

	}
}
