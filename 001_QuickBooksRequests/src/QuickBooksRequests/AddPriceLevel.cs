/*
 * Adds a price level. Attach sets up the session, checks the name, reads header fields and
 * per-item lines into a DepositRequest, and logs it. It then either writes the response to the
 * document or saves the full request to a file. GetSessionId wraps the shared specs in one info
 * element.
 */
using System;
using System.Runtime;
namespace QuickBooksRequests {
	internal class AddPriceLevel : PriceLevelRequestBase, ISessionContext {
        #region Inserts
       public void Attach(IDocumentModel doc) {
            DepositRequest request = new DepositRequest();
            try {
               ConfigureDepositListSession(doc, request);
               if (StringUtil.wG(doc.Yh("name")))
                  throw new QbxmlException("PriceLevel name is missing.");
               ReadInputFields(doc, request);
               ApplyPerItemLines(doc, request);
               LogRequest(doc, request);
               if (StringUtil.wG(doc.Yh("writetofile"))) {
                  request.ClearNodes();
                  WriteResponse(doc, request, "");
               } else {
					request.t("FullRequest=True");
					SaveRequestToFile(doc, request.N());
				}
			}catch(Exception ex){
				// Every failure, including the missing-name exception raised above, leaves Attach
				// as a QbxmlException wrapping the original exception.
				throw new QbxmlException(ex);
			}
		}
		#endregion
        #region Template
		public string GetSessionId() {
			TextBuilder builder = new TextBuilder();
			builder.PL("<mirorel:info                   desc='Adds a Price Level in QuickBooks.'>");
			builder.PL(NamespaceDeclaration);
			builder.PL(ConnectionInputSpecs);
			builder.PL(WriteToFileInputSpec);
			builder.PL(InputSpec);
			builder.PL(OutputSpec);
			builder.PL("</mirorel:info>");
			return builder.ToString();
		}
        #endregion
		/// <summary>
		/// Mode 0 selects the add branches in the base class's per-item merge and request logging.
		/// </summary>
		protected internal override int GetQbXmlMode() {
			int mode = 0;
			return mode;
		}
	 }
}
