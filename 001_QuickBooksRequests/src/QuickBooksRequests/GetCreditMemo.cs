/*
 * Retrieves one credit memo by id with its line items included. It configures the connection,
 * turns on line items, checks the id, logs, calls Get and hands the result to WriteResponse. A
 * not-found error is swallowed; other errors, including a missing id, are rethrown as a wrapping
 * QbxmlException. GetSessionId offers transaction, lineitem or linkedtxn as outputitem values.
 */
using System;

namespace QuickBooksRequests
{
	internal class GetCreditMemo : CreditMemoQbxml, ISessionContext	{
		public void Attach(IDocumentModel document) {
			CreditMemoRequest creditMemo = new CreditMemoRequest();
			bool flag;
			try
			{
				ConfigureConnection(document, creditMemo);
				// Set before Get so the request carries the flag; it is set even when the id check
				// then fails.
				creditMemo.SetIncludeLineItems(true);
				flag = StringUtil.IsNullOrEmpty(document.GetValue("id"));
				if (!flag)
				{
					LogRequest(document, creditMemo);
					creditMemo.Get(document.GetValue("id"));
					this.WriteResponse(document, creditMemo);
				}
				else
				{
					throw new QbxmlException("Please enter the ID of the Credit Memo you want to retrieve.");
				}
			}
			catch (Exception ex)
			{
				// Returns silently on not-found, so a caller gets no output rather than an
				// exception for an unknown id.
				flag = this.IsNotFoundError(ex);
				if (!flag)
				{
					throw new QbxmlException(ex);
				}
			}
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info                   desc='Gets a single Credit Memo from QuickBooks.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id              desc='The credit memo ID. The credit memo must exist in QuickBooks.' required=true/>");
			builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			builder.AppendLine(CreditMemoQbxml.OutputFields);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public GetCreditMemo()
		{
		}
	}
}
