/*
 * Updates a credit memo. Attach configures the session and then hands the work to
 * AddCreditMemoFields, which requires an id, builds the header and line items, logs and calls
 * Update. AddCreditMemoFields then builds custom fields and writes the response. Exceptions raised
 * in either step are caught in Attach and rethrown wrapped in QbxmlException. GetSessionId
 * describes the inputs, including the replacement customername and customerid, and the output
 * fields.
 */
using System;

namespace QuickBooksRequests
{
    internal class CreditMemoUpdate : CreditMemoQbxml, ISessionContext
    {
        public void Attach(IDocumentModel b)
        {
            CreditMemoRequest c = new CreditMemoRequest();
            try
            {
                ConfigureCreditMemoSession(b, c);
                // AddCreditMemoFields is internal rather than private, so other code in the
                // assembly can run the update steps on a request it has already configured.
                this.AddCreditMemoFields(b, c);
            }
            catch (Exception d)
            {
                throw new QbxmlException(d);
            }
        }

        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();
            b.PL("<mirorel:info                 desc='Updates a Credit Memo from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpecs);
            b.PL("<input name=id            desc='The credit memo ID. The credit memo must exist in QuickBooks.' required=true/>");
            b.PL("<input name=customername  desc='New customer name this Credit Memo is to be recorded under.'/>");
            b.PL("<input name=customerid    desc='New customer id this Credit Memo is to be recorded under.'/>");
            b.PL("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: CreditMemoLineItems.' />");
            b.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            // The shared input fields are listed after the update-specific inputs, and the custom
            // field specification follows them.
            b.PL(GetInputFields());
            b.PL(QbRequestWriter.CustomFieldInputSpec);
            b.PL(CreditMemoQbxml.OutputFields);
            b.PL("</mirorel:info>");
            string w = b.ToString();
            return w;
        }

        internal void AddCreditMemoFields(IDocumentModel b, CreditMemoRequest c)
        {
            // When wG is true for the id value, the method throws before BuildRequestHeader, so no
            // header or lines are built.
            bool d = StringUtil.wG(b.Yh("id"));
            if (!d)
            {
                // The id is given to c.Get before any header or line fields are built from the
                // document.
                c.Get(b.Yh("id"));
            }
            else
            {
                throw new QbxmlException("Please enter the ID of the Credit Memo you want to update.");
            }
            BuildRequestHeader(b, c);
            BuildLineItems(b, c);
            // Logging happens once the header and line items are both built and before c.Update.
            LogRequest(b, c);
            c.Update();
            // Custom fields are built only after Update returns; the response is written last.
            BuildCustomFields(b, c);
            this.WriteResponse(b, c);
        }

        /// <summary>
        /// Returns the constant 1 on every call.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int b = 1;
            return b;
        }
    }
}
