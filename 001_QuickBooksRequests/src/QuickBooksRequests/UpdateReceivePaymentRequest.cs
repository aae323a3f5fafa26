/*
 * Updates a received payment. Attach checks a version value from the context against a minimum of
 * 6.0 and prepares a RecordBridge. It requires the id, reads the payment inputs, logs, and calls
 * Apply. It then reads custom fields and processes the response with a fixed success message,
 * wrapping any exception in QbxmlException. GetSessionId describes the inputs, including
 * qbxmlversion and amount, and the outputs.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Provides a method to build a QuickBooks receive payment update request
    /// </summary>
    internal class UpdateReceivePaymentRequest : ReceivePaymentBase, ISessionContext
    {

        #region Public Methods
        /// <summary>
        /// Get the command info.
        /// </summary>
        /// <returns>the command info</returns>
        public string GetSessionId()
        {
            TextBuilder infoBuffer = new TextBuilder();
            infoBuffer.append("<mirorel:info                   desc='Updates a ReceivePayment in QuickBooks. Only works with versions which support QB XML 6.0 or higher. Not supported when using QuickBooks Online Edition.'>");
            infoBuffer.append(QbRequestWriter.NamespaceDeclaration);
            // Uses the connection and log input specs joined together, and adds a qbxmlversion
            // input with a default of 6.0.
            infoBuffer.append(QbRequestWriter.ConnectionInputSpec + QbRequestWriter.LogInputSpec);
            infoBuffer.append("<input name=qbxmlversion    desc='The version of QBXML used. It is recommended that you set the QBXMLVersion property to correspond to the version of QuickBooks you are interacting with. The default value is 6.0.'  def='6.0' />");
            infoBuffer.append("<input name='id'      \t\t   desc='The ReceivePayment ID.' required='true' />");
            infoBuffer.append("<input name='amount'        desc='The amount of the payment received from the Customer. This property is required.' />");

            infoBuffer.append("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,applyto'/>");
            infoBuffer.append("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: ReceivePaymentsAppliedTo.' />");
            
            // The base input specs, custom field spec and output specs follow the payment-specific
            // inputs.
            infoBuffer.append(GetInputSpecs());
            infoBuffer.append(QbRequestWriter.CustomFieldInputSpec);
            infoBuffer.append(ReceivePaymentBase.OutputSpecs);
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
            RecordBridge request = new RecordBridge();
            try
            {
                bool isNull;

                string qbxmlVersion = context.property("");

                // The check runs before buildQueryRequestBegin, so an older version stops the
                // command before any setup. The catch wraps that failure.
                RequireMinQbXmlVersion(qbxmlVersion, 6.0);

                buildQueryRequestBegin(context, request);

                // A null or empty id throws, and the catch wraps it in another QbxmlException.
                isNull = StringUtil.isNullOrEmpty(context.property("id"));

                if (!isNull)
                {
                    request.ResetText(context.property("id"));
                }
                else
                {
                    throw new QbxmlException("Please enter the ID of the ReceivePayment you want to update.");
                }


                // Payment inputs are read after the id is set.
                ReadPaymentFields(context, request);

                // Logged before Apply, so logging still happens if Apply throws.
                LogRequest(context, request);



                request.Apply();

                // Custom fields are read only after Apply returns, then the response is processed
                // with the success text.
                ReadCustomFields(context, request);

                ProcessResponse(context, request, "Update ReceivePayment Success.");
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
