/*
 * Shared base for time tracking requests built on a VendorRequest. ReadTimeEntryFields turns
 * request inputs into entry values, AddCustomFields attaches custom field pairs, and
 * WriteTimeEntryFiltered writes the entry back into the request as one output row. LogRequest and
 * LogResponse record the exchange in a log file. A subclass reads the fields, logs, applies the
 * entry, then adds custom fields and writes it out. The billable status is kept as a number from 0
 * to 3 and translated to and from its names on the way in and out.
 */
using System;

namespace QuickBooksRequests
{


    internal class TimeTrackingRequestBase : QbRequestWriter
    {


        /// <summary>
        /// Inputs that HasRequestValue rejects leave the entry unchanged. Class and class id have
        /// no dedicated setter, so they are passed to bb as 'ClassName=...' and 'ClassId=...'
        /// strings. The date goes through FormatIsoDate before it is stored.
        /// </summary>
        protected internal void ReadTimeEntryFields(IDocumentModel request, VendorRequest entry)
        {
            // The status is compared after ToLower, and each name is accepted with or without a
            // 'bs' prefix. So 'Billable', 'billable' and 'bsBillable' all give 1, Empty gives 0,
            // NotBillable gives 2 and HasBeenBilled gives 3. Any other text that gets past
            // StringUtil.wG throws a QbxmlException, which stops the whole request.
            if (!StringUtil.wG(request.Yh("billablestatus")))
            {
                string status = request.Yh("billablestatus").ToLower();
                if (status.Equals("empty"))
                {
                    entry.J(0);
                }
                else if (status.Equals("billable"))
                {
                    entry.J(1);
                }
                else if (status.Equals("notbillable"))
                {
                    entry.J(2);
                }
                else if (status.Equals("hasbeenbilled"))
                {
                    entry.J(3);
                }
                else if (status.Equals("bsempty"))
                {
                    entry.J(0);
                }
                else if (status.Equals("bsbillable"))
                {
                    entry.J(1);
                }
                else if (status.Equals("bsnotbillable"))
                {
                    entry.J(2);
                }
                else if (status.Equals("bshasbeenbilled"))
                {
                    entry.J(3);
                }
                else
                {
                    throw new QbxmlException("Unknown BillableStatus.  Please set one of the following: Empty, Billable, NotBillable, HasBeenBilled.");
                }
            }
            if (this.HasRequestValue(request.Yh("customername")))
            {
                entry.SetCounterText02(request.Yh("customername"));
            }
            // Read under 'customerId', the spelling used in both descriptors and in
            // WriteTimeEntryFiltered.
            if (this.HasRequestValue(request.Yh("customerId")))
            {
                entry.SetCounterText01(request.Yh("customerId"));
            }
            if (this.HasRequestValue(request.Yh("duration")))
            {
                entry.SetCounterText03(request.Yh("duration"));
            }
            if (this.HasRequestValue(request.Yh("employeeid")))
            {
                entry.SetCounterText04(request.Yh("employeeid"));
            }
            if (this.HasRequestValue(request.Yh("employeename")))
            {
                entry.SetCounterText05(request.Yh("employeename"));
            }
            if (this.HasRequestValue(request.Yh("notes")))
            {
                entry.SetCounterText06(request.Yh("notes"));
            }
            if (this.HasRequestValue(request.Yh("class")))
            {
                entry.bb("ClassName=" + request.Yh("class"));
            }
            if (this.HasRequestValue(request.Yh("classid")))
            {
                entry.bb("ClassId=" + request.Yh("classid"));
            }
            if (this.HasRequestValue(request.Yh("payrollwageitemid")))
            {
                entry.SetCounterText07(request.Yh("payrollwageitemid"));
            }
            if (this.HasRequestValue(request.Yh("payrollwageitemname")))
            {
                entry.SetCounterText08(request.Yh("payrollwageitemname"));
            }
            if (this.HasRequestValue(request.Yh("serviceitemid")))
            {
                entry.SetCounterText11(request.Yh("serviceitemid"));
            }
            if (this.HasRequestValue(request.Yh("serviceitemname")))
            {
                entry.SetCounterText12(request.Yh("serviceitemname"));
            }
            if (this.HasRequestValue(request.Yh("date")))
            {
                entry.SetCounterText13(FormatIsoDate(request.Yh("date")));
            }
        }


