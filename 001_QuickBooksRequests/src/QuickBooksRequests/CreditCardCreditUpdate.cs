/*
 * Updates a credit card credit, following the same steps as the credit card charge handler but
 * with an EntryProxyAlt. The session is configured first, an id is required and passed to
 * ApplyChange, and the account fields are applied and logged. Reset then runs before custom fields
 * and the default response are written. GetSessionId returns the descriptor of account inputs and
 * header outputs, and Attach wraps every failure in QbxmlException.
 */
using System;

namespace QuickBooksRequests
{
    internal class CreditCardCreditUpdate : TransactionXmlBuilder, ISessionContext
    {
        public void Attach(IDocumentModel b)
        {
            EntryProxyAlt c = new EntryProxyAlt();
            try
            {
                ConfigureCreditCardCreditSession(b, c);
                string f = b.Yh("id");
                // Only a null or empty id is rejected at this point.
                bool j = f != null && !f.Equals("");
                if (!j)
                {
                    throw new QbxmlException("You must specify the id of the Bill to update.");
                }
                c.ApplyChange(f);
                this.ApplyAccountFields(b, c);
                // The log is written after ApplyAccountFields and before c.Reset.
                this.LogRequest(b, c);
                c.Reset();
                // If Reset throws, the custom fields and the response are never written.
                ApplyCustomFields(b, c);
                WriteDefaultResponse(b, c);
            }
            catch (Exception i)
            {
                throw new QbxmlException(i);
            }
        }

        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();
            b.PL("<mirorel:info                   desc='Updates a Credit card credit in QuickBooks.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpecs);
            b.PL("<input name=id              desc='The CCCredit ID. The CCCredit must exist in QuickBooks.' required=true/>");
            b.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
            b.PL("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: CreditCardCreditLineItems, CreditCardCreditExpenseItems.' />");
            b.PL(this.AccountInputFields());
            b.PL(TransactionXmlBuilder.HeaderOutputFields);
            b.PL("</mirorel:info>");
            string w = b.ToString();
            return w;
        }

        /// <summary>
        /// Returns the constant 1, the same as the other update handlers.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int b = 1;
            return b;
        }
    }
}
