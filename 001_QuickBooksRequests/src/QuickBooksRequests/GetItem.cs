/*
 * Looks up one item by id or by name and writes it through MapOutput. Connection configuration and
 * logging precede the input checks. A non-empty id is used first, name only when id is empty, and
 * an error is raised when both are empty. Not-found errors are swallowed; other exceptions are
 * wrapped.
 */
using System;

namespace QuickBooksRequests
{
	internal class GetItem : ItemRequestMapper, ISessionContext	{
		public void Attach(IDocumentModel document) {
			ClientProxy item = new ClientProxy();
			bool flag;
			try
			{
				ConfigureConnection(document, item);
				// Logged before either input is checked, so the log entry exists even when the
				// call then fails for missing inputs.
				this.LogRequest(document, item);
				flag = StringUtil.IsNullOrEmpty(document.GetValue("id"));
				if (!flag)
				{
					// Id wins over name when both are given.
					item.Apply(document.GetValue("id"));
					this.MapOutput(document, item);
				}
				else
				{
					flag = StringUtil.IsNullOrEmpty(document.GetValue("name"));
					if (!flag)
					{
						item.Import(document.GetValue("name"));
						this.MapOutput(document, item);
					}
					else
					{
						// Thrown inside the try and therefore wrapped again by the catch below.
						throw new QbxmlException("Either id or name must be provided.");
					}
				}
			}
			catch (Exception ex)
			{
				flag = this.IsNotFoundError(ex);
				if (!flag)
				{
					throw new QbxmlException(ex);
				}
			}
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info              desc='Gets a single Item in QuickBooks.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id         desc='Item ID. Either id or name must be provided.' />");
			builder.AppendLine("<input name=name       desc='Item name. Either id or name must be provided.' />");
			builder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,lineitem,salestaxitem'/>");
			builder.AppendLine(ItemRequestMapper.OutputSpecification);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public GetItem()
		{
		}
	}
}
