/*
 * Adds a QuickBooks time tracking entry from an IDocumentModel request. Attach creates a
 * VendorRequest, configures it with ConfigureVendorSession and passes it to AddTimeEntry. That
 * method copies the inputs through ReadTimeEntryFields and logs the request. It then either
 * applies the counters, adds custom fields and writes the result back, or saves the full request
 * text to a file, and GetSessionId returns the mirorel:info descriptor.
 */
using System;

namespace QuickBooksRequests
{


    internal class TimeTrackingAddRequest : TimeTrackingRequestBase, ISessionContext
    {


        public void Attach(IDocumentModel request)
        {
            VendorRequest entry = new VendorRequest();
            try
            {
                ConfigureVendorSession(request, entry);
                AddTimeEntry(request, entry);
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }




        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.PL("<mirorel:info                   desc='Adds a TimeTracking record to QuickBooks.'>");
            builder.PL(QbRequestWriter.NamespaceDeclaration);
            builder.PL(QbRequestWriter.ConnectionInputSpecs);
            builder.PL(QbRequestWriter.WriteToFileInputSpec);

            // Duration is marked required in this descriptor. Date is listed here because
            // InputFieldDefinitions lacks it, though ReadTimeEntryFields reads both values.
            builder.PL("<input name='duration'             desc='The duration of time being tracked. Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\".' required='true' />");
            builder.PL("<input name='date'                 desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02. When getting the value of a date property, the date will always be in this format.' />");

            builder.PL(TimeTrackingRequestBase.InputFieldDefinitions);


            builder.PL(QbRequestWriter.CustomFieldInputSpec);
            builder.PL(TimeTrackingRequestBase.OutputFieldDefinitions);
            builder.PL("</mirorel:info>");
            string info = builder.ToString();
            return info;
        }




        private void AddTimeEntry(IDocumentModel request, VendorRequest entry)
        {
            try
            {
                ReadTimeEntryFields(request, entry);
                LogRequest(request, entry);
                // ApplyCounters runs before AddCustomFields and WriteTimeEntry. The else branch
                // sets FullRequest=True and saves the text from entry.S() without applying the
                // entry.
                if (StringUtil.wG(request.Yh("writetofile")))
                {
                    entry.ApplyCounters();
                    AddCustomFields(request, entry);
                    WriteTimeEntry(request, entry);
                }
                else
                {
                    entry.bb("FullRequest=True");
                    SaveRequestToFile(request, entry.S());
                }
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }




        /// <summary>
        /// Always 0, so the base LogRequest labels the logged text as an Add request.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int mode = 0;
            return mode;
        }


    }


}
