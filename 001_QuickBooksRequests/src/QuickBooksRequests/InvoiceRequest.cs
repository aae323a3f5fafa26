/*
 * Builds a QuickBooks add-invoice request from the values in an incoming document model and
 * describes the inputs it accepts. Attach creates one record wrapper and passes it first to
 * ConfigureInvoiceSession and then to AddInvoice. AddInvoice sets the customer, the addresses, the
 * template, the header fields and the line items, logs the request, and then either submits it or
 * saves it to a file. Any exception raised along the way is rethrown wrapped in a QbxmlException.
 */
namespace QuickBooksRequests
{
	using System;
	internal
	class InvoiceRequest : InvoiceRequestAdapter, ISessionContext
	{

		public void Attach(IDocumentModel request)
		{
			ExtendedItemRecordWrapper record = new ExtendedItemRecordWrapper();
			try
			{
				ConfigureInvoiceSession(request, record);
				this.AddInvoice(request, record);
			}
			catch (Exception e)
			{
				// Every failure is wrapped here, including the QbxmlException thrown for a missing
				// customer.
				throw new QbxmlException(e);
			}
		}

		public string GetSessionId()
		{
			TextBuilder sb = new TextBuilder();
			sb.PL("<mirorel:info               desc='Adds an Invoice in QuickBooks.'>");
			sb.PL(QbRequestWriter.NamespaceDeclaration);
			sb.PL(QbRequestWriter.ConnectionInputSpecs);sb.PL(QbRequestWriter.WriteToFileInputSpec);
			sb.PL("<input name=customername  desc='Customer name this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list). Either customer or customerid must be specified.'/>");
			sb.PL("<input name=customerid  desc='Customer id this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list). Either customer or customerid must be specified.'/>");
			sb.PL("<input name=referencenumber   desc='Reference number.'/>");
			sb.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			sb.PL(this.BuildInputSpec());
			sb.PL(QbRequestWriter.CustomFieldInputSpec);
			sb.PL(OutputSpec);
			sb.PL("</mirorel:info>");
			return sb.ToString();
		}

		private void AddInvoice(IDocumentModel request, ExtendedItemRecordWrapper record)
		{
			SessionProxy session = new SessionProxy();
			this.UB(request, session);
			// Either customer input is enough; when both are given, customername takes precedence
			// in the branch below.
			if (!HasRequestValue(request.Yh("customername")) && !HasRequestValue(request.Yh("customerid")))
			{
				throw new QbxmlException("Customer name or id is missing.");
			}
			if (HasRequestValue(request.Yh("customername")))
			{
				session.Execute(request.Yh("customername"));record.SetCustomerListId(request.Yh
				("customername"));
			}
			else
			{
				session.Open(request.Yh("customerid"));record.SetCustomerFullName
				(request.Yh("customerid"));
			}
			// This must follow the customer step, because the billing and shipping addresses are
			// built from the session's GetPath and GetRoot.
			record.FindFieldIndex(ComposeAddress(request, "billing", session.GetPath()));record.SetShipAddress(ComposeAddress(request, "shipping", session.GetRoot()));
			if (StringUtil.wG(request.Yh("template")) == false)
			{
				record.BuildInvoiceGetRequest(request.Yh("template"));
			}
			this.ApplyHeaderFields(request, record);
			this.ApplyLineItems(request, record);
			this.LogRequest(request, record);
			// When wG returns true, the request is added and its response translated; otherwise
			// the request is marked FullRequest=True and its AM() text is saved to a file.
			if (StringUtil.wG(request.Yh("writetofile")))
			{
				record.AddRequest();this.ApplyCustomFields(request, record);
				this.TranslateResponse(request, record);
			}
			else
			{
				record.bw("FullRequest=True");
				this.SaveRequestToFile(request, record.AM());
			}
		}

		protected internal override int GetQbXmlMode()
		{
			int c = 0;
			return c;
		}
	}
}
