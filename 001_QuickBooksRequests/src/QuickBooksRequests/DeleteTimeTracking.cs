/*
 * Three delete handlers, one per record kind. Each reads a required "id" from the document and
 * configures the connection on a request object. It then passes the id to that object, logs the
 * request, commits, and echoes the id with success "true" as one output item. Each GetSessionId
 * returns a metadata block declaring that id input and the two outputs, so the names read in
 * Attach and the declared names must stay in step. The first two handlers wrap every failure in a
 * new QbxmlException, including the missing-id error they raise themselves. The third lets its
 * exceptions propagate as thrown.
 */
using System;

namespace QuickBooksRequests
{
	internal class DeleteTimeTracking : TimeTrackingRequestBase, ISessionContext	{
		public void Attach(IDocumentModel document) {
			VendorRequest record = new VendorRequest();
			try
			{
				// Connection settings come from the document and are applied before the id is set
				// or anything is logged.
				ConfigureConnection(document, record);
				// StringUtil.IsNullOrEmpty treats a missing id and an empty id alike, so both
				// reach the throw below.
				bool isEmpty = StringUtil.IsNullOrEmpty(document.GetValue("id"));
				if (!isEmpty)
				{
					record.SetCounterText14(document.GetValue("id"));
				}
				else
				{
					// This is thrown inside the try, so the catch below wraps it in a second
					// QbxmlException instead of letting it out directly.
					throw new QbxmlException("Please enter the ID of the TimeTracking record you want to delete.");
				}
				this.LogRequest(document, record);
				// The commit runs only after the id is set and the request is logged. The outputs
				// below are written only if it returns without throwing, so success is never
				// reported for a failed commit.
				record.CommitCounters();
				document.SetOutput("id", document.GetValue("id"));
				document.SetOutput("success", "true");
				// PushOutput emits the id and success values set just above as a single output
				// item.
				document.PushOutput();
			}
			catch (Exception ex)
			{
				throw new QbxmlException(ex);
			}
		}


		/// <summary>
		/// Returns descriptive markup, not an identifier: the connection input specs, the required
		/// id and the id and success outputs.
		/// </summary>
		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info                   desc='Deletes a single TimeTracking record from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id              desc='TimeTracking ID. The TimeTracking record must exist in the QuickBooks TimeTracking list.' required=true/>");
			builder.AppendLine("<output name=id             desc='ID of the deleted TimeTracking record.' />");
			builder.AppendLine("<output name=success        desc='Boolean indicating that the TimeTracking record has been successfully deleted from QuickBooks.'/>");
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public DeleteTimeTracking()
		{
		}
	}

	internal class DeleteVendor : VendorRequestBase, ISessionContext	{
		public void Attach(IDocumentModel document) {
			JournalRequest record = new JournalRequest();
			try
			{
				ConfigureConnection(document, record);
				// Same validation as the handler above: null and empty both count as absent.
				bool isEmpty = StringUtil.IsNullOrEmpty(document.GetValue("id"));
				if (!isEmpty)
				{
					record.SetFlagText22(document.GetValue("id"));
				}
				else
				{
					throw new QbxmlException("Please enter the ID of the Vendor you want to delete.");
				}
				LogRequest(document, record);
				// Outputs are set only after this commit returns, so a throw here leaves the
				// document without a success value.
				record.CommitFlags();
				document.SetOutput("id", document.GetValue("id"));
				document.SetOutput("success", "true");
				document.PushOutput();
			}
			catch (Exception ex)
			{
				throw new QbxmlException(ex);
			}
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info                   desc='Deletes a single Vendor from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id              desc='Vendor ID. Vendor must exist in QuickBooks Vendor list.' required=true/>");
			builder.AppendLine("<output name=id             desc='ID of the deleted Vendor.' />");
			builder.AppendLine("<output name=success        desc='Boolean indicating that the Vendor has been successfully deleted from QuickBooks.'/>");
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public DeleteVendor()
		{
		}
	}

	internal class DeleteVendorCredit : VendorCreditRequestBuilder, ISessionContext	{
		/// <summary>
		/// There is no try/catch here, so the missing-id exception and any failure from the request
		/// calls reach the caller unwrapped.
		/// </summary>
		public void Attach(IDocumentModel document) {
			VendorCreditRequest record = new VendorCreditRequest();
			ConfigureConnection(document, record);
			string id = document.GetValue("id");
			// The null-or-empty test is written inline but accepts exactly what
			// StringUtil.IsNullOrEmpty would reject.
			bool hasId = id != null && !id.Equals("");
			if (!hasId)
			{
				throw new QbxmlException("Please enter the ID of the VendorCredit you want to delete.");
			}
			record.SetEntryListText09(id);
			LogRequest(document, record);
			// Runs only once the id has passed the check and the request has been logged.
			record.CommitEntryList();
			document.SetOutput("id", document.GetValue("id"));
			document.SetOutput("success", "true");
			document.PushOutput();
		}


		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info                   desc='Deletes a single VendorCredit from QuickBooks.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name=id              desc='VendorCredit ID. VendorCredit must exist in QuickBooks.' required=true/>");
			builder.AppendLine("<output name=id             desc='ID of the deleted VendorCredit.' />");
			builder.AppendLine("<output name=success        desc='Boolean indicating that the VendorCredit has been successfully deleted from QuickBooks.'/>");
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}

		public DeleteVendorCredit()
		{
		}
	}
}
