/*
 * Generic get for any QuickBooks object. It binds the document, configures the connection from
 * Request, then either uses supplied raw XML or builds a request from id and optional flags.
 * WriteResponse always runs last, with OutputRawResponse choosing between raw and parsed output.
 * Unlike most handlers here, there is no try/catch, so errors propagate as thrown. GetSessionId
 * declares objectname, objecttype, id, the include flags, rawxml and a wildcard output.
 */
using System;

namespace QuickBooksRequests
{
	internal class GetObject : ObjectAddBase, ISessionContext	{
		public void Attach(IDocumentModel document) {
			QueueBridge bridge = new QueueBridge();
			// SetRequest runs first because the following calls take Request rather than the
			// document.
			this.SetRequest(document);
			ConfigureConnection(Request, bridge);
			string id;
			// When raw XML is used, the id check, logging and include flags below are all skipped.
			bool flag = this.TryUseRawXml(bridge);
			if (!flag)
			{
				id = document.GetValue("id");
				// Null and empty ids are both rejected here, and only on the non-raw path.
				flag = id != null && !id.Equals("");
				if (!flag)
				{
					throw new QbxmlException("The id must be specified.");
				}
				this.LogRequestXml(Request, bridge);
				// includelineitems defaults to false when absent or unparsable by ToBool; only
				// true adds the IncludeLineItems setting.
				flag = !StringUtil.ToBool(document.GetValue("includelineitems"), false);
				if (!flag)
				{
					bridge.TransformText("IncludeLineItems=True");
				}
				flag = !StringUtil.ToBool(document.GetValue(""), false);
				if (!flag)
				{
					bridge.TransformText("IncludeLinkedTxns=True");
				}
				// The id filter is applied last, after both optional settings.
				bridge.SetFilter(id);
			}
			// OutputRawResponse defaults to false, so parsed output is written unless the caller
			// asks for raw.
			WriteResponse("Object retrieved successfully.", bridge, StringUtil.ToBool(document.GetValue("OutputRawResponse"), false));
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info                          desc='Generic get, applicable to all objects in your Quickbooks account.'>");
			builder.AppendLine("<mirorel:input name=objectname    desc='The name of the object being added. It must be exactly as found in the QuickBooks SDK documentation. For instance: Customer, ItemService etc.'/><mirorel:input name=objecttype    desc='The type of the object being added. List for list items, or Txn for transaction items. Note that the name of the object&apos;s Id property determines the object type: List items have a ListID property, and transaction items have a TxnID property.' Values='List, Txn' def='List'/>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<mirorel:input name=id                 desc='The id of the object to get.'/>");
			builder.AppendLine("<mirorel:input name=includelineitems   desc='Set it to true to include all line items in result.'/>");
			builder.AppendLine("<mirorel:input name=includelinkedtxns  desc='Set it to true to include all linked txns in result.'/>");
			builder.AppendLine("<mirorel:input  name=rawxml            desc='The raw xml to send to Quickbooks processor. If the rawxml is set, the other properties will be ignored and the output will be the unparsed response xml. ' />");
			builder.AppendLine("<mirorel:output name=output:*          desc='The output varies according to different objects.'/>");
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public GetObject()
		{
		}
	}
}
