/*
 * Produces QuickBooks time reports, summary or detail, through the shared report flow of
 * ReportRequestBase. Attach replaces the default report type with the parsed reporttype input when
 * one is given and then calls ExecuteReport. BuildRequestBody writes the chosen type into the
 * request text and RequestName supplies the query element name, both as overrides of the base
 * class. GetSessionId returns a descriptor listing the accepted filters and a detailed set of
 * outputs covering report header values and each kind of report row.
 */
namespace QuickBooksRequests
{
	using System;

	internal class TimeReport : ReportRequestBase, ISessionContext
	{
		/// <summary>
		/// Holds the default until Attach parses an input; a later Attach with an empty reporttype
		/// on the same instance keeps the previously parsed value rather than returning to the
		/// default.
		/// </summary>
		private TimeReportType reportType = TimeReportType.Default;

		public void Attach(IDocumentModel b)
		{
			string value = b.GetInput("reporttype");
			bool flag = StringUtil.IsNullOrEmpty(value);
			if (!flag)
			{
				// TimeReportType.Parse receives the raw input with no upper-casing done here.
				this.reportType = TimeReportType.Parse(value);
			}
			// The type is settled before ExecuteReport runs, so BuildRequestBody sees the parsed
			// value whenever it is called during execution.
			this.ExecuteReport(b);
		}

