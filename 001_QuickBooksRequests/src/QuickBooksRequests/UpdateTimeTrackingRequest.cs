/*
 * Updates a time tracking entry. Attach prepares a VendorRequest from the context, requires the
 * id, and reads the time entry inputs. It logs, calls ResetCounters, adds custom fields and writes
 * the entry, wrapping any exception in QbxmlException. GetSessionId describes the inputs,
 * including duration in hours:minutes form and transactiondate as YYYY-MM-DD, and the outputs.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Provides a method to build a QuickBooks time tracking update request
    /// </summary>
    internal class UpdateTimeTrackingRequest : TimeTrackingRequestBase, ISessionContext
    {
        #region Public Methods

        /// <summary>
        /// Gets the command info
        /// </summary>
        /// <returns>the command info</returns>
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            // Descriptor order: namespace, connection inputs, id, duration, transactiondate, the
            // base input definitions, custom fields, then the output definitions.
            infoBuffer.append("<mirorel:info                      desc='Updates a TimeTracking in QuickBooks.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id                 desc='The TimeTracking ID. The TimeTracking must exist in QuickBooks TimeTracking list.' required=true/>");
            infoBuffer.append("<input name='duration'         desc='The duration of time being tracked.Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\".' />");
            infoBuffer.append("<input name='transactiondate'  desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02. When getting the value of a date property, the date will always be in this format.' />");
            infoBuffer.append(TimeTrackingRequestBase.InputFieldDefinitions);
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(TimeTrackingRequestBase.OutputFieldDefinitions);
            infoBuffer.append("</mirorel:info>");
            string info = infoBuffer.ToString();
            return info;
        }


        /// <summary>
        /// Builds a QuickBooks update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            VendorRequest request = new VendorRequest();
            try
            {
                // Setup from the context happens before the id check.
                buildQueryRequestBegin(context, request);

                bool isNull;

                // A null or empty id throws, and the catch below wraps it in a second
                // QbxmlException.
                isNull = StringUtil.isNullOrEmpty(context.property("id"));
                if (!isNull)
                {
                    request.SetCounterText14(context.property("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the TimeTracking you want to update.");
                }

                // Time entry inputs are read after the id is set.
                ReadTimeEntryFields(context, request);

                // Logged before ResetCounters, so logging still happens if that call throws.
                LogRequest(context, request);

                request.ResetCounters();

                // Custom fields and the output are processed only after ResetCounters returns.
                AddCustomFields(context, request);

                WriteTimeEntry(context, request);
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }

        #endregion Public Methods

        /// <summary>
        /// Fixed mode value 1, as in the other update requests.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int soType = 1;
            return soType;
        }
    }
}
