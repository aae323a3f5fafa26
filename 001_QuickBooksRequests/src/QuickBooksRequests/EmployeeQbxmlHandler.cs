/*
 * Maps employee inputs from an IDocumentModel onto a ProfileProxy request, and maps the filled
 * proxy back into output parameters and rows. ApplyEmployeeFields copies scalar fields, enumerated
 * codes, the address and the sick and vacation blocks, then passes earnings to GetEarningsParams.
 * That method's behaviour depends on GetQbXmlMode: mode 0 rebuilds the earnings list, while mode 1
 * adds, updates and deletes existing items by index. ApplyCustomFields attaches custom field
 * values, and ProcessResponseItems turns the proxy into one row, or one row per earnings item,
 * filtered by an optional column set. Each proxy setter used on input has a matching getter in
 * SetOutputParam, so the two sides must stay in step.
 */
using System;
using System.Linq;
using System.Text;

namespace QuickBooksRequests {
   /// <summary>
   /// Holds no instance fields; all working state lives in the IDocumentModel and ProfileProxy
   /// passed to each method, plus the mode returned by GetQbXmlMode.
   /// </summary>
   class EmployeeQbxmlHandler : QbRequestWriter {

      /// <summary>
      /// Returns the input description as one concatenated string. Names ending in # are the
      /// indexed earnings inputs that GetEarningsParams reads by row index i. The earningsbehavior
      /// input is listed only when GetQbXmlMode() is 1, the mode in which GetEarningsParams
      /// requires it.
      /// </summary>
      protected internal virtual String BuildInputSpec() {
         String xmlTemplate = "" +
            "<input name='accountnumber'                  desc='The account number for this employee.'/>" + 
            BuildAddressInputDefault("", "Employee") + 
            "<input name='alternatephone'                 desc='An alternate phone number for the employee.'/>" + 
            "<input name='earningsid#'                    desc='Id of the employee earnings entry.'/>" + 
            "<input name='earningsrate#'                  desc='Employee Earnings rate. Used for payroll. Format Float.'/>" + 
            "<input name='earningsratepercent#'           desc='Employee Earnings ratepercent. Used for payroll. Format Float.'/>" + 
            "<input name='earningswageid#'                desc='A reference id to the wage. Used for payroll.'/>" + 
            "<input name='earningswagename#'              desc='A reference name to the wage. Used for payroll.'/>" + 
            (GetQbXmlMode() == 1 ? 
            "<input name='earningsbehavior#'   desc='The behavior for the earning. This is required for updating earnings. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" 
            : "") +
            "<input name='salutation'                     desc='A salutation, such as Mr., Mrs., etc.'/>" + 
            "<input name='firstname'                      desc='First name of the employee.'/>" + 
            "<input name='middleinitial'                  desc='Middle initial of the employee.'/>" + 
            "<input name='lastname'                       desc='Last name of the employee.'/>" + 
            "<input name='jobtitle'                       desc='Job title of the employee.'/>" +
            "<input name='email'                          desc='The email address of the employee.'/>" + 
            "<input name='employeetype'                   desc='The type of employee. A default value of etRegular will be assigned after Add operations if the field is not specified. This property is allowed in Add operations, and not used in Update operations.' />" + 
            "<input name='gender'                         desc='The gender of the Employee: gMale or gFemale. This property is allowed in Add operations, and not used in Update operations.' />" + 
            "<input name='hireddate'                      desc='The date the employee was hired. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.'/>" + 
            "<input name='isactive'                       desc='Boolean indicating whether this object is currently enabled for use by QuickBooks.' />" + 
            "<input name='notes'                          desc='This property may contain any notes you wish to make concerning the transaction.' />" + 
            "<input name='payperiod'                      desc='Indicates how often employees are paid. The default value is whatever the QuickBooks user has set in the QuickBooks Employee Preferences.' />" + 
            "<input name='payrollclassid'                 desc='A reference to the class into which this employee payroll falls. Id/Name Reference Properties.'/>" + 
            "<input name='payrollclassname'               desc='A reference to the class into which this employee payroll falls. Id/Name Reference Properties.'/>" + 
            "<input name='phone'                          desc='The phone number of the employee.'/>" + 
            "<input name='printas'                        desc='The name to be printed.'/>" +
            "<input name='mobilephone'                    desc='The employees mobile phone number.'/>" + 
            "<input name='pager'                          desc='The employees pager number.'/>" + 
            "<input name='pagerpin'                       desc='A personal identification number for the employees pager.'/>" + 
            "<input name='fax'                            desc='The employees fax number.'/>" + 
            "<input name='birthdate'                      desc='The employees date of birth.'/>" + 
            "<input name='timedataforpaychecks'           desc='Indicates whether time data is used to create paychecks for this employee.' />" + 
            "<input name='sicktimeaccrualperiod'          desc='Sicktime hours accrual period.' value='BeginningOfYear,EveryHourOnPaycheck,EveryPaycheck' />" + 
            "<input name='sicktimeaccrualstartdate'       desc='Sicktime accrual start date. Minimum QBXMLVersion \"5.0\". The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.'/>" + 
            "<input name='sicktimeaccrued'                desc='Sicktime hours accrued. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported. The integrated application has no permission to access personal data. The QuickBooks administrator can grant permission to access personal data through the Integrated Application preferences.'/>" + 
            "<input name='sicktimeavailable'              desc='Sicktime hours available. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported. The integrated application has no permission to access personal data. The QuickBooks administrator can grant permission to access personal data through the Integrated Application preferences.' />" + 
            "<input name='sicktimemaximum'                desc='Sicktime maximum hours. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported'/>" + 
            "<input name='sicktimeyearlyreset'            desc='Sicktime hours resets each year. Default false.' values='true,false' def='false' />" + 
            "<input name='sicktimeused'                   desc='Sicktime hours used. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported. Minimum QBXMLVersion \"5.0\". '/>" + 
            "<input name='vacationtimeaccrualperiod'      desc='Vacationtime hours accrual period.' value='BeginningOfYear,EveryHourOnPaycheck,EveryPaycheck' />" + 
            "<input name='vacationtimeaccrualstartdate'   desc='Vacationtime accrual start date. Minimum QBXMLVersion \"5.0\". The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.'/>" + 
            "<input name='vacationtimeaccrued'            desc='Vacationtime hours accrued. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported.'/>" + 
            "<input name='vacationtimeavailable'          desc='Vacationtime hours available. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported.' />" + 
            "<input name='vacationtimemaximum'            desc='VacationTime maximum hours. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported.'/>" + 
            "<input name='vacationtimeyearlyreset'        desc='Vacationtime hours resets each year. Default false.' values='true,false' def='false' />" + 
            "<input name='vacationtimeused'               desc='Vacationtime hours used. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported. Minimum QBXMLVersion \"5.0\".'/>";
         return xmlTemplate;
      }

