/*
 * Updates an existing customer. Attach runs UB on a new SessionProxy and then UpdateCustomer.
 * UpdateCustomer requires an id, limits the returned elements, opens the record by id and maps the
 * request fields, ship-to addresses, notes and the billing and shipping addresses onto it. It then
 * logs, calls Flush, applies custom fields and queries the customer again for output. Exceptions
 * are wrapped in QbxmlException in UpdateCustomer and once more in Attach. GetSessionId returns
 * the descriptor, which includes the optional editsequence and deleteabsentlines inputs.
 */
using System;

namespace QuickBooksRequests
{
    internal class CustomerUpdate : CustomerQbxmlConverter, ISessionContext
    {
        public void Attach(IDocumentModel b)
        {
            SessionProxy d = new SessionProxy();
            try
            {
                this.UB(b, d);
                // UB always runs before UpdateCustomer, so the proxy has been through it by the
                // time the id is checked.
                UpdateCustomer(b, d);
            }
            catch (Exception f)
            {
                throw new QbxmlException(f);
            }
        }

        public string GetSessionId()
        {
            TextBuilder b = new TextBuilder();
            b.PL("<mirorel:info                   desc='Updates a Customer in QuickBooks.'>");
            b.PL(QbRequestWriter.NamespaceDeclaration);
            b.PL(QbRequestWriter.ConnectionInputSpecs);
            b.PL("<input name=id              desc='The customer ID. The customer must exist in QuickBooks Customer list.' required=true/>");
            b.PL("<input name='includejobs'   desc='Whether or not to include jobs among the results.' values='FALSE,TRUE' />");
            b.PL("<input name=editsequence    desc='Quickbooks assigned value used for versioning. If set, the request will only be accepted if the editsequence is current, preventing the op from overwriting data entered by another user since the editsequence was last obtained. If not set, changes entered here will overwrite any conflicting data.' required=false/>");
            b.PL("<input name=name            desc='The name of the customer.' />");
            b.PL("<input name=deleteabsentlines     desc='A comma separated list of line item or other 1-n collections that individual line items should be deleted from if they are absent in the update. Valid entries include: CustomerShippingAddresses.' />");
            b.PL("<input name='outputitem'    desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,shipto,note'/>");
            b.PL(GetInputFieldsXml());
            b.PL(QbRequestWriter.CustomFieldInputSpec);
            b.PL(CustomerQbxmlConverter.OutputFieldsXml);
            b.PL("</mirorel:info>");
            string w = b.ToString();
            return w;
        }

        private void UpdateCustomer(IDocumentModel b, SessionProxy d)
        {
            try
            {
                string f = b.Yh("id");
                // j is true when wG is false for the id, so the id check throws only when wG
                // reports true.
                bool j = !StringUtil.wG(f);
                if (!j)
                {
                    throw new QbxmlException("Please enter the ID of the Customer you want to update.");
                }
                // The element list is set before Open so the opened record carries the ListID,
                // EditSequence, addresses and notes that the later steps read and rewrite.
                d.Query("IncludeRetElements=ListID,EditSequence,BillAddress,ShipAddress,AdditionalNotesRet,ShipToAddress");
                d.Open(b.Yh("id"));
                MapRequestToRecord(b, d);
                ApplyShipToAddresses(b, d);
                this.ApplyNoteAggregates(b, d);
                // ComposeAddress receives the record's current value from GetPath and its result
                // is written back with SetPath, so the billing address is built on top of what the
                // record already holds; the next line does the same for shipping through GetRoot
                // and SetRoot.
                d.SetPath(ComposeAddress(b, "billing", d.GetPath()));
                d.SetRoot(ComposeAddress(b, "shipping", d.GetRoot()));
                // Logging happens after every mapping step and before Flush.
                LogRequest(b, d);
                d.Flush();
                ApplyCustomFields(b, d);
                // QueryCustomers runs after Flush and ApplyCustomFields, so the output is produced
                // only when both complete without an exception.
                this.QueryCustomers(b, d);
            }
            catch (Exception i)
            {
                throw new QbxmlException(i);
            }
        }

        /// <summary>
        /// Returns the constant 1, as the other update handlers do.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int b = 1;
            return b;
        }
    }
}
