/*
 * Retrieves one check by its required id. It configures the connection, validates the id, logs,
 * calls Get and writes outputs with ApplyLines. There is no try/catch, so errors propagate
 * unwrapped. GetSessionId declares the check, expense and item output specs for the outputitem
 * choices.
 */
using System;

namespace QuickBooksRequests
{
	internal class SearchCheck : CheckRequestHandler, ISessionContext	{
		public void Attach(IDocumentModel document) {
			CheckRequest check = new CheckRequest();
			ConfigureConnection(document, check);
			string id = document.GetValue("id");
			// A null id and an empty id are treated alike.
			bool hasId = id != null && !id.Equals("");
			if (!hasId)
			{
				throw new QbxmlException("Please enter the ID of the Check you want to retrieve.");
			}
			this.LogRequest(document, check);
			check.Get(id);
			// Runs only after Get has returned for the validated id.
			this.ApplyLines(document, check);
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info              desc='Searches Checks in QuickBooks by id.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id      \t\tdesc='The Check ID.'  req='true' />");
			builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			builder.AppendLine(CheckRequestHandler.CheckOutputSpec);
			builder.AppendLine(CheckRequestHandler.ExpenseOutputSpec);
			builder.AppendLine(CheckRequestHandler.ItemOutputSpec);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public SearchCheck()
		{
		}
	}
}