      /// <summary>
      /// Fills the request's earnings items from the indexed earnings inputs. Mode 0 clears the
      /// items and appends one item per row. Mode 1 keeps the existing items and lets each row add,
      /// change or delete one of them. Any other mode leaves countEarnings at 0, so no rows are
      /// processed and no clear flag is set.
      /// </summary>
      private void GetEarningsParams(IDocumentModel bdata, ProfileProxy request) {
         int countEarnings = 0;
         int i, earningsidIndex, wageidIndex;

         // In mode 1 the row count comes from the earningsbehavior inputs, since every row in that
         // mode must carry a behavior.
         if (GetQbXmlMode() == 1) {
			countEarnings = bdata.FindParamIndex("earningsbehavior");
         }
         else if (GetQbXmlMode() == 0) {
            wageidIndex = bdata.FindParamIndex("earningswagename");
			earningsidIndex = bdata.FindParamIndex("earningswageid");
            // The row count for an add is the larger of the two FindParamIndex results, so rows
            // that carry only a wage id or only a wage name are still visited.
            countEarnings = (wageidIndex > earningsidIndex ? wageidIndex : earningsidIndex);
            // Clearing first makes each new item's position equal the row index i, which the
            // setters below rely on because an add row keeps earningsId = i.
            request.ClearItems();
         }

         // Holds the raw earningsid values already deleted in this call; later ids are shifted
         // down by these to reach each item's current position.
         System.Collections.Generic.List<int> deletedIds = new System.Collections.Generic.List<int>();
         for (i = 0; i < countEarnings; i++) {
            // Every indexed input is read for each row whatever the mode; earningsidStr and
            // earningsbehavior go unused on add-mode rows.
            String earningsidStr = bdata.GetParamValueString("earningsid", i);
            String earningsname = bdata.GetParamValueString("earningswagename", i);
            String earningswageid = bdata.GetParamValueString("earningswageid", i);
            String earningsratepercent = bdata.GetParamValueString("earningsratepercent", i);
            String earningsrate = bdata.GetParamValueString("earningsrate", i);
            String earningsbehavior = bdata.GetParamValueString("earningsbehavior", i);

            // The default target is the row number; in mode 1 every row overrides it below.
            int earningsId = i;

            if (GetQbXmlMode() == 1) {
               //earningsbehavior is required for update.
               if (StringUtil.isNullOrEmpty(earningsbehavior)) {
                  throw new QbxmlException("The earningsbehavior must be specified for Update earnings.");
               }

               // ADD appends a new item and targets it: with three existing items, earningsId
               // becomes 3 before AddItem raises the count to 4.
               if (earningsbehavior.ToUpper().Equals("ADD")) {
                  earningsId = request.GetItemCount();
                  request.AddItem();
               }
               else {
                  // Every behavior other than ADD, including DELETE and UPDATE as well as any
                  // unrecognised text, needs an earningsid.
                  if (!StringUtil.isNullOrEmpty(earningsidStr)) {
                     int id = -1;
                     try {
                        id = Int32.Parse(earningsidStr);
                        // Each earlier deletion with a smaller id moves this item down one place.
                        // Example: with items 0 to 4, row one deletes id 1 and row two updates id
                        // 3; deletedIds holds 1, so earningsId is 3 - 1 = 2, where the former item
                        // 3 now sits.
                        earningsId = id - deletedIds.FindAll(deletedId => deletedId < id).Count;
                     }
                     catch (Exception) {
                     }
                     // Text that fails Int32.Parse leaves id at -1, and an id whose shifted index
                     // falls past the end of the current list is also rejected.
                     if (id == -1 || earningsId >= request.GetItemCount()) {
                        throw new QbxmlException("The earningsid " + earningsidStr + " is not a proper id.");
                     }
                  }
                  else {
                     throw new QbxmlException("The earningsid must be specified to update or delete earnings items.");
                  }
               }

               //Delete earnings entry using the index.
               if (earningsbehavior.ToUpper().Equals("DELETE")) {
                  request.RemoveItemAt(earningsId);
                  deletedIds.Add(Int32.Parse(earningsidStr));
                  continue;
               }
            }
            else if (GetQbXmlMode() == 0) {
               //either earningswagename or earningswageid is required for add.
               if (StringUtil.isNullOrEmpty(earningsname) && StringUtil.isNullOrEmpty(earningswageid)) {
                  throw new QbxmlException("Either the earningswagename or the earningswageid must be provided.");
               }

               // Because the list was cleared above, AddItem appends at position i, so earningsId
               // = i targets this new item.
               request.AddItem();
            }

            // The field setters run for ADD rows, add-mode rows and any mode-1 behavior other than
            // DELETE, and each runs only when its value is present. An update row therefore
            // changes just the fields it supplies.
            if (HasRequestValue(earningsrate)) {
               request.SetItemKey(earningsId, earningsrate);
            }

            if (HasRequestValue(earningsratepercent)) {
               request.SetItemText(earningsId, earningsratepercent);
            }

            // Wage id and wage name are tested only for emptiness, while the two rate fields go
            // through HasRequestValue.
            if (!StringUtil.isNullOrEmpty(earningswageid)) {
               request.SetItemHint(earningsId, earningswageid);
            }

            if (!StringUtil.isNullOrEmpty(earningsname)) {
               request.SetItemFlag(earningsId, earningsname);
            }
         }

         // In mode 1, when earnings rows were supplied but deletions left no items, the request is
         // given ClearEarningsFlag=True.
         if ((GetQbXmlMode() == 1) && (countEarnings > 0) && request.GetItemCount() == 0) {
            request.Query("ClearEarningsFlag=True");
         }
      }

