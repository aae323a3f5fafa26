/*
 * Updates a bill payment made by check. Attach checks the QBXML version against 6, passes 0 to mN
 * on a new ChargeRequest and requires an id. It then maps the payment fields under the "check"
 * label, logs, calls Refresh, writes custom fields and responds with a fixed success message
 * through ProcessAndRespond. GetSessionId lists the inputs, including deleteabsentlines and the
 * applied-to inputs from GetAppliedToInputs, and the output schema. Any failure is rethrown
 * wrapped in QbxmlException.
 */
using System;

namespace QuickBooksRequests
{
    internal class BillPaymentCheckUpdate : BillPaymentRequest, ISessionContext
    {
        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();
            b.PL("<mirorel:info                   desc='Updates a BillPayment in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpec + QbRequestWriter.LogInputSpec);
            b.PL("<input name=qbxmlversion    desc='The version of QBXML used. It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 6.0.'  def='6.0' />");
            b.PL("<input name='id'      \t\t desc='The BillPayment ID.' required='true' />");
            b.PL("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: BillPaymentChecksAppliedTo, BillPaymentCreditCardsAppliedTo.' />");
            b.PL("<input name='outputitem'           desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,applyto'/>");
            // The applied-to inputs come from the shared base, so the check and credit card
            // handlers describe the same set.
            b.PL(GetAppliedToInputs());
            b.PL(QbRequestWriter.CustomFieldInputSpec);
            b.PL(BillPaymentRequest.OutputSchema);
            b.PL("</mirorel:info>");
            string w = b.ToString();
            return w;
        }

        public void Attach(IDocumentModel b)
        {
            ChargeRequest d = new ChargeRequest();
            try
            {
                string f = b.Yh("");
                RequireMinQbXmlVersion(f, 6d);
                // The 0 here, together with the "check" label passed to WritePaymentFields, is the
                // only difference from the credit card handler's Attach, which passes 1 and
                // "creditcard".
                d.mN(0);
                Uk(b, d);
                bool j = StringUtil.wG(b.Yh("id"));
                // When wG is true for the id value, the handler throws and asks for the id, so
                // WritePaymentFields never runs without an id on d.
                if (!j)
                {
                    d.ma(b.Yh("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the BillPayment you want to update.");
                }
                WritePaymentFields(b, d, "check");
                LogRequest(b, d);
                // Custom fields are written only after Refresh returns, so an exception in Refresh
                // skips both them and the success response.
                d.Refresh();
                this.WriteCustomFields(b, d);
                ProcessAndRespond(b, d, "Update BillPayment Success.");
            }
            catch (Exception i)
            {
                throw new QbxmlException(i);
            }
        }

        /// <summary>
        /// Returns the constant 1, the same value the check handler returns.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int b = 1;
            return b;
        }
    }
}
