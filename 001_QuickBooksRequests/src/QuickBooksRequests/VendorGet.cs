namespace QuickBooksRequests {
using System;

    // Operation: GetSingle
    // Handles "getsingle" operations against the "Vendor" QuickBooks object. 
    // Standard QuickBooks payload includes 
    // search criteria. Native support is provided for the 
    // "vendor" table.
    internal class VendorGet : VendorRequestBase, ISessionContext {
        public void Attach(IDocumentModel connection) {
            JournalRequest cmd = new JournalRequest();

            try {
                // **********************************************************
                // PHASE1: OPERATION-SPECIFIC INPUT
                // **********************************************************
                // Accept Input Parameters
                dy(connection, cmd);
                // **********************************************************
                // PHASE2: QBXML DEPENDENT ACTIONS PREPARATION
                // **********************************************************
                // Construct QBXML
                LogRequest(connection, cmd);

                if (!StringUtil.wG(connection.Yh(("id")))) {
                    // To get a single Vendor, it requires unique ID assigned by QuickBooks.

                    // Construct QBXML
                    cmd.DD(connection.Yh(("id")));
                    // Process Outputs
                    WriteOutput(connection, cmd);
                }
                else {
                    if (!StringUtil.wG(connection.Yh(("name")))) {
                        // If ID is not provided, search the Vendor by name.

                        // Construct QBXML
                        cmd.Dg(connection.Yh(("name")));
                        // Process Outputs
                        WriteOutput(connection, cmd);
                    }
                    else {
                        // Raise Exception
                        throw new QbxmlException("Either id or name must be provided.");
                    }
                }
            }
            // **********************************************************
            // PHASE5: HANDLING EXCEPTIONS
            // **********************************************************
            catch (System.Exception ex) {
                if (!IsNotFoundError(ex)) {
                    throw new QbxmlException(ex);
                }
            }

        }

        public string GetSessionId() {
            TextBuilder sb = new TextBuilder();

            sb.PL("<mirorel:info             desc='Gets a single Vendor in QuickBooks by ID.'>");

            sb.PL(QbRequestWriter.NamespaceDeclaration);
            sb.PL(QbRequestWriter.ConnectionInputSpecs);

            sb.PL("<input name=id        desc='Vendor ID. Either id or name must be provided.' />");
            sb.PL("<input name=name      desc='Vendor name. Either id or name must be provided.' />");

            sb.PL(VendorRequestBase.OutputDescription);

            sb.PL("</mirorel:info>");

            string ret = sb.ToString();
            return ret;
        }

        public VendorGet() {

        }
    }
}