      /// <summary>
      /// Copies the employee inputs that are present onto the request, so absent scalar inputs
      /// never reach their setters. Enumerated inputs are turned into numeric codes that
      /// SetOutputParam turns back into names, and earnings are applied last through
      /// GetEarningsParams.
      /// </summary>
      protected internal void ApplyEmployeeFields(IDocumentModel bdata, ProfileProxy request) {
         // The name is stored through SetFilter and read back through GetFilter. The same
         // setter/getter pairing holds for accountnumber with SetBaseUrl/GetBaseUrl and for the
         // other setters below.
         if (!StringUtil.isNullOrEmpty(bdata.GetParamValueString("name"))) {
            request.SetFilter(bdata.GetParamValueString("name"));
         }

         if (HasRequestValue(bdata.GetParamValueString("accountnumber"))) {
            request.SetBaseUrl(bdata.GetParamValueString("accountnumber"));
         }

         // Unlike the other fields, this runs unconditionally: ComposeAddress receives the current
         // value from GetAccount and its result is stored back. ExtractAddressFields reads the
         // same slot on output.
         request.SetAccount(ComposeAddress(bdata, "", request.GetAccount()));
         
         if(HasRequestValue(bdata.GetParamValueString("alternatephone"))) {
            request.SetSession(bdata.GetParamValueString("alternatephone"));
         }

         if (HasRequestValue(bdata.GetParamValueString("email"))) {
            request.SetCursor(bdata.GetParamValueString("email"));
         }
               
         
         // Fields without a dedicated setter are passed to Query as Key=value text. SetOutputParam
         // reads them back by calling Query with the bare key, so each key spelled here must match
         // the one used there.
         if (HasRequestValue(bdata.GetParamValueString("salutation"))) {
            request.Query("Salutation=" + bdata.GetParamValueString("salutation"));
         }

         if (HasRequestValue(bdata.GetParamValueString("firstname"))) {
            request.Query("FirstName=" + bdata.GetParamValueString("firstname"));
         }

         if (HasRequestValue(bdata.GetParamValueString("middleinitial"))) {
            request.Query("MiddleInitial=" + bdata.GetParamValueString("middleinitial"));
         }

         if (HasRequestValue(bdata.GetParamValueString("lastname"))) {
            request.Query("LastName=" + bdata.GetParamValueString("lastname"));
         }

         if (HasRequestValue(bdata.GetParamValueString("jobtitle"))) {
            request.Query("JobTitle=" + bdata.GetParamValueString("jobtitle"));
         }

         // Matching ignores case and accepts each name with or without the et prefix, both giving
         // the same code 0 to 4. For example, EtOfficer lowers to etofficer and sets 2, which
         // SetOutputParam reports as Officer. Any other text throws.
         if (!StringUtil.isNullOrEmpty(bdata.GetParamValueString("employeetype"))) {
            String employeetype = bdata.GetParamValueString("employeetype").ToLower();
            if (employeetype.Equals("unspecified")) {
               request.SetLimit(0);
            }
            else if (employeetype.Equals("regular")) {
               request.SetLimit(1);
            }
            else if (employeetype.Equals("officer")) {
               request.SetLimit(2);
            }
            else if (employeetype.Equals("statutory")) {
               request.SetLimit(3);
            }
            else if (employeetype.Equals("owner")) {
               request.SetLimit(4);      
            }
            else if (employeetype.Equals("etunspecified")) {
               request.SetLimit(0);
            }
            else if (employeetype.Equals("etregular")) {
               request.SetLimit(1);
            }
            else if (employeetype.Equals("etofficer")) {
               request.SetLimit(2);
            }
            else if (employeetype.Equals("etstatutory")) {
               request.SetLimit(3);
            }
            else if (employeetype.Equals("etowner")) {
               request.SetLimit(4);      
            }
            else {
               throw new QbxmlException("Unknown EmployeeType.  Please set one of the following: Unspecified, Regular, Officer, Statutory, Owner.");
            }
         }

         // Same scheme as employeetype, with the g prefix: Unspecified gives 0, Male or gMale
         // gives 1, Female gives 2, and anything else throws.
         if(!StringUtil.isNullOrEmpty(bdata.GetParamValueString("gender"))) {
            String gender = bdata.GetParamValueString("gender").ToLower();

            if (gender.Equals("unspecified")) {
               request.SetOffset(0);
            }
            else if (gender.Equals("male")) {
               request.SetOffset(1);
            }
            else if (gender.Equals("female")) {
               request.SetOffset(2);
            }
            else if (gender.Equals("gunspecified")) {
               request.SetOffset(0);
            }
            else if (gender.Equals("gmale")) {
               request.SetOffset(1);
            }
            else if (gender.Equals("gfemale")) {
               request.SetOffset(2);
            }
            else {
               throw new QbxmlException("Unknown Gender.  Please set one of the following: Unspecified, Male, Female.");
            }
         }

         if (HasRequestValue(bdata.GetParamValueString("hireddate"))) {
            // Dates pass through FormatIsoDate before they are stored; the same applies to
            // releaseddate, birthdate and both accrual start dates.
            request.SetMarker(FormatIsoDate(bdata.GetParamValueString("hireddate")));
         }

         // Any non-empty isactive text is reduced to a bool by BoolParser.equalsBooleanString; an
         // empty value never reaches SetEnabled.
         if (!StringUtil.isNullOrEmpty(bdata.GetParamValueString("isactive"))) {
            request.SetEnabled(BoolParser.equalsBooleanString(bdata.GetParamValueString("isactive")));
         }

         if (HasRequestValue(bdata.GetParamValueString("notes"))) {
            request.SetCaption(bdata.GetParamValueString("notes"));
         }

         // Pay period names map to codes 1 to 7, in order from Daily to Yearly, with or without
         // the pp prefix. This method never sets code 0, which output reports as NotSet.
         if (!StringUtil.isNullOrEmpty(bdata.GetParamValueString("payperiod"))) {
            String payperiod = bdata.GetParamValueString("payperiod").ToLower();
            if (payperiod.Equals("daily")) {
               request.SetPriority(1);
            }
            else if (payperiod.Equals("weekly")) { 
               request.SetPriority(2);
            }
            else if (payperiod.Equals("biweekly")) { 
               request.SetPriority(3);
            }
            else if (payperiod.Equals("semimonthly")) { 
               request.SetPriority(4);
            }
            else if (payperiod.Equals("monthly")) { 
               request.SetPriority(5);
            }
            else if (payperiod.Equals("quarterly")) { 
               request.SetPriority(6);
            }
            else if (payperiod.Equals("yearly")) { 
               request.SetPriority(7);
            }
            else if (payperiod.Equals("ppdaily")) {
               request.SetPriority(1);
            }
            else if (payperiod.Equals("ppweekly")) { 
               request.SetPriority(2);
            }
            else if (payperiod.Equals("ppbiweekly")) { 
               request.SetPriority(3);
            }
            else if (payperiod.Equals("ppsemimonthly")) { 
               request.SetPriority(4);
            }
            else if (payperiod.Equals("ppmonthly")) { 
               request.SetPriority(5);
            }
            else if (payperiod.Equals("ppquarterly")) { 
               request.SetPriority(6);
            }
            else if (payperiod.Equals("ppyearly")) { 
               request.SetPriority(7);
            }
            else {
               throw new QbxmlException("Unknown PayPeriod.  Please set one of the following: Daily, Weekly, Biweekly, Semimonthly, Monthly, Quarterly, Yearly.");
            }
         }

         if (HasRequestValue(bdata.GetParamValueString("payrollclassid"))) {
            request.SetAnchor(bdata.GetParamValueString("payrollclassid"));
         }

         if (HasRequestValue(bdata.GetParamValueString("payrollclassname"))) {
            request.SetTrail(bdata.GetParamValueString("payrollclassname"));
         }

         if(HasRequestValue(bdata.GetParamValueString("phone"))) {
            request.SetHeader(bdata.GetParamValueString("phone"));
         }

         // releaseddate and ssn are read here and returned on output through GetDetail and
         // GetSummary.
         if (HasRequestValue(bdata.GetParamValueString("releaseddate"))) {
            request.SetDetail(FormatIsoDate(bdata.GetParamValueString("releaseddate")));
         }

         if(HasRequestValue(bdata.GetParamValueString("ssn"))) {
            request.SetSummary(bdata.GetParamValueString("ssn"));
         }

         if (HasRequestValue(bdata.GetParamValueString("printas"))) {
            request.Query("PrintAs=" + bdata.GetParamValueString("printas"));
         }

         if (HasRequestValue(bdata.GetParamValueString("mobilephone"))) {
            request.Query("Mobile=" + bdata.GetParamValueString("mobilephone"));
         }

         if (HasRequestValue(bdata.GetParamValueString("pager"))) {
            request.Query("Pager=" + bdata.GetParamValueString("pager"));
         }

         if (HasRequestValue(bdata.GetParamValueString("pagerpin"))) {
            request.Query("PagerPIN=" + bdata.GetParamValueString("pagerpin"));
         }
 
         if (HasRequestValue(bdata.GetParamValueString("fax"))) {
            request.Query("Fax=" + bdata.GetParamValueString("fax"));
         }

         if (HasRequestValue(bdata.GetParamValueString("birthdate"))) {
            request.Query("BirthDate=" + FormatIsoDate(bdata.GetParamValueString("birthdate")));
         }

         // Gives 1 for using time data and 2 for not, with or without the td prefix; unknown text
         // throws.
         if (!StringUtil.isNullOrEmpty(bdata.GetParamValueString("timedataforpaychecks"))) {
            String value = bdata.GetParamValueString("timedataforpaychecks").ToLower();
            if (value.Equals("usetimedata")) {
               request.SetRevision(1);
            }
            else if (value.Equals("donotusetimedata")) {
               request.SetRevision(2);
            }
            else if (value.Equals("tdusetimedata")) {
               request.SetRevision(1);
            }
            else if (value.Equals("tddonotusetimedata")) {
               request.SetRevision(2);
            }
            else {
               throw new QbxmlException("Unknown TimeDataForPaychecks.  Please set one of the following: UseTimeData, DoNotUseTimeData.");
            }
         }

         // The sick block is entered only when one of these six inputs is present. A lone
         // sicktimeyearlyreset does not enter it and is therefore ignored.
         if (HasRequestValue(bdata.GetParamValueString("sicktimeaccrualperiod")) ||
            HasRequestValue(bdata.GetParamValueString("sicktimeaccrualstartdate")) ||
            HasRequestValue(bdata.GetParamValueString("sicktimeaccrued")) ||
            HasRequestValue(bdata.GetParamValueString("sicktimemaximum")) ||
            HasRequestValue(bdata.GetParamValueString("sicktimeavailable")) ||
            HasRequestValue(bdata.GetParamValueString("sicktimeused"))) {

            // Sick time values go through the Nested setters, and the vacation block below mirrors
            // this with the Aux setters. SetOutputParam reads both back through the matching
            // getters.
            String accrualperiodType = bdata.GetParamValueString("sicktimeaccrualperiod");
            // Unlike the other enumerations, this comparison is case-sensitive and has no error
            // branch: beginningofyear or any unknown value leaves the nested count unset.
            if (!StringUtil.isNullOrEmpty(accrualperiodType)) {
               if (accrualperiodType.Equals("BeginningOfYear")) {
                  request.SetNestedCount(1);
               }
               else if (accrualperiodType.Equals("EveryHourOnPaycheck")) {
                  request.SetNestedCount(2);
               }
               else if (accrualperiodType.Equals("EveryPaycheck")) {
                  request.SetNestedCount(3);
               }
            }

            if (HasRequestValue(bdata.GetParamValueString("sicktimeaccrualstartdate"))) {
               request.SetNestedName(FormatIsoDate(bdata.GetParamValueString("sicktimeaccrualstartdate")));
            }

            if (HasRequestValue(bdata.GetParamValueString("sicktimeaccrued"))) {
               request.SetNestedNote(bdata.GetParamValueString("sicktimeaccrued"));
            }

            if (HasRequestValue(bdata.GetParamValueString("sicktimemaximum"))) {
               request.SetNestedCode(bdata.GetParamValueString("sicktimemaximum"));
            }

            if (HasRequestValue(bdata.GetParamValueString("sicktimeavailable"))) {
               request.SetNestedValue(bdata.GetParamValueString("sicktimeavailable"));
            }

            if (HasRequestValue(bdata.GetParamValueString("sicktimeused"))) {
               request.SetNestedLabel(bdata.GetParamValueString("sicktimeused"));
            }

            // The yearly reset value is read only inside this block and is converted with
            // BoolParser.equalsBooleanString.
            String value = bdata.GetParamValueString("sicktimeyearlyreset");
            if (!StringUtil.isNullOrEmpty(value)) {
               request.SetNestedFlag(BoolParser.equalsBooleanString(value));
            }
         }

         // The same rules as the sick block apply here, including the case-sensitive accrual
         // period and the reset flag needing one of the six other inputs.
         if (HasRequestValue(bdata.GetParamValueString("vacationtimeaccrualperiod")) ||
            HasRequestValue(bdata.GetParamValueString("vacationtimeaccrualstartdate")) ||
            HasRequestValue(bdata.GetParamValueString("vacationtimeaccrued")) ||
            HasRequestValue(bdata.GetParamValueString("vacationtimemaximum")) ||
            HasRequestValue(bdata.GetParamValueString("vacationtimeavailable")) ||
            HasRequestValue(bdata.GetParamValueString("vacationtimeused"))) {

            String accrualperiodType = bdata.GetParamValueString("vacationtimeaccrualperiod");
            if (!StringUtil.isNullOrEmpty(accrualperiodType)) {
               if (accrualperiodType.Equals("BeginningOfYear")) {
                  request.SetAuxCount(1);
               }
               else if (accrualperiodType.Equals("EveryHourOnPaycheck")) {
                  request.SetAuxCount(2);
               }
               else if (accrualperiodType.Equals("EveryPaycheck")) {
                  request.SetAuxCount(3);
               }
            }

            if (HasRequestValue(bdata.GetParamValueString("vacationtimeaccrualstartdate"))) {
               request.SetAuxName(FormatIsoDate(bdata.GetParamValueString("vacationtimeaccrualstartdate")));
            }

            if (HasRequestValue(bdata.GetParamValueString("vacationtimeaccrued"))) {
               request.SetAuxNote(bdata.GetParamValueString("vacationtimeaccrued"));
            }

            if (HasRequestValue(bdata.GetParamValueString("vacationtimemaximum"))) {
               request.SetAuxCode(bdata.GetParamValueString("vacationtimemaximum"));
            }

            if (HasRequestValue(bdata.GetParamValueString("vacationtimeavailable"))) {
               request.SetAuxValue(bdata.GetParamValueString("vacationtimeavailable"));
            }

            if (HasRequestValue(bdata.GetParamValueString("vacationtimeused"))) {
               request.SetAuxLabel(bdata.GetParamValueString("vacationtimeused"));
            }

            String value = bdata.GetParamValueString("vacationtimeyearlyreset");
            if (!StringUtil.isNullOrEmpty(value)) {
               request.SetAuxFlag(BoolParser.equalsBooleanString(value));
            }
         }
         
         // Earnings are handled after every other field; in mode 0 this clears and rebuilds the
         // request's earnings list.
         this.GetEarningsParams(bdata, request);
      }

