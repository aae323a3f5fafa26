/*
 * Updates an existing deposit. Attach requires QBXML version 7, unlike the other handlers here,
 * which require 6. It configures the session, requires an id and passes it to Assign, maps the
 * header fields and logs. It then calls Commit, applies custom fields and writes the response.
 * Attach has no try/catch, so helper exceptions reach the caller unwrapped. GetSessionId describes
 * the cash back and deposit line inputs and the header and line item outputs.
 */
using System;

namespace QuickBooksRequests
{
    internal class DepositUpdate : DepositRequestBase, ISessionContext
    {
        public void Attach(IDocumentModel b)
        {
            RecordListProxy d = new RecordListProxy();
            string f = b.Yh("");
            // The 7 here agrees with the 7.0 default that the descriptor states for qbxmlversion.
            RequireMinQbXmlVersion(f, 7d);
            this.ConfigureReceiveSession(b, d);
            string i = b.Yh("id");
            // The id is refused only when it is null or "".
            bool j = i != null && !i.Equals("");
            if (!j)
            {
                throw new QbxmlException("You must specify the id of the Deposit to update.");
            }
            d.Assign(i);
            MapHeaderFields(b, d);
            // Logging comes after MapHeaderFields and before Commit.
            LogRequest(b, d);
            d.Commit();
            // Custom fields and the response come after Commit returns; a throw in Commit leaves
            // both undone.
            ApplyCustomFields(b, d);
            WriteResponse(b, d);
        }

        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();
            b.PL("<mirorel:info                   desc='Updates a Deposit in QuickBooks.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpec + QbRequestWriter.LogInputSpec);
            b.PL("<input name=qbxmlversion    desc='The version of QBXML used.  It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 7.0.'  def='7.0' />");
            b.PL("<input name=id              desc='The Deposit ID. The Deposit must exist in QuickBooks.' required=true/>");
            b.PL("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: DepositLineItems.' />");
            b.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");
            b.PL(CashBackInputs());
            b.PL(DepositLineInputs());
            b.PL(QbRequestWriter.CustomFieldInputSpec);
            b.PL(DepositRequestBase.OutputFields);
            b.PL(DepositRequestBase.LineItemOutputFields);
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
