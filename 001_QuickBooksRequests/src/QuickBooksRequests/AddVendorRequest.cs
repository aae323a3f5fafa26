/*
 * Adds a vendor. Attach checks that a name was given, fills a new JournalRequest through the base
 * class helpers and logs it. It then either runs the request and writes the results back into the
 * input, or saves the full request text to a file. GetSessionId returns the markup that describes
 * the accepted inputs and outputs. GetQbXmlMode returns 0, which LogRequest labels as an Add
 * request.
 */
namespace QuickBooksRequests
{
    using System.Runtime.CompilerServices;
    using System;

    internal class AddVendorRequest : VendorRequestBase, ISessionContext
    {
        public void Attach(IDocumentModel elemIn)
        {
            // Each call builds its own JournalRequest, so one Attach starts from a fresh request
            // object.
            JournalRequest rtVendor = new JournalRequest();
            try
            {
                dy(elemIn, rtVendor);
                bool bBool = !StringUtil.wG(elemIn.Yh("name"));
                // This throw is caught by the catch below, so the caller receives it wrapped in a
                // second QbxmlException.
                if (!bBool)
                    throw new QbxmlException("Vendor name is missing.");
                this.LoadRecordFields(elemIn, rtVendor);
                this.LogRequest(elemIn, rtVendor);
                bBool = !StringUtil.wG(elemIn.Yh("writetofile"));
                // When StringUtil.wG is true for writetofile, the steps run in this order:
                // ApplyFlags, then the custom fields, then WriteOutput, which reads the results
                // back into elemIn.
                if (!bBool)
                {
                    rtVendor.ApplyFlags();
                    this.ApplyCustomFields(elemIn, rtVendor);
                    this.WriteOutput(elemIn, rtVendor);
                }
                else
                {
                    // Otherwise ApplyFlags and the output step are skipped, and the ky() text goes
                    // to SaveRequestToFile.
                    rtVendor.Dk("FullRequest=True");
                    this.SaveRequestToFile(elemIn, rtVendor.ky());
                }
            }
            catch (Exception ex)
            {
                throw new QbxmlException(ex);
            }
        }

        public string GetSessionId()
        {
            TextBuilder qYC1 = new TextBuilder();
            qYC1.PL("<mirorel:info                   desc='Adds a Vendor in QuickBooks.'>");
            qYC1.PL(QbRequestWriter.NamespaceDeclaration);
            qYC1.PL(QbRequestWriter.ConnectionInputSpecs);
            qYC1.PL(QbRequestWriter.WriteToFileInputSpec);
            qYC1.PL("<input name=name            desc='The name of the vendor.' required=true default=''/>");
            qYC1.PL("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem,linkedtxn'/>");
            qYC1.PL(VendorRequestBase.InputDescription);
            qYC1.PL(QbRequestWriter.CustomFieldInputSpec);
            qYC1.PL(VendorRequestBase.OutputDescription);
            qYC1.PL("</mirorel:info>");
            string str = qYC1.ToString();
            return str;
        }

        protected internal override int GetQbXmlMode()
        {
            // 0 selects the "Add request:" branch in LogRequest.
            int num = 0;
            return num;
        }
    }
}
