/*
 * Adds a QuickBooks statement charge from an IDocumentModel request. Attach creates an
 * AccountRequest, configures it with ConfigureAccountSession and hands it to AddStatementCharge.
 * That method checks the customer and item references, maps the inputs through the base class and
 * logs the request. It then either applies settings, adds custom fields and writes the response
 * back, or saves the full request to a file.
 */
using System;

namespace QuickBooksRequests
{


    internal class StatementChargeAddRequest : StatementChargeRequestBase, ISessionContext
    {


        public void Attach(IDocumentModel request)
        {
            AccountRequest charge = new AccountRequest();
            try
            {
                ConfigureAccountSession(request, charge);
                AddStatementCharge(request, charge);
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }




        /// <summary>
        /// Inputs come from the base class InputFieldsXml and outputs from
        /// StatementChargeRequestBase.OutputFieldDefinitions, so field changes are made in the base
        /// class rather than here.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.PL("<mirorel:info                   desc='Adds a StatementCharge in QuickBooks.'>");
            builder.PL(QbRequestWriter.NamespaceDeclaration);
            builder.PL(QbRequestWriter.ConnectionInputSpecs);
            builder.PL(QbRequestWriter.WriteToFileInputSpec);

            builder.PL(InputFieldsXml());

            builder.PL(QbRequestWriter.CustomFieldInputSpec);
            builder.PL(StatementChargeRequestBase.OutputFieldDefinitions);
            builder.PL("</mirorel:info>");
            string info = builder.ToString();
            return info;
        }




        private void AddStatementCharge(IDocumentModel request, AccountRequest charge)
        {
            try
            {
                string customerName = request.Yh("customername");
                string customerId = request.Yh("customerid");
                // For both the customer and the item, at least one of name or id must pass
                // HasRequestValue. A QbxmlException thrown here is caught below and wrapped in
                // another one.
                if (!(HasRequestValue(customerName) || HasRequestValue(customerId)))
                {
                    throw new QbxmlException("Customer name or id is missing.");
                }
                string itemName = request.Yh("itemname");
                string itemId = request.Yh("itemid");
                if (!(HasRequestValue(itemName) || HasRequestValue(itemId)))
                {
                    throw new QbxmlException("Item name or id is missing.");
                }
                base.MapRequestFields(request, charge);
                LogRequest(request, charge);
                // Custom fields are added only after ApplySettings, and WriteAll then copies the
                // result back into the request. The else branch only saves the request text from
                // charge.a().
                if (StringUtil.wG(request.Yh("writetofile")))
                {
                    charge.ApplySettings();
                    AddCustomFields(request, charge);
                    WriteAll(request, charge);
                }
                else
                {
                    charge.kB("FullRequest=True");
                    SaveRequestToFile(request, charge.a());
                }
            }
            catch (Exception e)
            {
                throw new QbxmlException(e);
            }
        }




        /// <summary>
        /// Always 0, which makes the base LogRequest label the logged request text as an Add
        /// request.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int mode = 0;
            return mode;
        }


    }


}