      /// <summary>
      /// Attaches custom field values from the indexed customfield_name and customfield_value
      /// inputs. The IncludeRetElements text is set on every call, even with no custom fields.
      /// Assign(GetCode()) runs once before merging when FindParamIndex reports name inputs, and
      /// again afterwards if at least one field was merged.
      /// </summary>
      protected internal void ApplyCustomFields(IDocumentModel bdata, ProfileProxy request) {
         int countParams = bdata.FindParamIndex("customfield_name");
         bool foundDataExt = false;

         request.Query("IncludeRetElements=ListID,EditSequence,DataExtRet");

         if (countParams > 0) {
            request.Assign(request.GetCode());
         }

         for (int i = 0; i < countParams; i++) {
            String fieldName = bdata.GetParamValueString("customfield_name", i);

            // Rows with an empty name are skipped; a named row with no value is merged with an
            // empty string rather than null.
            if (!StringUtil.isNullOrEmpty(fieldName)) {
               String fieldValue = bdata.GetParamValueString("customfield_value", i);
               fieldValue = (fieldValue != null? fieldValue: "");

               request.Merge(fieldName, fieldValue);
               foundDataExt = true;
            }
         }

         if (foundDataExt) {
            request.Assign(request.GetCode());
         }
      }

      /// <summary>
      /// Passing an empty column set selects every output, since each check in SetOutputParam
      /// treats a count of 0 as no filter.
      /// </summary>
      protected internal void ProcessResponse(IDocumentModel bdata, ProfileProxy request) {
         this.ProcessResponseItems(bdata, request, new FieldSet<String>());
      }

