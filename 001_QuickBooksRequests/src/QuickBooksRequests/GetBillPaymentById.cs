/*
 * Retrieves one BillPayment by id. Once the connection is configured and the request logged, the
 * id is applied as a filter. ProcessAndRespond then writes the result with a success message.
 * GetSessionId declares the id input, an outputitem selector defaulting to transaction, and the
 * shared BillPayment output schema.
 */
using System;

namespace QuickBooksRequests
{
	internal class GetBillPaymentById : BillPaymentRequest, ISessionContext	{
		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info             desc='Gets a single BillPayment in QuickBooks by ID.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id        desc='BillPayment ID.' required=true/>");
			builder.AppendLine("<input name='outputitem'           desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,applyto'/>");
			builder.AppendLine(BillPaymentRequest.OutputSchema);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public void Attach(IDocumentModel document) {
			ChargeRequest payment = new ChargeRequest();
			bool flag;
			try
			{
				ConfigureConnection(document, payment);
				flag = StringUtil.IsNullOrEmpty(document.GetValue("id"));
				if (!flag)
				{
					// Logging happens only after the id check has passed, so a call without an id
					// is never logged.
					LogRequest(document, payment);
					payment.ApplyFilter(document.GetValue("id"));
					ProcessAndRespond(document, payment, "Get BillPayment Success.");
				}
				else
				{
					throw new QbxmlException("Please enter the ID of the BillPayment you want to retrieve.");
				}
			}
			catch (Exception ex)
			{
				// When IsNotFoundError accepts the exception, it is swallowed and no output is
				// written. Any other exception, including the missing-id one thrown above, is
				// rethrown wrapped.
				flag = this.IsNotFoundError(ex);
				if (!flag)
				{
					throw new QbxmlException(ex);
				}
			}
		}

		public GetBillPaymentById()
		{
		}
	}
}
