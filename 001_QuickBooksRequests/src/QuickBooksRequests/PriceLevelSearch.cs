/*
 * Builds a price-level lookup request and writes the results. Attach configures the
 * DepositRequest, logs it and keys it by id through SetTag or by name through SetKey, with id
 * taking precedence when both are given. It then hands the request to WriteResponse. Errors are
 * rethrown as QbxmlException unless IsNotFoundError accepts them, in which case the call ends
 * quietly with no output. GetSessionId returns the descriptor text for this operation's inputs and
 * outputs.
 */
namespace QuickBooksRequests {
using System;

    internal class PriceLevelSearch : PriceLevelRequestBase, ISessionContext {

        public void Attach(IDocumentModel connection) {
            DepositRequest cmd = new DepositRequest();
            try {
                // **********************************************************
                // PHASE1: OPERATION-SPECIFIC INPUT
                // **********************************************************
                ConfigureDepositListSession(connection, cmd);
                // **********************************************************
                // PHASE2: QBXML DEPENDENT ACTIONS PREPARATION
                // **********************************************************
                // To get a price level based on its unique ID assigned by QuickBooks.
                // Construct QBXML
                this.LogRequest(connection, cmd);
                // Only when StringUtil.wG returns false for the id is the name ignored; the name
                // branch runs only in the other case.
                if (!StringUtil.wG(connection.Yh(("id")))) {
                    cmd.SetTag(connection.Yh(("id")));
                }
                else {
                    if (!StringUtil.wG(connection.Yh(("name")))) {
                        // To search price levels with a given name
                        // Construct QBXML
                        cmd.SetKey(connection.Yh(("name")));
                    }
                    else {
                        // Raise Exception
                        throw new QbxmlException("You must specify either 'id' or 'name'.");
                    }
                }
                // This is reached only after SetTag or SetKey has been applied, because the
                // missing-input case throws first.
                this.WriteResponse(connection, cmd, "");
            }
            // **********************************************************
            // PHASE5: HANDLING EXCEPTIONS
            // **********************************************************
            catch (System.Exception ex) {
                // The "neither id nor name" exception is also caught here and is rethrown wrapped,
                // unless IsNotFoundError accepts it.
                if (!IsNotFoundError(ex)) {
                    throw new QbxmlException(ex);
                }
            }
        }

        /// <summary>
        /// Neither id nor name is marked required, since either one satisfies Attach.
        /// </summary>
        public string GetSessionId() {
            TextBuilder sb = new TextBuilder();

            sb.PL("<mirorel:info                   desc='Searches Price Levels in QuickBooks by name.'>");

            sb.PL(QbRequestWriter.NamespaceDeclaration);
            sb.PL(QbRequestWriter.ConnectionInputSpecs);

            // The id and name inputs match the two keys Attach checks, in the same precedence
            // order.
            sb.PL("<input name=id      \t\tdesc='The price level ID. Either id or name must be provided.' />");
            sb.PL("<input name=name    \t\tdesc='The price level name. Either id or name must be provided.' />");

            sb.PL(PriceLevelRequestBase.OutputSpec);

            sb.PL("</mirorel:info>");

            string ret = sb.ToString();
            return ret;
        }
        public PriceLevelSearch() {

        }
    }
}