      /// <summary>
      /// Logs the response, then emits rows. When outputitem is exactly earnings (case-sensitive),
      /// one row is added per earnings item, each repeating the employee fields; three items give
      /// three rows and none give no row at all. Otherwise a single row carries the employee fields
      /// and the earnings values.
      /// </summary>
      protected internal void ProcessResponseItems(IDocumentModel bdata, ProfileProxy request, FieldSet<String> columns) {
         this.LogResponse(bdata, request);

         String outputType = bdata.GetParamValueString("outputitem");
         if (!StringUtil.isNullOrEmpty(outputType) &&
                 outputType.Equals("earnings")) {
            SetOutputEarnings(bdata, request, true, columns);
         }
         else {
            // Employee fields are set first, and the earnings loop then writes every item's values
            // before the single AddOutputRow.
            SetOutputParam(bdata, request, columns);
            SetOutputEarnings(bdata, request, false, columns);
            bdata.AddOutputRow();
         }
      }

      /// <summary>
      /// Copies the parsed response from the proxy into output parameters. Column names follow the
      /// response element names rather than the parameter names: MiddleName selects middleinitial,
      /// ListID selects id, and EmployeePayrollInfo selects payperiod, timedataforpaychecks and
      /// both payroll class outputs. Custom fields are added at the end whatever columns were
      /// requested.
      /// </summary>
      private void SetOutputParam(IDocumentModel bdata, ProfileProxy request, FieldSet<String> columns) {
         int columnCount = columns.Count();
         // Each output is written when no columns were requested or when its column name is in the
         // set.
         if (columnCount == 0 || columns.Contains("AccountNumber")) {
            bdata.SetTextParamValue("accountnumber", request.GetBaseUrl());
         }

         // name, hireddate, releaseddate, birthdate, timecreated, timemodified and the two accrual
         // start dates are written only when non-empty. Most other outputs are set even when their
         // value is empty.
         if ((columnCount == 0 || columns.Contains("Name")) && !StringUtil.isNullOrEmpty(request.GetFilter())) {
            bdata.SetTextParamValue("name", request.GetFilter());
         }

         if (columnCount == 0 || columns.Contains("Salutation")) {
            bdata.SetTextParamValue("salutation", request.Query("Salutation"));
         }

         if (columnCount == 0 || columns.Contains("FirstName")) {
            bdata.SetTextParamValue("firstname", request.Query("FirstName"));
         }

         if (columnCount == 0 || columns.Contains("MiddleName")) {
            bdata.SetTextParamValue("middleinitial", request.Query("MiddleInitial"));
         }

         if (columnCount == 0 || columns.Contains("LastName")) {
            bdata.SetTextParamValue("lastname", request.Query("LastName"));
         }

         if (columnCount == 0 || columns.Contains("JobTitle")) {
            bdata.SetTextParamValue("jobtitle", request.Query("JobTitle"));
         }

         if (columnCount == 0 || columns.Contains("EmployeeAddress")) {
            // The address comes back through ExtractAddressFields from GetAccount, the same slot
            // ComposeAddress filled on input.
            this.ExtractAddressFields(bdata, "", request.GetAccount());
         }

         if (columnCount == 0 || columns.Contains("AltPhone")) {
            bdata.SetTextParamValue("alternatephone", request.GetSession());
         }

         if (columnCount == 0 || columns.Contains("Email")) {
            bdata.SetTextParamValue("email", request.GetCursor());
         }

         if (columnCount == 0 || columns.Contains("EmployeeType")) {
            // Codes outside 0 to 4 write nothing for employeetype.
            switch (request.GetLimit()) {
               case 0:
                  bdata.SetTextParamValue("employeetype", "Unspecified");
                  break;
               case 1:
                  bdata.SetTextParamValue("employeetype", "Regular");
                  break;
               case 2:
                  bdata.SetTextParamValue("employeetype", "Officer");
                  break;
               case 3:
                  bdata.SetTextParamValue("employeetype", "Statutory");
                  break;
               case 4:
                  bdata.SetTextParamValue("employeetype", "Owner");
                  break;
               default:
                  break;
            }
         }

         if (columnCount == 0 || columns.Contains("Gender")) {
            switch (request.GetOffset()) {
               case 0:
                  bdata.SetTextParamValue("gender", "Unspecified");
                  break;
               case 1:
                  bdata.SetTextParamValue("gender", "Male");
                  break;
               case 2:
                  bdata.SetTextParamValue("gender", "Female");
                  break;
               default:
                  break;
            }
         }

         if ((columnCount == 0 || columns.Contains("HiredDate")) && !StringUtil.isNullOrEmpty(request.GetMarker())) {
            bdata.SetTextParamValue("hireddate", request.GetMarker());
         }

         if (columnCount == 0 || columns.Contains("IsActive")) {
            // Concatenating the bool gives .NET's capitalised True or False, unlike the lowercase
            // true or false written for the yearly reset flags.
            bdata.SetTextParamValue("isactive", "" + request.IsEnabled());
         }

         if (columnCount == 0 || columns.Contains("Notes")) {
            bdata.SetTextParamValue("notes", request.GetCaption());
         }

         if (columnCount == 0 || columns.Contains("EmployeePayrollInfo")) {
            // Reverses the pay period codes set in ApplyEmployeeFields; code 0, which that method
            // never sets, comes out as NotSet, and codes above 7 write nothing.
            switch (request.GetPriority()) {
               case 0:
                  bdata.SetTextParamValue("payperiod", "NotSet");
                  break;
               case 1:
                  bdata.SetTextParamValue("payperiod", "Daily");
                  break;
               case 2:
                  bdata.SetTextParamValue("payperiod", "Weekly");
                  break;
               case 3:
                  bdata.SetTextParamValue("payperiod", "Biweekly");
                  break;
               case 4:
                  bdata.SetTextParamValue("payperiod", "Semimonthly");
                  break;
               case 5:
                  bdata.SetTextParamValue("payperiod", "Monthly");
                  break;
               case 6:
                  bdata.SetTextParamValue("payperiod", "Quarterly");
                  break;
               case 7:
                  bdata.SetTextParamValue("payperiod", "Yearly");
                  break;
               default:
                  break;
            }

            // Time-data codes fall under the same EmployeePayrollInfo column: 1 is UseTimeData, 2
            // is DoNotUseTimeData and 0 is NotSet.
            switch (request.GetRevision()) {
               case 0:
                  bdata.SetTextParamValue("timedataforpaychecks", "NotSet");
                  break;
               case 1:
                  bdata.SetTextParamValue("timedataforpaychecks", "UseTimeData");
                  break;
               case 2:
                  bdata.SetTextParamValue("timedataforpaychecks", "DoNotUseTimeData");
                  break;
               default:
                 break;
            }

            bdata.SetTextParamValue("payrollclassid", request.GetAnchor());
            bdata.SetTextParamValue("payrollclassname", request.GetTrail());
         }

         if (columnCount == 0 || columns.Contains("Phone")) {
            bdata.SetTextParamValue("phone", request.GetHeader());
         }

         if (columnCount == 0 || columns.Contains("SSN")) {
            bdata.SetTextParamValue("ssn", request.GetSummary());
         }

         if (columnCount == 0 || columns.Contains("ListID")) {
            // The id output comes from GetCode, the same value ApplyCustomFields passes to Assign.
            bdata.SetTextParamValue("id", request.GetCode());
         }

         if ((columnCount == 0 || columns.Contains("ReleasedDate")) && !StringUtil.isNullOrEmpty(request.GetDetail())) {
            bdata.SetTextParamValue("releaseddate", request.GetDetail());
         }

         if (columnCount == 0 || columns.Contains("PrintAs")) {
            bdata.SetTextParamValue("printas", request.Query("PrintAs"));
         }

         if (columnCount == 0 || columns.Contains("Mobile")) {
            bdata.SetTextParamValue("mobilephone", request.Query("Mobile"));
         }

         if (columnCount == 0 || columns.Contains("Pager")) {
            bdata.SetTextParamValue("pager", request.Query("Pager"));
         }

         if (columnCount == 0 || columns.Contains("PagerPIN")) {
            bdata.SetTextParamValue("pagerpin", request.Query("PagerPIN"));
         }

         if (columnCount == 0 || columns.Contains("Fax")) {
            bdata.SetTextParamValue("fax", request.Query("Fax"));
         }

         if ((columnCount == 0 || columns.Contains("BirthDate")) && !StringUtil.isNullOrEmpty(request.Query("BirthDate"))) {
            bdata.SetTextParamValue("birthdate", request.Query("BirthDate"));
         }

         if ((columnCount == 0 || columns.Contains("TimeCreated")) && !StringUtil.isNullOrEmpty(request.Query("TimeCreated"))) {
            bdata.SetTextParamValue("timecreated", request.Query("TimeCreated"));
         }

         if ((columnCount == 0 || columns.Contains("TimeModified")) && !StringUtil.isNullOrEmpty(request.Query("TimeModified"))) {
            bdata.SetTextParamValue("timemodified", request.Query("TimeModified"));
         }

         if (columnCount == 0 || columns.Contains("EditSequence")) {
            bdata.SetTextParamValue("editsequence", request.Query("EditSequence"));
         }

         if (columnCount == 0 || columns.Contains("SickHours")) {

            // A nested count of 0 sets the accrual period to an empty string; 1 to 3 give the
            // period names, and any other value writes nothing.
            if (request.GetNestedCount() == 0) {
               bdata.SetTextParamValue("sicktimeaccrualperiod", "");
            }
            else if (request.GetNestedCount() == 1) {
               bdata.SetTextParamValue("sicktimeaccrualperiod", "BeginningOfYear");
            }
            else if (request.GetNestedCount() == 2) {
               bdata.SetTextParamValue("sicktimeaccrualperiod", "EveryHourOnPaycheck");
            }
            else if (request.GetNestedCount() == 3) {
               bdata.SetTextParamValue("sicktimeaccrualperiod", "EveryPaycheck");
            }

            bdata.SetTextParamValue("sicktimeaccrued", request.GetNestedNote());
            bdata.SetTextParamValue("sicktimeavailable", request.GetNestedValue());
            bdata.SetTextParamValue("sicktimeused", request.GetNestedLabel());
            bdata.SetTextParamValue("sicktimemaximum", request.GetNestedCode());

            if (!StringUtil.isNullOrEmpty(request.GetNestedName())) {
               bdata.SetTextParamValue("sicktimeaccrualstartdate", request.GetNestedName());
            }
            
            // Written as lowercase true or false whenever the SickHours column is selected.
            bdata.SetTextParamValue("sicktimeyearlyreset", request.IsNestedFlag() ? "true" : "false");
         }

         if (columnCount == 0 || columns.Contains("VacationHours")) {

            // Vacation output mirrors the sick output, using the Aux getters and the VacationHours
            // column.
            if (request.GetAuxCount() == 0) {
               bdata.SetTextParamValue("vacationtimeaccrualperiod", "");
            }
            else if (request.GetAuxCount() == 1) {
               bdata.SetTextParamValue("vacationtimeaccrualperiod", "BeginningOfYear");
            }
            else if (request.GetAuxCount() == 2) {
               bdata.SetTextParamValue("vacationtimeaccrualperiod", "EveryHourOnPaycheck");
            }
            else if (request.GetAuxCount() == 3) {
               bdata.SetTextParamValue("vacationtimeaccrualperiod", "EveryPaycheck");
            }
            
            bdata.SetTextParamValue("vacationtimeaccrued", request.GetAuxNote());
            bdata.SetTextParamValue("vacationtimeavailable", request.GetAuxValue());
            bdata.SetTextParamValue("vacationtimeused", request.GetAuxLabel());
            bdata.SetTextParamValue("vacationtimemaximum", request.GetAuxCode());

            if (!StringUtil.isNullOrEmpty(request.GetAuxName())) {
               bdata.SetTextParamValue("vacationtimeaccrualstartdate", request.GetAuxName());
            }

            bdata.SetTextParamValue("vacationtimeyearlyreset", request.IsAuxFlag() ? "true" : "false");
         }

         //Get Custom Fields.
         AddCustomFieldsFromXml(bdata, request.GetFormat());
      }

