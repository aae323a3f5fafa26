/*
 * Retrieves one deposit by its required id. The connection is configured, the id checked, the
 * request logged, Assign called with the id, and WriteResponse writes the outputs. No exception is
 * caught here. GetSessionId declares deposit and line-item output fields.
 */
using System;

namespace QuickBooksRequests
{
	internal class SearchDeposit : DepositRequestBase, ISessionContext	{
		public void Attach(IDocumentModel document) {
			RecordListProxy deposit = new RecordListProxy();
			this.ConfigureConnection(document, deposit);
			string id = document.GetValue("id");
			// Null and empty ids are both rejected before logging.
			bool hasId = id != null && !id.Equals("");
			if (!hasId)
			{
				throw new QbxmlException("Please enter the ID of the Deposit you want to retrieve.");
			}
			LogRequest(document, deposit);
			deposit.Assign(id);
			// Writes outputs from the same object Assign used.
			WriteResponse(document, deposit);
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info              desc='Searches Deposit in QuickBooks by id.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id      \t\tdesc='The Deposit ID.'  req='true' />");
			builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
			builder.AppendLine(DepositRequestBase.OutputFields);
			builder.AppendLine(DepositRequestBase.LineItemOutputFields);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public SearchDeposit()
		{
		}
	}
}
