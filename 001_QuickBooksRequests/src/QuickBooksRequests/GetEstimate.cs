/*
 * Retrieves one estimate by its required id. After the connection is configured and the id
 * checked, the request is logged with WriteRequestLog. GetRequest then fetches the estimate and
 * WriteEstimateResponse writes it out. A missing id throws inside the try and is wrapped by the
 * catch. A not-found error is swallowed, leaving no output.
 */
using System;

namespace QuickBooksRequests
{
	internal class GetEstimate : EstimateQbxmlHandler, ISessionContext	{
		public void Attach(IDocumentModel document) {
			ItemRecordWrapper estimate = new ItemRecordWrapper();
			bool flag;
			try
			{
				this.ConfigureConnection(document, estimate);
				flag = StringUtil.IsNullOrEmpty(document.GetValue("id"));
				if (!flag)
				{
					// Logging happens only when an id is present, after the empty check.
					this.WriteRequestLog(document, estimate);
					estimate.GetRequest(document.GetValue("id"));
					this.WriteEstimateResponse(document, estimate);
				}
				else
				{
					throw new QbxmlException("The id of the estimate must be specified.");
				}
			}
			catch (Exception ex)
			{
				// Not-found returns quietly; any other failure, including the missing-id message
				// above, is rethrown wrapped.
				flag = this.IsNotFoundError(ex);
				if (!flag)
				{
					throw new QbxmlException(ex);
				}
			}
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info                   desc='Gets a single Estimate in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id              desc='Estimate ID.' required=true/>");
			builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			builder.AppendLine(EstimateQbxmlHandler.OutputSpec);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public GetEstimate()
		{
		}
	}
}
