/*
 * Builds a QuickBooks add-employee request from a document's inputs, and describes those inputs
 * and outputs as an info block. Attach configures the session on a new ProfileProxy, then
 * BuildRequest checks the name, applies employee fields and logs the request before either
 * processing the response or saving the request to a file. Failures in both steps are rethrown as
 * QbxmlException.
 */
using System;
using System.Data.SqlTypes;
namespace QuickBooksRequests
{
	internal class AddEmployeeCommand : EmployeeQbxmlHandler, ISessionContext
	{
		// implemented methods
		public void Attach(IDocumentModel document)
		{
			// A fresh profile is made for each call, and the session is configured on it before
			// the request is built.
			ProfileProxy profile = new ProfileProxy();
			try
			{
				ConfigureEstimateSession(document, profile);
				BuildRequest(document, profile);
			}
			catch (Exception ex) { throw new QbxmlException(ex); }
		}
		public string GetSessionId()
		{
			// The info block lists the connection, write-to-file, name, ssn, releaseddate,
			// outputitem and custom-field inputs, followed by the employee output spec.
			TextBuilder builder = new TextBuilder();
			builder.PL("<mirorel:info                   desc='Adds a Employee in QuickBooks.'>");
			builder.PL(QbRequestWriter.NamespaceDeclaration);
			builder.PL(QbRequestWriter.ConnectionInputSpecs);
			builder.PL(QbRequestWriter.WriteToFileInputSpec);
			builder.PL("<input name=name            desc='The name of the employee.' required=true/>");
            builder.PL("<input name='ssn'           desc='The social security number of the employee. Must include dashes. (Format:###-##-####)'/>");
            builder.PL("<input name='releaseddate'  desc='The date the employee was released (if he/she was released).'/>");
            builder.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,earnings'/>");
            builder.PL(BuildInputSpec());
            builder.PL(QbRequestWriter.CustomFieldInputSpec);
            builder.PL(EmployeeQbxmlHandler.OutputSpec);
            builder.PL("</mirorel:info>");

			string info = builder.ToString();
			return info;
		}
		private void BuildRequest(IDocumentModel document, ProfileProxy profile)
		{
			try
			{
				// The name check runs before any fields are applied, so this check stops the
				// request early.
				if (StringUtil.wG(document.Yh("name")))
				{
					throw new QbxmlException("Employee name is missing.");
				}
				ApplyEmployeeFields(document, profile);
				LogRequest(document, profile);

				// Depending on the writetofile input, this branch either resets the profile and
				// applies custom fields before processing the response, or asks for the full
				// request and writes its pattern to a file.
				if (StringUtil.wG(document.Yh("writetofile")))
				{
					profile.Reset();
					base.ApplyCustomFields(document, profile);
					ProcessResponse(document, profile);
				}
				else
				{
					profile.Query("FullRequest=True");
					SaveRequestToFile(document, profile.GetPattern());
				}
			}
			catch (Exception ex) { throw new QbxmlException(ex); }
		}
		protected internal override int GetQbXmlMode()
		{
			// This command always reports mode 0.
			int mode = 0; 
			return mode;
		}
	}
}
