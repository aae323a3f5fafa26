/*
 * Builds and runs a QuickBooks add-sales-order request and describes its inputs. Attach creates a
 * SettingsFacade, configures the session on it, then passes it to BuildSalesOrderRequest. That
 * method resolves the customer through a SessionProxy and fills addresses, fields and line items.
 * It then either processes the request or writes it to a file. Exceptions from both methods are
 * rethrown wrapped in QbxmlException, and GetSessionId returns the usage markup listing the
 * accepted inputs.
 */
using System;

namespace QuickBooksRequests
{
    class SalesOrderMirorelHandler : SalesOrderMapper, ISessionContext
    {
        /// <summary>
        /// Create the sales order request and hand it on.
        /// </summary>
        public void Attach(IDocumentModel procInput)
        {
            SettingsFacade requestBuilder = new SettingsFacade();
            try
            {
                // The session is configured on requestBuilder before the request is built, so the
                // build step works on an already configured builder.
                ConfigureSalesOrderSession(procInput, requestBuilder);

                BuildSalesOrderRequest(procInput, requestBuilder);
            }
            catch (Exception e)
            {
                // Every exception is wrapped, including a QbxmlException already thrown by
                // BuildSalesOrderRequest, which therefore arrives wrapped twice.
                throw new QbxmlException(e);
            }
        }

        /// <summary>
        /// Create and return the input usage for the rfi procedure.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder usageBuilder = new TextBuilder();

            // Fetched first but appended only after the outputitem input line, so the usage text
            // keeps the order shown below.
            string strOutputItemType = GetInputDescriptions();

            usageBuilder.AppendLine("<mirorel:info               desc='Adds a Sales Order in QuickBooks. Not supported when using QuickBooks Online Edition.'>");

            usageBuilder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            usageBuilder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            usageBuilder.AppendLine(QbRequestWriter.WriteToFileInputSpec);
            usageBuilder.AppendLine("<input name=customername  desc='Customer name this Sales Order is to be recorded under. Customer must exist in QuickBooks (in Customer list).' />");
            usageBuilder.AppendLine("<input name=customerid  desc='Customer id this Sales Order is to be recorded under. Customer must exist in QuickBooks (in Customer list).'/>");
            usageBuilder.AppendLine("<input name=referencenumber   desc='Reference number.'/>");
            usageBuilder.AppendLine("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");

            usageBuilder.AppendLine(strOutputItemType);
            usageBuilder.AppendLine(QbRequestWriter.CustomFieldInputSpec);

            usageBuilder.AppendLine(OutputDescriptions);

            usageBuilder.AppendLine("</mirorel:info>");

            return usageBuilder.ToString();
        }
        private void BuildSalesOrderRequest(IDocumentModel procInput, SettingsFacade requestBuilder)
        {
            SessionProxy addressBuilder = new SessionProxy();
            try
            {
                ConfigureListSession(procInput, addressBuilder);

                string strCustomerName = procInput.GetInput("customername");
                string strCustomerId = procInput.GetInput("customerid");

                // At least one customer identifier is required; if both are empty the request
                // stops here before anything is set on the builder.
                if (StringUtil.IsEmpty(strCustomerName) && StringUtil.IsEmpty(strCustomerId))
                {
                    throw new QbxmlException("Customer name or id is missing.");
                }

                // When both name and id are given, the name wins and the id is ignored.
                if (!StringUtil.IsEmpty(strCustomerName))
                {
                    addressBuilder.Execute(strCustomerName);
                    requestBuilder.SetAuthor(strCustomerName);
                }
                else
                {
                    addressBuilder.Open(strCustomerId);
                    requestBuilder.SetOwner(strCustomerId);
                }

                // These calls must follow the customer lookup above, because the billing address
                // uses addressBuilder.GetPath() and the shipping address uses
                // addressBuilder.GetRoot() from that proxy.
                requestBuilder.SetTitle(ComposeAddress(procInput, "billing", addressBuilder.GetPath()));
                requestBuilder.SetCaption(ComposeAddress(procInput, "shipping", addressBuilder.GetRoot()));

                ApplyRequestFields(procInput, requestBuilder);

                ApplyLineItemChanges(procInput, requestBuilder);

                // Logging runs before the branch, so the request is logged whether it is processed
                // or written to a file.
                LogRequest(procInput, requestBuilder);

                // if they want to write the request to file get it and do that then return
                // otherwise do the odbc request and hand over the response set
                if (StringUtil.IsEmpty(procInput.GetInput("writetofile")))
                {
                    // Custom fields are added only after SaveAll and only on this processing path,
                    // not when writing to file.
                    requestBuilder.SaveAll();

                    AddCustomFields(procInput, requestBuilder);

                    ProcessSalesOrders(procInput, requestBuilder);
                }
                else
                {
                    // The builder is transformed with "FullRequest=True" before GetMatchMode
                    // supplies the text that is saved.
                    requestBuilder.Transform("FullRequest=True");

                    SaveRequestToFile(procInput, requestBuilder.GetMatchMode());
                }

            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }

        protected internal override Int32 GetQbXmlMode()
        {
            // Always returns 0 for this handler.
            Int32 iRetVal = 0;

            return iRetVal;
        }
    }
}