      /// <summary>
      /// Writes each earnings item's values under the # outputs, using position i as earningsid#.
      /// These positions are the ids that the mode-1 path of GetEarningsParams accepts, so output
      /// from one call can drive the next update. With rowPerEarning, the employee fields are
      /// written and a row is added after each item.
      /// </summary>
      private void SetOutputEarnings(IDocumentModel bdata, ProfileProxy request, bool rowPerEarning, FieldSet<String> columns) {
         int countEarnings = request.GetItemCount();

         for (int i = 0; i < countEarnings; i++) {
            bdata.SetTextParamValue("earningsid#", "" + i);
            bdata.SetTextParamValue("earningsrate#", request.GetItemKey(i));
            bdata.SetTextParamValue("earningsratepercent#", request.GetItemText(i));
            bdata.SetTextParamValue("earningswageid#", request.GetItemHint(i));
            bdata.SetTextParamValue("earningswagename#", request.GetItemFlag(i));

            if (rowPerEarning) {
               this.SetOutputParam(bdata, request, columns);
               bdata.AddOutputRow();
            }
         }
      }

      /// <summary>
      /// Writes the outgoing request to the file named by logfile, if one is given. Mode 1 is
      /// labelled Update and mode 0 Add, both with the GetPattern text; any other mode logs only
      /// the class name.
      /// </summary>
      protected internal void LogRequest(IDocumentModel bdata, ProfileProxy request) {
         String logFileName = bdata.GetParamValueString("logfile");
         if (!StringUtil.isNullOrEmpty(logFileName)) {
            StringBuilder requestLogInfo = new StringBuilder();
            if (GetQbXmlMode() == 1) {
               requestLogInfo.Append("Update request:\r\n" + request.GetPattern() + "\r\n");
            }
            else if (GetQbXmlMode() == 0) {
               requestLogInfo.Append("Add request:\r\n" + request.GetPattern() + "\r\n");
            }
            else {
               // Reached when the mode is neither 0 nor 1; StringUtil.getClassName supplies the
               // label.
               requestLogInfo.Append(StringUtil.getClassName(this) + " request sent\r\n");
            }
            
            Logger.I(logFileName).e(3, "\r\n" + requestLogInfo);
         }
      }

