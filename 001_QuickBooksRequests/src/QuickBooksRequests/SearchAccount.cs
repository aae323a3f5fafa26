/*
 * Looks up one account by id or name and writes every account field with WriteAllAccountFields.
 * After connection setup and logging, a non-empty id selects GetById; otherwise a non-empty name
 * selects GetByName. With neither, a QbxmlException is raised. Not-found errors are swallowed, and
 * other errors are wrapped and rethrown.
 */
using System;

namespace QuickBooksRequests
{
	internal class SearchAccount : AccountRequestBase, ISessionContext	{
		public void Attach(IDocumentModel document) {
			AccountData account = new AccountData();
			bool flag;
			try
			{
				ConfigureConnection(document, account);
				// Logged before either input is checked.
				this.LogRequest(document, account);
				flag = StringUtil.IsNullOrEmpty(document.GetValue("id"));
				if (!flag)
				{
					account.GetById(document.GetValue("id"));
				}
				else
				{
					flag = StringUtil.IsNullOrEmpty(document.GetValue("name"));
					if (!flag)
					{
						account.GetByName(document.GetValue("name"));
					}
					else
					{
						throw new QbxmlException("You must specify either 'id' or 'name'.");
					}
				}
				// Runs after whichever lookup succeeded, so both branches share one output path.
				WriteAllAccountFields(document, account);
			}
			catch (Exception ex)
			{
				// An unknown account produces no output and no exception.
				flag = this.IsNotFoundError(ex);
				if (!flag)
				{
					throw new QbxmlException(ex);
				}
			}
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info                   desc='Searches Accounts in QuickBooks by name.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id      \t\tdesc='The account ID. Either id or name must be provided.' />");
			builder.AppendLine("<input name=name    \t\tdesc='The account name. Either id or name must be provided.' />");
			builder.AppendLine(AccountRequestBase.ResponseSchema);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public SearchAccount()
		{
		}
	}
}
