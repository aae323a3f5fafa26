/*
 * Tests whether QuickBooks can be reached. Attach builds OutputParams from request.Pi() and
 * applies the connection settings and then the qbXML version to it. It then passes a new
 * ConnectionTester and OutputParams to YA on the request cast to ProviderBridge. GetSessionId
 * returns a descriptor with no inputs and a single success output.
 */
namespace QuickBooksRequests
{
    class ConnectionTestOperation : QbRequestBuilder, ISessionContext
    {
        public void Attach(IDocumentModel request)
        {
            this.OutputParams = request.Pi();
            ConnectionHelper.ApplyConnectionSettings(request, this.OutputParams);
            ConnectionHelper.ApplyQbXmlVersion(request, this.OutputParams);

            this.RunConnectionTest(request);
        }

        public void RunConnectionTest(IDocumentModel request)
        {
            ((ProviderBridge)request).YA(new ConnectionTester(), this.OutputParams);
        }

        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();

            builder.PL("<mirorel:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");

            builder.PL("<output name='success'        desc='Whether the test was successful or not.' />");

            builder.PL("</mirorel:info>");

            string result = builder.ToString();

            return result;
        }
    }

}
