/*
 * Builds a request for a credit card charge from a document model, logs it, and then either
 * flushes it and writes outputs or saves the request text to a file. Session, transaction and
 * logging steps always run first. GetSessionId returns a metadata block describing the inputs and
 * outputs.
 */
namespace QuickBooksRequests
{
	internal class CreditCardChargeAction : TransactionRequestBuilder, ISessionContext
	{
		public void Attach(IDocumentModel q)
		{
			EntryProxy gee = new EntryProxy();
			this.ConfigureCreditCardChargeSession(q, gee);
			this.ApplyTransactionFields(q, gee);
			LogRequest(q, gee);
			// A non-empty writetofile attribute sends control to the file branch, which skips
			// flushing, custom fields and output writing.
			bool flag = !StringUtil.IsNullOrEmpty(q.GetAttribute("writetofile"));
			if (!flag)
			{
				gee.Flush();
				ApplyCustomFields(q, gee);
				this.WriteAllOutputs(q, gee);
			}
			else
			{
				// FullRequest=True is applied before GetDetailText reads the text that gets saved.
				gee.Translate("FullRequest=True");
				SaveRequestToFile(q, gee.GetDetailText());
			}
		}

		public string GetSessionId()
		{
			TextBuilder qR = new TextBuilder();
			// Shared namespace, connection, writetofile, header-input and transaction-output specs
			// are appended inside this element.
			qR.AppendLine("<mirorel:info             desc='Adds a Credit card charge in QuickBooks.'>");
			qR.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			qR.AppendLine(QbRequestWriter.NamespaceDeclaration);
			qR.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			qR.AppendLine(QbRequestWriter.WriteToFileInputSpec);
			qR.AppendLine(this.HeaderInputFields());
			qR.AppendLine(TransactionRequestBuilder.TransactionOutputFields);
			qR.AppendLine("</mirorel:info>");
			return qR.ToString();
		}

		protected internal override int GetQbXmlMode()
		{
			int result = 0;
			return result;
		}
	}
}
