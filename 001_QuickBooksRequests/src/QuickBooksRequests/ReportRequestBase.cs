/*
 * Builds a QBXML report query from input parameters, runs it through a QueueBridge and turns the
 * report reply into output rows. ExecuteReport drives a fixed order: ReadReportParameters fills
 * the filter fields, OnBeforeRequest lets a subclass adjust them, connection settings go onto the
 * QueueBridge, BuildReportRequest serializes the filters after the subclass body, and the reply
 * from GetRight is loaded into the shared response node. ReadColumnHeaders then fills
 * columnHeaders and rowTypes, which WriteColumnHeaderRows needs before WriteReportRows emits the
 * data rows. Subclasses supply RequestName and BuildRequestBody.
 */
namespace QuickBooksRequests {

using System;

    internal abstract class ReportRequestBase : QbRequestWriter {

        /// <summary>
        /// Unescape replaces this whole sequence only where its characters appear together and in
        /// this order; each character on its own is left unchanged.
        /// </summary>
        private static string UnmappedCharacters = "\u00a1\u00a4" + " ";

        // Should be implemented by subclasses to populate the query specific information in the passed-in
        // builder object.
        // <param name="sb">The object to be populated with the required query specific information.</param>
        protected abstract void BuildRequestBody(TextBuilder sb);

        // Should be overridden by subclasses to return the name of the QuickBooks query eg., Invoice, BillPayment.		
        protected abstract string RequestName();

        // Constructs the XML request packet.
        protected virtual string BuildReportRequest(string qbXmlVersion) {
            // Produces the full request text: headers, the RequestName-based wrapper, the subclass
            // body and then each configured filter. The order of the blocks below is the element
            // order in the request.
            TextBuilder xmlRequest = new TextBuilder();

            xmlRequest.PL("<?xml version=\"1.0\" ?>");
            // When StringUtil.wG returns true for the version, the header falls back to 3.0;
            // otherwise the caller's version is used verbatim.
            xmlRequest.PL("<?qbxml version=\"" + (StringUtil.wG(qbXmlVersion) ? "3.0" : qbXmlVersion) + "\" ?>");

            xmlRequest.PL("<QBXML>");
            xmlRequest.PL("<QBXMLMsgsRq onError=\"stopOnError\">");

            // For a RequestName of "AgingReportQuery" this opens <AgingReportQueryRq>, and
            // GetReportPath later reads the matching AgingReportQueryRs element.
            xmlRequest.PL("<" + RequestName() + "Rq>");

            // The subclass body always precedes the shared filters, so subclass-specific elements
            // come first inside the query.
            BuildRequestBody(xmlRequest);

            // Only one of the period filter and the date macro is emitted. The explicit period
            // wins only if its ShouldWrite is true and either no macro exists or the macro is
            // DateMacroType.All, compared by reference. For example, reportperiod combined with
            // macro "All" writes the period, while any other macro writes the macro and drops the
            // period.
            if ((reportPeriodFilter != null) && reportPeriodFilter.ShouldWrite() && ((reportDateMacro == null) || ((Object)reportDateMacro.GetDateMacro() == (Object)DateMacroType.All))) {
                reportPeriodFilter.WriteTo(xmlRequest);
            }
            else if (reportDateMacro != null) {
                reportDateMacro.WriteTo(xmlRequest);
            }

            if (accountFilter != null) {
                accountFilter.WriteTo(xmlRequest);
            }

            if (entityFilter != null) {
                entityFilter.WriteTo(xmlRequest);
            }

            if (this.itemFilter != null) {
                this.itemFilter.WriteTo(xmlRequest);
            }

            if (classFilter != null) {
                classFilter.WriteTo(xmlRequest);
            }

            if (transactionTypeFilter != null) {
                transactionTypeFilter.WriteTo(xmlRequest);
            }

            // Follows the same precedence rule as the report period, applied to the modified-date
            // range and its macro.
            if ((modifiedDateRangeFilter != null) && modifiedDateRangeFilter.ShouldWrite() && ((modifiedDateMacro == null) || ((Object)modifiedDateMacro.GetDateMacro() == (Object)DateMacroType.All))) {
                modifiedDateRangeFilter.WriteTo(xmlRequest);
            }
            else if (modifiedDateMacro != null) {
                modifiedDateMacro.WriteTo(xmlRequest);
            }

            if (detailLevel != null) {
                detailLevel.WriteTo(xmlRequest);
            }

            if (postingStatus != null) {
                postingStatus.WriteTo(xmlRequest);
            }

            if (this.SummaryColumnsMode != null) {
                this.SummaryColumnsMode.WriteTo(xmlRequest);
            }

            if (SummaryRowsMode != null) {
                SummaryRowsMode.WriteTo(xmlRequest);
            }

            // The flag is emitted only when true; false is expressed by leaving the element out.
            if (this.includeSubcolumns) {
                xmlRequest.PL("<IncludeSubcolumns>true</IncludeSubcolumns>");
            }

            if (this.reportCalendar != null) {
                this.reportCalendar.WriteTo(xmlRequest);
            }

            if (returnRows != null) {
                returnRows.WriteTo(xmlRequest);
            }

            if (returnColumns != null) {
                returnColumns.WriteTo(xmlRequest);
            }

            // Columns are written in the order they were added, and ReadReportParameters has
            // already dropped duplicates.
            if (this.IncludeColumns.U() > 0) {
                for (int i = 0; i < this.IncludeColumns.U(); i++) {
                    ((ColumnFilter)this.IncludeColumns.J(i)).WriteTo(xmlRequest);
                }
            }

            if (this.includeAccounts != null) {
                this.includeAccounts.WriteTo(xmlRequest);
            }

            // ReportAsOf starts null, and ReadReportParameters never creates it, so this is
            // written only when a subclass has set it and its Q() returns true.
            if ((ReportAsOf != null) && ReportAsOf.Q()) {
                ReportAsOf.WriteTo(xmlRequest);
            }

            if (reportBasis != null) {
                reportBasis.WriteTo(xmlRequest);
            }

            xmlRequest.PL("</" + RequestName() + "Rq>");
            xmlRequest.PL("");

            xmlRequest.PL("</QBXML>");

            string s2 = xmlRequest.ToString();
            return s2;
        }