		public string GetSessionId()
		{
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info desc='Generates reports includes summary and detail reports related by time.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			string value = "<input name=reporttype                 desc='The type of the report.'  values='";
			// reporttype is marked required and its values come from TimeReportType, with the
			// default member's name upper-cased as the default.
			builder.AppendLine(value + TimeReportType.GetAllNames() + "' default='" + TimeReportType.Default.GetName().ToUpper() + "' req='true'/>");
			builder.AppendLine("<input name=reportperiod               desc='Report date range in the format (fromdate:todate), and either value may be omitted for an open ended range (e.g. 2009-12-25:). Supported date format: yyyy-MM-dd.' />");
			// Date filtering offers the free-form reportperiod range above and this predefined
			// macro, defaulting to DateMacroType.All.
			value = "<input name=reportdaterangemacro       desc='Use a predefined date range.' values='";
			builder.AppendLine(value + DateMacroType.GetAllNames() + "' default='" + DateMacroType.All.GetName().ToUpper() + "' />");
			// Unlike the payroll summary descriptor, no account type or account list inputs are
			// declared here; filtering starts at entity type.
			value = "<input name=entitytype                 desc='Allows the user to query for a specified name type.'  values='";
			builder.AppendLine(value + EntityType.GetAllNames() + "' default='" + EntityType.Default.GetName().ToUpper() + "' />");
			value = "<input name=entitylisttype             desc='Allows the user to query for specific list elements.'  values='";
			// Entity, item and class lists all use ListElementType for their list-type value list,
			// each defaulting to FullName.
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
			// Values come from ColumnSummary.BuildOptionList and the default from
			// SummaryOption.None rather than from the same type.
			value = "<input name=summarizecolumnsby         desc='SummarizeColumnsBy determines which data the report calculates and how the columns will be labeled across the top of the report. For example, if you set the value to TwoWeek, the report&apos;s column labels might be Feb 10-23, 02, Feb 24-Mar9, 02, and so on.'  values='";
			builder.AppendLine(value + ColumnSummary.BuildOptionList() + "' default='" + SummaryOption.None.GetName().ToUpper() + "' />");
			builder.AppendLine("<input name=includesubcolumns          desc='Determines whether to include any subcolumn information.' values='TRUE,FALSE' default='FALSE'/>");
			value = "<input name=reportcalendar             desc='Specifies the type of year that will be used for this report.' values='";
			builder.AppendLine(value + ReportCalendar.GetAllNames() + "' default='" + ReportCalendar.Default.GetName().ToUpper() + "' />");
			value = "<input name=returnrows                 desc='Specifies whether you want the report to include only rows with active information, only rows with nonzero values, or all rows regardless of their content or active status.' values='";
			// returnrows and returncolumns both draw their value list and default from
			// ReturnFilterParser.
			builder.AppendLine(value + ReturnFilterParser.GetAllNames() + "' default='" + ReturnFilterParser.Default.GetName().ToUpper() + "' />");
			value = "<input name=returncolumns              desc='Specifies whether you want the report to include only columns with active information, only columns with nonzero values, or all columns regardless of their content or active status.' values='";
			builder.AppendLine(value + ReturnFilterParser.GetAllNames() + "' default='" + ReturnFilterParser.Default.GetName().ToUpper() + "' />");
			// Outputs begin with report-level header values such as title, basis and row and
			// column counts, then list per-row-kind families for title, text, data, subtotal and
			// total rows.
			builder.AppendLine("<output name=reporttitle               desc='The main title for this report.' />");
			builder.AppendLine("<output name=reportsubtitle            desc='No UI field map data found for this element' />");
			builder.AppendLine("<output name=reportbasis               desc='The reportbasis can be: cash, the report bases income and expenses on the dates when money changed hands; accrual, the report bases income on the dates when customers were invoiced and bases expenses on the dates when bills were entered; none, the report uses the default ReportBasis, which is either the QuickBooks Preference setting or the QuickBooks default for a given type of report. In a report response, the SDK returns rbNone for reports that do not support ReportBasis. (The 1099 report, for example, has its own basis for generation.).' />");
			builder.AppendLine("<output name=numrows                   desc='The number of rows in the report.' />");
			builder.AppendLine("<output name=numcolumns                desc='The number of columns in the report.' /> />");
			builder.AppendLine("<output name=numcoltitlerows           desc='The number of rows to allocate for column titles.' />");
			// Names ending in # stand for a numbered family of outputs, one per column.
			builder.AppendLine("<output name=column_coltype#           desc='The type of data that the #(th) column contains. ' />");
			builder.AppendLine("<output name=column_datatype#          desc='The #(th) column&apos;s data type: IDTYPE, STRTYPE, and so on. ' />");
			builder.AppendLine("<output name=titlerow_value#           desc='The data in the cell of the report. ' />");
			builder.AppendLine("<output name=titlerow_rownumber        desc='The row number. Rows are numbered from top to bottom, starting with 1. ' />");
			builder.AppendLine("<output name=textrow_rownumber         desc='The row number. Rows are numbered from top to bottom, starting with 1.' />");
			builder.AppendLine("<output name=textrow_value#            desc='The data in the cell of the report.' />");
			builder.AppendLine("<output name=datarow_rowNumber         desc='The row number. Rows are numbered from top to bottom, starting with 1.' />");
			// Data, subtotal and total rows each declare a row type and a row data value next to
			// their numbered cells; title and text rows declare only a row number and cells.
			builder.AppendLine("<output name=datarow_rowtype           desc='The type of data that this row contains.' />");
			builder.AppendLine("<output name=datarow_rowdatavalue      desc='The data in the row of the report.'  />");
			builder.AppendLine("<output name=datarow_value#            desc='The data in the cell of the report' />");
			builder.AppendLine("<output name=subtotalrow_rownumber     desc='The row number. Rows are numbered from top to bottom, starting with 1.' />");
			builder.AppendLine("<output name=subtotalrow_rowtype       desc='The type of data that this row contains.' />");
			builder.AppendLine("<output name=subtotalrow_rowdatavalue  desc='The data in the row of the report.' />");
			builder.AppendLine("<output name=subtotalrow_value#        desc='The value in this cell of the report.' />");
			builder.AppendLine("<output name=totalrow_rownumber        desc='The row number. Rows are numbered from top to bottom, starting with 1.' />");
			builder.AppendLine("<output name=totalrow_rowtype          desc='The type of data that this row contains.' />");
			builder.AppendLine("<output name=totalrow_rowdatavalue     desc='The data in this row of the report.' />");
			builder.AppendLine("<output name=totalrow_value#           desc='The data in this cell of the report.' />");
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
			// The name is fixed and does not vary with reportType; the chosen type travels in the
			// body written by BuildRequestBody.
			string text = "TimeReportQuery";
			return text;
		}
	}
}
