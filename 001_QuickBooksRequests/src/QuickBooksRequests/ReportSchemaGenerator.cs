/*
 * Creates a report schema file for a QuickBooks report type from the title rows gathered after a
 * report request. Attach assigns OutputParams, applies connection and qbXML version settings to
 * it, and then calls Initialize, which needs that assignment because it writes the supplied report
 * inputs into OutputParams. Initialize picks an operation group from ReportType, checks the
 * inputs, makes the request with this instance as the third argument, and reads back the records
 * that Consume appended to ResultRows. Leading TitleData rows become columns, and the schema text
 * is passed to StringUtil.s with the file name. That text holds the columns, the inputs with their
 * defaults and a GET script.
 */
using System;
using System.Data.CData.QuickBooks;

namespace QuickBooksRequests {
/// <summary>
/// Serves as request builder, session context and record consumer at once, so a request handed this
/// instance can feed records through Consume into the ResultRows list that Initialize scans for
/// column headings.
/// </summary>
internal class ReportSchemaGenerator : QbRequestBuilder  ,  ISessionContext  ,  IRecordConsumer {

/// <summary>
/// Returns the same info block as BuildSchemaText and rebuilds it on every call, so nothing is
/// cached between calls.
/// </summary>
public String GetSessionId() {
   String v = this.BuildSchemaText();
   return v;
}

/// <summary>
/// Builds the descriptor of this generator's own inputs and outputs. ReportName, ReportDescription,
/// ReportType and IncludeRowtype are local to this generator. The rest are the shared input
/// templates, which Initialize later writes again into the generated schema, carrying the caller's
/// values as defaults.
/// </summary>
public String BuildSchemaText() {
  TextBuilder b = new TextBuilder();
  b.PL("<mirorel:info                     \t          desc='Creates a schema for the report.'/>");
  b.PL("<input name='ReportName'                 desc='The name of the report. If this is not specified the ReportType will be used as the name.'/>");
  b.PL("<input name='ReportDescription'          desc='A description for the report. If one is not specified, a description based on the ReportType will be selected.'/>");
  // The values list is ReportTypes uppercased, with its padding kept. Initialize compares the
  // ReportType value against each trimmed entry uppercased, so only these uppercase spellings
  // resolve to a display name and a default report name.
  b.PL("<input name='ReportType'                 desc='The type of report to create a schema for.'  values='" + ReportTypes.ToUpper() + "' required='true' />");
  b.PL("<input name='IncludeRowtype'             desc='A boolean determining if the rowtype column should be included in the output schema.'  values='TRUE,FALSE' default='FALSE' />");
  // Every shared template is listed here with "" as the default argument. Initialize writes only
  // the subset that fits the chosen operation group.
  b.PL(this.ApplyDefault(ReportPeriodInput, ""));
  b.PL(this.ApplyDefault(ReportDateRangeMacroInput, ""));
  b.PL(this.ApplyDefault(AccountTypeInput, ""));
  b.PL(this.ApplyDefault(AccountListInput, ""));
  b.PL(this.ApplyDefault(AccountListTypeInput, ""));
  b.PL(this.ApplyDefault(EntityTypeInput, ""));
  b.PL(this.ApplyDefault(EntityListInput, ""));
  b.PL(this.ApplyDefault(EntityListTypeInput, ""));
  b.PL(this.ApplyDefault(ItemTypeInput, ""));
  b.PL(this.ApplyDefault(ItemListInput, ""));
  b.PL(this.ApplyDefault(ItemListTypeInput, ""));
  b.PL(this.ApplyDefault(ClassListInput, ""));
  b.PL(this.ApplyDefault(ClassListTypeInput, ""));
  b.PL(this.ApplyDefault(ModifiedDateRangeInput, ""));
  b.PL(this.ApplyDefault(ModifiedDateRangeMacroInput, ""));
  b.PL(this.ApplyDefault(DetailLevelInput, ""));
  b.PL(this.ApplyDefault(SummarizeColumnsByInput, ""));
  b.PL(this.ApplyDefault(IncludeSubColumnsInput, ""));
  b.PL(this.ApplyDefault(IncludeColumnsInput, ""));
  b.PL(this.ApplyDefault(IncludeAccountsInput, ""));
  b.PL(this.ApplyDefault(SummarizeRowsByInput, ""));
  b.PL(this.ApplyDefault(ReportCalendarInput, ""));
  b.PL(this.ApplyDefault(ReturnRowsInput, ""));
  b.PL(this.ApplyDefault(ReturnColumnsInput, ""));
  b.PL(this.ApplyDefault(PostingStatusInput, ""));
  b.PL(this.ApplyDefault(ReportAsOfInput, ""));
  b.PL(this.ApplyDefault(TransactionTypesInput, ""));
  b.PL(this.ApplyDefault(ReportBasisInput, ""));
  b.PL(this.ApplyDefault(BudgetCriterionInput, ""));
  b.PL(this.ApplyDefault(SummarizeBudgetColumnsByInput, ""));
  b.PL(this.ApplyDefault(SummarizeBudgetRowsByInput, ""));
  b.PL(this.ApplyDefault(FiscalYearInput, ""));
  // These three outputs correspond to the result, schemafile and columns keys that Initialize sets
  // once the schema text has been handed to StringUtil.s.
  b.PL("<output name=\"Result\" \t\t\t  desc=\"Success or Failure.\"/>");
  b.PL("<output name=\"SchemaFile\" \t\tdesc=\"The generated schema file.\"/>");
  b.PL("<output name=\"Columns\" \t\t  desc=\"The number of columns found.\"/>");
  b.PL("</mirorel:info>");
  String h = b.ToString();
  return h;
}

/// <summary>
/// OutputParams must be assigned before Initialize runs, because Initialize stores reporttype and
/// each forwarded input in it through Po. Both ConnectionHelper calls receive that same map before
/// any report input is added.
/// </summary>
public void Attach(IDocumentModel a) {
  this.OutputParams = a.Pi();
  ConnectionHelper.ApplyConnectionSettings(a, this.OutputParams);
  ConnectionHelper.ApplyQbXmlVersion(a, this.OutputParams);
  this.Initialize(a);
}

/// <summary>
/// Does the whole generation in one pass. It resolves the name and display type, builds the target
/// path, picks the operation from ReportType, checks the inputs and forwards those supplied, then
/// issues the request. After that it turns leading title rows into columns, builds the schema text
/// and sets the result values. A QbxmlException thrown before the request returns before
/// StringUtil.s is reached.
/// </summary>
public void Initialize(IDocumentModel a) {
  String reportName = a.Yh("ReportName");
  String reportType = a.Yh("ReportType");
  // displayType starts as the raw ReportType, so a type that matches no list entry still gives a
  // label for the column descriptions.
  String displayType = reportType;
  // The entries of ReportTypes carry spaces around the commas, which is why each entry is trimmed
  // before it is compared or reused.
  String[] types = TextHelper.B(ReportTypes, ",");
  for (int n = 0; n < types.Length; n++) {
    // The raw ReportType is compared with the uppercased entry without being uppercased itself, so
    // only an uppercase value matches. Example: ARAGINGSUMMARY matches the entry ARAgingSummary.
    // That gives displayType ARAgingSummary and, when StringUtil.wG(reportName) holds, the name
    // ReportARAgingSummary.
    if (types[n].Trim().ToUpper().Equals(reportType)) {
      if (StringUtil.wG(reportName)) {
        reportName = "Report" + types[n].Trim();
      }
      displayType = types[n].Trim();
      break;
    }
  }
  // The % and # symbols are swapped for words before StringUtil.wy runs, so a name such as "Sales
  // %" becomes "Sales Percent" in the name that also forms the file name.
  if (reportName.IndexOf("%") > 0) {
    reportName = reportName.Replace("%", "Percent");
  }
  if (reportName.IndexOf("#") > 0) {
    reportName = reportName.Replace("#", "Number");
  }
  reportName = StringUtil.wy(reportName);
  // The Location setting comes from the connection map behind the language.service object. When
  // StringUtil.wG holds for it, the method throws here, before any request is sent or any file
  // name is used.
  IQueryTarget service = (IQueryTarget)a.Yq("language.service");
  IPropertyMap connection = service.Yg("_connection");
  String location = connection.PX("location");
  if (StringUtil.wG(location)) {
    throw new QbxmlException("Please set the Location connection string property. The Location is the folder where schema files are created and it must be specified to define new schemas.");
  }
  // fileName is what StringUtil.s receives later, while location grows into the full path that is
  // reported under schemafile and in the closing message.
  String fileName = reportName + ".rsd";
  // IChannelToken.x() is added only when location does not already end with it, so exactly one
  // occurrence separates the folder from fileName.
  if (!location.EndsWith(IChannelToken.x())) {
    location += IChannelToken.x();
  }
  location += fileName;
  // reporttype is stored before any optional input and without a condition, so OutputParams holds
  // it whatever else is supplied.
  this.OutputParams.Po("reporttype", reportType);
  // Maps ReportType to one of eight operation names. The choice decides which inputs are forwarded
  // to the request and which inputs the schema declares. A type not listed, such as GENERALLEDGER
  // or 1099DETAIL, falls through to qbReportGeneralDetail, and so does any value that is not in
  // uppercase.
  String operationName = "";
  if (reportType.Equals("APAGINGDETAIL") || reportType.Equals("APAGINGSUMMARY") || reportType.Equals("ARAGINGDETAIL") || reportType.Equals("ARAGINGSUMMARY") || reportType.Equals("COLLECTIONSREPORT")) {
    operationName = "qbReportAging";
  } else if (reportType.Equals("BALANCESHEETBUDGETOVERVIEW") || reportType.Equals("BALANCESHEETBUDGETVSACTUAL") || reportType.Equals("PROFITANDLOSSBUDGETOVERVIEW") || reportType.Equals("PROFITANDLOSSBUDGETPERFORMANCE") || reportType.Equals("PROFITANDLOSSBUDGETVSACTUAL")) {
    operationName = "qbReportBudgetSummary";
  } else if (reportType.Equals("TIMEBYITEM") || reportType.Equals("TIMEBYJOBDETAIL") || reportType.Equals("TIMEBYJOBSUMMARY") || reportType.Equals("TIMEBYNAME")) {
    operationName = "qbReportTime";
  } else if (reportType.Equals("ITEMESTIMATESVSACTUALS") || reportType.Equals("ITEMPROFITABILITY") || reportType.Equals("JOBESTIMATESVSACTUALSDETAIL") || reportType.Equals("JOBESTIMATESVSACTUALSSUMMARY") || reportType.Equals("JOBPROFITABILITYDETAIL") || reportType.Equals("JOBPROFITABILITYSUMMARY")) {
    operationName = "qbReportJob";
  } else if (reportType.Equals("EMPLOYEESTATETAXESDETAIL") || reportType.Equals("PAYROLLITEMDETAIL") || reportType.Equals("PAYROLLREVIEWDETAIL") || reportType.Equals("PAYROLLTRANSACTIONDETAIL") || reportType.Equals("PAYROLLTRANSACTIONSBYPAYEE")) {
    operationName = "qbReportPayrollDetail";
  } else if (reportType.Equals("EMPLOYEEEARNINGSSUMMARY") || reportType.Equals("PAYROLLLIABILITYBALANCES") || reportType.Equals("PAYROLLSUMMARY")) {
    operationName = "qbReportPayrollSummary";
  } else if (reportType.Equals("BALANCESHEETPREVYEARCOMP") || reportType.Equals("BALANCESHEETSTANDARD") || reportType.Equals("BALANCESHEETSUMMARY") || reportType.Equals("CUSTOMERBALANCESUMMARY") || reportType.Equals("EXPENSEBYVENDORSUMMARY") || reportType.Equals("INCOMEBYCUSTOMERSUMMARY") || reportType.Equals("INVENTORYSTOCKSTATUSBYITEM") || reportType.Equals("INVENTORYSTOCKSTATUSBYVENDOR") || reportType.Equals("INCOMETAXSUMMARY") || reportType.Equals("INVENTORYVALUATIONSUMMARY") || reportType.Equals("PHYSICALINVENTORYWORKSHEET") || reportType.Equals("PROFITANDLOSSBYCLASS") || reportType.Equals("PROFITANDLOSSBYJOB") || reportType.Equals("PROFITANDLOSSPREVYEARCOMP") || reportType.Equals("PROFITANDLOSSSTANDARD") || reportType.Equals("PROFITANDLOSSYTDCOMP") || reportType.Equals("PURCHASEBYITEMSUMMARY") || reportType.Equals("PURCHASEBYVENDORSUMMARY") || reportType.Equals("SALESBYCUSTOMERSUMMARY") || reportType.Equals("SALESBYITEMSUMMARY") || reportType.Equals("SALESBYREPSUMMARY") || reportType.Equals("SALESTAXLIABILITY") || reportType.Equals("SALESTAXREVENUESUMMARY") || reportType.Equals("TRIALBALANCE") || reportType.Equals("VENDORBALANCESUMMARY")) {
    operationName = "qbReportGeneralSummary";
  } else if (reportType.Equals("CUSTOMDETAIL")) {
    operationName = "qbReportCustomDetail";
  } else {
    operationName = "qbReportGeneralDetail";
  }
  // Each optional input becomes "" when StringUtil.wG holds for it and is otherwise kept as given.
  // These locals feed both the Po calls and the ApplyDefault defaults, so the request and the
  // schema see the same values.
  String transactionTypes = StringUtil.wG(a.Yh("TransactionTypes")) ? "" : a.Yh("TransactionTypes");
  String summarizeColumnsBy = StringUtil.wG(a.Yh("SummarizeColumnsBy")) ? "" : a.Yh("SummarizeColumnsBy");
  String reportPeriod = StringUtil.wG(a.Yh("ReportPeriod")) ? "" : a.Yh("ReportPeriod");
  String dateRangeMacro = StringUtil.wG(a.Yh("ReportDateRangeMacro")) ? "" : a.Yh("ReportDateRangeMacro");
  String accountType = StringUtil.wG(a.Yh("AccountType")) ? "" : a.Yh("AccountType");
  String accountList = StringUtil.wG(a.Yh("AccountList")) ? "" : a.Yh("AccountList");
  String accountListType = StringUtil.wG(a.Yh("AccountListType")) ? "" : a.Yh("AccountListType");
  String entityType = StringUtil.wG(a.Yh("EntityType")) ? "" : a.Yh("EntityType");
  String entityList = StringUtil.wG(a.Yh("EntityList")) ? "" : a.Yh("EntityList");
  String entityListType = StringUtil.wG(a.Yh("EntityListType")) ? "" : a.Yh("EntityListType");
  String itemType = StringUtil.wG(a.Yh("ItemType")) ? "" : a.Yh("ItemType");
  String itemList = StringUtil.wG(a.Yh("ItemList")) ? "" : a.Yh("ItemList");
  String itemListType = StringUtil.wG(a.Yh("ItemListType")) ? "" : a.Yh("ItemListType");
  String classList = StringUtil.wG(a.Yh("ClassList")) ? "" : a.Yh("ClassList");
  String classListType = StringUtil.wG(a.Yh("ClassListType")) ? "" : a.Yh("ClassListType");
  String modifiedDateRange = StringUtil.wG(a.Yh("ModifiedDateRange")) ? "" : a.Yh("ModifiedDateRange");
  String modifiedDateRangeMacro = StringUtil.wG(a.Yh("ModifiedDateRangeMacro")) ? "" : a.Yh("ModifiedDateRangeMacro");
  String detailLevel = StringUtil.wG(a.Yh("DetailLevel")) ? "" : a.Yh("DetailLevel");
  String includeSubColumns = StringUtil.wG(a.Yh("IncludeSubColumns")) ? "" : a.Yh("IncludeSubColumns");
  String includeColumns = StringUtil.wG(a.Yh("IncludeColumns")) ? "" : a.Yh("IncludeColumns");
  String includeAccounts = StringUtil.wG(a.Yh("IncludeAccounts")) ? "" : a.Yh("IncludeAccounts");
  String summarizeRowsBy = StringUtil.wG(a.Yh("SummarizeRowsBy")) ? "" : a.Yh("SummarizeRowsBy");
  String reportCalendar = StringUtil.wG(a.Yh("ReportCalendar")) ? "" : a.Yh("ReportCalendar");
  String returnRows = StringUtil.wG(a.Yh("ReturnRows")) ? "" : a.Yh("ReturnRows");
  String returnColumns = StringUtil.wG(a.Yh("ReturnColumns")) ? "" : a.Yh("ReturnColumns");
  String postingStatus = StringUtil.wG(a.Yh("PostingStatus")) ? "" : a.Yh("PostingStatus");
  String reportAsOf = StringUtil.wG(a.Yh("ReportAsOf")) ? "" : a.Yh("ReportAsOf");
  String reportBasis = StringUtil.wG(a.Yh("ReportBasis")) ? "" : a.Yh("ReportBasis");
  String fiscalYear = StringUtil.wG(a.Yh("FiscalYear")) ? "" : a.Yh("FiscalYear");
  String budgetCriterion = StringUtil.wG(a.Yh("BudgetCriterion")) ? "" : a.Yh("BudgetCriterion");
  String summarizeBudgetColumnsBy = StringUtil.wG(a.Yh("SummarizeBudgetColumnsBy")) ? "" : a.Yh("SummarizeBudgetColumnsBy");
  String summarizeBudgetRowsBy = StringUtil.wG(a.Yh("SummarizeBudgetRowsBy")) ? "" : a.Yh("SummarizeBudgetRowsBy");
  // Type-specific prerequisites are checked before anything is forwarded or requested. The two job
  // detail reports look at EntityList and EntityListType, MISSINGCHECKS looks at AccountList and
  // AccountListType, and each message names the report type.
  if (reportType.Equals("JOBESTIMATESVSACTUALSDETAIL") || reportType.Equals("JOBPROFITABILITYDETAIL")) {
    if (StringUtil.wG(a.Yh("EntityList")) && StringUtil.wG(a.Yh("EntityListType"))) {
      throw new QbxmlException("The EntityList and EntityListType inputs must be specified to execute the report " + reportType + ".");
    }
  } else if (reportType.Equals("MISSINGCHECKS") && StringUtil.wG(a.Yh("AccountList")) && StringUtil.wG(a.Yh("AccountListType"))) {
    throw new QbxmlException("The AccountList and AccountListType inputs must be specified to execute the report " + reportType + ".");
  }
  // This check depends on the operation group and not on a single type, so it has to follow the
  // mapping. It covers all five budget types at once.
  if (operationName.Equals("qbReportBudgetSummary") && StringUtil.wG(fiscalYear)) {
    throw new QbxmlException("A default fiscal year must be specified for the report " + reportType + ".");
  }
  // Forwarding for the seven groups other than budget and custom. An input is sent only when
  // supplied, and nested conditions drop inputs a group does not take. For example, qbReportTime
  // skips the account, transaction, modified-date, detail-level and posting inputs, and
  // PHYSICALINVENTORYWORKSHEET skips ReportDateRangeMacro.
  if (operationName.Equals("qbReportAging") || operationName.Equals("qbReportGeneralDetail") || operationName.Equals("qbReportGeneralSummary") || operationName.Equals("qbReportJob") || operationName.Equals("qbReportPayrollDetail") || operationName.Equals("qbReportPayrollSummary") || operationName.Equals("qbReportTime")) {
    if (!StringUtil.wG(reportPeriod)) this.OutputParams.Po("ReportPeriod", reportPeriod);
    if (!reportType.Equals("PHYSICALINVENTORYWORKSHEET")) {
      if (!StringUtil.wG(dateRangeMacro)) this.OutputParams.Po("ReportDateRangeMacro", dateRangeMacro);
    }
    if (!operationName.Equals("qbReportTime")) {
      if (!StringUtil.wG(accountType)) this.OutputParams.Po("AccountType", accountType);
      // List inputs are stored under plural keys: AccountLists, EntityLists, ItemLists and
      // ClassLists. These are the plural attribute names that the generated GET script fills from
      // the singular inputs.
      if (!StringUtil.wG(accountList)) this.OutputParams.Po("AccountLists", accountList);
      if (!StringUtil.wG(accountListType)) this.OutputParams.Po("AccountListType", accountListType);
    }
    if (!StringUtil.wG(entityType)) this.OutputParams.Po("EntityType", entityType);
    if (!StringUtil.wG(entityList)) this.OutputParams.Po("EntityLists", entityList);
    if (!StringUtil.wG(entityListType)) this.OutputParams.Po("EntityListType", entityListType);
    if (!StringUtil.wG(itemType)) this.OutputParams.Po("ItemType", itemType);
    if (!StringUtil.wG(itemList)) this.OutputParams.Po("ItemLists", itemList);
    if (!StringUtil.wG(itemListType)) this.OutputParams.Po("ItemListType", itemListType);
    if (!StringUtil.wG(classList)) this.OutputParams.Po("ClassLists", classList);
    if (!StringUtil.wG(classListType)) this.OutputParams.Po("ClassListType", classListType);
    if (!operationName.Equals("qbReportTime")) {
      if (!StringUtil.wG(transactionTypes)) this.OutputParams.Po("TransactionTypes", transactionTypes);
      if (!StringUtil.wG(modifiedDateRange)) this.OutputParams.Po("ModifiedDateRange", modifiedDateRange);
      if (!StringUtil.wG(modifiedDateRangeMacro)) this.OutputParams.Po("ModifiedDateRangeMacro", modifiedDateRangeMacro);
      if (!StringUtil.wG(detailLevel)) this.OutputParams.Po("DetailLevel", detailLevel);
      if (!StringUtil.wG(postingStatus)) this.OutputParams.Po("PostingStatus", postingStatus);
    }
    // ReportAsOf is forwarded for every group in this branch except payroll summary and time.
    if (!(operationName.Equals("qbReportPayrollSummary") || operationName.Equals("qbReportTime"))) {
      if (!StringUtil.wG(reportAsOf)) this.OutputParams.Po("ReportAsOf", reportAsOf);
    }
    // Group-specific extras. Each input goes only to the groups named in this chain. For example,
    // ReportBasis is sent for general summary and general detail, and ReportCalendar for general
    // summary, payroll summary and time.
    if (operationName.Equals("qbReportGeneralSummary")) {
      if (!StringUtil.wG(summarizeColumnsBy)) this.OutputParams.Po("SummarizeColumnsBy", summarizeColumnsBy);
      if (!StringUtil.wG(includeSubColumns)) this.OutputParams.Po("IncludeSubColumns", includeSubColumns);
      if (!StringUtil.wG(reportBasis)) this.OutputParams.Po("ReportBasis", reportBasis);
      if (!StringUtil.wG(returnColumns)) this.OutputParams.Po("ReturnColumns", returnColumns);
      if (!StringUtil.wG(returnRows)) this.OutputParams.Po("ReturnRows", returnRows);
      if (!StringUtil.wG(reportCalendar)) this.OutputParams.Po("ReportCalendar", reportCalendar);
    } else if (operationName.Equals("qbReportGeneralDetail")) {
      if (!StringUtil.wG(includeAccounts)) this.OutputParams.Po("IncludeAccounts", includeAccounts);
      if (!StringUtil.wG(reportBasis)) this.OutputParams.Po("ReportBasis", reportBasis);
      if (!StringUtil.wG(includeColumns)) this.OutputParams.Po("IncludeColumns", includeColumns);
      if (!StringUtil.wG(summarizeRowsBy)) this.OutputParams.Po("SummarizeRowsBy", summarizeRowsBy);
    } else if (operationName.Equals("qbReportJob")) {
      if (!StringUtil.wG(summarizeColumnsBy)) this.OutputParams.Po("SummarizeColumnsBy", summarizeColumnsBy);
      if (!StringUtil.wG(includeSubColumns)) this.OutputParams.Po("IncludeSubColumns", includeSubColumns);
    } else if (operationName.Equals("qbReportAging")) {
      if (!StringUtil.wG(includeColumns)) this.OutputParams.Po("IncludeColumns", includeColumns);
    } else if (operationName.Equals("qbReportPayrollDetail")) {
      if (!StringUtil.wG(summarizeColumnsBy)) this.OutputParams.Po("SummarizeColumnsBy", summarizeColumnsBy);
      if (!StringUtil.wG(includeColumns)) this.OutputParams.Po("IncludeColumns", includeColumns);
      if (!StringUtil.wG(includeAccounts)) this.OutputParams.Po("IncludeAccounts", includeAccounts);
      if (!StringUtil.wG(summarizeRowsBy)) this.OutputParams.Po("SummarizeRowsBy", summarizeRowsBy);
    } else if (operationName.Equals("qbReportPayrollSummary") || operationName.Equals("qbReportTime")) {
      if (!StringUtil.wG(summarizeColumnsBy)) this.OutputParams.Po("SummarizeColumnsBy", summarizeColumnsBy);
      if (!StringUtil.wG(includeSubColumns)) this.OutputParams.Po("IncludeSubColumns", includeSubColumns);
      if (!StringUtil.wG(reportCalendar)) this.OutputParams.Po("ReportCalendar", reportCalendar);
      if (!StringUtil.wG(returnRows)) this.OutputParams.Po("ReturnRows", returnRows);
      if (!StringUtil.wG(returnColumns)) this.OutputParams.Po("ReturnColumns", returnColumns);
    }
  } else if (operationName.Equals("qbReportBudgetSummary")) {
    if (!StringUtil.wG(fiscalYear)) this.OutputParams.Po("FiscalYear", fiscalYear);
    if (!StringUtil.wG(budgetCriterion)) this.OutputParams.Po("BudgetCriterion", budgetCriterion);
    if (!StringUtil.wG(summarizeBudgetColumnsBy)) this.OutputParams.Po("SummarizeBudgetColumnsBy", summarizeBudgetColumnsBy);
    if (!StringUtil.wG(summarizeBudgetRowsBy)) this.OutputParams.Po("SummarizeBudgetRowsBy", summarizeBudgetRowsBy);
  } else if (operationName.Equals("qbReportCustomDetail")) {
    if (!StringUtil.wG(reportPeriod)) {
      this.OutputParams.Po("ReportPeriod", reportPeriod);
    } else if (!StringUtil.wG(dateRangeMacro)) {
      this.OutputParams.Po("ReportDateRangeMacro", dateRangeMacro);
    }
    if (!StringUtil.wG(accountType)) this.OutputParams.Po("AccountType", accountType);
    if (!StringUtil.wG(accountListType)) this.OutputParams.Po("AccountListType", accountListType);
    if (!StringUtil.wG(accountList)) this.OutputParams.Po("AccountLists", accountList);
    if (!StringUtil.wG(entityType)) this.OutputParams.Po("EntityType", entityType);
    if (!StringUtil.wG(entityListType)) this.OutputParams.Po("EntityListType", entityListType);
    if (!StringUtil.wG(entityList)) this.OutputParams.Po("EntityLists", entityList);
    if (!StringUtil.wG(itemType)) this.OutputParams.Po("ItemType", itemType);
    if (!StringUtil.wG(itemListType)) this.OutputParams.Po("ItemListType", itemListType);
    if (!StringUtil.wG(itemList)) this.OutputParams.Po("ItemLists", itemList);
    if (!StringUtil.wG(classList)) this.OutputParams.Po("ClassLists", classList);
    if (!StringUtil.wG(classListType)) this.OutputParams.Po("ClassListType", classListType);
    if (!StringUtil.wG(transactionTypes)) this.OutputParams.Po("TransactionTypes", transactionTypes);
    if (!StringUtil.wG(modifiedDateRange)) this.OutputParams.Po("ModifiedDateRange", modifiedDateRange);
    if (!StringUtil.wG(modifiedDateRangeMacro)) this.OutputParams.Po("ModifiedDateRangeMacro", modifiedDateRangeMacro);
    if (!StringUtil.wG(detailLevel)) this.OutputParams.Po("DetailLevel", detailLevel);
    if (!StringUtil.wG(postingStatus)) this.OutputParams.Po("PostingStatus", postingStatus);
    if (!StringUtil.wG(summarizeRowsBy)) this.OutputParams.Po("SummarizeRowsBy", summarizeRowsBy);
    if (!StringUtil.wG(includeColumns)) this.OutputParams.Po("IncludeColumns", includeColumns);
    if (!StringUtil.wG(includeAccounts)) this.OutputParams.Po("IncludeAccounts", includeAccounts);
    if (!StringUtil.wG(reportAsOf)) this.OutputParams.Po("ReportAsOf", reportAsOf);
    if (!StringUtil.wG(reportBasis)) this.OutputParams.Po("ReportBasis", reportBasis);
  }
  ((ProviderBridge)(Object)a).A(QbRequestBuilder.SharedState.c(operationName), this.OutputParams, this);
  // columnNames is kept parallel to columns by index, so the uniqueness check compares against the
  // current name of each column.
  LineItemList columnNames = new LineItemList();
  LineItemList columns = new LineItemList();
  // Only the leading rows whose rowtype is TitleData shape the columns, and the first row of
  // another type ends the scan. With no title rows, columns stays empty and the schema gets only
  // ID, plus RowType if requested.
  for (int row = 0; row < this.ResultRows.U(); row++) {
    IPropertyMap record = (IPropertyMap)this.ResultRows.J(row);
    String rowType = record.PX("rowtype");
    if (!rowType.Equals("TitleData")) {
      break;
    }
    // Row 0 names each column directly. A later title row prefixes its value with the name already
    // held for that column, unless that name starts with Label. Example: row 0 "Total" and row 1
    // "Amount" give "Total_Amount" before clean-up. An empty later value leaves columnName empty,
    // and the column then becomes Label.
    for (int col = 0; col < record.Pk("column_value"); col++) {
      String columnName = "";
      if (row != 0 && columns.U() > col && !((FieldDefinition)columns.J(col)).Name.StartsWith("Label")) {
        if (!StringUtil.wG(record.Pg("column_value", col))) {
          columnName = ((FieldDefinition)columns.J(col)).Name + "_" + record.Pg("column_value", col);
        }
      } else {
        columnName = record.Pg("column_value", col);
      }
      FieldDefinition field = new FieldDefinition();
      // Description keeps the heading text as it was before the replacements. The name then has #,
      // %, " > " and " < " turned into words before StringUtil.wy. The comparison forms need a
      // space on each side, so "A>B" reaches StringUtil.wy unchanged.
      if (!columnName.Equals("")) {
        field.Description = columnName;
        if (columnName.IndexOf("#") > -1) {
          columnName = columnName.Replace("#", "Number");
        }
        if (columnName.IndexOf("%") > -1) {
          columnName = columnName.Replace("%", "Percent");
        }
        if (columnName.IndexOf(" > ") > -1) {
          columnName = columnName.Replace(" > ", " Greater Than ");
        }
        if (columnName.IndexOf(" < ") > -1) {
          columnName = columnName.Replace(" < ", " Less Than ");
        }
        columnName = StringUtil.wy(columnName);
      } else {
        columnName = "Label";
      }
      // Names are made unique by appending _2, _3 and so on. If Total and Total_2 are already
      // taken, the loop settles on Total_3. The check runs before the slot is updated, so the
      // column's own previous name also counts as taken.
      int suffix = 2;
      String uniqueName = columnName;
      while (columnNames.Contains(uniqueName)) {
        uniqueName = columnName + "_" + suffix;
        suffix++;
      }
      field.Name = uniqueName;
      // datatype is read at the same index as the heading value. MapValueType calls Equals on it,
      // so a null datatype would throw a NullReferenceException there.
      field.DataType = record.Pg("datatype", col);
      field.ValueType = this.MapValueType(field.DataType);
      // Order counts from 1 and becomes the ColumnValue suffix in the generated script, so the
      // column at index 0 reads ColumnValue1.
      field.Order = col + 1;
      // A later title row overwrites the field at the same position. The list grows only when a
      // title row runs past the columns it already holds.
      if (columns.U() > col) {
        columns[col] = field;
        columnNames[col] = field.Name;
      } else {
        columns.Add((Object)field);
        columnNames.Add((Object)field.Name);
      }
    }
  }
  // When StringUtil.wG holds for ReportDescription, the description is taken from
  // ReportDescriptions at the index of the matching ReportTypes entry, with " Report" added.
  // Example: ARAGINGSUMMARY sits at index 4, which gives "A/R Aging Summary Report". With no
  // match, the value read from the input is kept.
  String description = a.Yh("ReportDescription");
  if (StringUtil.wG(description)) {
    String[] typeNames = TextHelper.B(ReportTypes, ",");
    String[] typeDescriptions = TextHelper.B(ReportDescriptions, ",");
    for (int n = 0; n < typeNames.Length; n++) {
      if (reportType.Equals(typeNames[n].Trim().ToUpper())) {
        description = typeDescriptions[n].Trim() + " Report";
        break;
      }
    }
  }
  // Assembles the schema in this order: the info header with title and description, the ID key
  // column, one attr per derived column, an optional RowType, and the input declarations with
  // defaults. Then come the table settings and the GET script.
  TextBuilder schema = new TextBuilder() ;
  schema.PL("");
  // The info element adds a period after the description, so a looked-up description ends in
  // "Report.".
  schema.PL("  <mirorel:info title=\"" + reportName + "\" description=\"" + description + ".\">\r\n");
  String indent = "    ";
  // ID is written first and is the only attr marked as key; the derived columns follow in index
  // order.
  schema.PL(indent + "<attr name=\"ID\" xs:type=\"integer\" readonly=\"true\" key=\"true\" desc=\"The row number.\" />\r\n");
  for (int n = 0; n < columns.U(); n++) {
    FieldDefinition field = (FieldDefinition)columns.J(n);
    // Column descriptions use displayType, the list spelling such as ARAgingSummary, and not the
    // uppercase ReportType.
    schema.PL(indent + "<attr name=\"" + field.Name + "\" xs:type=\"" + field.ValueType + "\" readonly=\"true\" desc=\"The " + field.Name + " column of the " + displayType + " report.\" />\r\n");
  }
  // RowType is added only when StringUtil.kO, given IncludeRowtype and false, returns true.
  if (StringUtil.kO(a.Yh("IncludeRowtype"), false)) {
    schema.PL(indent + "<attr name=\"RowType\" xs:type=\"string\" readonly=\"true\" desc=\"The type of data in the row. For example, Text, Data, Subtotal, or Total.\" />\r\n");
  }
  schema.PL("\r\n");
  // The input section follows the forwarding branches group by group, but it declares each input
  // that fits the group whether supplied or not. ApplyDefault embeds the caller's value as a
  // default only where one was given.
  if (operationName.Equals("qbReportAging") || operationName.Equals("qbReportGeneralDetail") || operationName.Equals("qbReportGeneralSummary") || operationName.Equals("qbReportJob") || operationName.Equals("qbReportPayrollDetail") || operationName.Equals("qbReportPayrollSummary") || operationName.Equals("qbReportTime")) {
    schema.PL(this.ApplyDefault(indent + ReportPeriodInput, reportPeriod));
    if (!reportType.Equals("PHYSICALINVENTORYWORKSHEET")) {
      schema.PL(this.ApplyDefault(indent + ReportDateRangeMacroInput, dateRangeMacro));
    }
    if (!operationName.Equals("qbReportTime")) {
      schema.PL(this.ApplyDefault(indent + AccountTypeInput, accountType));
      schema.PL(this.ApplyDefault(indent + AccountListInput, accountList));
      schema.PL(this.ApplyDefault(indent + AccountListTypeInput, accountListType));
    }
    schema.PL(this.ApplyDefault(indent + EntityTypeInput, entityType));
    schema.PL(this.ApplyDefault(indent + EntityListInput, entityList));
    schema.PL(this.ApplyDefault(indent + EntityListTypeInput, entityListType));
    schema.PL(this.ApplyDefault(indent + ItemTypeInput, itemType));
    schema.PL(this.ApplyDefault(indent + ItemListInput, itemList));
    schema.PL(this.ApplyDefault(indent + ItemListTypeInput, itemListType));
    schema.PL(this.ApplyDefault(indent + ClassListInput, classList));
    schema.PL(this.ApplyDefault(indent + ClassListTypeInput, classListType));
    if (!operationName.Equals("qbReportTime")) {
      schema.PL(this.ApplyDefault(indent + TransactionTypesInput, transactionTypes));
      schema.PL(this.ApplyDefault(indent + ModifiedDateRangeInput, modifiedDateRange));
      schema.PL(this.ApplyDefault(indent + ModifiedDateRangeMacroInput, modifiedDateRangeMacro));
      schema.PL(this.ApplyDefault(indent + DetailLevelInput, detailLevel));
      schema.PL(this.ApplyDefault(indent + PostingStatusInput, postingStatus));
    }
    if (!(operationName.Equals("qbReportPayrollSummary") || operationName.Equals("qbReportTime"))) {
      schema.PL(this.ApplyDefault(indent + ReportAsOfInput, reportAsOf));
    }
    if (operationName.Equals("qbReportGeneralSummary")) {
      schema.PL(this.ApplyDefault(indent + SummarizeColumnsByInput, summarizeColumnsBy));
      schema.PL(this.ApplyDefault(indent + IncludeSubColumnsInput, includeSubColumns));
      schema.PL(this.ApplyDefault(indent + ReportBasisInput, reportBasis));
      schema.PL(this.ApplyDefault(indent + ReturnColumnsInput, returnColumns));
      schema.PL(this.ApplyDefault(indent + ReturnRowsInput, returnRows));
      schema.PL(this.ApplyDefault(indent + ReportCalendarInput, reportCalendar));
    } else if (operationName.Equals("qbReportGeneralDetail")) {
      schema.PL(this.ApplyDefault(indent + IncludeAccountsInput, includeAccounts));
      schema.PL(this.ApplyDefault(indent + ReportBasisInput, reportBasis));
      schema.PL(this.ApplyDefault(indent + IncludeColumnsInput, includeColumns));
      schema.PL(this.ApplyDefault(indent + SummarizeRowsByInput, summarizeRowsBy));
    } else if (operationName.Equals("qbReportJob")) {
      schema.PL(this.ApplyDefault(indent + SummarizeColumnsByInput, summarizeColumnsBy));
      schema.PL(this.ApplyDefault(indent + IncludeSubColumnsInput, includeSubColumns));
    } else if (operationName.Equals("qbReportAging")) {
      schema.PL(this.ApplyDefault(IncludeColumnsInput, includeColumns));
    } else if (operationName.Equals("qbReportPayrollDetail")) {
      schema.PL(this.ApplyDefault(indent + SummarizeColumnsByInput, summarizeColumnsBy));
      schema.PL(this.ApplyDefault(indent + IncludeColumnsInput, includeColumns));
      schema.PL(this.ApplyDefault(indent + IncludeAccountsInput, includeAccounts));
      schema.PL(this.ApplyDefault(indent + SummarizeRowsByInput, summarizeRowsBy));
    } else if (operationName.Equals("qbReportPayrollSummary") || operationName.Equals("qbReportTime")) {
      schema.PL(this.ApplyDefault(indent + SummarizeColumnsByInput, summarizeColumnsBy));
      schema.PL(this.ApplyDefault(indent + IncludeSubColumnsInput, includeSubColumns));
      schema.PL(this.ApplyDefault(indent + ReportCalendarInput, reportCalendar));
      schema.PL(this.ApplyDefault(indent + ReturnRowsInput, returnRows));
      schema.PL(this.ApplyDefault(indent + ReturnColumnsInput, returnColumns));
    }
  } else if (operationName.Equals("qbReportBudgetSummary")) {
    schema.PL(this.ApplyDefault(indent + FiscalYearInput, fiscalYear));
    schema.PL(this.ApplyDefault(indent + BudgetCriterionInput, budgetCriterion));
    schema.PL(this.ApplyDefault(indent + SummarizeBudgetColumnsByInput, summarizeBudgetColumnsBy));
    schema.PL(this.ApplyDefault(indent + SummarizeBudgetRowsByInput, summarizeBudgetRowsBy));
  } else if (operationName.Equals("qbReportCustomDetail")) {
    schema.PL(this.ApplyDefault(indent + DetailLevelInput, detailLevel));
    schema.PL(this.ApplyDefault(indent + IncludeColumnsInput, includeColumns));
    schema.PL(this.ApplyDefault(indent + ReportPeriodInput, reportPeriod));
    schema.PL(this.ApplyDefault(indent + ReportDateRangeMacroInput, dateRangeMacro));
    schema.PL(this.ApplyDefault(indent + AccountTypeInput, accountType));
    schema.PL(this.ApplyDefault(indent + AccountListTypeInput, accountListType));
    schema.PL(this.ApplyDefault(indent + AccountListInput, accountList));
    schema.PL(this.ApplyDefault(indent + EntityTypeInput, entityType));
    schema.PL(this.ApplyDefault(indent + EntityListTypeInput, entityListType));
    schema.PL(this.ApplyDefault(indent + EntityListInput, entityList));
    schema.PL(this.ApplyDefault(indent + ItemTypeInput, itemType));
    schema.PL(this.ApplyDefault(indent + ItemListTypeInput, itemListType));
    schema.PL(this.ApplyDefault(indent + ItemListInput, itemList));
    schema.PL(this.ApplyDefault(indent + ClassListTypeInput, classListType));
    schema.PL(this.ApplyDefault(indent + ClassListInput, classList));
    schema.PL(this.ApplyDefault(indent + TransactionTypesInput, transactionTypes));
    schema.PL(this.ApplyDefault(indent + ModifiedDateRangeInput, modifiedDateRange));
    schema.PL(this.ApplyDefault(indent + ModifiedDateRangeMacroInput, modifiedDateRangeMacro));
    schema.PL(this.ApplyDefault(indent + PostingStatusInput, postingStatus));
    schema.PL(this.ApplyDefault(indent + SummarizeRowsByInput, summarizeRowsBy));
    schema.PL(this.ApplyDefault(indent + IncludeAccountsInput, includeAccounts));
    schema.PL(this.ApplyDefault(indent + ReportAsOfInput, reportAsOf));
    schema.PL(this.ApplyDefault(indent + ReportBasisInput, reportBasis));
  }
  schema.PL("\r\n");
  schema.PL("  </mirorel:info>\r\n");
  schema.PL("\r\n");
  // The schema records the same operationname and reporttype values that drove this generation,
  // and sets pushtitlecolumns to false.
  schema.PL("  <!-- Table specific information -->\r\n");
  schema.PL("  <mirorel:set attr=\"operationname\" value=\"" + operationName + "\"/>\r\n");
  schema.PL("  <mirorel:set attr=\"reporttype\" value=\"" + reportType + "\"/>\r\n");
  schema.PL("  <mirorel:set attr=\"pushtitlecolumns\" value=\"false\"/>\r\n");
  schema.PL("\r\n");
  schema.PL("<!-- Operation definitions -->\r\n");
  schema.PL("<mirorel:script method=\"GET\">\r\n");
  schema.PL("\r\n");
  // Each check copies a singular list input to its plural attribute, matching the plural keys used
  // when the inputs were forwarded above.
  schema.PL("  <mirorel:check attr=\"_input.accountlist\">\r\n");
  schema.PL("    <mirorel:set attr=\"_input.accountlists\" value=\"[_input.accountlist]\"/>\r\n");
  schema.PL("  </mirorel:check>\r\n");
  schema.PL("  <mirorel:check attr=\"_input.entitylist\">\r\n");
  schema.PL("    <mirorel:set attr=\"_input.entitylists\" value=\"[_input.entitylist]\"/>\r\n");
  schema.PL("  </mirorel:check>\r\n");
  schema.PL("  <mirorel:check attr=\"_input.itemlist\">\r\n");
  schema.PL("    <mirorel:set attr=\"_input.itemlists\" value=\"[_input.itemlist]\"/>\r\n");
  schema.PL("  </mirorel:check>\r\n");
  schema.PL("  <mirorel:check attr=\"_input.classlist\">\r\n");
  schema.PL("    <mirorel:set attr=\"_input.classlists\" value=\"[_input.classlist]\"/>\r\n");
  schema.PL("  </mirorel:check>\r\n");
  schema.PL("\r\n");
  // Inside the call, each derived column is set from ColumnValue plus its Order, with def()
  // applied, and the row is then pushed. Columns with Order 1 and 2 read ColumnValue1 and
  // ColumnValue2.
  schema.PL("  <mirorel:call op=\"quickbooksadoDesktopExecuteReport\">\r\n");
  for (int n = 0; n < columns.U(); n++) {
    FieldDefinition field = (FieldDefinition)columns.J(n);
    schema.PL("    <mirorel:set attr=\"" + field.Name + "\" value=\"[ColumnValue" + field.Order + " | def()]\" />\r\n");
  }
  schema.PL("    <mirorel:push />\r\n");
  schema.PL("  </mirorel:call>\r\n");
  schema.PL("</mirorel:script>\r\n");
  schema.PL("\r\n");
  schema.PL("</mirorel:script>");
  // StringUtil.s receives the text and the bare fileName, not location. The calls that follow set
  // result, schemafile and columns, where columns is the count of derived columns as text, and the
  // last call gives a message naming the full path.
  StringUtil.s(a, schema.ToString() , fileName, false);
  a.Yw("result", "success");
  a.Yw("schemafile", location);
  a.Yw("columns", "" + columns.U());
  a.Yf("Schema: " + reportName + ".rsd", "The schema " + location + " was created.");
}
/// <summary>
/// Maps a column data type to a schema type: AMTTYPE gives double, DATETYPE gives date, and any
/// other value gives string. The comparison is exact and case-sensitive, so "amttype" would also
/// give string.
/// </summary>
private String MapValueType(String c) {
  String d = "string";
  if (c.Equals("AMTTYPE")) {
    d = "double";
  } else if (c.Equals("DATETYPE")) {
    d = "date";
  }
  return d;
}
/// <summary>
/// When StringUtil.wG does not hold for c, the input tag is rebuilt with a default. The head of a,
/// taken through TextHelper.K with a.Length - 4, is followed by default="..." with c passed through
/// StringUtil.wK, then a fresh closing " /&gt;" and line break. Otherwise a is returned unchanged.
/// The tag has to end the way the static templates do.
/// </summary>
private String ApplyDefault(String a, String c) {
  if (!StringUtil.wG(c)) {
    a = TextHelper.K(a, 0, a.Length - 4) + " default=\"" + StringUtil.wK(c) + "\" />\r\n";
  }
  return a;
}
/// <summary>
/// Appends each record in the order it arrives. The title-row scan depends on that order, since row
/// 0 is the first record added.
/// </summary>
public void Consume(IPropertyMap i) {
  this.ResultRows.Add((Object)i);
}

public ReportSchemaGenerator() {
}
/// <summary>
/// Comma-separated report types with padding that callers trim. Position matters, because the
/// description lookup uses the same index in ReportDescriptions, and the uppercased list doubles as
/// the ReportType values.
/// </summary>
private static String ReportTypes = "1099Detail  , APAgingDetail    , APAgingSummary    , ARAgingDetail    , ARAgingSummary    , AuditTrail  , BalanceSheetBudgetOverview    , BalanceSheetBudgetVsActual , BalanceSheetDetail   , BalanceSheetPrevYearComp           , BalanceSheetStandard   , BalanceSheetSummary   , CheckDetail  , CollectionsReport  , CustomDetail ,  CustomerBalanceDetail   , CustomerBalanceSummary   , DepositDetail  , EmployeeEarningsSummary   , EmployeeStateTaxesDetail    , EstimatesByJob   , ExpenseByVendorDetail    , ExpenseByVendorSummary    , GeneralLedger  , IncomeByCustomerDetail    , IncomeByCustomerSummary    , IncomeTaxDetail   , IncomeTaxSummary   , InventoryStockStatusByItem     , InventoryStockStatusByVendor     , InventoryValuationDetail   , InventoryValuationSummary   , ItemEstimatesVsActuals    , ItemProfitability  , JobEstimatesVsActualsDetail     , JobEstimatesVsActualsSummary     , JobProfitabilityDetail   , JobProfitabilitySummary   , JobProgressInvoicesVsEstimates     , Journal , MissingChecks  , OpenInvoices  , OpenPOs              , OpenPOsByJob                , OpenSalesOrderByCustomer      , OpenSalesOrderByItem      , PayrollItemDetail   , PayrollLiabilityBalances   , PayrollReviewDetail   , PayrollSummary  , PayrollTransactionDetail   , PayrollTransactionsByPayee    , PendingSales  , PhysicalInventoryWorksheet   , ProfitAndLossBudgetOverview     , ProfitAndLossBudgetPerformance   , ProfitAndLossBudgetVsActual      , ProfitAndLossByClass   , ProfitAndLossByJob   , ProfitAndLossDetail  , ProfitAndLossPrevYearComp          , ProfitAndLossStandard  , ProfitAndLossYTDComp         , PurchaseByItemDetail    , PurchaseByItemSummary    , PurchaseByVendorDetail    , PurchaseByVendorSummary    , SalesByCustomerDetail    , SalesByCustomerSummary    , SalesByItemDetail    , SalesByItemSummary    , SalesByRepDetail    , SalesByRepSummary    , SalesTaxLiability   , SalesTaxRevenueSummary    , TimeByItem   , TimeByJobDetail    , TimeByJobSummary    , TimeByName   , TrialBalance  , TxnDetailByAccount    , TxnListByCustomer    , TxnListByDate    , TxnListByVendor    , UnbilledCostsByJob    , UnpaidBillsDetail   , VendorBalanceDetail   , VendorBalanceSummary";
/// <summary>
/// Descriptions listed by position, parallel to ReportTypes and used as written. For example, the
/// entry for BalanceSheetBudgetVsActual is "Budget vs. Actual".
/// </summary>
private static String ReportDescriptions = "Detail 1099 , A/P Aging Detail , A/P Aging Summary , A/R Aging Detail , A/R Aging Summary , Audit Trail , Balance Sheet Budget Overview , Budget vs. Actual          , Balance Sheet Detail , Balance Sheet Prev Year Comparison , Balance Sheet Standard , Balance Sheet Summary , Check Detail , Collections Report , Custom Detail , Customer Balance Detail , Customer Balance Summary , Deposit Detail , Employee Earnings Summary , Employee State Taxes Detail , Estimates By Job , Expense By Vendor Detail , Expense By Vendor Summary , General Ledger , Income By Customer Detail , Income By Customer Summary , Income Tax Detail , Income Tax Summary , Inventory Stock Status By Item , Inventory Stock Status By Vendor , Inventory Valuation Detail , Inventory Valuation Summary , Item Estimates Vs Actuals , Item Profitability , Job Estimates Vs Actuals Detail , Job Estimates Vs Actuals Summary , Job Profitability Detail , Job Profitability Summary , Job Progress Invoices Vs Estimates , Journal , Missing Checks , Open Invoices , Open Purchase Orders , Open Purchase Orders By Job , Open Sales Orders By Customer , Open Sales Orders By Item , Payroll Item Detail , Payroll Liability Balances , Payroll Review Detail , Payroll Summary , Payroll Transaction Detail , Payroll Transactions By Payee , Pending Sales , Physical Inventory Worksheet , Budget Overview (Profit & Loss) , Profit & Loss Budget Performance , Budget vs Actual (Profit & Loss) , Profit & Loss By Class , Profit & Loss By Job , Profit & Loss Detail , Profit & Loss Prev Year Comparison , Profit & Loss Standard , Profit & Loss YTD Comparison , Purchase By Item Detail , Purchase By Item Summary , Purchase By Vendor Detail , Purchase By Vendor Summary , Sales By Customer Detail , Sales By Customer Summary , Sales By Item Detail , Sales By Item Summary , Sales By Rep Detail , Sales By Rep Summary , Sales Tax Liability , Sales Tax Revenue Summary , Time By Item , Time By Job Detail , Time By Job Summary , Time By Name , Trial Balance , Txn Detail By Account , Txn List By Customer , Txn List By Date , Txn List By Vendor , Unbilled Costs By Job , Unpaid Bills Detail , Vendor Balance Detail , Vendor Balance Summary";
/// <summary>
/// Each of these input fields is a complete input tag ending in " /&gt;" and a line break, which is
/// the form ApplyDefault expects. BuildSchemaText writes them with no default; Initialize writes
/// them indented, with defaults where supplied.
/// </summary>
private static String ReportPeriodInput = "<input name=\"ReportPeriod\"               desc=\"Report date range in the format fromdate:todate where either value may be omitted for an open-ended range (e.g., 2009-12-25:). Supported date format: yyyy-MM-dd.\" />\r\n";
private static String ReportDateRangeMacroInput = "<input name=\"ReportDateRangeMacro\"       desc=\"A macro that can be specified for the report date range.\" value=\"ALL,TODAY,THISWEEK,THISWEEKTODATE,THISMONTH,THISMONTHTODATE,THISQUARTER,THISQUARTERTODATE,THISYEAR,THISYEARTODATE,YESTERDAY,LASTWEEK,LASTWEEKTODATE,LASTMONTH,LASTMONTHTODATE,LASTQUARTER,LASTQUARTERTODATE,LASTYEAR,LASTYEARTODATE,NEXTWEEK,NEXTFOURWEEKS,NEXTMONTH,NEXTQUARTER,NEXTYEAR\" />\r\n";
private static String AccountTypeInput = "<input name=\"AccountType\"                desc=\"The specific type of account to request in the report.\" value=\"NONE,ACCOUNTSPAYABLE,ACCOUNTSRECEIVABLE,ALLOWEDFOR1099,APANDSALESTAX,APORCREDITCARD,ARANDAP,ASSET,BALANCESHEET,BANK,BANKANDARANDAPANDUF,BANKANDUF,COSTOFSALES,CREDITCARD,CURRENTASSET,CURRENTASSETANDEXPENSE,CURRENTLIABILITY,EQUITY,EQUITYANDINCOMEANDEXPENSE,EXPENSEANDOTHEREXPENSE,FIXEDASSET,INCOMEANDEXPENSE,INCOMEANDOTHERINCOME,LIABILITY,LIABILITYANDEQUITY,LONGTERMLIABILITY,NONPOSTING,ORDINARYEXPENSE,ORDINARYINCOME,ORDINARYINCOMEANDCOGS,ORDINARYINCOMEANDEXPENSE,OTHERASSET,OTHERCURRENTASSET,OTHERCURRENTLIABILITY,OTHEREXPENSE,OTHERINCOME,OTHERINCOMEOREXPENSE\" />\r\n";
private static String AccountListInput = "<input name=\"AccountList\"                desc=\"A comma separated list of account names or IDs. Also specify a value for AccountListType if specifying a value for this input.\" />\r\n";
private static String AccountListTypeInput = "<input name=\"AccountListType\"            desc=\"Allows the user to query for specific list accounts.\" value=\"LISTID,FULLNAME,LISTIDWITHCHILDREN,FULLNAMEWITHCHILDREN\" />\r\n";
private static String EntityTypeInput = "<input name=\"EntityType\"                 desc=\"The specific type of entity to request in the report.\" value=\"NONE,CUSTOMER,EMPLOYEE,OTHERNAME,VENDOR\" />\r\n";
private static String EntityListInput = "<input name=\"EntityList\"                 desc=\"A comma separated list of entity names or IDs. Also specify a value for EntityListType if specifying a value for this input.\" />\r\n";
private static String EntityListTypeInput = "<input name=\"EntityListType\"             desc=\"Allows the user to query for specific list of entities.\" value=\"LISTID,FULLNAME,LISTIDWITHCHILDREN,FULLNAMEWITHCHILDREN\" />\r\n";
private static String ItemTypeInput = "<input name=\"ItemType\"                   desc=\"The specific type of item to request in the report.\" value=\"NONE,ALLEXCEPTFIXEDASSET,ASSEMBLY,DISCOUNT,FIXEDASSET,INVENTORY,INVENTORYANDASSEMBLY,NONINVENTORY,OTHERCHARGE,PAYMENT,SALES,SALESTAX,SERVICE\" />\r\n";
private static String ItemListInput = "<input name=\"ItemList\"                   desc=\"A comma separated list of item names or IDs. Also specify a value for ItemListType if specifying a value for this input.\" />\r\n";
private static String ItemListTypeInput = "<input name=\"ItemListType\"               desc=\"Allows the user to query for specific list of items.\" value=\"LISTID,FULLNAME,LISTIDWITHCHILDREN,FULLNAMEWITHCHILDREN\" />\r\n";
private static String ClassListInput = "<input name=\"ClassList\"                  desc=\"A comma separated list of class names or IDs. Also specify a value for ClassListType if specifying a value for this input.\" />\r\n";
private static String ClassListTypeInput = "<input name=\"ClassListType\"              desc=\"Allows the user to query for specific list of classes.\" value=\"LISTID,FULLNAME,LISTIDWITHCHILDREN,FULLNAMEWITHCHILDREN\" />\r\n";
private static String ModifiedDateRangeInput = "<input name=\"ModifiedDateRange\"          desc=\"Date modified range in the format fromdate:todate where either value may be omitted for an open-ended range (e.g., 2009-12-25:). Supported date format: yyyy-MM-dd.\" />\r\n";
private static String ModifiedDateRangeMacroInput = "<input name=\"ModifiedDateRangeMacro\"     desc=\"A predefined date modified range.\" values=\"ALL,TODAY,THISWEEK,THISWEEKTODATE,THISMONTH,THISMONTHTODATE,THISQUARTER,THISQUARTERTODATE,THISYEAR,THISYEARTODATE,YESTERDAY,LASTWEEK,LASTWEEKTODATE,LASTMONTH,LASTMONTHTODATE,LASTQUARTER,LASTQUARTERTODATE,LASTYEAR,LASTYEARTODATE,NEXTWEEK,NEXTFOURWEEKS,NEXTMONTH,NEXTQUARTER,NEXTYEAR\" />\r\n";
private static String DetailLevelInput = "<input name=\"DetailLevel\"                desc=\"The level of detail to include in the report.\" values=\"ALL, ALLEXCEPTSUMMARY, SUMMARYONLY\" />\r\n";
private static String SummarizeColumnsByInput = "<input name=\"SummarizeColumnsBy\"         desc=\"Determines which data the report calculates and how the columns will be labeled across the top of the report.\" value=\"NONE,ACCOUNT,BALANCESHEET,CLASS,CUSTOMER,CUSTOMERTYPE,DAY,EMPLOYEE,FOURWEEK,HALFMONTH,INCOMESTATEMENT,ITEMDETAIL,ITEMTYPE,MONTH,PAYEE,PAYMENTMETHOD,PAYROLLITEMDETAIL,QUARTER,SALESREP,SALESTAXCODE,SHIPMETHOD,TERMS,TOTALONLY,TWOWEEK,VENDOR,VENDORTYPE,WEEK,YEAR\" />\r\n";
private static String IncludeSubColumnsInput = "<input name=\"IncludeSubColumns\"          desc=\"A boolean indicating if subcolumns should be included.\" />\r\n";
private static String IncludeColumnsInput = "<input name=\"IncludeColumns\"             desc=\"A comma separated list of columns to include. Supported values include ACCOUNT,AGING,AMOUNT,AMOUNTDIFFERENCE,AVERAGECOST,BILLEDDATE,BILLINGSTATUS,CALCULATEDAMOUNT,CLASS,CLEAREDSTATUS,COSTPRICE,CREDIT,CURRENCY,DATE,DEBIT,DELIVERYDATE,DUEDATE,ESTIMATEACTIVE,EXCHANGERATE,FOB,INCOMESUBJECTTOTAX,INVOICED,ITEM,ITEMDESC,LASTMODIFIEDBY,LATESTORPRIORSTATE,MEMO,MODIFIEDTIME,NAME,NAMEACCOUNTNUMBER,NAMEADDRESS,NAMECITY,NAMECONTACT,NAMEEMAIL,NAMEFAX,NAMEPHONE,NAMESTATE,NAMEZIP,OPENBALANCE,ORIGINALAMOUNT,PAIDAMOUNT,PAIDSTATUS,PAIDTHROUGHDATE,PAYMENTMETHOD,PAYROLLITEM,PONUMBER,PRINTSTATUS,PROGRESSAMOUNT,PROGRESSPERCENT,QUANTITY,QUANTITYAVAILABLE,QUANTITYONHAND,QUANTITYONSALESORDER,RECEIVEDQUANTITY,REFNUMBER,RUNNINGBALANCE,SALESREP,SALESTAXCODE,SHIPDATE,SHIPMETHOD,SOURCENAME,SPLITACCOUNT,SSNORTAXID,TAXLINE,TAXTABLEVERSION,TERMS,TXNID,TXNNUMBER,TXNTYPE,UNITPRICE,USEREDIT,VALUEONHAND,WAGEBASE,WAGEBASETIPS\" />\r\n";
private static String IncludeAccountsInput = "<input name=\"IncludeAccounts\"            desc=\"Indicates whether this report should include all accounts or just those that are currently in use.\" value=\"ALL,INUSE\" />\r\n";
private static String SummarizeRowsByInput = "<input name=\"SummarizeRowsBy\"            desc=\"Determines along with includecolumnlist, in most cases, what data is calculated for this report and controls how the rows are organized and labeled. For example, if you set the value to Account, the reports row labels might be Checking, Savings, and so on.\" value=\"NONE,ACCOUNT,BALANCESHEET,CLASS,CUSTOMER,CUSTOMERTYPE,DAY,EMPLOYEE,FOURWEEK,HALFMONTH,INCOMESTATEMENT,ITEMDETAIL,ITEMTYPE,MONTH,PAYEE,PAYMENTMETHOD,PAYROLLITEMDETAIL,QUARTER,SALESREP,SALESTAXCODE,SHIPMETHOD,TAXLINE,TERMS,TOTALONLY,TWOWEEK,VENDOR,VENDORTYPE,WEEK,YEAR\" />\r\n";
private static String ReportCalendarInput = "<input name=\"ReportCalendar\"             desc=\"Specifies the type of year that will be used for this report.\" values=\"NONE,CALENDARYEAR,FISCALYEAR,TAXYEAR\" />\r\n";
private static String ReturnRowsInput = "<input name=\"ReturnRows\"                 desc=\"Specifies whether you want the report to include only rows with active information, only rows with nonzero values, or all rows regardless of their content or active status.\" values=\"NONE,ACTIVEONLY,NONZERO,All\" />\r\n";
private static String ReturnColumnsInput = "<input name=\"ReturnColumns\"              desc=\"Specifies whether you want the report to include only columns with active information, only columns with nonzero values, or all columns regardless of their content or active status.\" values=\"NONE,ACTIVEONLY,NONZERO,All\" />\r\n";
private static String PostingStatusInput = "<input name=\"PostingStatus\"              desc=\"Allows you to query for posting reports, nonposting reports, or reports that are either one.\" values=\"EITHER,NONPOSTING,POSTING\" />\r\n";
private static String ReportAsOfInput = "<input name=\"ReportAsOf\"                 desc=\"The report will return open balance information up to the reportopenbalanceasof date.\" value=\"REPORTENDDATE,TODAY\" />\r\n";
private static String TransactionTypesInput = "<input name=\"TransactionTypes\"           desc=\"A comma separated list of the transaction types you want the report to cover. Values include ALL,ARREFUNDCREDITCARD,BILL,BILLPAYMENTCHECK,BILLPAYMENTCREDITCARD,BUILDASSEMBLY,CHARGE,CHECK,CREDITCARDCHARGE,CREDITCARDCREDIT,CREDITMEMO,DEPOSIT,ESTIMATE,INVENTORYADJUSTMENT,INVOICE,ITEMRECEIPT,JOURNALENTRY,LIABILITYADJUSTMENT,PAYCHECK,PAYROLLLIABILITYCHECK,PURCHASEORDER,RECEIVEPAYMENT,SALESORDER,SALESRECEIPT,SALESTAXPAYMENTCHECK,TRANSFER,VENDORCREDIT,YTDADJUSTMENT.\" />\r\n";
private static String ReportBasisInput = "<input name=\"ReportBasis\"                desc=\"If reportbasis is Cash, the report bases income and expenses on the dates when money changed hands. If Accrual, the report bases income on the dates when customers were invoiced and bases expenses on the dates when bills were entered. If None, the report uses the default report basis, which is either the QuickBooks preference setting or the QuickBooks default for a given type of report. In a report response, the SDK returns None for reports that do not support a report basis. (The 1099 report, for example, has its own basis for generation.)\" />\r\n";
/// <summary>
/// Initialize refuses every budget summary type unless this input is supplied, and forwards it only
/// for that group.
/// </summary>
private static String FiscalYearInput = "<input name=\"FiscalYear\"                 desc=\"The fiscal year of the budget to be queried. For example, 2014.\" />\r\n";
private static String BudgetCriterionInput = "<input name=\"BudgetCriterion\"            desc=\"Specifies what this budget covers.\" value=\"NONE,ACCOUNTS,ACCOUNTSANDCLASSES,ACCOUNTSANDCUSTOMERS\" />\r\n";
private static String SummarizeBudgetColumnsByInput = "<input name=\"SummarizeBudgetColumnsBy\"   desc=\"The data the report calculates and how the columns will be labeled across the top of the report.\" values=\"NONE,CLASS,CUSTOMER,DATE\" />\r\n";
private static String SummarizeBudgetRowsByInput = "<input name=\"SummarizeBudgetRowsBy\"      desc=\"How rows are to be labeled in the report. For example, if you set the value to Account, the row labels of the report might be Checking, Savings, and so on.\" values=\"NONE,CLASS,CUSTOMER,ACCOUNT\" />\r\n";
}
}
