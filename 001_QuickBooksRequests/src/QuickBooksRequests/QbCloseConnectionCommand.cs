/*
 * Closes the QuickBooks connections tied to one ADO.NET connection. CloseConnections fills
 * OutputParams from the connection settings, then walks the shared QbRequestBuilder.ColumnMap.
 * Every GUID whose ColumnMap.a entry equals the row's _hashcode is added as an indexed
 * connectionguid output and passed to ColumnMap.t. Everything is then handed to the bridge's YA
 * with a CloseConnections command, and GetSessionId returns this operation's XML descriptor.
 */
using System;
using System.Runtime.CompilerServices;
using QuickBooksRequests;

namespace QuickBooksRequests
{
    class QbCloseConnectionCommand : QbRequestBuilder, ISessionContext
    {
        public void Attach(IDocumentModel document) {
            this.CloseConnections(document);
        }
        
        public void CloseConnections(IDocumentModel document) {
            this.OutputParams = document.Pi();
            RequestContext context = ((ProviderBridge)(document)).B();
            ConnectionHelper.ApplyConnectionSettings(document, this.OutputParams);
            DataRow2 connection = context.FindItem("_connection");
            string hashCode = connection.S("_hashcode");
            // index counts only matching GUIDs, so the outputs are numbered 0, 1, 2 without gaps.
            int index = 0;
            KeyIterator keys = QbRequestBuilder.ColumnMap.G();
            while (keys.Pr()) {
                string guid = (string)keys.Ph();
                if (hashCode.Equals(QbRequestBuilder.ColumnMap.a(guid))) {
                    OutputParams.T("connectionguid", guid, index++);
                    QbRequestBuilder.ColumnMap.t(guid);
                }
            }
            ((ProviderBridge)(document)).YA(new CloseConnections(), this.OutputParams);
        }
        
        public String GetSessionId() {
            TextBuilder builder = new TextBuilder();
            builder.PL("<mirorel:info                     desc='Close any open connections to QuickBooks as the ADO.NET connection is closed.'>");
            builder.PL("<output name='success'        desc='Whether the test was successful or not.' />");
            builder.PL("</mirorel:info>");
            string info = builder.ToString();
            return info;
        }
    }
}
