/*
 * Retrieves one invoice by its required id with line items included. The connection is configured
 * and line items turned on first; then the id is checked, the request logged, GetRequest called,
 * and TranslateResponse writes the outputs. Not-found errors are swallowed. Others, including the
 * missing-id error thrown inside the try, are rethrown wrapped.
 */
using System;

namespace QuickBooksRequests
{
	internal class GetInvoice : InvoiceRequestAdapter, ISessionContext	{
		public void Attach(IDocumentModel document) {
			ExtendedItemRecordWrapper invoice = new ExtendedItemRecordWrapper();
			bool flag;
			try
			{
				ConfigureConnection(document, invoice);
				// The flag is set before GetRequest so the fetch includes line items, matching the
				// lineitem outputitem value declared below.
				invoice.SetIncludeLineItems(true);
				flag = StringUtil.IsNullOrEmpty(document.GetValue("id"));
				if (!flag)
				{
					LogRequest(document, invoice);
					invoice.GetRequest(document.GetValue("id"));
					this.TranslateResponse(document, invoice);
				}
				else
				{
					throw new QbxmlException("Please enter the ID of the Invoice you want to retrieve.");
				}
			}
			catch (Exception ex)
			{
				// An unknown id ends without output or exception; any other error is wrapped in
				// QbxmlException.
				flag = this.IsNotFoundError(ex);
				if (!flag)
				{
					throw new QbxmlException(ex);
				}
			}
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info             desc='Gets a single Invoice in QuickBooks by ID.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id        desc='Invoice ID.' required=true/>");
			builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			builder.AppendLine(InvoiceRequestAdapter.OutputSpec);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public GetInvoice()
		{
		}
	}
}
