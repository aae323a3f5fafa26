/*
 * Updates a statement charge. Attach prepares an AccountRequest from the context and calls update.
 * update requires the id, sets it, maps the request fields, logs, calls ResetSettings, adds custom
 * fields and writes the output. Both methods wrap exceptions in QbxmlException, so a failure
 * inside update, including the missing-id error, is wrapped twice. GetSessionId lists inputs such
 * as editsequence and name along with the output definitions.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Updates a statement charge.
    /// </summary>
    internal class UpdateStatementChargeRequest : StatementChargeRequestBase, ISessionContext
    {
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            // Descriptor order: namespace, connection inputs, id, editsequence, name, the base
            // input fields, custom fields, then the output field definitions.
            infoBuffer.append("<mirorel:info                   desc='Updates a StatementCharge in QuickBooks.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id              desc='The StatementCharge ID. The StatementCharge must exist in QuickBooks StatementCharge list.' required=true/>");
            infoBuffer.append("<input name=editsequence    desc='Quickbooks assigned value used for versioning. If set, the request will only be accepted if the editsequence is current, preventing the op from overwriting data entered by another user since the editsequence was last obtained. If not set, changes entered here will overwrite any conflicting data.' required=false/>");
            infoBuffer.append("<input name=name            desc='The name of the StatementCharge.' />");
            infoBuffer.append(InputFieldsXml());
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(StatementChargeRequestBase.OutputFieldDefinitions);
            infoBuffer.append("</mirorel:info>");
            string info = infoBuffer.ToString();
            return info;
        }

        public void Attach(IDocumentModel context)
        {
            AccountRequest request = new AccountRequest();
            try
            {
                // Setup from the context runs before update, and so before the id check.
                buildQueryRequestBegin(context, request);

                update(context, request);
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }

        private void update(IDocumentModel context, AccountRequest request)
        {
            try
            {
                string id = context.property("id");

                // A null or empty id throws before any field is set.
                bool isNull = StringUtil.isNullOrEmpty(id);

                if (isNull)
                {
                    throw new QbxmlException("Please enter the ID of the StatementCharge you want to update.");
                }

                // The id property is read again from the context instead of reusing the local id
                // checked above.
                request.SetSetting39(context.property("id"));

                // Request fields are mapped after the id is set.
                MapRequestFields(context, request);

                // Logged before ResetSettings, so logging still happens if ResetSettings throws.
                base.LogRequest(context, request);

                request.ResetSettings();

                // Custom fields and WriteAll run only after ResetSettings returns.
                AddCustomFields(context, request);

                WriteAll(context, request);

            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }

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
