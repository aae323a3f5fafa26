/*
 * Produces QuickBooks payroll summary reports through the shared report flow of ReportRequestBase.
 * Attach picks the report type from the reporttype input, keeping the default when that input is
 * empty, and then calls ExecuteReport. The overrides supply the parts specific to this report:
 * BuildRequestBody writes the chosen report type into the request text and RequestName gives the
 * query element name. GetSessionId returns the descriptor of accepted inputs and produced outputs,
 * with value lists and defaults taken from the enumeration-like types.
 */
namespace QuickBooksRequests
{
	using System;

	internal class PayrollSummaryReport : ReportRequestBase, ISessionContext
	{
		/// <summary>
		/// Starts at the default and only Attach replaces it; being an instance field, an Attach
		/// call with an empty reporttype keeps whatever an earlier call on the same instance
		/// parsed.
		/// </summary>
		private PayrollSummaryReportType reportType = PayrollSummaryReportType.Default;

		public void Attach(IDocumentModel b)
		{
			string value = b.GetInput("reporttype");
			bool flag = StringUtil.IsNullOrEmpty(value);
			if (!flag)
			{
				// The raw input goes to Parse without any upper-casing here.
				this.reportType = PayrollSummaryReportType.Parse(value);
			}
			// The report type is settled before ExecuteReport runs, so BuildRequestBody sees the
			// parsed value whenever it is called during execution.
			this.ExecuteReport(b);
		}

