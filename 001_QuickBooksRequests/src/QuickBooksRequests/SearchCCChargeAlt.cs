/*
 * Two handlers that each retrieve one CCCharge by a required id through different base classes and
 * request objects. Both follow the same order: configure the connection, check the id, log, call
 * ApplyChange with the id, then write outputs. Neither catches exceptions, so missing-id and
 * lookup failures propagate as thrown. Their GetSessionId methods differ only in which output
 * field block they append.
 */
using System;

namespace QuickBooksRequests
{
	internal class SearchCCCharge : TransactionRequestBuilder, ISessionContext	{
		public void Attach(IDocumentModel document) {
			EntryProxy charge = new EntryProxy();
			// Connection settings are applied before the id is read and checked.
			this.ConfigureConnection(document, charge);
			string id = document.GetValue("id");
			// Rejects both null and empty ids before anything is logged.
			bool hasId = id != null && !id.Equals("");
			if (!hasId)
			{
				throw new QbxmlException("Please enter the ID of the CCCharge you want to retrieve.");
			}
			LogRequest(document, charge);
			// Takes the id that passed the check above; WriteAllOutputs then reads from the same
			// object.
			charge.ApplyChange(id);
			this.WriteAllOutputs(document, charge);
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info              desc='Searches CCCharge in QuickBooks by id.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id      \t\tdesc='The CCCharge ID.'  req='true' />");
			builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			builder.AppendLine(TransactionRequestBuilder.TransactionOutputFields);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public SearchCCCharge()
		{
		}
	}

	internal class SearchCCChargeAlt : TransactionXmlBuilder, ISessionContext	{
		public void Attach(IDocumentModel document) {
			EntryProxyAlt charge = new EntryProxyAlt();
			ConfigureConnection(document, charge);
			string id = document.GetValue("id");
			// The same null-or-empty rule as the first handler.
			bool hasId = id != null && !id.Equals("");
			if (!hasId)
			{
				throw new QbxmlException("Please enter the ID of the CCCharge you want to retrieve.");
			}
			this.LogRequest(document, charge);
			charge.ApplyChange(id);
			// Output is written only after ApplyChange returns; any exception it throws reaches
			// the caller.
			WriteDefaultResponse(document, charge);
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info              desc='Searches CCCharge in QuickBooks by id.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id      \t\tdesc='The CCCharge ID.'  req='true' />");
			builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			builder.AppendLine(TransactionXmlBuilder.HeaderOutputFields);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public SearchCCChargeAlt()
		{
		}
	}
}
