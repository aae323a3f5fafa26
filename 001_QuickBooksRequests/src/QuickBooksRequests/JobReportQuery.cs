/*
 * Describes and runs a QuickBooks job report request. GetSessionId assembles a mirorel:info block
 * of inputs and outputs from fixed text and from option lists and default names supplied by other
 * types, reading no instance state. Attach may replace the default report type from the document's
 * reporttype value and then hands the document to the inherited ExecuteReport, setting no as-of
 * filter. The protected overrides supply the request name and write the chosen job report type
 * into the request body.
 */
using System;

namespace QuickBooksRequests
{
    internal class JobReportQuery : ReportRequestBase, ISessionContext
    {
        /// <summary>
        /// Starting report type, kept when Attach does not overwrite it; the reporttype default in
        /// GetSessionId is JobReportTypes.W.D() upper-cased, so both should name the same member.
        /// </summary>
        private JobReportTypes reportType = JobReportTypes.W;

        /// <summary>
        /// Takes the report type from the document model when StringUtil.wG returns false for its
        /// reporttype value, then runs the report; the assignment precedes ExecuteReport so the
        /// chosen type is in place for that call, and a later Attach that skips the assignment
        /// keeps the previous value.
        /// </summary>
        public void Attach(IDocumentModel document)
        {
            if (!StringUtil.wG(document.Yh("reporttype")))
            {
                // JobReportTypes.t receives the raw reporttype text, read again from document.Yh.
                this.reportType = JobReportTypes.t(document.Yh("reporttype"));
            }
            this.ExecuteReport(document);
        }

