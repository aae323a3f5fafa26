/*
 * Defines four report request types that read user inputs from an IDocumentModel, keep the parsed
 * settings in fields or inherited properties, and then hand the model to ReportRequestBase through
 * ExecuteReport. Each class has the same shape. Attach copies non-empty inputs over the field
 * defaults and calls ExecuteReport, RequestName returns a fixed name, and BuildRequestBody writes
 * the report-specific part of the body. GetSessionId returns a text block listing the accepted
 * inputs, their allowed values and defaults, and the two outputs. The two custom report classes
 * also override OnBeforeRequest and throw QbxmlException when a summary setting is missing or
 * equals SummaryOption.None. Settings live in instance fields that Attach overwrites, so the
 * values in use are whatever the last Attach call left.
 */
namespace QuickBooksRequests {
    using System;
    /// <summary>
    /// Aging report request. Its only setting of its own is reportType, and it seeds the inherited
    /// ReportAsOf filter under the ReportAgingAsOf label before running.
    /// </summary>
    internal class AgingReportQuery : ReportRequestBase, ISessionContext {
        public void Attach(IDocumentModel model) {
            // The input is read by its lowercase key. When wG returns true for the text,
            // reportType is not touched and keeps its declared default lNT.c, the same value
            // GetSessionId advertises as the default.
            string typeText = model.Yh("reporttype");
            bool isEmpty = StringUtil.wG(typeText);
            if (!isEmpty) {
                reportType = lNT.y(typeText);
            }
            // ReportAsOf is replaced with a fresh AsOfFilter on every Attach, starting from
            // AsOfDateParser.a, which matches the reportasof default in the descriptor. It is
            // assigned before ExecuteReport so that call sees it.
            ReportAsOf = new AsOfFilter(AsOfDateParser.a, "ReportAgingAsOf");
            // ExecuteReport comes last and receives the model after the local settings are in
            // place. Calling it earlier would run with reportType still holding the default or an
            // earlier call's value.
            ExecuteReport(model);
        }
        /// <summary>
        /// Returns a descriptive block rather than an identifier. It lists every input the aging
        /// report accepts, with description, allowed values and default, followed by the two
        /// outputs. Each fragment is passed to builder.PL in order, and the accumulated text is
        /// returned.
        /// </summary>
        public string GetSessionId() {
            TextBuilder builder = new TextBuilder();
            builder.PL("<mirorel:info desc='Generates QuickBooks aging reports.'>");
            // The namespace and connection input fragments come from QbRequestWriter, so all four
            // report types list them identically, directly after the opening tag.
            builder.PL(QbRequestWriter.NamespaceDeclaration);
            builder.PL(QbRequestWriter.ConnectionInputSpecs);
            // Allowed values and the default are computed from static members on each call, so the
            // descriptor follows those lists. The default passes through ToUpper(), which uses the
            // current culture. Every other option input below builds its values and default the
            // same way.
            builder.PL("<input name=reporttype                 desc='The type of the report.'  values='" + lNT.M() + "' default='" + lNT.c.Q().ToUpper() + "' req='true'/>");
            builder.PL("<input name=reportperiod               desc='Report date range in the format (fromdate:todate), and either value may be omitted for an open ended range (e.g. 2009-12-25:). Supported date format: yyyy-MM-dd.' />");
            builder.PL("<input name=reportdaterangemacro       desc='Use a predefined date range.' values='" + DateMacroType.GetAllNames() + "' default='" + DateMacroType.All.GetName().ToUpper() + "' />");
            builder.PL("<input name=accounttype                desc='Allows the user to query for a specified account type.'  values='" + AccountScope.v() + "' default='" + AccountScope.eH.a().ToUpper() + "' />");
            builder.PL("<input name=accountlisttype            desc='Allows the user to query for specific list elements.'   values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "'/>");
            // The lists inputs are free text with no values or default. The descriptor only tells
            // the caller that LISTIDLIST and FULLNAMELIST take comma-separated entries.
            builder.PL("<input name=accountlists               desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            builder.PL("<input name=entitytype                 desc='Allows the user to query for a specified name type.'  values='" + EntityType.x() + "' default='" + EntityType.f.N().ToUpper() + "' />");
            builder.PL("<input name=entitylisttype             desc='Allows the user to query for specific list elements.'  values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=entitylists                desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.' />");
            builder.PL("<input name=itemtype                   desc='Allows the user to query for a specified item type.'  values='" + ItemType.H() + "' default='" + ItemType.r.p().ToUpper() + "' />");
            builder.PL("<input name=itemlisttype               desc='Allows the user to query for specific list elements.'  values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=itemlists                  desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            builder.PL("<input name=classlisttype              desc='Allows the user to query for a specified class.'  values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=classlists                 desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            builder.PL("<input name=transactiontypes           desc='A list of the transaction types you want the report to cover. Values include: " + TransactionTypeMapper.Xg() + "' default='" + TransactionTypeMapper.C.Xk().ToUpper() + "' />");
            builder.PL("<input name=modifieddaterange          desc='Modified date range in the format (fromdate:todate), and either value may be omitted for an open ended range (e.g. 2009-12-25:). Supported date format: yyyy-MM-dd.' />");
            builder.PL("<input name=modifieddaterangemacro     desc='Use a predefined modified date range.' values='" + DateMacroType.GetAllNames() + "' default='" + DateMacroType.All.GetName().ToUpper() + "' />");
            builder.PL("<input name=detaillevel                desc='The level of detail to include in the report.'  values='" + DetailLevel.S() + "' default='" + DetailLevel.V.N().ToUpper() + "'/>");
            builder.PL("<input name=postingstatus              desc='Allows you to query for posting reports, non-posting reports, or reports that are either one.'  values='" + PostingStatus.Xg() + "' default='" + PostingStatus.V.Xk().ToUpper() + "'/>");
            // includecolumns has an empty default here. The custom detail report instead
            // advertises ColumnFilter.n as the default and marks the input required.
            builder.PL("<input name=includecolumns             desc='A list of enum values showing which columns you want the report to return. Values include: " + ColumnFilter.t() + "' default='' />");
            // The reportasof values and default come from AsOfDateParser, the same type whose
            // member a seeds the ReportAsOf filter in Attach, so the advertised default and the
            // starting filter agree.
            builder.PL("<input name=reportasof                 desc='The report will return open balance information up to the reportopenbalanceasof date.' values='" + AsOfDateParser.e() + "' default='" + AsOfDateParser.a.l().ToUpper() + "' /> ");
            builder.PL("<output name=rowtype                   desc='The type of row being output. For example, TitleRow, TextRow, DataRow, SubtotalRow, or TotalRow.' />");
            builder.PL("<output name=column_value#             desc='The data in this cell of the report.' />");
            builder.PL("</mirorel:info>");
            // Only the descriptor text is produced. Nothing in this method reads the model or
            // changes the instance fields, so it can be called before or after Attach.
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Writes only the report type through reportType.WriteTo. The date, list and as-of inputs
        /// listed in the descriptor are not written by this method.
        /// </summary>
        protected override void BuildRequestBody(TextBuilder builder) {
            reportType.WriteTo(builder);
        }
        /// <summary>
        /// Returns a fixed literal equal to the class name. Changing it changes the name that every
        /// base-class use of RequestName receives.
        /// </summary>
        protected override string RequestName() {
            string name = "AgingReportQuery";
            return name;
        }
        /// <summary>
        /// Defaults to lNT.c, so an empty reporttype input still causes lNT.c to be written in the
        /// body.
        /// </summary>
        private lNT reportType = lNT.c;
    }
    /// <summary>
    /// Budget report request whose body is built from five settings of its own: report type, fiscal
    /// year, budget criterion, and the column and row summaries. Unlike the aging and detail
    /// reports, it sets no ReportAsOf filter.
    /// </summary>
    internal class BudgetSummaryReportQuery : ReportRequestBase, ISessionContext {
        public void Attach(IDocumentModel model) {
            string typeText = model.Yh("reporttype");
            string yearText, criterionText, columnsText, rowsText;
            // Each of the five inputs is handled the same way: it is read by key, tested with wG,
            // and parsed only when that test returns false. An omitted input therefore leaves its
            // field default below untouched.
            bool isEmpty = StringUtil.wG(typeText);
            if (!isEmpty) {
                reportType = lNy.B(typeText);
            }
            // fiscalyear is marked required in the descriptor, but Attach does not reject its
            // absence. When the text is skipped, fiscalYear stays 0 and that 0 is written into the
            // body.
            yearText = model.Yh("fiscalyear");
            isEmpty = StringUtil.wG(yearText);
            if (!isEmpty) {
                // The converted fiscalyear text is stored in the int field that BuildRequestBody
                // later writes as decimal text.
                fiscalYear = BoolParser.R(yearText);
            }
            criterionText = model.Yh("budgetcriterion");
            isEmpty = StringUtil.wG(criterionText);
            if (!isEmpty) {
                // Each remaining parse uses a static member of the field's own type: lNi.a here,
                // then lNU.PZ and lNV.PZ below.
                budgetCriterion = lNi.a(criterionText);
            }
            columnsText = model.Yh("summarizebudgetcolumnsby");
            isEmpty = StringUtil.wG(columnsText);
            if (!isEmpty) {
                columnsBy = lNU.PZ(columnsText);
            }
            rowsText = model.Yh("summarizebudgetrowsby");
            isEmpty = StringUtil.wG(rowsText);
            if (!isEmpty) {
                rowsBy = lNV.PZ(rowsText);
            }
            // All five fields are assigned before ExecuteReport runs, so the body reflects this
            // call's inputs.
            ExecuteReport(model);
        }
        /// <summary>
        /// Budget report descriptor. reporttype and fiscalyear are the two required inputs, and the
        /// other three list their allowed values with an upper-cased default that matches the field
        /// defaults declared below.
        /// </summary>
        public string GetSessionId() {
            TextBuilder builder = new TextBuilder();
            builder.PL("<mirorel:info desc='Generates budget reports.'>");
            builder.PL(QbRequestWriter.NamespaceDeclaration);
            builder.PL(QbRequestWriter.ConnectionInputSpecs);
            builder.PL("<input name=reporttype                 desc='The type of the report.'  values='" + lNy.S() + "' default='" + lNy.c.W().ToUpper() + "' req=true />");
            // fiscalyear lists no values or default. The (Int) note in its description is the only
            // hint about its format.
            builder.PL("<input name=fiscalyear                 desc='Specify the fiscal year of the budget to be queried.(Int)'  req=true />");
            builder.PL("<input name=budgetcriterion            desc='What this budget covers.' values='" + lNi.p() + "' default='" + lNi.i.B().ToUpper() + "' />");
            builder.PL("<input name=summarizebudgetcolumnsby   desc='Summarizebudgetcolumnsby determines which data the report calculates and how the columns will be labeled across the top of the report.' values='" + lNU.t() + "' default='" + lNU.g.a().ToUpper() + "' />");
            builder.PL("<input name=summarizebudgetrowsby      desc='How you want rows to be labeled in the report. For example, if you set the value to Account, the row labels of the report might be Checking, Savings, and so on.'  values='" + lNV.e() + "'  default='" + lNV.I.l().ToUpper() + "' />");
            builder.PL("<output name=rowtype                   desc='The type of row being output. For example, TitleRow, TextRow, DataRow, SubtotalRow, or TotalRow.' />");
            builder.PL("<output name=column_value#             desc='The data in this cell of the report.' />");
            builder.PL("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Emits the parts in a fixed order: report type, a FiscalYear element, then criterion,
        /// column summary and row summary. The text comes out in call order, so reordering these
        /// lines reorders the emitted elements.
        /// </summary>
        protected override void BuildRequestBody(TextBuilder builder) {
            reportType.WriteTo(builder);
            // fiscalYear is concatenated as decimal text. For example, 2009 gives <FiscalYear
            // >2009</FiscalYear>, and the untouched default gives <FiscalYear >0</FiscalYear>.
            builder.PL("<FiscalYear >" + fiscalYear + "</FiscalYear>");
            budgetCriterion.c(builder);
            columnsBy.c(builder);
            rowsBy.c(builder);
        }
        protected override string RequestName() {
            string name = "BudgetSummaryReportQuery";
            return name;
        }
        /// <summary>
        /// These field defaults mirror the defaults GetSessionId lists: lNy.c, lNi.i, lNU.g and
        /// lNV.I. They are what the body carries for any input Attach skips.
        /// </summary>
        private lNy reportType = lNy.c;
        private int fiscalYear = 0;
        private lNi budgetCriterion = lNi.i;
        private lNU columnsBy = lNU.g;
        private lNV rowsBy = lNV.I;
    }
    /// <summary>
    /// Custom transaction detail request. It keeps no settings of its own, only the inherited
    /// ReportAsOf filter, and relies on OnBeforeRequest to require a row summary.
    /// </summary>
    internal class CustomDetailReportQuery : ReportRequestBase, ISessionContext {
        public void Attach(IDocumentModel model) {
            // Uses the ReportOpenBalanceAsOf label where the aging report uses ReportAgingAsOf.
            // Both filters start from AsOfDateParser.a.
            ReportAsOf = new AsOfFilter(AsOfDateParser.a, "ReportOpenBalanceAsOf");
            ExecuteReport(model);
        }
        /// <summary>
        /// Custom detail descriptor. Compared with the aging report, it drops reporttype, adds
        /// summarizerowsby, includeaccounts and reportbasis, and marks includecolumns as required
        /// with a non-empty default.
        /// </summary>
        public string GetSessionId() {
            TextBuilder builder = new TextBuilder();
            builder.PL("<mirorel:info desc='Generates a Custom Transaction Detail report'>");
            builder.PL(QbRequestWriter.NamespaceDeclaration);
            builder.PL(QbRequestWriter.ConnectionInputSpecs);
            builder.PL("<input name=reportperiod               desc='Report date range in the format (fromdate:todate), and either value may be omitted for an open ended range (e.g. 2009-12-25:). Supported date format: yyyy-MM-dd.' />");
            builder.PL("<input name=reportdaterangemacro       desc='Use a predefined date range.' values='" + DateMacroType.GetAllNames() + "' default='" + DateMacroType.All.GetName().ToUpper() + "' />");
            builder.PL("<input name=accounttype                desc='Allows the user to query for a specified account type.'  values='" + AccountScope.v() + "' default='" + AccountScope.eH.a().ToUpper() + "' />");
            builder.PL("<input name=accountlisttype            desc='Allows the user to query for specific list elements.'   values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "'/>");
            builder.PL("<input name=accountlists               desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            builder.PL("<input name=entitytype                 desc='Allows the user to query for a specified name type.'  values='" + EntityType.x() + "' default='" + EntityType.f.N().ToUpper() + "' />");
            builder.PL("<input name=entitylisttype             desc='Allows the user to query for specific list elements.'  values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=entitylists                desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.' />");
            builder.PL("<input name=itemtype                   desc='Allows the user to query for a specified item type.'  values='" + ItemType.H() + "' default='" + ItemType.r.p().ToUpper() + "' />");
            builder.PL("<input name=itemlisttype               desc='Allows the user to query for specific list elements.'  values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=itemlists                  desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            builder.PL("<input name=classlisttype              desc='Allows the user to query for a specified class.'  values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=classlists                 desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            builder.PL("<input name=transactiontypes           desc='A list of the transaction types you want the report to cover. Values include: " + TransactionTypeMapper.Xg() + "' default='" + TransactionTypeMapper.C.Xk().ToUpper() + "' />");
            builder.PL("<input name=modifieddaterange          desc='Modified date range in the format (fromdate:todate), and either value may be omitted for an open ended range (e.g. 2009-12-25:). Supported date format: yyyy-MM-dd.' />");
            builder.PL("<input name=modifieddaterangemacro     desc='Use a predefined modified date range.' values='" + DateMacroType.GetAllNames() + "' default='" + DateMacroType.All.GetName().ToUpper() + "' />");
            builder.PL("<input name=detaillevel                desc='The level of detail to include in the report.'  values='" + DetailLevel.S() + "' default='" + DetailLevel.V.N().ToUpper() + "'/>");
            builder.PL("<input name=postingstatus              desc='Allows the user to query for posting reports, non-posting reports, or reports that are either one.'  values='" + PostingStatus.Xg() + "' default='" + PostingStatus.V.Xk().ToUpper() + "'/>");
            // summarizerowsby is advertised with NONE as its default, while OnBeforeRequest
            // rejects SummaryOption.None. A caller who keeps that default gets a QbxmlException
            // and must pass another value. The \" escapes put literal double quotes into the text,
            // which do not end the single-quoted desc attribute.
            builder.PL("<input name=summarizerowsby            desc='Summarizerowsby (along with includecolumnlist, in most cases) determines what data is calculated for this report and controls how the rows are organized and labeled. For example, if you set the value to Account, the reports row labels might be \"Checking,\" \"Savings,\" and so on.' values='" + RowSummary.BuildOptionList() + "' default='" + SummaryOption.None.GetName().ToUpper() + "'  req=true/>");
            builder.PL("<input name=includecolumns             desc='A list of enum values showing which columns you want the report to return. Values include: " + ColumnFilter.t() + "' default='" + ColumnFilter.n.a().ToUpper() + "' req=true />");
            builder.PL("<input name=includeaccounts            desc='Indicates whether this report should include all accounts or just those that are currently in use.' values='" + AccountIncludeOptions.e() + "' default='" + AccountIncludeOptions.Y.l().ToUpper() + "' />");
            builder.PL("<input name=reportasof                 desc='The report will return open balance information up to the reportopenbalanceasof date.' values='" + AsOfDateParser.e() + "' default='" + AsOfDateParser.a.l().ToUpper() + "' /> ");
            builder.PL("<input name=reportbasis                desc='If reportbasis is Cash, the report bases income and expenses on the dates when money changed hands; Accrual, the report bases income on the dates when customers were invoiced and bases expenses on the dates when bills were entered; None, the report uses the default ReportBasis, which is either the QuickBooks Preference setting or the QuickBooks default for a given type of report. In a report response, the SDK returns None for reports that do not support ReportBasis. (The 1099 report, for example, has its own basis for generation.)' values='" + ReportBasisOptions.t() + "' default='" + ReportBasisOptions.w.a().ToUpper() + "' /> ");
            builder.PL("<output name=rowtype                   desc='The type of row being output. For example, TitleRow, TextRow, DataRow, SubtotalRow, or TotalRow.' />");
            builder.PL("<output name=column_value#             desc='The data in this cell of the report.' />");
            builder.PL("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// The body part is a fixed CustomDetailReportType element with CustomTxnDetail. It does
        /// not vary with any input.
        /// </summary>
        protected override void BuildRequestBody(TextBuilder builder) {
            builder.PL("<CustomDetailReportType >CustomTxnDetail</CustomDetailReportType>");
        }
        protected override string RequestName() {
            string name = "CustomDetailReportQuery";
            return name;
        }
        /// <summary>
        /// Override of the OnBeforeRequest hook. It requires SummaryRowsMode to be set and to hold
        /// an option other than SummaryOption.None.
        /// </summary>
        protected override void OnBeforeRequest() {
            // The comparison is by reference, so only the SummaryOption.None instance itself
            // counts as none. Because of &&, a null SummaryRowsMode fails the check before
            // GetOption is called.
            bool valid = SummaryRowsMode != null && !ReferenceEquals(SummaryRowsMode.GetOption(), SummaryOption.None);
            if (!valid) {
                // QbxmlException ends the call with a message naming the input the caller has to
                // change.
                throw new QbxmlException("For CustomDetailReport, a value other than 'NONE' must be specified for 'summarizeRowsBy'. ");
            }
        }
    }
    /// <summary>
    /// Custom summary request. Like the custom detail report it has no fields of its own, but it
    /// requires both a row and a column summary and advertises Account as the default for each.
    /// </summary>
    internal class CustomSummaryReportQuery : ReportRequestBase, ISessionContext {
        /// <summary>
        /// Unlike the other three classes, Attach assigns nothing locally and does not set
        /// ReportAsOf. It passes the model straight to ExecuteReport.
        /// </summary>
        public void Attach(IDocumentModel model) {
            ExecuteReport(model);
        }
        public string GetSessionId() {
            TextBuilder builder = new TextBuilder();
            builder.PL("<mirorel:info desc='Generates a custom summary report.'>");
            builder.PL(QbRequestWriter.NamespaceDeclaration);
            builder.PL(QbRequestWriter.ConnectionInputSpecs);
            builder.PL("<input name=reporttype                 desc='The type of the report.'  values='" + SummaryReportTypes.W() + "' default='" + SummaryReportTypes.p.y().ToUpper() + "' req='true'/>");
            builder.PL("<input name=reportperiod               desc='Report date range in the format (fromdate:todate), and either value may be omitted for an open ended range (e.g. 2009-12-25:). Supported date format: yyyy-MM-dd.' />");
            builder.PL("<input name=reportdaterangemacro       desc='Use a predefined date range.' values='" + DateMacroType.GetAllNames() + "' default='" + DateMacroType.All.GetName().ToUpper() + "' />");
            builder.PL("<input name=accounttype                desc='Allows the user to query for a specified account type.'  values='" + AccountScope.v() + "' default='" + AccountScope.eH.a().ToUpper() + "' />");
            builder.PL("<input name=accountlisttype            desc='Allows the user to query for specific list elements.'   values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "'/>");
            builder.PL("<input name=accountlists               desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            builder.PL("<input name=entitytype                 desc='Allows the user to query for a specified name type.'  values='" + EntityType.x() + "' default='" + EntityType.f.N().ToUpper() + "' />");
            builder.PL("<input name=entitylisttype             desc='Allows the user to query for specific list elements.'  values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=entitylists                desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.' />");
            builder.PL("<input name=itemtype                   desc='Allows the user to query for a specified item type.'  values='" + ItemType.H() + "' default='" + ItemType.r.p().ToUpper() + "' />");
            builder.PL("<input name=itemlisttype               desc='Allows the user to query for specific list elements.'  values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=itemlists                  desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            builder.PL("<input name=classlisttype              desc='Allows the user to query for a specified class.'  values='" + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
            builder.PL("<input name=classlists                 desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
            builder.PL("<input name=transactiontypes           desc='A list of the transaction types you want the report to cover. Values include: " + TransactionTypeMapper.Xg() + "' default='" + TransactionTypeMapper.C.Xk().ToUpper() + "' />");
            builder.PL("<input name=modifieddaterange          desc='Modified date range in the format (fromdate:todate), and either value may be omitted for an open ended range (e.g. 2009-12-25:). Supported date format: yyyy-MM-dd.' />");
            builder.PL("<input name=modifieddaterangemacro     desc='Use a predefined modified date range.' values='" + DateMacroType.GetAllNames() + "' default='" + DateMacroType.All.GetName().ToUpper() + "' />");
            builder.PL("<input name=detaillevel                desc='The level of detail to include in the report.'  values='" + DetailLevel.S() + "' default='" + DetailLevel.V.N().ToUpper() + "'/>");
            // The &apos; entity stands for an apostrophe, because a bare ' would end the
            // single-quoted desc attribute. The same applies in the summarizerowsby line below.
            builder.PL("<input name=summarizecolumnsby         desc='SummarizeColumnsBy determines which data the report calculates and how the columns will be labeled across the top of the report. For example, if you set the value to TwoWeek, the report&apos;s column labels might be Feb 10-23, 02, Feb 24-Mar9, 02, and so on.'  values='" + ColumnSummary.BuildOptionList() + "' default='" + SummaryOption.Account.GetName().ToUpper() + "' req=true />");
            // Both summary inputs default to Account rather than NONE, so a request that keeps the
            // defaults passes both checks in OnBeforeRequest.
            builder.PL("<input name=summarizerowsby            desc='SummarizeRowsBy (along with IncludeColumnList, in most cases) determines what data is calculated for this report and controls how the rows are organized and labeled. For example, if you set the value to srbAccount, the report&apos;s row labels might be Checking, Savings, and so on.'  values='" + RowSummary.BuildOptionList() + "' default='" + SummaryOption.Account.GetName().ToUpper() + "' req=true />");
            // includesubcolumns is the only input in this descriptor whose values and default are
            // literal text rather than built from a type.
            builder.PL("<input name=includesubcolumns          desc='Determines whether to include any subcolumn information.' values='TRUE,FALSE' default='FALSE'/>");
            builder.PL("<input name=reportcalendar             desc='Specifies the type of year that will be used for this report.' values='" + ReportCalendar.v() + "' default='" + ReportCalendar.blh.a().ToUpper() + "' />");
            // returnrows and returncolumns share ReturnFilterParser for both their values list and
            // their default, ReturnFilterParser.U.
            builder.PL("<input name=returnrows                 desc='Specifies whether you want the report to include only rows with active information, only rows with nonzero values, or all rows regardless of their content or active status.' values='" + ReturnFilterParser.l() + "' default='" + ReturnFilterParser.U.R().ToUpper() + "' />");
            builder.PL("<input name=returncolumns              desc='Specifies whether you want the report to include only columns with active information, only columns with nonzero values, or all columns regardless of their content or active status.' values='" + ReturnFilterParser.l() + "' default='" + ReturnFilterParser.U.R().ToUpper() + "' />");
            builder.PL("<input name=postingstatus              desc='Allows you to query for posting reports, non-posting reports, or reports that are either one.'  values='" + PostingStatus.Xg() + "' default='" + PostingStatus.V.Xk().ToUpper() + "'/>");
            builder.PL("<input name=reportbasis                desc='If reportbasis is Cash, the report bases income and expenses on the dates when money changed hands; Accrual, the report bases income on the dates when customers were invoiced and bases expenses on the dates when bills were entered; None, the report uses the default ReportBasis, which is either the QuickBooks Preference setting or the QuickBooks default for a given type of report. In a report response, the SDK returns None for reports that do not support ReportBasis. (The 1099 report, for example, has its own basis for generation.)' values='" + ReportBasisOptions.t() + "' default='" + ReportBasisOptions.w.a().ToUpper() + "' /> ");
            builder.PL("<output name=rowtype                   desc='The type of row being output. For example, TitleRow, TextRow, DataRow, SubtotalRow, or TotalRow.' />");
            builder.PL("<output name=column_value#             desc='The data in this cell of the report.' />");
            builder.PL("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Writes the fixed CustomSummaryReportType element with CustomSummary. The summary and
        /// filter inputs are not written by this method.
        /// </summary>
        protected override void BuildRequestBody(TextBuilder builder) {
            builder.PL("<CustomSummaryReportType >CustomSummary</CustomSummaryReportType>");
        }
        protected override string RequestName() {
            string name = "CustomSummaryReportQuery";
            return name;
        }
        /// <summary>
        /// Rows are checked before columns. When both are missing or NONE, only the summarizerowsby
        /// message is thrown, and the column check runs only after the row check passes.
        /// </summary>
        protected override void OnBeforeRequest() {
            bool valid = SummaryRowsMode != null && !ReferenceEquals(SummaryRowsMode.GetOption(), SummaryOption.None);
            if (!valid) {
                throw new QbxmlException("For CustomSummaryReport, a value other than 'NONE' must be specified for 'summarizerowsby'. ");
            }
            // Applies the same null test and reference comparison against SummaryOption.None to
            // SummaryColumnsMode.
            valid = this.SummaryColumnsMode != null && !ReferenceEquals(this.SummaryColumnsMode.GetOption(), SummaryOption.None);
            if (!valid) {
                throw new QbxmlException("For CustomSummaryReport, a value other than 'NONE' must be specified for 'summarizecolumnsby'. ");
            }
        }
    }
}