        /// <summary>
        /// Follows the same pattern as the statement charge version: IncludeRetElements is set
        /// first. When request.Yd returns more than zero, entry.bJ(entry.N()) runs before the loop,
        /// and runs again after it if any pair was set. Names for which StringUtil.wG is true are
        /// skipped, and a null customfield_value at the same index is stored as an empty string.
        /// </summary>
        protected internal void AddCustomFields(IDocumentModel request, VendorRequest entry)
        {
            int count = request.Yd("customfield_name");
            bool added = false;

            entry.bb("IncludeRetElements=TxnID,EditSequence,DataExtRet");
            if (count > 0)
            {
                entry.bJ(entry.N());
            }
            for (int index = 0; index < count; index++)
            {
                string name = request.Ym("customfield_name", index);
                if (!StringUtil.wG(name))
                {
                    string value = request.Ym("customfield_value", index);
                    value = value != null ? value : "";
                    entry.SetCounterPair(name, value);
                    added = true;
                }
            }
            if (added)
            {
                entry.bJ(entry.N());
            }
        }


        /// <summary>
        /// Passes a newly constructed FieldSet with nothing added. WriteTimeEntryFiltered writes
        /// every block when fields.B() returns 0 for it.
        /// </summary>
        protected internal void WriteTimeEntry(IDocumentModel request, VendorRequest entry)
        {
            WriteTimeEntryFiltered(request, entry, new FieldSet<string>());
        }


        /// <summary>
        /// Every block is written when count is 0; otherwise a block is written only when fields
        /// contains its QuickBooks element name, so callers filter by names such as CustomerRef or
        /// EntityRef. Date, TimeCreated and TimeModified are left out when StringUtil.wG holds for
        /// their value, while the other outputs are written as they come. Custom fields from the
        /// GetCounterText10 text are always added, and request.Ps runs last, after every value of
        /// the row is set.
        /// </summary>
        protected internal void WriteTimeEntryFiltered(IDocumentModel request, VendorRequest entry, FieldSet<string> fields)
        {
            int count = fields.B();
            LogResponse(request, entry);
            if (count == 0 || fields.Contains("ListID"))
            {
                // Translates the stored number back to its name. A value outside 0 to 3 writes no
                // billablestatus output at all.
                switch (entry.GetCounter01())
                {
                    case 0:
                        request.Yw("billablestatus", "Empty");
                        break;
                    case 1:
                        request.Yw("billablestatus", "Billable");
                        break;
                    case 2:
                        request.Yw("billablestatus", "NotBillable");
                        break;
                    case 3:
                        request.Yw("billablestatus", "HasBeenBilled");
                        break;
                }
            }
            if (count == 0 || fields.Contains("CustomerRef"))
            {
                request.Yw("customerId", entry.GetCounterText01());
                request.Yw("customername", entry.GetCounterText02());
            }
            if (count == 0 || fields.Contains("EntityRef"))
            {
                request.Yw("employeename", entry.GetCounterText05());
                request.Yw("employeeid", entry.GetCounterText04());
            }
            if (count == 0 || fields.Contains("ClassRef"))
            {
                request.Yw("classid", entry.bb("ClassId"));
                request.Yw("class", entry.bb("ClassName"));
            }
            if (count == 0 || fields.Contains("PayrollItemWageRef"))
            {
                request.Yw("payrollwageitemname", entry.GetCounterText08());
                request.Yw("payrollwageitemid", entry.GetCounterText07());
            }
            if (count == 0 || fields.Contains("ItemServiceRef"))
            {
                request.Yw("serviceitemname", entry.GetCounterText13());
                request.Yw("serviceitemid", entry.GetCounterText12());
            }
            if (count == 0 || fields.Contains("Duration"))
                request.Yw("duration", entry.GetCounterText03());
            if (count == 0 || fields.Contains("Notes"))
                request.Yw("notes", entry.GetCounterText06());
            if (count == 0 || fields.Contains("TxnID"))
                request.Yw("id", entry.N());
            if ((count == 0 || fields.Contains("TxnDate")) && !StringUtil.wG(entry.GetCounterText14()))
                request.Yw("date", entry.GetCounterText14());
            if ((count == 0 || fields.Contains("TimeCreated")) && !StringUtil.wG(entry.bb("TimeCreated")))
                request.Yw("timecreated", entry.bb("TimeCreated"));
            if ((count == 0 || fields.Contains("TimeModified")) && !StringUtil.wG(entry.bb("TimeModified")))
                request.Yw("timemodified", entry.bb("TimeModified"));
            AddCustomFieldsFromXml(request, entry.GetCounterText10());
            request.Ps();
        }