        protected internal void ExecuteReport(IDocumentModel connection) {
            // Parameters must be read first, so that OnBeforeRequest and BuildReportRequest see
            // the filled filter fields.
            this.ReadReportParameters(connection);
            OnBeforeRequest();

            QueueBridge connProps = new QueueBridge();
            string conn = connection.Yh(("conn"));

            // The "conn" value is forwarded only when StringUtil.wG returns false for it;
            // otherwise the QueueBridge keeps its own default.
            if (!StringUtil.wG(conn)) {
                connProps.SetMiddle(conn);
            }

            string sCaptureXmlFile = connection.Yh(("recordtofile"));

            if (!StringUtil.wG(sCaptureXmlFile)) {
                // The file name is embedded between double quotes in a setting string.
                connProps.TransformText("RecordToFile=\"" + sCaptureXmlFile + "\"");
            }

            string s2 = "";
            // The IgnoreQBOEWarnings and AuthFlags settings are applied on every report call,
            // whatever the inputs.
            connProps.TransformText("IgnoreQBOEWarnings=True");
            // The same value goes to SetEnd and to BuildReportRequest, so the connection and the
            // request header share one version.
            string qbXmlVersion = connection.Yh(("прво"));
            connProps.SetEnd(qbXmlVersion);

            connProps.TransformText("AuthFlags=15");

            // Ur runs after every connection setting above and before the request text is built.
            this.Ur(connection, connProps);

            string reportRequestString = BuildReportRequest(qbXmlVersion);

            // Both the request and the raw reply are logged in full.
            LogMessage(connection, "Report Request: " + reportRequestString);
            connProps.Lookup(reportRequestString);

            s2 = connProps.GetRight();
            LogMessage(connection, "Report Response: " + s2);
            // Any parse failure is swallowed, so ExecuteReport continues, and the readers below
            // work with whatever response then holds.
            try {
                response = new XmlElementNode();
                response.SetBuildDom(true);
                response.v("CacheContent=true");
                response.Q(s2);
            }
            catch (System.Exception) {
            }

            // These three calls depend on response and must stay in this order: the headers are
            // collected, then written, then the data rows follow.
            this.ReadColumnHeaders(connection);

            this.WriteColumnHeaderRows(connection);

            this.WriteReportRows(connection);
        }

