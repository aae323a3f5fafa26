/*
 * Reads the QuickBooks company record and copies its fields into one output item. An optional SSL
 * certificate setting is applied first, then connection settings, then Get, then the field copies,
 * and finally PushOutput. Address blocks are written through ExtractAddressFields under the
 * prefixes "", "legal" and "shipping". Subscribed services become indexed outputs. GetSessionId
 * declares the matching output names, including the prefixed address tags and the # names for the
 * indexed service outputs.
 */
using System;

namespace QuickBooksRequests
{
	internal class GetCompanyInfo : QbRequestWriter, ISessionContext	{
		public void Attach(IDocumentModel document) {
			CompanyInfoRequest company = new CompanyInfoRequest();
			string serverCert;
			int index;
			bool flag;
			try
			{
				// SSLServerCert is optional input. When it is null or empty, Config is not called
				// with it at all.
				serverCert = document.GetValue("SSLServerCert");
				flag = StringUtil.IsNullOrEmpty(serverCert);
				if (!flag)
				{
					// The setting is passed as a single "SSLAcceptServerCert=value" string, ahead
					// of ConfigureConnection and Get.
					company.Config("SSLAcceptServerCert=" + serverCert);
				}
				ConfigureConnection(document, company);
				// Get must finish before any getter below is read. If it throws, the catch skips
				// PushOutput and nothing is emitted.
				company.Get();
				// The empty prefix writes the main address under unprefixed names, matching
				// BuildAddressOutputDefault("", "Company") in GetSessionId.
				this.ExtractAddressFields(document, "", company.GetAddress());
				document.SetOutput("name", company.GetCompanyName());
				document.SetOutput("type", company.GetCompanyType());
				document.SetOutput("ein", company.GetEin());
				document.SetOutput("email", company.GetConnectionString());
				document.SetOutput("fax", company.GetFax());
				document.SetOutput("firstmonthfiscal", company.GetFirstMonthFiscalYear());
				document.SetOutput("firsmonthtax", company.GetFirstMonthIncomeTaxYear());
				this.ExtractAddressFields(document, "legal", company.GetLegalAddress());
				document.SetOutput("legalname", company.GetLegalName());
				document.SetOutput("phone", company.GetPhone());
				// This value comes from a configuration query on the component rather than from a
				// field getter.
				document.SetOutput("openedcompanyfile", company.Config("QBOpenCompanyFile"));
				// Each subscribed service fills one index in three parallel outputs. A count of 2
				// sets services_domain, services_status and services_name at indexes 0 and 1; a
				// count of 0 sets none of them.
				for (index = 0; index < company.GetSubscribedServiceCount(); index++)
				{
					document.SetOutputAt("services_domain", company.GetSubscribedServiceDomain(index), index);
					document.SetOutputAt("services_status", company.GetSubscribedServiceStatus(index), index);
					document.SetOutputAt("services_name", company.GetSubscribedServiceName(index), index);
				}
				this.ExtractAddressFields(document, "shipping", company.GetTaxForm());
				document.SetOutput("ssn", company.GetQbxmlVersion());
				document.SetOutput("taxform", company.GetWebsite());
				document.SetOutput("website", company.GetShipAddress());
				// Emits every value set above as one item, and runs only if no earlier call threw.
				document.PushOutput();
			}
			catch (Exception ex)
			{
				// A not-found error leaves the document without output instead of failing; other
				// errors are wrapped and rethrown.
				flag = this.IsNotFoundError(ex);
				if (!flag)
				{
					throw new QbxmlException(ex);
				}
			}
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info               desc='Gets the company information from QuickBooks.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine(QbRequestWriter.BuildAddressOutputDefault("", "Company"));
			builder.AppendLine("<output name='name'                  desc='Company name.'/>");
			builder.AppendLine("<output name='type'                  desc='The type of company.'/>");
			builder.AppendLine("<output name='ein'                   desc='The EIN of the company.'/>");
			builder.AppendLine("<output name='email'                 desc='Company email address.'/>");
			builder.AppendLine("<output name='fax'                   desc='Company fax number.'/>");
			builder.AppendLine("<output name='firstmonthfiscal'      desc='The first month in the company&apos;s fiscal year.'/>");
			builder.AppendLine("<output name='firsmonthtax'          desc='The first month in the company&apos;s tax year.'/>");
			builder.AppendLine("<output name='legaladdress'         desc='Full legal address of the company.'/>");
			builder.AppendLine(QbRequestWriter.BuildAddressOutputTags("legal", "Company", "legal "));
			builder.AppendLine("<output name='legalname'            desc='Legal company name.'/>");
			builder.AppendLine("<output name='phone'                 desc='Company phone number.'/>");
			// These three names end in # and correspond to the values Attach writes per index with
			// SetOutputAt.
			builder.AppendLine("<output name='services_domain#'      desc='Indicates the provider of the service that the company is (or has been) subscribed to. For example: \"Intuit\".'/>");
			builder.AppendLine("<output name='services_status#'      desc='The status of the Intuit service that the company is (or has been) subscribed to.'/>");
			builder.AppendLine("<output name='services_name#'        desc='The name of the Intuit service that the company is (or has been) subscribed to.'/>");
			builder.AppendLine(QbRequestWriter.BuildAddressOutputTags("shipping", "Company", "shipping "));
			builder.AppendLine("<output name='ssn'                   desc='The SSN of the company.'/>");
			builder.AppendLine("<output name='taxform'               desc='The tax form used by the company.'/>");
			builder.AppendLine("<output name='website'               desc='Company website URL.'/>");
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public GetCompanyInfo()
		{
		}
		
		private static string OperationName = "getcompany";
	}
}
