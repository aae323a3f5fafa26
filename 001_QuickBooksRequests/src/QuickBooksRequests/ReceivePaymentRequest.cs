namespace QuickBooksRequests
{
	/// <summary>
	/// Command that adds a ReceivePayment.
	/// </summary>
    internal class ReceivePaymentRequest : ReceivePaymentBase, ISessionContext
	{
		#region Public Interface

		/// <summary>
		/// Gets the command's documentation.
		/// </summary>
		/// <returns></returns>
		public string GetSessionId()
		{
			// Documents the add inputs in order: connection and write-to-file settings, amount,
			// outputitem, the field inputs from GetInputSpecs, then custom fields.
			TextBuilder docs = new TextBuilder();
			docs.PL("<mirorel:info                   desc='Adds a ReceivePayment in QuickBooks.'>");
			docs.PL(QbRequestWriter.NamespaceDeclaration);
			docs.PL(QbRequestWriter.ConnectionInputSpecs);
			docs.PL(QbRequestWriter.WriteToFileInputSpec);

			docs.PL("<input name='amount'        desc='The amount of the payment received from the Customer. This property is required.' />");
            docs.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,applyto'/>");
            docs.PL(this.GetInputSpecs());
			docs.PL(QbRequestWriter.CustomFieldInputSpec);
			docs.PL(ReceivePaymentBase.OutputSpecs);
			docs.PL("</mirorel:info>");

			string doc = docs.ToString();

			return doc;
		}

		/// <summary>
		/// Handles the incoming request.
		/// </summary>
		/// <param name="pRs">specifies the request context.</param>
		public void Attach(IDocumentModel pRs)
		{
			RecordBridge req = new RecordBridge();
			try
			{
				this.ConfigureReportSession(pRs, req);

				// Payment fields are read before LogRequest and before the branch, so both the
				// immediate path and the file path carry them.
				this.ReadPaymentFields(pRs, req);
				LogRequest(pRs, req);

				// determine if the command should be executed right away or if the
				// request should be written to a file and executed with an
				// external utility
				if(StringUtil.wG(pRs.Yh("writetofile")))
				{
					// execute the command right away
					req.Flush();
					// Custom fields are read only on this path, after Flush. The file path below
					// does not read them.
					this.ReadCustomFields(pRs, req);
					ProcessResponse(pRs, req, "Add ReceivePayment Success.");
				}
				else
				{
					// The request text is transformed with FullRequest=True before its lead text
					// is passed to SaveRequestToFile.
					req.TransformText("FullRequest=True");
					SaveRequestToFile(pRs, req.GetLeadText());
				}
			}
			catch(System.Exception e)
			{
				// Every failure, including one from the file path, leaves as a QbxmlException.
				throw new QbxmlException(e);
			}
		}

		#endregion
		/// <summary>
		/// Fixed at 0 for this command; no input changes it.
		/// </summary>
		protected internal override int GetQbXmlMode()
		{
			int val = 0;
			return val;
		}
	}
}
