/*
 * Handles an account update request. Attach first checks the request against a minimum QBXML
 * version of 6, then requires an id and copies the request's account fields onto a new
 * AccountData. It then logs the request, calls kS and writes the account fields back out as the
 * response. GetSessionId returns the descriptor of inputs and outputs for this operation, and
 * Attach rethrows any exception wrapped in a QbxmlException.
 */
using System;

namespace QuickBooksRequests
{
    internal class AccountUpdate : AccountRequestBase, ISessionContext
    {
        public void Attach(IDocumentModel b)
        {
            AccountData c = new AccountData();
            try
            {
                string d = b.Yh("");
                // The 6 here matches the "QB XML 6.0 or higher" limit stated in the descriptor
                // that GetSessionId builds.
                RequireMinQbXmlVersion(d, 6d);
                UL(b, c);
                bool i = StringUtil.wG(b.Yh("id"));
                // When wG is true for the id value, the update stops before ReadAccountFields
                // runs; otherwise the id is handed to c.v.
                if (!i)
                {
                    c.v(b.Yh("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the Account you want to update.");
                }
                ReadAccountFields(b, c);
                // Logging runs after UL and ReadAccountFields have set every field on c and before
                // c.kS.
                this.LogRequest(b, c);
                c.kS();
                // The response fields are written only after c.kS returns, so if kS throws, the
                // catch below wraps the exception and nothing is written.
                WriteAllAccountFields(b, c);
            }
            catch (Exception f)
            {
                throw new QbxmlException(f);
            }
        }

        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();
            b.PL("<mirorel:info                  desc='Updates an Account in QuickBooks. Only works with versions which support QB XML 6.0 or higher. Not supported when using QuickBooks Online Edition.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpec + QbRequestWriter.LogInputSpec);
            b.PL("<input name=qbxmlversion   desc='The version of QBXML used.  It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 6.0.'  def='6.0' />");
            b.PL("<input name=id      \t\t    desc='The account ID.' required='true' />");
            b.PL(AccountRequestBase.AddRequestSchema);
            b.PL(AccountRequestBase.ResponseSchema);
            b.PL("</mirorel:info>");
            string w = b.ToString();
            return w;
        }

        /// <summary>
        /// Returns the constant 1 on every call; each update handler in this set overrides with the
        /// same value.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int b = 1;
            return b;
        }
    }
}
