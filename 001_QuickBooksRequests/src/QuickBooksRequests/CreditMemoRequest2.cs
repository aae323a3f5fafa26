/*
 * Adds a credit memo through a CreditMemoRequest. Attach configures the request's session, then
 * FillCreditMemo checks the customer input, sets the addresses, header and line items, and then
 * either submits the memo or saves the request to a file. GetSessionId returns a text block
 * describing the accepted inputs and the output fields. Exceptions from both steps reach the
 * caller as QbxmlException.
 */
using System;

/* Credit Memo */
namespace QuickBooksRequests
{
	internal class CreditMemoRequest2 : CreditMemoQbxml, ISessionContext
	{
		/// <summary>
		/// Any exception from configuring or filling is rethrown wrapped in QbxmlException, so the
		/// missing-customer error from FillCreditMemo arrives wrapped more than once.
		/// </summary>
		public void Attach(IDocumentModel reqProps)
		{
			CreditMemoRequest transaction = new CreditMemoRequest();
			try
			{
				ConfigureCreditMemoSession(reqProps, transaction);
				this.FillCreditMemo(reqProps, transaction);
			}
			catch (Exception ex)
			{
				throw new QbxmlException(ex);
			}
		}

		/// <summary>
		/// Builds the info block: connection, write-to-file, customer, reference and outputitem
		/// inputs, then the shared input, custom-field and output-field specs; outputitem defaults
		/// to transaction.
		/// </summary>
		public string GetSessionId()
		{
			TextBuilder syn = new TextBuilder();

			syn.PL("<mirorel:info                   desc='Adds a Credit Memo in QuickBooks.'>");

			syn.PL(QbRequestWriter.NamespaceDeclaration);
			syn.PL(QbRequestWriter.ConnectionInputSpecs);
			syn.PL(QbRequestWriter.WriteToFileInputSpec);

			syn.PL("<input name=customername    desc='Customer name this Credit Memo is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
			syn.PL("<input name=customerid      desc='Customer id this Credit Memo is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");

			syn.PL("<input name=referencenumber       desc='Reference number.'/>");
			syn.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			syn.PL(GetInputFields());
			syn.PL(QbRequestWriter.CustomFieldInputSpec);

			syn.PL(CreditMemoQbxml.OutputFields);
			syn.PL("</mirorel:info>");

			string retStr = syn.ToString();
			return retStr;
		}

		private void FillCreditMemo(IDocumentModel reqProps, CreditMemoRequest transaction)
		{
			SessionProxy queryCreator = new SessionProxy();

			try
			{
				this.ConfigureListSession(reqProps, queryCreator);

				// Either input is enough, and an empty value counts the same as null; for example,
				// an empty customername with customerid "42" passes.
				bool customerExists = !StringUtil.IsNullOrEmpty(reqProps.GetInput("customername")) || !StringUtil.IsNullOrEmpty(reqProps.GetInput("customerid"));
				if (!customerExists)
				{
					throw new QbxmlException("Customer name or id is missing.");
				}


				transaction.SetBillingAddress(ComposeAddress(reqProps, "billing", queryCreator.GetPath()));
				transaction.SetShippingAddress(ComposeAddress(reqProps, "shipping", queryCreator.GetRoot()));


				BuildRequestHeader(reqProps, transaction);
				BuildLineItems(reqProps, transaction);
				LogRequest(reqProps, transaction);

				// The flag is reused here: a non-empty writetofile input skips Add and saves the
				// request aggregate to a file instead.
				customerExists = !StringUtil.IsNullOrEmpty(reqProps.GetInput("writetofile"));
				if (!customerExists)
				{
					transaction.Add();

					BuildCustomFields(reqProps, transaction);

					this.WriteResponse(reqProps, transaction);
				}
				else
				{
					// Set before GetRequestAggregate is read, so the saved request reflects this
					// setting.
					transaction.Config("FullRequest=True");
					SaveRequestToFile(reqProps, transaction.GetRequestAggregate());
				}
			}
			catch (Exception ex)
			{
				throw new QbxmlException(ex);
			}
		}

		protected internal override int GetQbXmlMode()
		{
			int ret = 0;
			return ret;
		}
	}
}
