/*
 * Shared base for statement charge requests. It declares the accepted inputs, copies request
 * values into an AccountRequest, attaches custom fields, copies response values back into the
 * request, and logs both directions. A subclass calls MapRequestFields and LogRequest, then, once
 * the AccountRequest is applied, AddCustomFields and WriteAll. WriteAll and WriteFiltered both
 * lead to WriteResponsePage, which writes the output fields through WriteOutputFields, sets
 * rows@next and calls request.Ps. Logging happens only under a logfile condition, and LogRequest
 * takes its label from the subclass's GetQbXmlMode.
 */
using System;

namespace QuickBooksRequests
{


    internal class StatementChargeRequestBase : QbRequestWriter
    {


        /// <summary>
        /// Virtual, so a subclass can supply a different input list. Every name listed here is read
        /// by MapRequestFields below.
        /// </summary>
        protected internal virtual string InputFieldsXml()
        {
            string fields = "<input name=referencenumber             desc='The transaction reference number.'/><input name=customername                desc='The name of the customer on the statement charge.'/><input name=customerid                  desc='The id of the customer on the statement charge.'/><input name=date                        desc='The date of the transaction.'/><input name=itemname                    desc='The item name.'/><input name=itemid                      desc='The item identifier.'/><input name=quantity                    desc='Quantity in stock for this inventory item.'/><input name=unitofmeasure               desc='Unit of measure describing the Quantity.'/><input name=rate                        desc='The unit rate charged for this item.'/><input name=amount                      desc='Total amount for this item.'/><input name=description                 desc='A textual description for the statement charge.'/><input name=accountsreceivable          desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/><input name=accountsreceivableid        desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/><input name=class                       desc='A reference to the class of transaction.'/><input name=classid                     desc='A reference to the class of transaction.'/><input name=billeddate                  desc='Date when the customer was billed.'/><input name=duedate                     desc='Date when the payment is due.'/>";
            return fields;
        }


