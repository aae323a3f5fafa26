/*
 * Runs a named operation and pushes its rows as outputs. Attach prepares OutputParams the same way
 * ListMergeOperation does. ExecuteProcedure passes SharedState.c(operationname), OutputParams and
 * this object to A. PushRows then writes id, rowtype and ColumnValueN values through Yw for each
 * stored row, each followed by Ps.
 */
using System;

namespace QuickBooksRequests
{
    class PushProcedureOperation : QbRequestBuilder, ISessionContext, IRecordConsumer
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

            ResultRows.Clear();
            ((ProviderBridge)request).A(SharedState.c(operation), this.OutputParams, this);

            // Title rows are pushed by default; only a pushtitlecolumns value for which wG is
            // false is run through StringUtil.kO, with true as its fallback.
            bool pushTitles = true;
            bool isEmpty = StringUtil.wG(this.OutputParams.PX("pushtitlecolumns"));
            if (!isEmpty)
            {
                pushTitles = StringUtil.kO(this.OutputParams.PX("pushtitlecolumns"), true);
            }
            this.PushRows(pushTitles);
        }

        public void PushRows(bool pushTitles)
        {
            for (int i = 0; i < ResultRows.U(); i++)
            {
                DataRow2 row = (DataRow2)ResultRows.t(i);
                string rowType = row.S("qb:rowtype");

                // A TitleData row is skipped only when pushTitles is false; rows of every other
                // type are pushed.
                bool skip = rowType.Equals("TitleData") && !pushTitles;
                if (!skip)
                {
                    // id is the 1-based position in ResultRows, counting skipped rows, so if row 0
                    // is a skipped title the first pushed row has id 2.
                    this.Context.Yw("id", (i + 1).ToString());
                    this.Context.Yw("rowtype", rowType);
                    for (int j = 0; j < row.e("column_value"); j++)
                    {
                        // Column outputs are numbered from 1 too: ColumnValue1 takes index 1,
                        // ColumnValue2 index 2, and so on.
                        this.Context.Yw("ColumnValue" + (j + 1), row.l("qb:column_value", j + 1));
                    }
                    this.Context.Ps();
                }
            }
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

        public void Consume(IPropertyMap record)
        {
            DataRow2 row = ((DataServiceAdapter)record).x();
            ResultRows.Add(row);
        }
    }
}
