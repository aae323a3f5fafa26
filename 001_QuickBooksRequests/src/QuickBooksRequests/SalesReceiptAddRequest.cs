/*
 * Adds a QuickBooks sales receipt from the values of an IDocumentModel request, and describes the
 * inputs and outputs that request may carry. Attach creates a ProfileFacade and lets
 * ConfigureSalesReceiptSession prepare it. AddSalesReceipt then resolves the customer through a
 * SessionProxy, fills in the addresses, transaction fields and line items, and logs the request.
 * It then either commits and processes the receipt or saves the full request text to a file.
 * GetSessionId returns the mirorel:info descriptor, and failures are rethrown wrapped in
 * QbxmlException.
 */
using System;

namespace QuickBooksRequests
{


    internal class SalesReceiptAddRequest : SalesReceiptWriter, ISessionContext
    {


        /// <summary>
        /// Configuration runs before AddSalesReceipt because both act on the same receipt object.
        /// An exception from either is wrapped once more here, including a QbxmlException already
        /// raised inside AddSalesReceipt.
        /// </summary>
        public void Attach(IDocumentModel request)
        {
            ProfileFacade receipt = new ProfileFacade();
            try
            {
                ConfigureSalesReceiptSession(request, receipt);
                AddSalesReceipt(request, receipt);
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }




        /// <summary>
        /// Builds the descriptor in a fixed order: the header, then the shared connection and
        /// write-to-file specs, then the customer and reference inputs. After those come the
        /// outputitem choice (defaulting to transaction), the fields from BuildInputFields, the
        /// custom field spec, the output schema and the closing tag.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.PL("<mirorel:info                   desc='Adds a Sales Receipt in QuickBooks.'>");
            builder.PL(QbRequestWriter.NamespaceDeclaration);
            builder.PL(QbRequestWriter.ConnectionInputSpecs);
            builder.PL(QbRequestWriter.WriteToFileInputSpec);

            builder.PL("<input name=customername    desc='Customer name the Sales Receipt is to be recorded under. Customer must exist in QuickBooks (in Customer list)'/>");
            builder.PL("<input name=customerid      desc='Customer id the Sales Receipt is to be recorded under. Customer must exist in QuickBooks (in Customer list)'/>");
            builder.PL("<input name=referencenumber       desc='Reference number.'/>");

            builder.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem'/>");

            builder.PL(BuildInputFields());

            builder.PL(QbRequestWriter.CustomFieldInputSpec);
            builder.PL(SalesReceiptWriter.OutputSchema);

            builder.PL("</mirorel:info>");
            string info = builder.ToString();
            return info;
        }




        private void AddSalesReceipt(IDocumentModel request, ProfileFacade receipt)
        {
            SessionProxy customer = new SessionProxy();


            try
            {
                UB(request, customer);

                string customerName = request.Yh("customername");
                string customerId = request.Yh("customerid");
                // The customer name takes precedence, and customerid is used only when
                // StringUtil.wG is true for the name. When wG holds for both values, no customer
                // is set on the receipt at all.
                if (!StringUtil.wG(customerName))
                {
                    customer.Execute(customerName);
                    receipt.SetLanguage(customerName);
                }
                else
                {
                    if (!StringUtil.wG(customerId))
                    {
                        customer.Open(customerId);
                        receipt.SetDescription(customerId);
                    }
                }

                // Both addresses are composed after the customer step, from values read off the
                // same SessionProxy: GetPath for billing and GetRoot for shipping.
                receipt.SetName(ComposeAddress(request, "billing", customer.GetPath()));
                receipt.SetManifest(ComposeAddress(request, "shipping", customer.GetRoot()));

                ReadTransactionFields(request, receipt);
                ReadLineItemUpdates(request, receipt);


                LogRequest(request, receipt);
                // When StringUtil.wG holds for writetofile, the receipt is committed, custom
                // fields are added and Process writes the result. Otherwise FullRequest=True is
                // set and the archived request text is saved instead of being processed.
                if (StringUtil.wG(request.Yh("writetofile")))
                {
                    receipt.Commit();
                    AddCustomFields(request, receipt);
                    Process(request, receipt);
                }
                else
                {
                    receipt.FormatValue("FullRequest=True");
                    SaveRequestToFile(request, receipt.GetArchive());
                }
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }




        /// <summary>
        /// Returns 0 on every call; this is the mode value this add request reports to its base
        /// class.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int mode = 0;
            return mode;
        }


    }


}
