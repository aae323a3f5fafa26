/*
 * Retrieves one inventory adjustment by its required id. The connection is configured, the id
 * checked, the request logged, GetById called, and AppendDefaultResult writes the result. Errors
 * follow the same pattern as the other get handlers here: not-found yields no output, and every
 * other exception is wrapped in a new QbxmlException. GetSessionId offers transaction or lineitem
 * as outputitem values.
 */
using System;

namespace QuickBooksRequests
{
	internal class GetInventoryAdjustment : InventoryAdjustmentBase, ISessionContext	{
		public void Attach(IDocumentModel document) {
			DeleteRequest adjustment = new DeleteRequest();
			bool flag;
			try
			{
				ConfigureConnection(document, adjustment);
				flag = StringUtil.IsNullOrEmpty(document.GetValue("id"));
				if (!flag)
				{
					this.LogRequest(document, adjustment);
					// GetById runs only after logging, and AppendDefaultResult reads from the same
					// object afterwards, so the order matters.
					adjustment.GetById(document.GetValue("id"));
					this.AppendDefaultResult(document, adjustment);
				}
				else
				{
					throw new QbxmlException("Please enter the ID of the InventoryAdjustment you want to retrieve.");
				}
			}
			catch (Exception ex)
			{
				// Swallowing not-found means an unknown id produces an empty result, not an error.
				flag = this.IsNotFoundError(ex);
				if (!flag)
				{
					throw new QbxmlException(ex);
				}
			}
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info             desc='Gets a single inventory adjustment in QuickBooks by ID.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id           desc='The id of the inventory adjustment.' required=true/>");
			builder.AppendLine("<input name='outputitem' desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
			builder.AppendLine(InventoryAdjustmentBase.OutputSchema);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public GetInventoryAdjustment()
		{
		}
	}
}
