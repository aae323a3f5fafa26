/*
 * Updates a price level. Attach first checks a version value from the context against a minimum of
 * 4.0. It then prepares a DepositRequest and requires the id. It reads the header inputs and then
 * the per-item lines, logs, calls ResetNodes and writes the response. Any exception is wrapped in
 * QbxmlException. No custom-field step is called, and GetSessionId lists no custom field input.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Provides a method to build a QuickBooks price level update request
    /// </summary>
    internal class UpdatePriceLevelRequest : PriceLevelRequestBase, ISessionContext
    {
        #region Public Methods

        /// <summary>
        /// Builds a QuickBooks update request
        /// </summary>
        /// <param name="context">The context</param>
        public void Attach(IDocumentModel context)
        {
            DepositRequest request = new DepositRequest();
            try
            {
                string qbxmlVersion = context.property("");

                // The version check comes before buildQueryRequestBegin, so a failing check stops
                // the command before any request setup. The catch wraps that failure too.
                RequireMinQbXmlVersion(qbxmlVersion, 4.0);

                buildQueryRequestBegin(context, request);

                // A null or empty id throws before any fields are read.
                bool isNull = StringUtil.isNullOrEmpty(context.property("id"));

                if (!isNull)
                {
                    request.SetTag(context.property("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the Price Level you want to update.");
                }


                // Header inputs are read before the per-item lines.
                ReadInputFields(context, request);


                ApplyPerItemLines(context, request);


                // Logged before ResetNodes, so logging still happens if ResetNodes throws.
                LogRequest(context, request);


                request.ResetNodes();


                // WriteResponse is called after ResetNodes with the string 6.0 as its third
                // argument.
                WriteResponse(context, request, "6.0");
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }

        /// <summary>
        /// Gets the command info
        /// </summary>
        /// <returns>the command info</returns>
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            infoBuffer.append("<mirorel:info                  desc='Updates a Price Level in QuickBooks. Only works with versions which support QB XML 6.0 or higher. Not supported when using QuickBooks Online Edition.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            // Uses the connection and log input specs joined together, instead of
            // ConnectionInputSpecs. It adds a qbxmlversion input with a default of 6.0.
            infoBuffer.append(QbRequestWriter.ConnectionInputSpec + QbRequestWriter.LogInputSpec);
            infoBuffer.append("<input name=qbxmlversion   desc='The version of QBXML used.  It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 6.0.'  def='6.0' />");
            infoBuffer.append("<input name=id      \t\t    desc='The price level ID.' required='true' />");
            infoBuffer.append(PriceLevelRequestBase.InputSpec);
            infoBuffer.append(PriceLevelRequestBase.OutputSpec);
            infoBuffer.append("</mirorel:info>");
            string info = infoBuffer.ToString();
            return info;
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
