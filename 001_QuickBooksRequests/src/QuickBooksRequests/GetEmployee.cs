/*
 * Looks up one employee by id or, failing that, by name, and writes the result through
 * ProcessResponse. Connection setup and logging come before the lookup. A non-empty id always wins
 * over name. With neither present a QbxmlException is raised inside the try and then wrapped by
 * the catch. Not-found errors produce no output and no exception.
 */
using System;

namespace QuickBooksRequests
{
	internal class GetEmployee : EmployeeQbxmlHandler, ISessionContext	{
		public void Attach(IDocumentModel document) {
			ProfileProxy employee = new ProfileProxy();
			bool flag;
			try
			{
				this.ConfigureConnection(document, employee);
				// Logged before the inputs are checked, so a request with neither id nor name is
				// still logged.
				LogRequest(document, employee);
				flag = StringUtil.IsNullOrEmpty(document.GetValue("id"));
				if (!flag)
				{
					// Only the id path is taken when both inputs are non-empty.
					employee.Assign(document.GetValue("id"));
					this.ProcessResponse(document, employee);
				}
				else
				{
					flag = StringUtil.IsNullOrEmpty(document.GetValue("name"));
					if (!flag)
					{
						employee.Apply(document.GetValue("name"));
						this.ProcessResponse(document, employee);
					}
					else
					{
						throw new QbxmlException("Either id or name must be provided.");
					}
				}
			}
			catch (Exception ex)
			{
				// Not-found errors are swallowed; all other errors are rethrown wrapped in
				// QbxmlException.
				flag = this.IsNotFoundError(ex);
				if (!flag)
				{
					throw new QbxmlException(ex);
				}
			}
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info                  desc='Gets a single Employee in QuickBooks.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id      \t\tdesc='The Employee ID. Either id or name must be provided.' />");
			builder.AppendLine("<input name=name    \t\tdesc='The Employee name. Either id or name must be provided.' />");
			builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,earnings'/>");
			builder.AppendLine(EmployeeQbxmlHandler.OutputSpec);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public GetEmployee()
		{
		}
	}
}
