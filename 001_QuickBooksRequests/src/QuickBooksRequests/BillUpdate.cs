/*
 * Updates an existing bill. Attach lets ConfigureBillSession prepare the request, requires an id
 * and passes it to hB, then applies the request fields and logs. It then calls Refresh, applies
 * custom fields and writes the default output. GetSessionId combines the bill, expense and item
 * input fields with the transaction, expense, item and linked-transaction output fields into one
 * descriptor. Errors are rethrown wrapped in QbxmlException.
 */
using System;

namespace QuickBooksRequests
{
    internal class BillUpdate : QbxmlTransactionBuilder, ISessionContext
    {
        public void Attach(IDocumentModel b)
        {
            BillRequest d = new BillRequest();
            try
            {
                // Session setup comes before the id check, so a missing id is only reported after
                // ConfigureBillSession has run.
                ConfigureBillSession(b, d);
                string f = b.Yh("id");
                // Both null and "" are rejected; any other string, including one made only of
                // spaces, is passed on to d.hB.
                bool j = f != null && !f.Equals("");
                if (!j)
                {
                    throw new QbxmlException("You must specify the id of the Bill to update.");
                }
                d.hB(f);
                ApplyRequest(b, d);
                // Logging follows ApplyRequest so that the logged request already carries every
                // applied field, and it precedes Refresh.
                LogRequest(b, d);
                d.Refresh();
                // Custom fields are applied only after Refresh returns; a failure in Refresh skips
                // them and the output.
                ApplyCustomFields(b, d);
                this.WriteDefaultOutput(b, d);
            }
            catch (Exception i)
            {
                throw new QbxmlException(i);
            }
        }

        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();
            b.PL("<mirorel:info                   desc='Updates a Bill in QuickBooks.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpecs);
            b.PL("<input name=id              desc='The Bill ID. The Bill must exist in QuickBooks.' required=true/>");
            b.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
            b.PL("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: BillLineItems, BillExpenseItems.' />");
            b.PL(GetBillFields());
            b.PL(QbRequestWriter.CustomFieldInputSpec);
            b.PL(this.GetExpenseFields());
            b.PL(this.GetItemFields());
            b.PL(QbxmlTransactionBuilder.OutputTransactionFields);
            b.PL(QbxmlTransactionBuilder.OutputExpenseFields);
            b.PL(QbxmlTransactionBuilder.OutputItemFields);
            b.PL(QbxmlTransactionBuilder.OutputLinkedTxnFields);
            b.PL("</mirorel:info>");
            string w = b.ToString();
            return w;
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