		public string GetSessionId()
		{
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info desc='Generates the QuickBooks payroll summary reports.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			// Each enumerated input is assembled from a prefix ending in values=' plus the type's
			// GetAllNames list and the upper-cased name of its default member, closing the
			// attribute in the same line.
			string value = "<input name=reporttype                 desc='The type of the report.'  values='";
			builder.AppendLine(value + PayrollSummaryReportType.GetAllNames() + "' default='" + PayrollSummaryReportType.Default.GetName().ToUpper() + "' req='true'/>");
			builder.AppendLine("<input name=reportperiod               desc='Report date range in the format (fromdate:todate), and either value may be omitted for an open ended range (e.g. 2009-12-25:). Supported date format: yyyy-MM-dd.' />");
			value = "<input name=reportdaterangemacro       desc='Use a predefined date range.' values='";
			// The report period has both a free-form range input above and this macro input, whose
			// default is DateMacroType.All.
			builder.AppendLine(value + DateMacroType.GetAllNames() + "' default='" + DateMacroType.All.GetName().ToUpper() + "' />");
			value = "<input name=accounttype                desc='Allows the user to query for a specified account type.'  values='";
			builder.AppendLine(value + AccountScope.GetAllNames() + "' default='" + AccountScope.Default.GetName().ToUpper() + "' />");
			value = "<input name=accountlisttype            desc='Allows the user to query for specific list elements.'   values='";
			// Account, entity, item and class lists all share ListElementType for their list-type
			// value list, each defaulting to FullName.
			builder.AppendLine(value + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "'/>");
			builder.AppendLine("<input name=accountlists               desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
			value = "<input name=entitytype                 desc='Allows the user to query for a specified name type.'  values='";
			builder.AppendLine(value + EntityType.GetAllNames() + "' default='" + EntityType.Default.GetName().ToUpper() + "' />");
			value = "<input name=entitylisttype             desc='Allows the user to query for specific list elements.'  values='";
			builder.AppendLine(value + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
			builder.AppendLine("<input name=entitylists                desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.' />");
			value = "<input name=itemtype                   desc='Allows the user to query for a specified item type.'  values='";
			builder.AppendLine(value + ItemType.GetAllNames() + "' default='" + ItemType.Default.GetName().ToUpper() + "' />");
			value = "<input name=itemlisttype               desc='Allows the user to query for specific list elements.'  values='";
			builder.AppendLine(value + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
			builder.AppendLine("<input name=itemlists                  desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
			value = "<input name=classlisttype              desc='Allows the user to query for a specified class.'  values='";
			builder.AppendLine(value + ListElementType.GetAllNames() + "' default='" + ListElementType.FullName.GetName().ToUpper() + "' />");
			builder.AppendLine("<input name=classlists                 desc='The list elements to report on. For LISTIDLIST and FULLNAMELIST, use a comma-separated list.'/>");
			builder.AppendLine("<input name=modifieddaterange          desc='Modified date range in the format (fromdate:todate), and either value may be omitted for an open ended range (e.g. 2009-12-25:). Supported date format: yyyy-MM-dd.' />");
			value = "<input name=modifieddaterangemacro     desc='Use a predefined modified date range.' values='";
			builder.AppendLine(value + DateMacroType.GetAllNames() + "' default='" + DateMacroType.All.GetName().ToUpper() + "' />");
			value = "<input name=detaillevel                desc='The level of detail to include in the report.'  values='";
			builder.AppendLine(value + DetailLevel.GetAllNames() + "' default='" + DetailLevel.Default.GetName().ToUpper() + "'/>");
			value = "<input name=summarizecolumnsby         desc='SummarizeColumnsBy determines which data the report calculates and how the columns will be labeled across the top of the report. For example, if you set the value to TwoWeek, the report&apos;s column labels might be Feb 10-23, 02, Feb 24-Mar9, 02, and so on.'  values='";
			// summarizecolumnsby takes its values from ColumnSummary.BuildOptionList rather than a
			// GetAllNames call, and its default from SummaryOption.None.
			builder.AppendLine(value + ColumnSummary.BuildOptionList() + "' default='" + SummaryOption.None.GetName().ToUpper() + "' />");
			builder.AppendLine("<input name=includesubcolumns          desc='Determines whether to include any subcolumn information.' values='TRUE,FALSE' default='FALSE'/>");
			value = "<input name=reportcalendar             desc='Specifies the type of year that will be used for this report.' values='";
			builder.AppendLine(value + ReportCalendar.GetAllNames() + "' default='" + ReportCalendar.Default.GetName().ToUpper() + "' />");
			value = "<input name=returnrows                 desc='Specifies whether you want the report to include only rows with active information, only rows with nonzero values, or all rows regardless of their content or active status.' values='";
			// returnrows and returncolumns share ReturnFilterParser for both their value list and
			// their default.
			builder.AppendLine(value + ReturnFilterParser.GetAllNames() + "' default='" + ReturnFilterParser.Default.GetName().ToUpper() + "' />");
			value = "<input name=returncolumns              desc='Specifies whether you want the report to include only columns with active information, only columns with nonzero values, or all columns regardless of their content or active status.' values='";
			builder.AppendLine(value + ReturnFilterParser.GetAllNames() + "' default='" + ReturnFilterParser.Default.GetName().ToUpper() + "' />");
			value = "<input name=postingstatus              desc='Allows you to query for posting reports, non-posting reports, or reports that are either one.'  values='";
			// Posting status is declared here for the payroll report; the time report's descriptor
			// has no such input.
			builder.AppendLine(value + PostingStatus.GetAllNames() + "' default='" + PostingStatus.Default.GetName().ToUpper() + "'/>");
			// Only two outputs are declared: the row type and a numbered family of cell values
			// marked by #.
			builder.AppendLine("<output name=rowtype                   desc='The type of row being output. For example, TitleRow, TextRow, DataRow, SubtotalRow, or TotalRow.' />");
			builder.AppendLine("<output name=column_value#             desc='The data in this cell of the report.' />");
			builder.AppendLine("</mirorel:info>");
			return builder.ToString();
		}

		protected override void BuildRequestBody(TextBuilder b)
		{
			// The body text written here depends only on reportType as settled by Attach.
			this.reportType.WriteTo(b);
		}

		protected override string RequestName()
		{
			// The name is fixed and does not vary with reportType; the type selection travels in
			// the body written by BuildRequestBody.
			string text = "PayrollSummaryReportQuery";
			return text;
		}
	}
}