        // Reads the report filters and options from the input parameters.
        protected internal void ReadReportParameters(IDocumentModel connection) {
            // Every option below is applied only when StringUtil.wG returns false for its input,
            // so fields for absent inputs stay null and are omitted from the request.
            string sReportPeriod = connection.Yh(("reportperiod"));
            string sReportType = connection.Yh(("reporttype"));
            // The match is exact and case-sensitive. Only "PHYSICALINVENTORYWORKSHEET" suppresses
            // the two date macros, the detail level and the posting status.
            bool isInventoryWorksheet = sReportType != null && sReportType.Equals("PHYSICALINVENTORYWORKSHEET");

            if (!StringUtil.wG(sReportPeriod)) {
                // The three names are the wrapper element and its from and to child elements.
                reportPeriodFilter = new DateRangeFilter("ReportPeriod", "FromReportDate", "ToReportDate");
                reportPeriodFilter.ParseRange(sReportPeriod);
            }

            string sModifiedRange = connection.Yh(("modifieddaterange"));
            if (!StringUtil.wG(sModifiedRange)) {
                modifiedDateRangeFilter = new DateRangeFilter("ReportModifiedDateRangeFilter", "FromReportModifiedDate", "ToReportModifiedDate");
                modifiedDateRangeFilter.ParseRange(sModifiedRange);
            }

            string sDateMacro = connection.Yh(("reportdaterangemacro"));
            if (!StringUtil.wG(sDateMacro) && !isInventoryWorksheet) {
                reportDateMacro = new DateMacroFilter(DateMacroType.All, "ReportDateMacro");
                reportDateMacro.SetDateMacro(DateMacroType.Parse(sDateMacro));
            }

            string sModifiedMacro = connection.Yh(("modifieddaterangemacro"));
            if (!StringUtil.wG(sModifiedMacro) && !isInventoryWorksheet) {
                modifiedDateMacro = new DateMacroFilter(DateMacroType.All, "ReportModifiedDateRangeMacro");
                modifiedDateMacro.SetDateMacro(DateMacroType.Parse(sModifiedMacro));
            }

            string sAccountType = connection.Yh(("accounttype"));
            if (!StringUtil.wG(sAccountType)) {
                accountFilter = new ReportAccountFilter();
                accountFilter.SetScope(AccountScope.R(sAccountType));
            }

            // A new filter replaces the one built from accounttype, so when both inputs are given,
            // the lists win and the account type is discarded.
            string sAccountLists = connection.Yh(("accountlists"));
            if (!StringUtil.wG(sAccountLists)) {
                string sAccountListType = connection.Yh(("accountlisttype"));
                accountFilter = new ReportAccountFilter();
                accountFilter.SetElementType(ListElementType.Parse(sAccountListType));
                accountFilter.AddItems(sAccountLists);
            }

            string sEntityType = connection.Yh(("entitytype"));
            if (!StringUtil.wG(sEntityType)) {
                entityFilter = new EntityFilter();
                entityFilter.B(EntityType.J(sEntityType));
            }

            string sEntityLists = connection.Yh(("entitylists"));
            // Just as with accounts, entitylists replaces a filter built from entitytype.
            if (!StringUtil.wG(sEntityLists)) {
                string sEntityListType = connection.Yh(("entitylisttype"));
                entityFilter = new EntityFilter();
                entityFilter.SetElementType(ListElementType.Parse(sEntityListType));
                entityFilter.AddItems(sEntityLists);
            }

            string sItemType = connection.Yh(("itemtype"));
            if (!StringUtil.wG(sItemType)) {
                this.itemFilter = new ItemFilter();
                this.itemFilter.a(ItemType.t(sItemType));
            }

            string sItemLists = connection.Yh(("itemlists"));
            // The item filter follows the same rule: itemlists overrides itemtype.
            if (!StringUtil.wG(sItemLists)) {
                string sItemListType = connection.Yh(("itemlisttype"));
                this.itemFilter = new ItemFilter();
                this.itemFilter.SetElementType(ListElementType.Parse(sItemListType));
                this.itemFilter.AddItems(sItemLists);
            }

            string sClassLists = connection.Yh(("classlists"));
            if (!StringUtil.wG(sClassLists)) {
                string sClassListType = connection.Yh(("classlisttype"));
                classFilter = new ListFilter("ReportClassFilter");
                classFilter.SetElementType(ListElementType.Parse(sClassListType));
                classFilter.AddItems(sClassLists);
            }

            string sTransactionTypes = connection.Yh(("transactiontypes"));
            if (!StringUtil.wG(sTransactionTypes)) {
                // Each piece kS returns is trimmed, and a blank piece is skipped rather than
                // mapped.
                string[] types = StringUtil.kS(sTransactionTypes, ",");
                transactionTypeFilter = new TransactionTypeFilter();
                for (int k = 0; k < types.Length; k++) {
                    if (!StringUtil.wG(types[k].Trim())) {
                        transactionTypeFilter.W(TransactionTypeMapper.y(types[k].Trim()));
                    }
                }
            }

            string sIncludeColumns = connection.Yh(("includecolumns"));
            if (!StringUtil.wG(sIncludeColumns)) {
                string[] columns = StringUtil.kS(sIncludeColumns, ",");
                for (int k = 0; k < columns.Length; k++) {
                    if (!StringUtil.wG(columns[k].Trim())) {
                        ColumnFilter column = ColumnFilter.W(columns[k].Trim());
                        // Duplicates are skipped through Contains. IncludeColumns is created once
                        // per instance and never cleared, so repeated calls add to the earlier
                        // list.
                        if (!this.IncludeColumns.Contains((object)column)) {
                            this.IncludeColumns.Add((object)column);
                        }
                    }
                }
            }

            string sDetailLevel = connection.Yh(("detaillevel"));
            if (!StringUtil.wG(sDetailLevel) && !isInventoryWorksheet) {
                detailLevel = DetailLevel.R(sDetailLevel);
            }

            string sPostingStatus = connection.Yh(("postingstatus"));
            if (!StringUtil.wG(sPostingStatus) && !isInventoryWorksheet) {
                postingStatus = PostingStatus.PZ(sPostingStatus);
            }

            string sSummarizeRows = connection.Yh(("summarizerowsby"));
            if (!StringUtil.wG(sSummarizeRows)) {
                SummaryRowsMode = RowSummary.FromText(sSummarizeRows);
            }

            string sSummarizeColumns = connection.Yh(("summarizecolumnsby"));
            if (!StringUtil.wG(sSummarizeColumns)) {
                this.SummaryColumnsMode = ColumnSummary.FromText(sSummarizeColumns);
            }

            string sIncludeSubcolumns = connection.Yh(("includesubcolumns"));
            if (!StringUtil.wG(sIncludeSubcolumns)) {
                this.includeSubcolumns = BoolParser.I(sIncludeSubcolumns);
            }

            string sReportCalendar = connection.Yh(("reportcalendar"));
            if (!StringUtil.wG(sReportCalendar)) {
                this.reportCalendar = ReportCalendar.O(sReportCalendar);
            }

            string sReturnRows = connection.Yh(("returnrows"));
            if (!StringUtil.wG(sReturnRows)) {
                returnRows = new ReturnFilter("ReturnRows");
                returnRows.a(ReturnFilterParser.c(sReturnRows));
            }

            string sReturnColumns = connection.Yh(("returncolumns"));
            if (!StringUtil.wG(sReturnColumns)) {
                returnColumns = new ReturnFilter("ReturnColumns");
                returnColumns.a(ReturnFilterParser.c(sReturnColumns));
            }

            string sIncludeAccounts = connection.Yh(("includeaccounts"));
            if (!StringUtil.wG(sIncludeAccounts)) {
                this.includeAccounts = AccountIncludeOptions.B(sIncludeAccounts);
            }

            string sReportBasis = connection.Yh(("reportbasis"));
            if (!StringUtil.wG(sReportBasis)) {
                reportBasis = ReportBasisOptions.p(sReportBasis);
            }

            string sReportAsOf = connection.Yh(("reportasof"));
            // The input is ignored unless a subclass has already created ReportAsOf.
            if (!StringUtil.wG(sReportAsOf) && ReportAsOf != null) {
                ReportAsOf.p(AsOfDateParser.B(sReportAsOf));
            }
        }