        /// <summary>
        /// Returns descriptor text rather than an identifier, built afresh in a new TextBuilder on
        /// each call from the builder.PL lines in the order shown.
        /// </summary>
        public string GetSessionId()
        {
            string str;
            TextBuilder builder = new TextBuilder();
            builder.PL("<mirorel:info desc='Generates the Job Reports'>");
            // Every query here opens with the shared namespace declaration and connection input
            // specs before its own inputs.
            builder.PL(QbRequestWriter.NamespaceDeclaration);
            builder.PL(QbRequestWriter.ConnectionInputSpecs);
            // Insert at the prefix's own length appends, so this is prefix + JobReportTypes.y() +
            // "' default='" + the upper-cased default; only reporttype is marked req='true'.
            builder.PL("<input name=reporttype                 desc='The type of the report.'  values='".Insert("<input name=reporttype                 desc='The type of the report.'  values='".Length, JobReportTypes.y()) + "' default='" + JobReportTypes.W.D().ToUpper() + "' req='true'/>");
            builder.PL("<input name=reportperiod               desc='Report date range in the format (fromdate:todate), and either value may be omitted for an open ended range (e.g. 2009-12-25:). Supported date format: yyyy-MM-dd.' />");
            builder.PL("<input name=reportdaterangemacro       desc='Use a predefined date range.' values='".Insert("<input name=reportdaterangemacro       desc='Use a predefined date range.' values='".Length, DateMacroType.GetAllNames()) + "' default='" + DateMacroType.All.GetName().ToUpper() + "' />");
            builder.PL("<input name=accounttype                desc='Allows the user to query for a specified account type.'  values='".Insert("<input name=accounttype                desc='Allows the user to query for a specified account type.'  values='".Length, AccountScope.v()) + "' default='" + AccountScope.eH.a().ToUpper() + "' />");
            builder.PL("<input name=accountlisttype            desc='Allows the user to query for specific list elements.'   values='".Insert("<input name=accountlisttype            desc='Allows the user to query for specific list elements.'   values='".Length, ListElementType.GetAllNames()) + "' default='" + ListElementType.FullName.GetName().ToUpper() + "'/>");
            builder.PL("<input name=accountlists               desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            builder.PL("<input name=entitytype                 desc='Allows the user to query for a specified name type.'  values='".Insert("<input name=entitytype                 desc='Allows the user to query for a specified name type.'  values='".Length, EntityType.x()) + "' default='" + EntityType.f.N().ToUpper() + "' />");
            builder.PL("<input name=entitylisttype             desc='Allows the user to query for specific list elements.'  values='".Insert("<input name=entitylisttype             desc='Allows the user to query for specific list elements.'  values='".Length, ListElementType.GetAllNames()) + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=entitylists                desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.' />");
            builder.PL("<input name=itemtype                   desc='Allows the user to query for a specified item type.'  values='".Insert("<input name=itemtype                   desc='Allows the user to query for a specified item type.'  values='".Length, ItemType.H()) + "' default='" + ItemType.r.p().ToUpper() + "' />");
            builder.PL("<input name=itemlisttype               desc='Allows the user to query for specific list elements.'  values='".Insert("<input name=itemlisttype               desc='Allows the user to query for specific list elements.'  values='".Length, ListElementType.GetAllNames()) + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=itemlists                  desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            builder.PL("<input name=classlisttype              desc='Allows the user to query for a specified class.'  values='".Insert("<input name=classlisttype              desc='Allows the user to query for a specified class.'  values='".Length, ListElementType.GetAllNames()) + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=classlists                 desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            // The transactiontypes list is placed in the desc text after 'Values include: ' rather
            // than in a values attribute; the quote that follows closes desc.
            builder.PL("<input name=transactiontypes           desc='A list of the transaction types you want the report to cover. Values include: ".Insert("<input name=transactiontypes           desc='A list of the transaction types you want the report to cover. Values include: ".Length, TransactionTypeMapper.Xg()) + "' default='" + TransactionTypeMapper.C.Xk().ToUpper() + "' />");
            builder.PL("<input name=modifieddaterange          desc='Modified date range in the format (fromdate:todate), and either value may be omitted for an open ended range (e.g. 2009-12-25:). Supported date format: yyyy-MM-dd.' />");
            builder.PL("<input name=modifieddaterangemacro     desc='Use a predefined modified date range.' values='".Insert("<input name=modifieddaterangemacro     desc='Use a predefined modified date range.' values='".Length, DateMacroType.GetAllNames()) + "' default='" + DateMacroType.All.GetName().ToUpper() + "' />");
            builder.PL("<input name=detaillevel                desc='The level of detail to include in the report.'  values='".Insert("<input name=detaillevel                desc='The level of detail to include in the report.'  values='".Length, DetailLevel.S()) + "' default='" + DetailLevel.V.N().ToUpper() + "'/>");
            // &apos; replaces the apostrophe because desc is single-quoted. Choices come from
            // ColumnSummary, the default from SummaryOption.None.
            builder.PL("<input name=summarizecolumnsby         desc='SummarizeColumnsBy determines which data the report calculates and how the columns will be labeled across the top of the report. For example, if you set the value to TwoWeek, the report&apos;s column labels might be Feb 10-23, 02, Feb 24-Mar9, 02, and so on.'  values='".Insert("<input name=summarizecolumnsby         desc='SummarizeColumnsBy determines which data the report calculates and how the columns will be labeled across the top of the report. For example, if you set the value to TwoWeek, the report&apos;s column labels might be Feb 10-23, 02, Feb 24-Mar9, 02, and so on.'  values='".Length, ColumnSummary.BuildOptionList()) + "' default='" + SummaryOption.None.GetName().ToUpper() + "' />");
            // The choices and default are literal text here, not read from a type.
            builder.PL("<input name=includesubcolumns          desc='Determines whether to include any subcolumn information.' values='TRUE,FALSE' default='FALSE'/>");
            // postingstatus is the last input; this block has no reportbasis, reportcalendar or
            // return-filter inputs, unlike the general summary query.
            builder.PL("<input name=postingstatus              desc='Allows you to query for posting reports, non-posting reports, or reports that are either one.'  values='".Insert("<input name=postingstatus              desc='Allows you to query for posting reports, non-posting reports, or reports that are either one.'  values='".Length, PostingStatus.Xg()) + "' default='" + PostingStatus.V.Xk().ToUpper() + "'/>");
            // Outputs follow the inputs: the row type of each emitted row and its cell data.
            builder.PL("<output name=rowtype                   desc='The type of row being output. For example, TitleRow, TextRow, DataRow, SubtotalRow, or TotalRow.' />");
            builder.PL("<output name=column_value#             desc='The data in this cell of the report.' />");
            builder.PL("</mirorel:info>");
            str = builder.ToString();
            return str;
        }

        /// <summary>
        /// Adds the chosen job report type to the body text through reportType.WriteTo on the
        /// builder passed in.
        /// </summary>
        protected override void BuildRequestBody(TextBuilder builder)
        {
            this.reportType.WriteTo(builder);
        }

        /// <summary>
        /// Constant request name, identical to the class name.
        /// </summary>
        protected override string RequestName()
        {
            string str = "JobReportQuery";
            return str;
        }
    }
}