        /// <summary>
        /// Copies each input onto the charge when request.Yh gives a non-null value, so an empty
        /// string is still passed on while a null one leaves that setting untouched. Unit of
        /// measure has no dedicated setter and is passed to kB as a 'UnitOfMeasure=value' string.
        /// </summary>
        protected internal void MapRequestFields(IDocumentModel request, AccountRequest charge)
        {
            try
            {

                if (request.Yh("referencenumber") != null)
                {
                    charge.SetSetting36(request.Yh("referencenumber"));
                }
                if (request.Yh("customername") != null)
                {
                    charge.SetSetting16(request.Yh("customername"));
                }
                if (request.Yh("customerid") != null)
                {
                    charge.SetSetting14(request.Yh("customerid"));
                }
                if (request.Yh("date") != null)
                {
                    charge.SetSetting38(request.Yh("date"));
                }
                if (request.Yh("itemname") != null)
                {
                    charge.SetSetting24(request.Yh("itemname"));
                }
                if (request.Yh("itemid") != null)
                {
                    charge.SetSetting22(request.Yh("itemid"));
                }
                if (request.Yh("quantity") != null)
                {
                    charge.SetSetting31(request.Yh("quantity"));
                }
                if (request.Yh("customerid") != null)
                {
                    charge.SetSetting14(request.Yh("customerid"));
                }
                if (request.Yh("unitofmeasure") != null)
                {
                    charge.kB("UnitOfMeasure=" + request.Yh("unitofmeasure"));
                }
                if (request.Yh("rate") != null)
                {
                    charge.SetSetting33(request.Yh("rate"));
                }
                // The amount is padded to two decimals, using whichever of '.' or ',' appears last
                // as the separator. So '12' becomes '12.00', '12.' becomes '12.00', '12.5' becomes
                // '12.50', '12,5' becomes '12,50' and '1,234.5' becomes '1,234.50'. With two or
                // more digits after the separator, as in '12.345', the value is left unchanged.
                if (request.Yh("amount") != null)
                {
                    string amount = request.Yh("amount");
                    int separator = amount.LastIndexOf(".");
                    // A comma that comes later overrides the dot. In '1.234,5' the comma at index
                    // 5 becomes the separator; 5 equals the length of 7 minus 2, so one '0' is
                    // appended, giving '1.234,50'.
                    if (amount.LastIndexOf(",") > separator)
                    {
                        separator = amount.LastIndexOf(",");
                    }
                    if (separator == -1)
                    {
                        amount += ".00";
                    }
                    else if (separator == amount.Length - 1)
                    {
                        amount += "00";
                    }
                    else if (separator == amount.Length - 2)
                    {
                        amount += "0";
                    }
                    charge.SetSetting02(amount);
                }
                if (request.Yh("description") != null)
                {
                    charge.SetSetting18(request.Yh("description"));
                }
                if (request.Yh("accountsreceivable") != null)
                {
                    charge.SetSetting01(request.Yh("accountsreceivable"));
                }
                if (request.Yh("accountsreceivableid") != null)
                {
                    charge.SetSetting04(request.Yh("accountsreceivableid"));
                }
                if (request.Yh("class") != null)
                {
                    charge.SetSetting12(request.Yh("class"));
                }
                if (request.Yh("classid") != null)
                {
                    charge.SetSetting10(request.Yh("classid"));
                }
                if (request.Yh("billeddate") != null)
                {
                    charge.SetSetting08(request.Yh("billeddate"));
                }
                if (request.Yh("duedate") != null)
                {
                    charge.SetSetting20(request.Yh("duedate"));
                }
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }


        /// <summary>
        /// IncludeRetElements is always set to TxnID, EditSequence and DataExtRet first. When
        /// request.Yd returns more than zero, charge.kt(charge.Cl()) runs once before the loop, and
        /// runs again after it if any pair was set. Only entries for which StringUtil.wG(name) is
        /// false are set, each with the customfield_value at the same index, and a null value is
        /// stored as an empty string.
        /// </summary>
        protected internal void AddCustomFields(IDocumentModel request, AccountRequest charge)
        {
            int count = request.Yd("customfield_name");
            bool added = false;

            charge.kB("IncludeRetElements=TxnID,EditSequence,DataExtRet");
            if (count > 0)
            {
                charge.kt(charge.Cl());
            }
            for (int index = 0; index < count; index++)
            {
                string name = request.Ym("customfield_name", index);
                if (!StringUtil.wG(name))
                {
                    string value = request.Ym("customfield_value", index);
                    value = value != null ? value : "";
                    charge.SetSettingPair(name, value);
                    added = true;
                }
            }
            if (added)
            {
                charge.kt(charge.Cl());
            }
        }


        /// <summary>
        /// Passes a newly constructed FieldSet with nothing added. WriteOutputFields writes every
        /// field when fields.B() returns 0 for it.
        /// </summary>
        protected internal void WriteAll(IDocumentModel request, AccountRequest charge)
        {
            WriteFiltered(request, charge, new FieldSet<string>());
        }


        /// <summary>
        /// Same as WriteResponsePage with next set to the empty string, so rows@next is written
        /// empty.
        /// </summary>
        protected internal void WriteFiltered(IDocumentModel request, AccountRequest charge, FieldSet<string> fields)
        {
            WriteResponsePage(request, charge, "", fields);
        }


        /// <summary>
        /// Logs the response, writes the chosen fields into the request and stores next under
        /// rows@next. Only then does it call request.Ps, so every value of the row is set before Ps
        /// runs.
        /// </summary>
        protected internal void WriteResponsePage(IDocumentModel request, AccountRequest charge, string next, FieldSet<string> fields)
        {
            try
            {
                LogResponse(request, charge);
                string outputItem = request.Yh("outputitem");

                WriteOutputFields(request, charge, fields);
                request.Yw("rows@next", next);
                request.Ps();
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }


        /// <summary>
        /// Each block writes its outputs when count is 0, or when fields contains the QuickBooks
        /// element name shown. Callers therefore filter by element names such as CustomerRef, not
        /// by output names such as customerid. A reference element writes both its id and its name
        /// output. TransactionNumber, UnitOfMeasure, EditSequence, TimeCreated and TimeModified
        /// have no dedicated getter, so each is passed to kB by key and the result is written.
        /// Custom fields from the GetSetting27 text are added on every call, whatever the filter.
        /// </summary>
        protected internal void WriteOutputFields(IDocumentModel request, AccountRequest charge, FieldSet<string> fields)
        {
            int count = fields.B();
            LogResponse(request, charge);
            if (count == 0 || fields.Contains("TxnID"))
                request.Yw("id", charge.Cl());
            if (count == 0 || fields.Contains("TxnNumber"))
                request.Yw("txnnumber", charge.kB("TransactionNumber"));
            if (count == 0 || fields.Contains("RefNumber"))
                request.Yw("referencenumber", charge.GetSetting35());
            if (count == 0 || fields.Contains("CustomerRef"))
            {
                request.Yw("customerid", charge.GetSetting13());
                request.Yw("customername", charge.GetSetting15());
            }
            if (count == 0 || fields.Contains("TxnDate"))
                request.Yw("date", charge.GetSetting37());
            if (count == 0 || fields.Contains("ItemRef"))
            {
                request.Yw("itemid", charge.GetSetting21());
                request.Yw("itemname", charge.GetSetting23());
            }
            if (count == 0 || fields.Contains("Quantity"))
                request.Yw("quantity", charge.GetSetting30());
            if (count == 0 || fields.Contains("UnitOfMeasure"))
                request.Yw("unitofmeasure", charge.kB("UnitOfMeasure"));
            if (count == 0 || fields.Contains("Rate"))
                request.Yw("rate", charge.GetSetting32());
            if (count == 0 || fields.Contains("Amount"))
                request.Yw("amount", charge.GetSetting01());
            if (count == 0 || fields.Contains("BalanceRemaining"))
                request.Yw("balance", charge.GetSetting06());
            if (count == 0 || fields.Contains("Desc"))
                request.Yw("description", charge.GetSetting17());
            if (count == 0 || fields.Contains("ARAccountRef"))
            {
                request.Yw("accountsreceivableid", charge.GetSetting03());
                request.Yw("accountsreceivable", charge.GetSetting05());
            }
            if (count == 0 || fields.Contains("ClassRef"))
            {
                request.Yw("classid", charge.GetSetting09());
                request.Yw("class", charge.GetSetting11());
            }
            if (count == 0 || fields.Contains("BilledDate"))
                request.Yw("billeddate", charge.GetSetting07());
            if (count == 0 || fields.Contains("DueDate"))
                request.Yw("duedate", charge.GetSetting19());
            // Concatenating with "" turns the bool from IsSettingSet into text, so the output is
            // 'True' or 'False'.
            if (count == 0 || fields.Contains("IsPaid"))
                request.Yw("ispaid", "" + charge.IsSettingSet());
            if (count == 0 || fields.Contains("EditSequence"))
                request.Yw("editsequence", charge.kB("EditSequence"));
            if (count == 0 || fields.Contains("TimeCreated"))
                request.Yw("timecreated", charge.kB("TimeCreated"));
            if (count == 0 || fields.Contains("TimeModified"))
                request.Yw("timemodified", charge.kB("TimeModified"));
            AddCustomFieldsFromXml(request, charge.GetSetting27());
        }


        /// <summary>
        /// Nothing is logged when StringUtil.wG holds for logfile. Mode 1 logs 'Update request:'
        /// followed by the text from charge.a(), and mode 0 logs 'Add request:' with that same
        /// text. Any other mode logs only the text from StringUtil.mL(this) followed by 'request
        /// sent'.
        /// </summary>
        protected internal void LogRequest(IDocumentModel request, AccountRequest charge)
        {
            string logFile = request.Yh("logfile");
            if (!StringUtil.wG(logFile))
            {
                string message = "";
                if (GetQbXmlMode() == 1)
                {
                    message += "Update request:\r\n" + charge.a() + "\r\n";
                }
                else if (GetQbXmlMode() == 0)
                {
                    message += "Add request:\r\n" + charge.a() + "\r\n";
                }
                else
                {
                    message += StringUtil.mL(this) + " request sent\r\n";
                }
                Logger.I(logFile).e(3, "\r\n" + message);
            }
        }


        /// <summary>
        /// Under the same logfile condition as LogRequest, logs the GetSetting27 text under a
        /// Response heading. This is the same text that AddCustomFieldsFromXml reads custom fields
        /// from.
        /// </summary>
        protected internal void LogResponse(IDocumentModel request, AccountRequest charge)
        {
            string logFile = request.Yh("logfile");
            if (!StringUtil.wG(logFile))
            {
                Logger.I(logFile).e(3, "\r\nResponse:\r\n" + charge.GetSetting27());
            }
        }


        /// <summary>
        /// Output descriptor with the shared custom field output spec appended. Each output named
        /// here is written by WriteOutputFields under the same name.
        /// </summary>
        public static string OutputFieldDefinitions = "<output name=id                          desc='The unique identifier for this statement charge.'/><output name=txnnumber                   desc='The transaction number.'/><output name=referencenumber             desc='The transaction reference number.'/><output name=customername                desc='The name of the customer on the statement charge.'/><output name=customerid                  desc='The id of the customer on the statement charge.'/><output name=date                        desc='The date of the transaction.'/><output name=itemname                    desc='The item name.'/><output name=itemid                      desc='The item identifier.'/><output name=quantity                    desc='Quantity in stock for this inventory item.'/><output name=unitofmeasure               desc='Unit of measure describing the Quantity.'/><output name=rate                        desc='The unit rate charged for this item.'/><output name=amount                      desc='Total amount for this item.'/><output name=balance                     desc='The unpaid amount for this statement charge.'/><output name=description                 desc='A textual description for the statement charge.'/><output name=accountsreceivable          desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/><output name=accountsreceivableid        desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/><output name=class                       desc='A reference to the class of transaction.'/><output name=classid                     desc='A reference to the class of transaction.'/><output name=billeddate                  desc='Date when the customer was billed.'/><output name=duedate                     desc='Date when the payment is due.'/><output name=ispaid                      desc='Indicates whether this statement charge has been paid.'/><output name=timecreated                 desc='The time the statement charge was created.'/><output name=timemodified                desc='The time the statement charge was modified.'/>" + QbRequestWriter.CustomFieldOutputSpec;
    }
}