        /// <summary>
        /// This hook runs after the parameters are read and before any connection setting or
        /// request text exists.
        /// </summary>
        protected virtual void OnBeforeRequest() {
        }

        /// <summary>
        /// Walks ColDesc[1], ColDesc[2] and so on under the report path, stopping at the first
        /// index where any step throws. Each column records its dataType and one entry per
        /// ColTitle, with "" when the title has no value attribute, so title rows stay aligned
        /// across columns. Each column also adds "TitleData" to rowTypes.
        /// </summary>
        private void ReadColumnHeaders(IDocumentModel connection) {
            string noColumnsStr = ReadValue(GetReportPath() + "/NumColTitleRows");
            int nCol = 1;

            try {
                nCol = BoolParser.R(noColumnsStr);
            }
            catch (System.Exception) {
            }

            // Both lists are replaced here, so each run starts empty.
            columnHeaders = new LineItemList();
            rowTypes = new LineItemList();

            bool keepLooping = true;
            int i = 0;
            string basePath = GetReportPath() + "/ColDesc";

            do {
                string r_path = basePath + "[" + (i + 1) + "]";

                try {
                    response.S(r_path);

                    ReportColumn listColHead = new ReportColumn();
                    listColHead.E = response.O("dataType");

                    bool keepInnerLooping = true;
                    int j = 0;
                    string path = r_path + "/ColTitle";

                    // This inner loop uses the same stop rule over ColTitle[1], ColTitle[2] and so
                    // on inside the current column.
                    do {
                        string r_path2 = path + "[" + (j + 1) + "]";

                        try {
                            response.S(r_path2);

                            string[] valFields = new string[1];

                            bool b = FindAttributeValue(r_path2, "value", valFields);

                            if (b) {
                                listColHead.e.Add((object)valFields[0]);
                            }
                            else {
                                listColHead.e.Add("");
                            }

                            j++;
                        }
                        catch (System.Exception) {
                            keepInnerLooping = false;
                        }
                    }
                    while (keepInnerLooping);

                    columnHeaders.Add((object)listColHead);
                    rowTypes.Add((object)"TitleData");
                    i++;
                }
                catch (System.Exception) {
                    keepLooping = false;
                }
            }
            while (keepLooping);
        }

