/*
 * Builds an estimate add request from the command's inputs and then either sends it or saves its
 * full text to a file. Attach runs ConfigureEstimateAddSession and then AddEstimate on one
 * ItemRecordWrapper, and GetSessionId returns the command spec that lists the accepted inputs and
 * outputs. AddEstimate needs a customer name or id and prefers the name when both are given. It
 * always sets a billing address and sets a shipping address only for some formats. It then adds
 * the header, line items and log entry before the final send-or-save step.
 */
using System;


namespace QuickBooksRequests
{
    class EstimateAddRequest : EstimateQbxmlHandler, ISessionContext
    {
        #region ISessionContext Members

        /// <summary>
        /// Add an estimate
        /// </summary>
        public void Attach(IDocumentModel cmdProps)
        {
            // One wrapper is created before the try so that ConfigureEstimateAddSession and
            // AddEstimate fill the same instance, in that order.
            ItemRecordWrapper request = new ItemRecordWrapper();

            try
            {
                // Parse the input
                ConfigureEstimateAddSession(cmdProps, request);

                // Make the request to the API
                AddEstimate(cmdProps, request);
            }
            catch (System.Exception e)
            {
                // Every exception is wrapped in a new QbxmlException, including the QbxmlException
                // that AddEstimate throws for a missing customer.
                throw new QbxmlException(e);
            }
        }

        /// <summary>
        /// Commandspec for Add Estimate
        /// </summary>
        public string GetSessionId()
        {
            // The spec is assembled in a fixed order: the opening info tag, the shared namespace,
            // connection and write-to-file inputs, the estimate inputs, the base and custom field
            // inputs, the outputs, and then the closing tag.
            TextBuilder specBuilder = new TextBuilder();
            specBuilder.PL("<mirorel:info                 desc='Adds an Estimate in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            specBuilder.PL(QbRequestWriter.NamespaceDeclaration);
            specBuilder.PL(QbRequestWriter.ConnectionInputSpecs);
            specBuilder.PL(QbRequestWriter.WriteToFileInputSpec);
            specBuilder.PL("<input name=customername  desc='Customer name this Estimate is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            specBuilder.PL("<input name=customerid    desc='Customer id this Estimate is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            specBuilder.PL("<input name=referencenumber     desc='Reference number.'/>");
            specBuilder.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
            specBuilder.PL(base.GetInputSpec());
            specBuilder.PL(QbRequestWriter.CustomFieldInputSpec);
            specBuilder.PL(EstimateQbxmlHandler.OutputSpec);
            specBuilder.PL("</mirorel:info>");

            string ret = specBuilder.ToString();

            return ret;
        }

        #endregion

        /// <summary>
        /// Issues an add request to quickbooks with the given request data.
        /// </summary>
        private void AddEstimate(IDocumentModel cmdProps, ItemRecordWrapper request)
        {
            SessionProxy buildEstimate = new SessionProxy();

            // Build the estimate
            UB(cmdProps, buildEstimate);

            // Set the customer (name or id) in the request
            string customerName = cmdProps.Yh("customername");
            string customerId = cmdProps.Yh("customerid");

            // The method throws only when StringUtil.wG is true for both the name and the id. When
            // wG is false for the name, the name path is taken even if an id is also given.
            bool error = (StringUtil.wG(customerName) && StringUtil.wG(customerId));

            if (error)
            {
                throw new QbxmlException("Customer name or id is missing.");
            }

            error = StringUtil.wG(customerName);
            if (!error)
            {
                buildEstimate.Execute(customerName);

                request.ImportAcctSync(customerName);
            }
            else
            {
                buildEstimate.Open(customerId);

                request.SetCustomerListId(customerId);
            }

            request.FindFieldIndex(ComposeAddress(cmdProps, "billing", buildEstimate.GetPath()));

            // The shipping address is added only when the format is none of the six listed strings
            // and StringUtil.B(format, 8.0) is 7.0 or more. For example, the format "UK3.0" makes
            // error false, so no ShippingAddress is set.
            error = !(buildEstimate.GetFormat().Equals("CA2.0") || buildEstimate.GetFormat().Equals("CA3.0")
                || buildEstimate.GetFormat().Equals("UK2.0") || buildEstimate.GetFormat().Equals("UK3.0")
                || buildEstimate.GetFormat().Equals("OZ2.0") || buildEstimate.GetFormat().Equals("AU3.0") || (StringUtil.B(buildEstimate.GetFormat(), 8.0) < 7.0));

            if (error)
            {
                request.Qf("ShippingAddress=" + ComposeAddress(cmdProps, "shipping", buildEstimate.GetRoot()));
            }

            // Other common fields
            BuildRequestHeader(cmdProps, request);
            ApplyLineItems(cmdProps, request);
            WriteRequestLog(cmdProps, request);

            // Should we write the request to a file ?
            error = !(StringUtil.wG(cmdProps.Yh("writetofile")));

            // When StringUtil.wG is true for writetofile, AddRequest runs and custom fields and
            // the response follow it. Otherwise AddRequest is not called: FullRequest=True is set
            // and the text from yG is saved.
            if (!error)
            {
                request.AddRequest();
                ApplyCustomFields(cmdProps, request);
                WriteEstimateResponse(cmdProps, request);
            }
            else
            {
                request.Qf("FullRequest=True");

                SaveRequestToFile(cmdProps, request.yG());
            }
        }

        protected internal override int GetQbXmlMode()
        {
            // Always reports mode 0.
            int ret = 0;

            return ret;
        }
    }
}
