/*
 * Updates an existing check. Attach requires QBXML version 6 and a non-empty id, then applies the
 * check fields, logs and calls Update. After that it applies custom fields and lines. Attach has
 * no try/catch, so unlike the handlers that wrap failures, exceptions from these helpers reach the
 * caller as they were thrown. GetSessionId assembles the check, expense and item inputs and
 * outputs into the operation descriptor.
 */
using System;

namespace QuickBooksRequests
{
    internal class CheckUpdate : CheckRequestHandler, ISessionContext
    {
        public void Attach(IDocumentModel b)
        {
            CheckRequest c = new CheckRequest();
            string f = b.Yh("");
            // The minimum version of 6 matches the 6.0 default that the descriptor states for
            // qbxmlversion.
            RequireMinQbXmlVersion(f, 6d);
            ConfigureCheckSession(b, c);
            string i = b.Yh("id");
            // The value is rejected only when it is null or ""; whitespace-only ids get through to
            // c.lP.
            bool j = i != null && !i.Equals("");
            if (!j)
            {
                throw new QbxmlException("You must specify the id of the Bill to update.");
            }
            c.lP(i);
            this.ApplyCheckFields(b, c);
            this.LogRequest(b, c);
            // Update runs after all header fields are applied and logged; custom fields and lines
            // are applied only after it returns.
            c.Update();
            ApplyCustomFields(b, c);
            // Lines come last, after custom fields, so an exception in ApplyCustomFields leaves
            // them unapplied.
            ApplyLines(b, c);
        }

        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();
            b.PL("<mirorel:info                    desc='Updates a Check in QuickBooks.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpec + QbRequestWriter.LogInputSpec);
            b.PL("<input name=qbxmlversion     desc='The version of QBXML used.  It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 6.0.'  def='6.0' />");
            b.PL("<input name=id               desc='The Check ID. The Check must exist in QuickBooks.' required=true/>");
            b.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
            b.PL("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: CheckLineItems, CheckExpenseItems.' />");
            b.PL(BuildCheckInputs());
            b.PL(QbRequestWriter.CustomFieldInputSpec);
            b.PL(BuildExpenseInputs());
            b.PL(this.BuildItemInputs());
            b.PL(CheckRequestHandler.CheckOutputSpec);
            b.PL(CheckRequestHandler.ExpenseOutputSpec);
            b.PL(CheckRequestHandler.ItemOutputSpec);
            b.PL("</mirorel:info>");
            string w = b.ToString();
            return w;
        }

        /// <summary>
        /// Returns the constant 1, the same value used by the other update handlers.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int b = 1;
            return b;
        }
    }
}