        /// <summary>
        /// Emits one output row per title row, taking the count from the first column. It expects
        /// every other column to have at least that many titles.
        /// </summary>
        private void WriteColumnHeaderRows(IDocumentModel connection) {
            string s_delimiter = connection.Yh(("delimiter"));

            if (columnHeaders.U() > 0) {
                int nCol = ((ReportColumn)columnHeaders.J(0)).e.U();

                for (int j = 0; j < nCol; j++) {
                    // Starting from null still works, because string concatenation treats null as
                    // empty. Titles "A" and "B" with delimiter "," give "A,B,".
                    string s = null;

                    for (int i = 0; i < columnHeaders.U(); i++) {
                        string value = (string)((ReportColumn)columnHeaders.J(i)).e.J(j);
                        connection.w("column_value", value, i);

                        string sDataType = ((ReportColumn)columnHeaders.J(i)).E;
                        connection.w("datatype", sDataType, i);

                        s = s + value + s_delimiter;
                    }

                    // The joined string replaces column_value only when StringUtil.wG returns
                    // false for the delimiter; otherwise the values stay set per column index.
                    if (!StringUtil.wG(s_delimiter)) {
                        connection.Yw("column_value", s);
                    }

                    connection.Yw("rowtype", (string)rowTypes.J(j));

                    connection.Ps();
                }
            }
        }

        /// <summary>
        /// Emits one row per ReportData child. A TextRow puts its value in column 0. Other rows
        /// place each ColData value at its zero-based column, colID - 1, and pad the delimited
        /// string for skipped columns.
        /// </summary>
        private void WriteReportRows(IDocumentModel connection) {
            string s_delimiter = connection.Yh(("delimiter"));

            string basePath = GetReportPath() + "/ReportData/";

            response.S(basePath);
            int numRowsData = response.v();

            for (int i = 0; i < numRowsData; i++) {
                string s = "";

                response.S(basePath + "[" + (i + 1) + "]");
                string str2 = response.M();

                // Any row type other than TextRow, such as a data or subtotal row, goes to the
                // column branch with its own name as rowtype.
                if (response.M().Equals("TextRow")) {
                    connection.w("column_value", response.O("value"), 0);
                    connection.Yw("rowtype", str2);
                    connection.Ps();
                }
                else {
                    int numRowCols = response.v();

                    // A non-text row with no children produces no output row at all.
                    if (numRowCols == 0) {
                        continue;
                    }

                    string str = basePath + "[" + (i + 1) + "]";
                    // num5 holds the colID of the last value written and starts at 1, so the first
                    // column needs no padding.
                    int num5 = 1;

                    for (int j = 0; j < numRowCols; j++) {
                        response.S(str + "/[" + (j + 1) + "]");

                        // Children other than ColData are ignored.
                        if (response.M().Equals("ColData")) {
                            int colIdx = BoolParser.R(response.O("colID"));
                            // For example, after colID 1 with value "X", a next colID of 4 adds
                            // three delimiters, giving "X,,,Y".
                            int repCount = colIdx - num5;
                            string sVal = response.O("value");

                            for (int k = repCount; k > 0; k--) {
                                s = s + s_delimiter;
                            }

                            connection.w("column_value", sVal, colIdx - 1);
                            s = s + sVal;
                            num5 = colIdx;
                        }
                    }

                    if (!StringUtil.wG(s_delimiter)) {
                        // A trailing delimiter is appended, matching the header rows.
                        connection.Yw("column_value", s + s_delimiter);
                    }

                    connection.Yw("rowtype", str2);
                    connection.Ps();
                }
            }
        }

