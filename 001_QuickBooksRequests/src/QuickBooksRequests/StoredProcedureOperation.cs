/*
 * Runs a named operation without collecting results. Attach passes request.Pg() and OutputParams
 * to fw and applies the connection settings and qbXML version. ExecuteProcedure then passes
 * SharedState.c(operationname) and OutputParams to YA.
 */
namespace QuickBooksRequests
{
    class StoredProcedureOperation : QbRequestBuilder, ISessionContext
    {
        public void Attach(IDocumentModel request)
        {
            this.Context = request;
            this.OutputParams = request.Pi();
            StringUtil.fw(request.Pg(), this.OutputParams, false);
            ConnectionHelper.ApplyConnectionSettings(request, this.OutputParams);
            ConnectionHelper.ApplyQbXmlVersion(request, this.OutputParams);

            this.ExecuteProcedure(request);
        }

        public void ExecuteProcedure(IDocumentModel request)
        {
            string operation = request.Yh("operationname");

            // Unlike PushProcedureOperation, no consumer is passed and this class does not
            // implement IRecordConsumer, so nothing here adds to the ResultRows that was just
            // cleared.
            ResultRows.Clear();
            ((ProviderBridge)request).YA(SharedState.c(operation), this.OutputParams);
        }

        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();

            builder.PL("<mirorel:info                     desc='Executes a stored procedure.'>");
            builder.PL("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            builder.PL("<input name='*'               desc='Inputs may vary for various operations.' />");

            builder.PL("<output name='id'             desc='Id of the returned entity.' />");
            builder.PL("<output name='*'              desc='Entities may be returned with many values.' />");

            builder.PL("</mirorel:info>");

            string result = builder.ToString();

            return result;
        }
    }
}
