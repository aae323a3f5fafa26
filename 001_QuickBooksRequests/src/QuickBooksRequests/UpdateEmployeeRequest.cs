/*
 * Updates an employee record. Attach creates a ProfileProxy and prepares it from the context. It
 * requires the id, copies the employee inputs through the inherited EmployeeQbxmlHandler helpers,
 * logs the request and calls Commit, then applies custom fields and processes the response.
 * GetSessionId returns the XML descriptor of the command's inputs and outputs, and GetQbXmlMode
 * fixes the mode at 1.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Provides a method to build a QuickBooks employee update request
    /// </summary>
    internal class UpdateEmployeeRequest : EmployeeQbxmlHandler, ISessionContext
    {

        /// <summary>
        /// Builds a QuickBooks update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            ProfileProxy request = new ProfileProxy();
            try
            {
                // The request is prepared from the context before the id is assigned, so this
                // setup runs even when the id turns out to be missing.
                buildQueryRequestBegin(context, request);

                bool isNull;

                // A null or empty id stops the update here. The QbxmlException thrown for it is
                // caught below and wrapped in a second QbxmlException.
                isNull = StringUtil.isNullOrEmpty(context.property("id"));
                if (!isNull)
                {
                    request.Assign(context.property("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the Employee you want to update.");
                }

                ApplyEmployeeFields(context, request);

                // Logging comes before Commit, so it still runs when Commit throws.
                LogRequest(context, request);

                request.Commit();

                // Custom fields and the response are handled only after Commit returns, so a
                // failing Commit skips both.
                ApplyCustomFields(context, request);

                ProcessResponse(context, request);
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }


        /// <summary>
        /// Get the command info.
        /// </summary>
        /// <returns>the command info</returns>
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            // Descriptor order: namespace, connection inputs, id and outputitem, the handler's own
            // input spec, custom field spec, then the output spec.
            infoBuffer.append("<mirorel:info            desc='Updates a Employee in QuickBooks.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            infoBuffer.append(QbRequestWriter.ConnectionInputSpecs);
            infoBuffer.append("<input name=id       desc='The Employee ID. The employee must exist in QuickBooks Employee list.' required=true/>");
            infoBuffer.append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,earnings'/>");
            infoBuffer.append(BuildInputSpec());
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(EmployeeQbxmlHandler.OutputSpec);
            infoBuffer.append("</mirorel:info>");
            string info = infoBuffer.ToString();
            return info;
        }

        /// <summary>
        /// Fixed mode value 1, the same value every update request here returns.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int soType = 1;
            return soType;
        }

    }
}