        /// <summary>
        /// Nothing is logged when StringUtil.wG holds for logfile. Mode 1 logs 'Update request:'
        /// followed by the text from entry.S(), and mode 0 logs 'Add request:' with the same text.
        /// Any other mode logs the StringUtil.mL(this) text followed by 'request sent'.
        /// </summary>
        protected internal void LogRequest(IDocumentModel request, VendorRequest entry)
        {
            string logFile = request.Yh("logfile");
            if (!StringUtil.wG(logFile))
            {
                string message = "";
                if (GetQbXmlMode() == 1)
                {
                    message += "Update request:\r\n" + entry.S() + "\r\n";
                }
                else if (GetQbXmlMode() == 0)
                {
                    message += "Add request:\r\n" + entry.S() + "\r\n";
                }
                else
                {
                    message += StringUtil.mL(this) + " request sent\r\n";
                }
                Logger.I(logFile).e(3, "\r\n" + message);
            }
        }


        /// <summary>
        /// Logs the GetCounterText10 text under a Response heading. WriteTimeEntryFiltered also
        /// hands this text to AddCustomFieldsFromXml.
        /// </summary>
        protected internal void LogResponse(IDocumentModel request, VendorRequest entry)
        {
            string logFile = request.Yh("logfile");
            if (!StringUtil.wG(logFile))
            {
                Logger.I(logFile).e(3, "\r\nResponse:\r\n" + entry.GetCounterText10());
            }
        }


        /// <summary>
        /// Input descriptor shared by time tracking requests; it omits duration and date, which
        /// TimeTrackingAddRequest lists on its own. billablestatus lists its choices in a value
        /// attribute, while ReadTimeEntryFields also accepts the bs-prefixed forms.
        /// </summary>
        public static string InputFieldDefinitions = "<input name='billablestatus'           desc='The billing status of this line item. If the billing status is empty (that is, if no billing status appears in QuickBooks), then no BillableStatus value will be returned.' value='Empty,Billable,NotBillable,HasBeenBilled' /><input name='customername'             desc='The Customer property indicates the Customer who has purchased goods or services from the company. Either CustomerId or CustomerName is required if BillableStatus is not bsNotBillable.' /><input name='customerId'               desc='The Customer property indicates the Customer who has purchased goods or services from the company. Either CustomerId or CustomerName is required if BillableStatus is not bsNotBillable.' /><input name='employeeid'               desc='A reference to the employee or subcontractor whose time is being tracked. The person is typically an Employee but may be a Vendor or an \"Other Name\" as well. Name/Id Reference Properties. Either EmployeeId or EmployeeName is required.' /><input name='employeename'             desc='A reference to the employee or subcontractor whose time is being tracked. The person is typically an Employee but may be a Vendor or an \"Other Name\" as well. Name/Id Reference Properties. Either EmployeeId or EmployeeName is required.' /><input name='notes'                    desc='Notes about this transaction.' /><input name='class'                    desc='A reference to the class of transaction.'/><input name='classid'                  desc='A reference to the class of transaction.'/><input name='payrollwageitemid'        desc='A payment scheme, such as \"Regular Pay\", \"Overtime Pay\", etc. This property may only be specified if (1) Employee in fact refers to an employee, and not a vendor or subcontractor, and (2) the \"Use time data to create paychecks\" option is selected for this employee (from within the QuickBooks UI.)' /><input name='payrollwageitemname'      desc='A payment scheme, such as \"Regular Pay\", \"Overtime Pay\", etc. This property may only be specified if (1) Employee in fact refers to an employee, and not a vendor or subcontractor, and (2) the \"Use time data to create paychecks\" option is selected for this employee (from within the QuickBooks UI.)' /><input name='serviceitemid'            desc='The type of work being performed. If a Customer is not specified, ServiceItem is not needed. If BillableStatus is set to bsBillable, then both ServiceItem and Customer are required.' /><input name='serviceitemname'          desc='The type of work being performed. If a Customer is not specified, ServiceItem is not needed. If BillableStatus is set to bsBillable, then both ServiceItem and Customer are required.' />";

