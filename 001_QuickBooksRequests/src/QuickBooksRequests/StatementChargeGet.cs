/*
 * Fetches a single statement charge by id. Attach configures the AccountRequest, logs it, applies
 * the id through kt and then calls WriteAll. A missing id throws, and any exception
 * IsNotFoundError accepts is swallowed, so no output is written. Other exceptions are rethrown
 * wrapped in QbxmlException. GetSessionId returns the descriptor, marking id as required.
 */
namespace QuickBooksRequests {
using System;

    // Operation: GetSingle
    // Handles "getsingle" operations against the "StatementCharge" QuickBooks object. Standard QuickBooks payload includes
    // the unique ID of the statement charge.
    internal class StatementChargeGet : StatementChargeRequestBase, ISessionContext {
        public void Attach(IDocumentModel connection) {
            AccountRequest cmd = new AccountRequest();
            try {
                // **********************************************************
                // PHASE1: OPERATION-SPECIFIC INPUT
                // **********************************************************
                ConfigureAccountSession(connection, cmd);
                // Logging happens before the id check, so a request is logged even when the
                // missing-id exception follows.
                LogRequest(connection, cmd);
                // **********************************************************
                // PHASE2: QBXML DEPENDENT ACTIONS PREPARATION
                // **********************************************************
                // Construct QBXML
                if (!StringUtil.wG(connection.Yh(("id")))) {
                    // kt receives the id only when StringUtil.wG returns false for it.
                    cmd.kt(connection.Yh(("id")));
                }
                else {
                    // This throw happens inside the try block, so the catch below rethrows it
                    // wrapped unless IsNotFoundError accepts it.
                    throw new QbxmlException("Id must be provided.");
                }
                // WriteAll is reached only after kt has been applied, since the else branch always
                // throws.
                WriteAll(connection, cmd);
            }
            // **********************************************************
            // PHASE5: HANDLING EXCEPTIONS
            // **********************************************************
            catch (System.Exception ex) {
                // Exceptions that IsNotFoundError accepts end Attach with no output and no error.
                if (!IsNotFoundError(ex)) {
                    throw new QbxmlException(ex);
                }
            }
        }

        public string GetSessionId() {
            TextBuilder sb = new TextBuilder();

            sb.PL("<mirorel:info                  desc='Gets a single StatementCharge in QuickBooks.'>");
            sb.PL(QbRequestWriter.NamespaceDeclaration);
            sb.PL(QbRequestWriter.ConnectionInputSpecs);
            // The required flag matches Attach, which rejects a request without an id.
            sb.PL("<input name='id'      \t\t  desc='The StatementCharge ID.' required='true' />");
            sb.PL(StatementChargeRequestBase.OutputFieldDefinitions);
            sb.PL("</mirorel:info>");

            string ret = sb.ToString();
            return ret;
        }

        public StatementChargeGet() {

        }
    }
}
