/*
 * Retrieves one bill by its required id with line items included. It configures the connection,
 * enables line items, checks the id, logs, applies the id as a filter and writes outputs with
 * WriteDefaultOutput. No exception is caught, so a missing id or a failed lookup reaches the
 * caller directly. GetSessionId declares transaction, expense, item and linked-transaction output
 * fields.
 */
using System;

namespace QuickBooksRequests
{
	internal class SearchBill : QbxmlTransactionBuilder, ISessionContext	{
		public void Attach(IDocumentModel document) {
			BillRequest bill = new BillRequest();
			ConfigureConnection(document, bill);
			// Set before the filter is applied, so the retrieval includes line items.
			bill.SetIncludeLineItems(true);
			string id = document.GetValue("id");
			// A null id and an empty id are both rejected.
			bool hasId = id != null && !id.Equals("");
			if (!hasId)
			{
				throw new QbxmlException("Please enter the ID of the Bill you want to retrieve.");
			}
			this.LogRequest(document, bill);
			bill.ApplyFilter(id);
			this.WriteDefaultOutput(document, bill);
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info              desc='Searches Bills in QuickBooks by id.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id      \t\tdesc='The bill ID.'  req='true' />");
			builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
			builder.AppendLine(QbxmlTransactionBuilder.OutputTransactionFields);
			builder.AppendLine(QbxmlTransactionBuilder.OutputExpenseFields);
			builder.AppendLine(QbxmlTransactionBuilder.OutputItemFields);
			builder.AppendLine(QbxmlTransactionBuilder.OutputLinkedTxnFields);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public SearchBill()
		{
		}
	}
}
