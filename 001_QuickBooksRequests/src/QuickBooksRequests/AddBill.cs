/*
 * Builds a QuickBooks bill-add request from the document's inputs and describes the inputs and
 * outputs it accepts. Attach fills a new BillRequest through ConfigureBillSession and
 * ApplyRequest, then logs it. It then either flushes the request, applies custom fields and writes
 * output, or saves the full request text to a file. GetSessionId returns the mirorel:info XML
 * descriptor, and GetQbXmlMode reports mode 0.
 */
using System;
using System.Xml.Xsl;

namespace QuickBooksRequests
{
	internal class AddBill:QbxmlTransactionBuilder,ISessionContext
	{
		public void  Attach(IDocumentModel document)
		{
			BillRequest  bill=new BillRequest();
			
			ConfigureBillSession(document,bill);
			ApplyRequest(document,bill);
			LogRequest(document,bill);
			
			// When StringUtil.wG holds for the writetofile input, the request is flushed and
			// results are written back. Otherwise the request is never flushed; its text from cW
			// is only saved.
			if(StringUtil.wG(document.Yh("writetofile"))){
				bill.Flush();
				ApplyCustomFields(document,bill);
				this.WriteDefaultOutput(document,bill);
			}else{
				bill.hA("FullRequest=True");
				SaveRequestToFile(document, bill.cW());
			}
		}
		
		public String GetSessionId()
		{
			TextBuilder builder=new TextBuilder();
			
			builder.PL("<mirorel:info             desc='Adds a Bill in QuickBooks.'>");
			builder.PL(NamespaceDeclaration);
			builder.PL(ConnectionInputSpecs);
			builder.PL(WriteToFileInputSpec);
			builder.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
			builder.PL(GetBillFields());
			builder.PL(CustomFieldInputSpec);
			builder.PL(this.GetExpenseFields());
			builder.PL(this.GetItemFields());
			builder.PL(OutputTransactionFields);
			builder.PL(OutputExpenseFields);
			builder.PL(OutputItemFields);
			builder.PL(OutputLinkedTxnFields);
			
			builder.PL("</mirorel:info>");
			return builder.ToString();
		}
		
		protected internal override int GetQbXmlMode(){
			int  mode=0;
			return mode;
		}
	}
}