        /// <summary>
        /// Output descriptor with the shared custom field output spec appended. Each output named
        /// here has a matching write, under the same name, in WriteTimeEntryFiltered.
        /// </summary>
        public static string OutputFieldDefinitions = "<output name='billablestatus'          desc='The billing status of this line item. If the billing status is empty (that is, if no billing status appears in QuickBooks), then no BillableStatus value will be returned.' /><output name='customername'            desc='The name of the customer who has purchased goods or services from the company.' /><output name='customerId'              desc='The ID of the customer who has purchased goods or services from the company.' /><output name='duration'                desc='The duration of time being tracked.Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\".' /><output name='employeeid'              desc='A reference to the employee or subcontractor whose time is being tracked. The person is typically an Employee but may be a Vendor or an \"Other Name\" as well. Name/Id Reference Properties.' /><output name='employeename'            desc='A reference to the employee or subcontractor whose time is being tracked. The person is typically an Employee but may be a Vendor or an \"Other Name\" as well. Name/Id Reference Properties.' /><output name='notes'                   desc='Notes about this transaction.' /><output name='class'                   desc='A reference to the class of transaction.'/><output name='classid'                 desc='A reference to the class of transaction.'/><output name='payrollwageitemid'       desc='A payment scheme, such as \"Regular Pay\", \"Overtime Pay\", etc. This property may only be specified if (1) Employee in fact refers to an employee, and not a vendor or subcontractor, and (2) the \"Use time data to create paychecks\" option is selected for this employee (from within the QuickBooks UI.)' /><output name='payrollwageitemname'     desc='A payment scheme, such as \"Regular Pay\", \"Overtime Pay\", etc. This property may only be specified if (1) Employee in fact refers to an employee, and not a vendor or subcontractor, and (2) the \"Use time data to create paychecks\" option is selected for this employee (from within the QuickBooks UI.)' /><output name='id'                      desc='An Id is an alphanumerical identifier assigned by the server whenever an object is added to QuickBooks. It is guaranteed to be unique across all objects of the same type.' /><output name='serviceitemid'           desc='The type of work being performed. If a Customer is not specified, ServiceItem is not needed. If BillableStatus is set to bsBillable, then both ServiceItem and Customer are required.' /><output name='serviceitemname'         desc='The type of work being performed. If a Customer is not specified, ServiceItem is not needed. If BillableStatus is set to bsBillable, then both ServiceItem and Customer are required.' /><output name='timecreated'             desc='The time the entry was created.' /><output name='timemodified'            desc='The time the entry was modified.' /><output name='date'                    desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02. When getting the value of a date property, the date will always be in this format.' />" + QbRequestWriter.CustomFieldOutputSpec;
    }


}
