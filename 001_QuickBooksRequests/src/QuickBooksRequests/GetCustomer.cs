/*
 * Looks up one customer either by id or by name and writes the result through QueryCustomers. The
 * connection is configured and the request logged first. Then id is tried, then name, and an error
 * is raised if both are empty. A not-found error is swallowed; anything else is wrapped in a
 * QbxmlException. The includejobs, simplifyaggregates and outputitem inputs are declared in
 * GetSessionId but not read in Attach itself.
 */
using System;

namespace QuickBooksRequests
{
	internal class GetCustomer : CustomerQbxmlConverter, ISessionContext	{
		public void Attach(IDocumentModel document) {
			SessionProxy customer = new SessionProxy();
			bool flag;
			try
			{
				this.ConfigureConnection(document, customer);
				// Logging happens before the id/name check, so even a call missing both is logged
				// before it fails.
				LogRequest(document, customer);
				flag = StringUtil.IsNullOrEmpty(document.GetValue("id"));
				if (!flag)
				{
					// The id takes precedence: when both id and name are supplied, the name is
					// ignored.
					customer.Open(document.GetValue("id"));
					this.QueryCustomers(document, customer);
				}
				else
				{
					flag = StringUtil.IsNullOrEmpty(document.GetValue("name"));
					if (!flag)
					{
						customer.Execute(document.GetValue("name"));
						this.QueryCustomers(document, customer);
					}
					else
					{
						// Raised inside the try, so the catch wraps it again unless
						// IsNotFoundError accepts it.
						throw new QbxmlException("Either id or name must be provided.");
					}
				}
			}
			catch (Exception ex)
			{
				// A not-found lookup ends without output instead of raising.
				flag = this.IsNotFoundError(ex);
				if (!flag)
				{
					throw new QbxmlException(ex);
				}
			}
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info                  desc='Gets a single Customer in QuickBooks.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name='id'      \t\t  desc='The customer ID. Either id or name must be provided.' />");
			builder.AppendLine("<input name='name'    \t\t  desc='The customer name. Either id or name must be provided.' />");
			builder.AppendLine("<input name='includejobs'  desc='Whether or not to include jobs among the results.' values='TRUE, FALSE' Default='FALSE' />");
			builder.AppendLine("<input name='simplifyaggregates' desc='A boolean indicating if aggregates outputs should be simplified.' default='true'/>");
			builder.AppendLine("<input name='outputitem'   desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='note,entity,shipto'/>");
			builder.AppendLine(CustomerQbxmlConverter.OutputFieldsXml);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public GetCustomer()
		{
		}
	}
}
