/*
 * Tests a QuickBooks connection. Attach passes the "conn" value to QueueBridge.SetMiddle unless wG
 * is true for it, then hands the document and bridge to Ur and records success. Failures are
 * matched against known phrases in the exception message and rethrown as a QbxmlException with a
 * plainer explanation, or wrapped unchanged when no phrase matches. GetSessionId returns a
 * descriptor with connection inputs and a single success output.
 */
using System;

namespace QuickBooksRequests
{
    internal class ConnectionTester : QbRequestWriter, ISessionContext
    {
        public void Attach(IDocumentModel b)
        {
            QueueBridge c = new QueueBridge();
            try
            {
                string d = b.Yh("conn");
                bool i = StringUtil.wG(d);
                // When wG is true for conn, SetMiddle is skipped and the bridge keeps whatever it
                // was constructed with.
                if (!i)
                {
                    c.SetMiddle(d);
                }
                Ur(b, c);
                // The "success" and "true" pair is reached only when Ur returns without throwing.
                b.Yw("success", "true");
                b.Ps();
            }
            catch (Exception f)
            {
                string i = f.Message;
                // Each test pairs two phrasings of the same failure, and a match on either one
                // selects the message. For example, a message containing "Connection refused:
                // connect" passes the first test and matches the second.
                bool j = i.IndexOf("Connection timed out: connect") < 0 && i.IndexOf("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time") < 0;
                if (!j)
                {
                    throw new QbxmlException("Could not connect to the remote machine. Please check the specified URL, the firewall configuration, and the remote machine.");
                }
                j = i.IndexOf("Connection refused: connect") < 0 && i.IndexOf("Connection failed: No connection could be made because the target machine actively refused it") < 0;
                if (!j)
                {
                    throw new QbxmlException("Could not connect to the Remote Connector. Please make sure the Remote Connector is configured and running, and the connection string is correct.");
                }
                // The authorization message is chosen only when neither network-failure pair
                // matched first.
                j = i.IndexOf("401 Authorization Required") < 0;
                if (!j)
                {
                    throw new QbxmlException("Authorization failed. Please specify the correct User and Password.");
                }
                // A message matching none of the three patterns is wrapped as it is.
                throw new QbxmlException(f);
            }
        }

        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();
            b.PL("<mirorel:info                        desc='Test and verify the QuickBooks connection.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpec);
            b.PL("<output name=success             desc='Whether test success or not.'/>");
            b.PL("</mirorel:info>");
            string w = b.ToString();
            return w;
        }
    }
}
