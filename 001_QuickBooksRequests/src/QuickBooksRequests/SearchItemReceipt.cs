/*
 * Retrieves one item receipt by its required id. After the connection is configured,
 * SetEnabled(true) is applied. Then the id is checked, the request logged, Apply called with the
 * id, and ProcessResponse writes the outputs. No exceptions are caught. GetSessionId declares
 * header, expense, item and linked-transaction output schemas.
 */
using System;

namespace QuickBooksRequests
{
	internal class SearchItemReceipt : ItemReceiptMapper, ISessionContext	{
		public void Attach(IDocumentModel document) {
			ServerProxy receipt = new ServerProxy();
			ConfigureConnection(document, receipt);
			// Applied before the id check, so it is set even on calls that then fail validation.
			receipt.SetEnabled(true);
			string id = document.GetValue("id");
			// Both null and empty ids fail this test.
			bool hasId = id != null && !id.Equals("");
			if (!hasId)
			{
				throw new QbxmlException("Please enter the ID of the ItemReceipt you want to retrieve.");
			}
			this.LogRequest(document, receipt);
			receipt.Apply(id);
			// Reads from the same object Apply used, so it must follow that call.
			this.ProcessResponse(document, receipt);
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info              desc='Searches ItemReceipt in QuickBooks by id.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id      \t\tdesc='The ItemReceipt ID.'  req='true' />");
			builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
			builder.AppendLine(ItemReceiptMapper.HeaderOutputSchema);
			builder.AppendLine(ItemReceiptMapper.ExpenseOutputSchema);
			builder.AppendLine(ItemReceiptMapper.ItemOutputSchema);
			builder.AppendLine(ItemReceiptMapper.LinkedTxnOutputSchema);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public SearchItemReceipt()
		{
		}
	}
}
