/*
 * Fetches one time-tracking record by id. Attach configures the VendorRequest and, only when an id
 * is present, logs the request, applies the id through bJ and calls WriteTimeEntry. Without an id
 * it throws.
 */
namespace QuickBooksRequests {
using System;

    internal class TimeTrackingGet : TimeTrackingRequestBase, ISessionContext {

        public void Attach(IDocumentModel connection) {
            VendorRequest cmd = new VendorRequest();

            try {
                ConfigureVendorSession(connection, cmd);

                // Logging and bJ run only when StringUtil.wG returns false for the id, so nothing
                // is logged without one.
                if (!StringUtil.wG(connection.Yh(("id")))) {
                    this.LogRequest(connection, cmd);
                    cmd.bJ(connection.Yh(("id")));
                    WriteTimeEntry(connection, cmd);
                }
                else {
                    // The throw is caught below and rethrown wrapped in QbxmlException.
                    throw new QbxmlException("Either id must be provided.");
                }
            }
            catch (System.Exception ex) {
                // Exceptions that IsNotFoundError accepts end Attach with no output and no error.
                if (!IsNotFoundError(ex)) {
                    throw new QbxmlException(ex);
                }
            }
        }

        public string GetSessionId() {
            TextBuilder sb = new TextBuilder();

            sb.PL("<mirorel:info              desc='Gets a single TimeTracking record in QuickBooks.'>");
            sb.PL(QbRequestWriter.NamespaceDeclaration);
            sb.PL(QbRequestWriter.ConnectionInputSpecs);
            sb.PL("<input name=id      \t\tdesc='The TimeTracking ID.' required='true' />");
            sb.PL(TimeTrackingRequestBase.OutputFieldDefinitions);
            sb.PL("</mirorel:info>");

            string ret = sb.ToString();
            return ret;
        }

        public TimeTrackingGet() {

        }
    }
}