      /// <summary>
      /// Writes the GetFormat text to the log file; the same text is what SetOutputParam passes to
      /// AddCustomFieldsFromXml.
      /// </summary>
      protected internal void LogResponse(IDocumentModel bdata, ProfileProxy request) {
         String logFileName = bdata.GetParamValueString("logfile");
         if (!StringUtil.isNullOrEmpty(logFileName)) {
            Logger.I(logFileName).e(3, "\r\nResponse:\r\n" + request.GetFormat());
         }
      }

      /// <summary>
      /// A static output description shared by all instances, listing the outputs that
      /// SetOutputParam and SetOutputEarnings write, with the address outputs in the middle and
      /// CustomFieldOutputSpec appended at the end.
      /// </summary>
      public static String OutputSpec = "" + 
         "<output name='accountnumber'                 desc='The account number for this employee.'/>" +
         "<output name='name'                          desc='The name of the employee.'/>" +
         BuildAddressOutputDefault("", "Employee") +
         "<output name='alternatephone'                desc='An alternate phone number for the employee.'/>" +
         "<output name='earningsid#'                   desc='Id of the employee earnings entry.'/>" + 
         "<output name='earningsrate#'                 desc='Employee Earnings rate. Used for payroll. Format Float.'/>" + 
         "<output name='earningsratepercent#'          desc='Employee Earnings ratepercent. Used for payroll. Format Float.'/>" + 
         "<output name='earningswageid#'               desc='A reference id to the wage. Used for payroll.'/>" + 
         "<output name='earningswagename#'             desc='A reference name to the wage. Used for payroll.'/>" + 
         "<output name='email'                         desc='The email address of the employee.'/>" + 
         "<output name='salutation'                    desc='A salutation, such as Mr., Mrs., etc.'/>" + 
         "<output name='firstname'                     desc='First name of the employee.'/>" + 
         "<output name='middleinitial'                 desc='Middle initial of the employee.'/>" + 
         "<output name='lastname'                      desc='Last name of the employee.'/>" + 
         "<output name='jobtitle'                      desc='Job title of the employee.'/>" + 
         "<output name='employeetype'                  desc='The type of employee.'/>" + 
         "<output name='gender'                        desc='The gender of the Employee: gMale or gFemale.'/>" + 
         "<output name='hireddate'                     desc='The date the employee was hired.'/>" + 
         "<output name='ssn'                           desc='The social security number for the employee.'/>" + 
         "<output name='isactive'                      desc='This property indicates whether this object is currently enabled for use by QuickBooks.'/>" + 
         "<output name='notes'                         desc='This property may contain any notes you wish to make concerning the transaction.'/>" + 
         "<output name='payperiod'                     desc='Indicates how often employees are paid. The default value is whatever the QuickBooks user has set in the QuickBooks Employee Preferences.'/>" + 
         "<output name='payrollclassid'                desc='A reference to the class into which this employee payroll falls. Id/Name Reference Properties.'/>" + 
         "<output name='payrollclassname'              desc='A reference to the class into which this employee payroll falls. Id/Name Reference Properties.'/>" + 
         "<output name='phone'                         desc='The phone number of the employee.'/>" + 
         "<output name='printas'                       desc='The name to be printed.'/>" +
         "<output name='mobilephone'                   desc='The employees mobile phone number.'/>" + 
         "<output name='pager'                         desc='The employees pager number.'/>" + 
         "<output name='pagerpin'                      desc='A personal identification number for the employees pager.'/>" + 
         "<output name='fax'                           desc='The employees fax number.'/>" + 
         "<output name='birthdate'                     desc='The employees date of birth.'/>" + 
         "<output name='id'                            desc='A RefId is an alphanumerical identifier assigned by the server whenever an object is added to QuickBooks.'/>" + 
         "<output name='releaseddate'                  desc='The date the employee was released (if he/she was released).'/>" + 
         "<output name='timedataforpaychecks'          desc='Indicates whether time data is used to create paychecks for this employee.'/>" + 
         "<output name='timecreated'                   desc='The time the employee was created.'/>" + 
         "<output name='timemodified'                  desc='The time the employee was modified.'/>" + 
         "<output name='editsequence'                  desc='An identifier for this copy of the object.'/>" + 
         "<output name='sicktimeaccrualperiod'         desc='Sicktime hours accrual period.'/>" + 
         "<output name='sicktimeaccrualstartdate'      desc='Sicktime accrual start date. Minimum QBXMLVersion \"5.0\". The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.'/>" + 
         "<output name='sicktimeaccrued'               desc='Sicktime hours accrued. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported. The integrated application has no permission to access personal data. The QuickBooks administrator can grant permission to access personal data through the Integrated Application preferences.'/>" + 
         "<output name='sicktimeavailable'             desc='Sicktime hours available. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported. The integrated application has no permission to access personal data. The QuickBooks administrator can grant permission to access personal data through the Integrated Application preferences.'/>" + 
         "<output name='sicktimemaximum'               desc='Sicktime maximum hours. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported'/>" + 
         "<output name='sicktimeyearlyreset'        desc='Sicktime hours resets each year. Default false.'/>" + 
         "<output name='sicktimeused'                  desc='Sicktime hours used. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported. Minimum QBXMLVersion \"5.0\". '/>" + 
         "<output name='vacationtimeaccrualperiod'     desc='Vacationtime hours accrual period.'/>" + 
         "<output name='vacationtimeaccrualstartdate ' desc='Vacationtime accrual start date. Minimum QBXMLVersion \"5.0\". The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.'/>" + 
         "<output name='vacationtimeaccrued'           desc='Vacationtime hours accrued. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported.'/>" + 
         "<output name='vacationtimeavailable'         desc='Vacationtime hours available. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported.'/>" + 
         "<output name='vacationtimemaximum'           desc='VacationTime maximum hours. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported.'/>" + 
         "<output name='vacationtimeyearlyreset'    desc='Vacationtime hours resets each year. Default false.'/>" + 
         "<output name='vacationtimeused'              desc='Vacationtime hours used. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\". Seconds are not supported. Minimum QBXMLVersion \"5.0\".'/>" + 
         CustomFieldOutputSpec;
   }
}