        /// <summary>
        /// Returns "" when any step fails; otherwise it returns the unescaped value.
        /// </summary>
        private string ReadValue(string path) {
            string str = "";

            try {
                response.S(path);
                str = Unescape(response.O());
            }
            catch (System.Exception) {
            }
            return str;
        }

        /// <summary>
        /// Passes the result back through valFields[0], which holds "" unless a matching attribute
        /// is found. If the name repeats, the last match wins, and any failure returns false.
        /// </summary>
        private bool FindAttributeValue(string pathToParent, string qualifyingField, string[] valFields) {
            bool b = false;
            valFields[0] = "";

            try {
                response.S(pathToParent);

                for (int i = 0; i < response.GetAttributeCount(); i++) {
                    string aname = response.GetAttributeName(i);
                    string avalue = response.GetAttributeValue(i);

                    if (aname.Equals(qualifyingField)) {
                        valFields[0] = Unescape(avalue);
                        b = true;
                    }
                }
            }
            catch (System.Exception) {
            }
            bool b2 = b;
            return b2;
        }

        /// <summary>
        /// The path must mirror the &lt;RequestName&gt;Rq element written by BuildReportRequest.
        /// </summary>
        private string GetReportPath() {
            string path = "/QBXML/QBXMLMsgsRs/" + RequestName() + "Rs/ReportRet";
            return path;
        }

        /// <summary>
        /// Reverses the five standard XML entity escapes, then replaces the UnmappedCharacters
        /// sequence with "?". A null input throws.
        /// </summary>
        private static string Unescape(string input) {
            string output = "";

            output = input.Replace("&amp;", "&").Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&lt;", "<").Replace("&gt;", ">");
            output = output.Replace(UnmappedCharacters, "?");
            string s2 = output;
            return s2;
        }

        /// <summary>
        /// Each filter stays null until ReadReportParameters sets it from input, and a null filter
        /// is left out of the request.
        /// </summary>
        private DateMacroFilter reportDateMacro = null;
        private DateRangeFilter reportPeriodFilter = null;
        private ReportAccountFilter accountFilter = null;
        private EntityFilter entityFilter = null;
        private ItemFilter itemFilter = null;
        private ListFilter classFilter = null;
        private TransactionTypeFilter transactionTypeFilter = null;
        private DateRangeFilter modifiedDateRangeFilter = null;
        private DateMacroFilter modifiedDateMacro = null;
        private DetailLevel detailLevel = null;
        private PostingStatus postingStatus = null;
        private AccountIncludeOptions includeAccounts = null;
        private ReportBasisOptions reportBasis = null;

        /// <summary>
        /// The response node is set by ExecuteReport and shared by ReadValue, FindAttributeValue
        /// and the header and row writers.
        /// </summary>
        private XmlElementNode response = null;
        private bool includeSubcolumns = false;
        private ReportCalendar reportCalendar = null;
        private ReturnFilter returnColumns = null;
        private ReturnFilter returnRows = null;

        /// <summary>
        /// These two lists are filled by ReadColumnHeaders, one entry per column, and read by
        /// WriteColumnHeaderRows.
        /// </summary>
        private LineItemList columnHeaders = null;
        private LineItemList rowTypes = null;
        /// <summary>
        /// Subclasses can set these internal fields; ReportAsOf in particular must be created by a
        /// subclass for reportasof to take effect.
        /// </summary>
        internal AsOfFilter ReportAsOf = null;
        internal ColumnSummary SummaryColumnsMode = null;
        internal RowSummary SummaryRowsMode = null;
        internal LineItemList IncludeColumns = new LineItemList();

        protected ReportRequestBase() {
        }
    }
}
