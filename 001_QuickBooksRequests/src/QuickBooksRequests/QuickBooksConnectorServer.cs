/*
 * Runs a TCP server that accepts HTTP/1.0 POST requests carrying QuickBooks XML. It checks their
 * Basic credentials, passes them to one shared QuickBooks connection and writes the result back as
 * an HTTP response. Each client gets a RequestRecord when it connects. OnDataSent moves that
 * record through a small state machine: waiting for the POST line, reading headers, then reading
 * the body. Once the body reaches its Content-Length, ProcessXmlRequest runs the integrity,
 * address and read-only checks before ExecuteRequest selects the interaction to run. All clients
 * share one ListRequest, whose session is reset whenever a request needs another connection string
 * or QBPOS setup, and an optional background thread watches idle persistent sessions. Accounts and
 * options come from public setters and the ReadSetting key dispatcher, and progress goes to the
 * owner through the event sink when the owner provides one.
 */
namespace QuickBooksRequests {
    /// <summary>
    /// The class owns one ListRequest for the QuickBooks side and one RequestRecord per client for
    /// the HTTP side; the two meet in ProcessXmlRequest and ExecuteRequest.
    /// </summary>
    internal sealed class QuickBooksConnectorServer : ManagedTcpServer, IServerCallbacks, IWarningSink, IBlobWriter {
        /// <summary>
        /// Connection string installed by the latest ExecuteRequest call that found no open
        /// session. While a session is open, a request with a different string forces a disconnect
        /// first. Reset clears it to empty.
        /// </summary>
        private string activeConnectionString;

        /// <summary>
        /// Releases the logon token that LogonUser returns in Authorize, so a successful check does
        /// not keep the handle open.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool CloseHandle(nint handle);
        /// <summary>
        /// Win32 credential check for accounts with auth mode 1. Authorize passes logon type 2
        /// (interactive) or 3 (network), depending on useInteractiveLogon, and provider 0, the
        /// default.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "LogonUser", SetLastError = true)]
        public static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out nint token);

        /// <summary>
        /// Set only when the owner implements IProtocolEventSink. While it stays null, every Raise
        /// method and the Connected/Disconnected notifications do nothing.
        /// </summary>
        private IProtocolEventSink eventSink = null;
        /// <summary>
        /// Configured login accounts in insertion order. A position in this list is the account
        /// index passed to events and stored in RequestRecord.RowIndex. Reset replaces it with an
        /// empty list, dropping all accounts and their ReadOnly flags.
        /// </summary>
        private ConnectionList accounts = new ConnectionList();
        /// <summary>
        /// Connection string for requests accepted without a matching account, and for opening a
        /// session through the ConnectedToQB setting.
        /// </summary>
        private string defaultConnectionString = "";
        /// <summary>
        /// Sent to the connection as an AuthFlags config line on each ExecuteRequest call, so a
        /// change made through ReadSetting takes effect on the next request.
        /// </summary>
        private int authFlags = 0;
        /// <summary>
        /// The single QuickBooks connection shared by all clients. Its RequestProcessor's session
        /// ticket decides whether a session counts as open (see GetBindExclusively).
        /// </summary>
        private ListRequest connection = null;
        private bool useInteractiveLogon = false;
        /// <summary>
        /// Comma-separated list of addresses, host names or '*' patterns that IsClientAllowed
        /// checks for account logins; an empty value allows any address.
        /// </summary>
        private string allowedClients = "";
        /// <summary>
        /// Password for the special admin user name checked in Authorize; while it is empty, that
        /// login path is disabled.
        /// </summary>
        private string adminAuth = "";
        /// <summary>
        /// When true, LogLastRequest writes a summary line for each finished request and new
        /// connections get a start timestamp. IsListening reads it and Stop writes it.
        /// </summary>
        private bool logLastRequest = false;
        /// <summary>
        /// One RequestRecord per connected client, found by connection id. OnConnectionClosed adds
        /// it and OnConnectionDropped removes it.
        /// </summary>
        private ConnectionList requestRecords = new ConnectionList();

        /// <summary>
        /// The event sink is captured before Reset runs, so the status message raised by Reset's
        /// Shutdown already reaches the owner.
        /// </summary>
        public QuickBooksConnectorServer(object owner, object context) : base(owner, context) {
            if (owner is IProtocolEventSink) {
                eventSink = (IProtocolEventSink)owner;
            }
            // The connection must exist before Reset, because Reset queries its session and
            // reconfigures it.
            connection = new ListRequest(this, context);
            this.Reset();
        }
        
        /// <summary>
        /// Returns the accounts field, which AddConnectionAccount fills and Reset replaces.
        /// </summary>
        public ConnectionList GetLingerTime() {
            return accounts;
        }

        /// <summary>
        /// True while a QuickBooks session is held, judged by a non-empty session ticket. Most
        /// reconnect and disconnect decisions in this class depend on it.
        /// </summary>
        public bool GetBindExclusively() {
            return connection.RequestProcessor.GetSessionTicket().Length > 0;
        }

        /// <summary>
        /// Returns the base class's linger-time value, which SetTimeout writes.
        /// </summary>
        public int GetClientCount() {
            return base.GetLingerTime();
        }

        /// <summary>
        /// True only in server mode 1, which SetPersistentConnection(true) selects; Reset and
        /// SetPersistentConnection(false) select mode 3.
        /// </summary>
        public bool IsReady() {
            return (GetServerMode() == 1 ? true : false);
        }

        public string GetAllowedClients() {
            return allowedClients;
        }

        /// <summary>
        /// Returns adminAuth, the password Authorize compares for the admin user name.
        /// </summary>
        public string GetConnections() {
            return adminAuth;
        }

        /// <summary>
        /// Reports the logLastRequest flag, not socket state; LogLastRequest and OnConnectionClosed
        /// consult it.
        /// </summary>
        public bool IsListening() {
            return logLastRequest;
        }

        /// <summary>
        /// Only sets the logLastRequest flag; it neither stops the listener nor closes connections.
        /// </summary>
        public void Stop(bool value) {
            logLastRequest = value;
        }

        public void SetAllowedClients(string value) {
            allowedClients = value;
        }

        public void SetAdminAuth(string value) {
            adminAuth = value;
        }

        /// <summary>
        /// Zero is refused with SDK error 105. Any other value, negatives included, goes to the
        /// base linger time unchanged.
        /// </summary>
        public void SetTimeout(int timeout) {
            if (0 == timeout) {
                throw new SdkException(105, "Invalid timeout. All connections must be synchronous.");
            }
            base.SetLingerTime(timeout);
        }

        /// <summary>
        /// True selects server mode 1, after which IsReady reports true. False first stops
        /// accepting new clients and then selects mode 3, the same state Reset leaves.
        /// </summary>
        public void SetPersistentConnection(bool persistent) {
            if (persistent) {
                SetServerMode(1);
            } else {
                SetAcceptingConnections(false);
                SetServerMode(3);
            }
        }

        /// <summary>
        /// Returns the server to its defaults: listener shut down, any QuickBooks session dropped,
        /// not accepting, mode 3, local port 2080, a 30 second timeout, auth flags 0, empty
        /// connection strings and no accounts. Per-client records in requestRecords are left in
        /// place.
        /// </summary>
        public void Reset() {
            this.Shutdown();
            if (this.GetBindExclusively()) {
                connection.Disconnect();
            }
            SetAcceptingConnections(false);
            SetServerMode(3);
            SetLocalPort(2080);
            connection.ResetState();
            // In this class every ResetState is followed by this config line, so the ParseResponse
            // setting survives each reset.
            connection.Config("ParseResponse=False");
            activeConnectionString = "";
            defaultConnectionString = "";
            authFlags = 0;
            // Goes through SetTimeout, so the zero check applies; 30 passes it.
            SetTimeout(30);
            // empty ReadOnly connection list
            accounts = new ConnectionList();
        }

        /// <summary>
        /// Raises a status message, then deactivates the listener. The finally block drops any
        /// QuickBooks session even when Deactivate throws, and that exception still propagates.
        /// </summary>
        public void Shutdown() {
            RaiseStatus("", "Shutting down server.");

            try {
                this.Deactivate();
            }
            finally {
                if (this.GetBindExclusively()) {
                    connection.Disconnect();
                }
            }
        }
        /// <summary>
        /// The idle-monitor thread is started only when a persistent idle timeout is configured,
        /// and before control passes to the base listen loop.
        /// </summary>
        protected internal override void ListenLoop() {
            if (connection.RequestProcessor.GetPersistentIdleTimeout() != 0) {
                var flushThread = new System.Threading.Thread(this.MonitorIdleConnection);
                flushThread.Start();
            }

            base.ListenLoop();
        }
        /// <summary>
        /// Background loop for persistent sessions. It spins until the listener reports listening.
        /// Then, every 100 ms and while holding SyncRoot, it asks the request processor to check
        /// for idleness and pulses waiters. Rechecking isListening inside the lock catches a stop
        /// that happened while the thread waited for the lock; in that case an open session is
        /// closed before the thread ends.
        /// </summary>
        private void MonitorIdleConnection() {
            while (!this.isListening) {
            }
            while (this.isListening) {
                lock (((IConnectorConfig)this).SyncRoot) {
                    if (!this.isListening) {
                        if (this.GetBindExclusively()) {
                            connection.RequestProcessor.CloseSession();
                            ThreadUtil.Pulse(((IConnectorConfig)this).SyncRoot);
                        }
                        return;
                    }
                    else {
                        connection.RequestProcessor.CheckIdle();
                        ThreadUtil.Pulse(((IConnectorConfig)this).SyncRoot);
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
        }
        /// <summary>
        /// Raises a status line of the form "[MM/dd/yyyy HH:mm:ss - remote host] message". The host
        /// is added only for a real connection id. "-1" and "" mark server-wide messages, and an
        /// empty id is reported as "-1".
        /// </summary>
        private void LogStatus(string connectionId, string message) {
            string timestamp = DateTimeUtil.Format(System.DateTime.Now, "MM/dd/yyyy HH:mm:ss");
            string line = "[" + timestamp;

            if (!connectionId.Equals("-1") && connectionId.Length > 0) {
                line += (" - " + this.GetRemoteHost(connectionId));
            }

            line += "] " + message;

            RaiseStatus( (connectionId.Length > 0 ? connectionId : "-1" ), line );
        }
        /// <summary>
        /// Writes one summary line for each finished or refused request, but only while
        /// LogLastRequest is on. Elapsed time runs from the record's Timestamp, which
        /// OnConnectionClosed sets only if the flag was already on when the client connected.
        /// </summary>
        private void LogLastRequest(string connectionId, string outcome, System.DateTime startTime) {
            if (!this.IsListening()) {
                return;
            }

            string timestamp = DateTimeUtil.Format(System.DateTime.Now, "HH:mm:ss");
            string line = "Last request ";

            if (!connectionId.Equals("-1") && connectionId.Length > 0) {
                line += ("from " + this.GetRemoteHost(connectionId) + " ");
            }
            line += ("processed at " + timestamp + " " + outcome);

            System.TimeSpan elapsed = ( System.DateTime.Now - startTime );
            // Milliseconds become seconds with two decimals: a request started 1234 ms ago prints
            // "1.23 seconds".
            double seconds = elapsed.TotalMilliseconds / 1000;

            line += (" in " + seconds.ToString("0.00") + " seconds.");

            RaiseStatus(connectionId, line);
        }
        /// <summary>
        /// Runs one QuickBooks interaction on the shared connection and returns its text result.
        /// First it makes the connection match the request. It resets when the QBPOS mode differs,
        /// when an open QBPOS session has another practice flag or version, or when an open session
        /// uses another connection string. With no session left, it installs the new string. In the
        /// request and authorize cases, failures are logged and rethrown so the caller can answer
        /// with an error status.
        /// </summary>
        private string ExecuteRequest(string requestXml, string connectionString, int interactionType, bool qbpos, bool qbposPractice, string qbposVersion, int delayAfterOpen, string userName) {
            string result = "";
            // -1 is treated as interaction 0, the plain request case. Codes that match no case
            // below return an empty result.
            if (interactionType == -1) {
                interactionType = 0;
            }

            // Compared against the connection's current QBPOS mode, so switching between
            // QuickBooks and QBPOS starts from a reset connection even when no session is open.
            if (qbpos != connection.IsQbpos()) {
                connection.Disconnect();
                connection.ResetState();
                connection.Config("ParseResponse=False");
            }

            if (this.GetBindExclusively() && qbpos) {
                if (qbposPractice != connection.RequestProcessor.IsQbposPractice() || !qbposVersion.Equals(connection.RequestProcessor.GetQbposVersion())) {
                    connection.Disconnect();
                    connection.ResetState();
                    connection.Config("ParseResponse=False");
                }
            }

            // A different connection string means a different target. For example, a session
            // opened for one account's company file is closed before a request carrying another
            // account's file runs.
            if (this.GetBindExclusively()) {
                if (!activeConnectionString.Equals(connectionString)) {
                    connection.Disconnect();
                    connection.ResetState();
                    connection.Config("ParseResponse=False");
                }
            }

            // Reached with no session, either because none was open or because a check above
            // dropped it. This is the only place activeConnectionString changes.
            if (!this.GetBindExclusively()) {
                connection.SetConnectionString(connectionString);
                connection.Config("ParseResponse=False");
                activeConnectionString = connectionString;
            }

            // AuthFlags, QBPOS mode and the open delay are pushed on each call, so values from
            // this request's headers replace those a previous request set.
            connection.Config("AuthFlags=" + authFlags);

            connection.SetQbposMode(qbpos);
            connection.RequestProcessor.SetDelayAfterOpen(delayAfterOpen);
            if (qbpos) {
                connection.RequestProcessor.SetQbposPractice(qbposPractice);
                connection.RequestProcessor.SetQbposVersion(qbposVersion);
            }

            switch (interactionType) {
                case 103:
                    result = connection.GetDllVersion();
                    break;
                case 104:
                    result = connection.GetSupportedVersionList();
                    break;
                case 1:
                    result = connection.OpenCompanyFile();
                    break;
                // Case 0 hands the body XML to the connection. On failure the session is dropped,
                // so the next request reconnects, and the exception is rethrown for the 517
                // response.
                case 0:
                    try {
                        result = connection.LoadCertificateFile(requestXml);
                    }
                    catch (System.Exception ex) {
                        connection.Disconnect();
                        this.LogStatus("-1", "QuickBooks Error: " + ex.Message);
                        this.LogStatus("", "Closed persistent connection to QuickBooks.");
                        throw ex;
                    }
                    break;
                // Opens a session only if none is held; a second open request does nothing and
                // returns an empty result.
                case 101:
                    if (!this.GetBindExclusively()) {
                        connection.PrepareConnection();
                        this.LogStatus("", "Opened persistent connection to QuickBooks.");
                    }
                    break;
                case 102:
                    // With a persistent idle timeout the close request is ignored and the session
                    // stays open for the idle monitor; without one, any open session is closed.
                    if (connection.RequestProcessor.GetPersistentIdleTimeout() > 0) {
                        this.LogStatus("", "Persistent connection enabled, ignoring close connection request.");
                    } else {
                        if (this.GetBindExclusively()) {
                            connection.Disconnect();
                        }
                        this.LogStatus("", "Closed persistent connection to QuickBooks.");
                    }
                    break;
                // Tests access by opening and at once closing the session; userName appears only
                // in the log lines. A failure disconnects, logs and rethrows.
                case 105:
                    try {
                        this.LogStatus("", string.Format("Authorizing connection to QuickBooks (User {0}).", userName));
                        connection.PrepareConnection();
                        connection.Disconnect();
                        this.LogStatus("", string.Format("Authorization to QuickBooks succeeded (User {0}).", userName));
                    }
                    catch (System.Exception authError) {
                        connection.Disconnect();
                        this.LogStatus("-1", "Authorization to QuickBooks failed: " + authError.Message);
                        throw authError;
                    }
                    break;

            }
            return result;
        }
        /// <summary>
        /// Handles one complete request body for a connection. The integrity check runs first.
        /// Account logins then get the address and read-only checks, and logins without an account
        /// get the localhost check. Then the application name is added and the interaction runs.
        /// Each refusal sends a bodiless HTTP error, logs it and closes the connection; success
        /// sends 200 with the result and raises the Response event.
        /// </summary>
        private void ProcessXmlRequest(string connectionId) {
            string requestXml = "";
            string response = "";
            string result = "";
            RequestRecord record = null;
            try {
                // A connection id with no record makes the lookup throw; that is logged and
                // nothing is sent.
                record = (RequestRecord)this.requestRecords.GetAt(this.requestRecords.IndexOf((object)connectionId));
            }
            catch (System.Exception) {
                this.LogStatus(connectionId, "No data at specified ConnectionId. (ProcessXMLRequest)");
                return;
            }
            requestXml = record.Note;
            try {
                // Checks the body against the X-AcctSyncMIC header value. Only a
                // QuickBooksException becomes a 400 response; other exceptions propagate out of
                // this method.
                Checksum.Verify(requestXml, record.Category);
            }
            catch (QuickBooksException) {
                response = "HTTP/1.0 400 Bad Request\r\n";
                response += "Connection: close\r\n";
                response += "\r\n\r\n"; // HTTP doesn't require a response body
                this.SendToConnection((object)connectionId, TextCodec.GetBytes(response));
                this.LogStatus(connectionId, "Integrity check failed, request was refused.");
                LogLastRequest(connectionId, "refused: integrity check failed", record.Timestamp);
                SetConnected(connectionId, false);
                return;
            }
            string connectionString = this.defaultConnectionString;
            // Set by Authorize: a matching account's index, or -1 when the login was accepted
            // without an account (admin user, or an Authorization handler that set accepted).
            int accountIndex = record.RowIndex;
            string userName = "";
            if (accountIndex != -1) {
                LoginInfo account = (LoginInfo)accounts.GetAt(accountIndex);
                // Account logins are matched against the AllowedClients list using the remote host
                // the base class recorded for this connection.
                if (!this.IsClientAllowed(this.GetAllowedClients(), ((ClientInfo)base.GetConnections()[(object)connectionId]).GetRemoteHost())) {
                    response = "HTTP/1.0 403 Forbidden\r\n";
                    response += "Connection: close\r\n";
                    response += "\r\n\r\n"; // HTTP doesn't require a response body
                    this.SendToConnection((object)connectionId, TextCodec.GetBytes(response));
                    this.LogStatus(connectionId, "Request refused: The IP address is not allowed.");
                    LogLastRequest(connectionId, "refused: The IP address is not allowed", record.Timestamp);
                    SetConnected(connectionId, false);
                    return;
                }
                // IsTrusted holds the account's ReadOnly setting; such accounts may send only
                // requests whose messages are all queries.
                if (account.IsTrusted() && !IsReadOnlyRequest(connectionId, requestXml)) {
                    response = "HTTP/1.0 403 Forbidden\r\n";
                    response += "Connection: close\r\n";
                    response += "\r\n\r\n"; // HTTP doesn't require a response body
                    this.SendToConnection((object)connectionId, TextCodec.GetBytes(response));
                    this.LogStatus(connectionId, "Request refused: The user account is read-only and the current request would modify QuickBooks data.");
                    LogLastRequest(connectionId, "refused: The user account is read-only and the current request would modify QuickBooks data", record.Timestamp);
                    SetConnected(connectionId, false);
                    return;
                }

                // The account's company file becomes the whole connection string, replacing
                // DefaultConnectionString.
                connectionString = account.GetCompanyFile();
                userName = account.GetUserName();
            }
            else {
                // Without an account, only this machine may connect: the list "localhost" makes
                // IsClientAllowed match the addresses that localhost resolves to.
                if (!this.IsClientAllowed("localhost", ((ClientInfo)base.GetConnections()[(object)connectionId]).GetRemoteHost())) {
                    response = "HTTP/1.0 403 Forbidden\r\n";
                    response += "Connection: close\r\n";
                    response += "\r\n\r\n"; // HTTP doesn't require a response body
                    this.SendToConnection((object)connectionId, TextCodec.GetBytes(response));
                    this.LogStatus(connectionId, "Request refused: The IP address is not allowed.");
                    LogLastRequest(connectionId, "refused: The IP address is not allowed", record.Timestamp);
                    SetConnected(connectionId, false);
                    return;
                }
                // The user name is decoded again from the Authorization header only so
                // ExecuteRequest can log it; the password part is ignored here.
                string credentials = record.Label.Trim();
                if (credentials.StartsWith("Basic ")) {
                    credentials = credentials.Substring(6).Trim();
                }
                credentials = TextCodec.GetString(TextCodec.DecodeBase64(TextCodec.GetBytes(credentials))).Trim();
                string headerUser = HttpHeaders.GetName(credentials);
                userName = headerUser;
            }
            // Adds ApplicationName from the X-AcctSyncApplicationName header only when the string
            // lacks one, checked case-insensitively. Quotes are stripped from the name, and a
            // space is added only after existing text: an empty string with name Sync"Tool gives
            // ApplicationName="SyncTool".
            if (connectionString.ToLower().IndexOf("applicationname=") == -1 && record.Description.Length > 0) {
                if (connectionString.Length > 0) {
                    connectionString += " ";
                }
                connectionString += "ApplicationName=\"" + record.Description.Replace("\"", "") + "\"";
            }
            try {
                // Header values stored on the record supply the interaction type, QBPOS flags,
                // QBPOS version and open delay.
                result = ExecuteRequest(requestXml, connectionString, record.LineId, record.IsActive, record.IsLocked, record.Version, record.Revision, userName);
            }
            catch (System.Exception ex) {
                // Any failure is returned with status 517, and both the reason phrase and the body
                // carry the error text.
                string errorText = "Error: " + ex.Message;
                this.LogStatus(connectionId, errorText);
                response = "HTTP/1.0 517 Server " + errorText + "\r\n";
                response += "X-AcctSyncConnectorVersion: 2.0\r\n";
                response += "\r\n" + errorText + "\r\n";
                this.SendToConnection((object)connectionId, TextCodec.GetBytes(response));
                LogLastRequest(connectionId, "failed: " + ex.Message, record.Timestamp);
                SetConnected(connectionId, false);
                return;
            }

            response = "HTTP/1.0 200 OK\r\n";
            response += "Content-Type: text/plain\r\n";
            response += "X-AcctSyncConnectorVersion: 2.0\r\n";

            // The length counts the CRLF that follows the result: a result "abc" gives
            // Content-Length 5.
            response += "Content-Length: " + (result.Length + 2) + "\r\n";

            response += "\r\n" + result + "\r\n";
            try {
                this.SendToConnection((object)connectionId, TextCodec.GetBytes(response));
            } catch (SdkException sendError) {
                this.LogStatus(connectionId, "Send Error: " + sendError.Message);
                LogLastRequest(connectionId, "failed: " + sendError.Message, record.Timestamp);
                SetConnected(connectionId, false);
            }
            // Each connection carries a single request; after the response and events, the
            // connection is closed.
            RaiseResponse(connectionId, accountIndex, result);
            LogLastRequest(connectionId, "completed", record.Timestamp);
            SetConnected(connectionId, false);
        }
        /// <summary>
        /// Opens or closes the base-class connection for this id; this class passes only false, to
        /// close after answering.
        /// </summary>
        private void SetConnected(string connectionId, bool connected) {
            GetConnection((object)connectionId).SetConnected(connected);
        }
        /// <summary>
        /// Sets the terminator the base class uses to split incoming data: CRLF for the request
        /// line and headers, and none (length 0) once the body starts.
        /// </summary>
        private void SetEol(string connectionId, string eol, int length) {
            GetConnection((object)connectionId).SetEol(TextCodec.GetBytes(eol), 0, length);
        }
        private string GetRemoteHost(string connectionId) {
            string host = GetConnection((object)connectionId).GetRemoteHost();
            return host;
        }
        /// <summary>
        /// Receives each piece of incoming data for a client and advances its RequestRecord. Kind 4
        /// waits for the POST line, kind 2 reads one header per call and kind 3 collects the body.
        /// Kind 0 marks a refused request, and further data for it matches no case and is ignored.
        /// </summary>
        protected internal override void OnDataSent(string connectionId, byte[] data, bool blocking) {
            HttpRequestParser parser = new HttpRequestParser();
            parser.Load(data);
            RequestRecord record = null;
            try {
                record = (RequestRecord)this.requestRecords.GetAt(this.requestRecords.IndexOf((object)connectionId));
            }
            catch (System.Exception) {
                this.LogStatus(connectionId, "No data at specified ConnectionId (DataIn).");
                return;
            }
            switch (record.Kind) {
                case 4: // Initial state, expecting a POST header
                    // Only a POST to the root path is accepted; any other first line gets a 404
                    // and the connection is closed.
                    if (parser.IndexOf("POST / HTTP") != -1) {
                        record.Kind = 2; // Expecting HTTP headers

                    }
                    else {
                        this.LogStatus(connectionId, "Invalid request refused: " + parser.GetText());
                        this.SendToConnection((object)connectionId, TextCodec.GetBytes("HTTP/1.0 404 Not Found\r\nConnection: close\r\n\r\n\r\n"));
                        LogLastRequest(connectionId, "refused, invalid request", record.Timestamp);
                        SetConnected(connectionId, false);
                        if (record != null) {
                            record.Kind = 0; // Waiting
                        }
                    }
                    break;
                case 2: // Processing HTTP headers
                    // Each call carries one header line. Its name and value are raised as a Header
                    // event before any field is stored.
                    string headerName = HttpHeaders.GetName(parser.GetText());
                    string headerValue = HttpHeaders.GetValue(parser.GetText());
                    this.RaiseHeader(connectionId, headerName, headerValue);
                    // Header names must match exactly, case included, to be stored.
                    if (headerName.Equals("Content-Length")) {
                        // The Content-Length value becomes the body length target in Status.
                        record.Status = DataHelper.ParseInt(headerValue.Trim());
                    }
                    else if (headerName.Equals("Authorization")) {
                        // The raw Authorization value is kept for Authorize and ProcessXmlRequest
                        // to decode.
                        record.Label = headerValue.Trim();
                    }
                    else if (headerName.Equals("X-QBXMLVersion")) {
                        record.Name = headerValue.Trim();
                    }
                    else if (headerName.Equals("X-AcctSyncVersion")) {
                        record.Title = headerValue.Trim();
                    }
                    else if (headerName.Equals("X-AcctSyncInteractionType")) {
                        record.LineId = DataHelper.ParseInt(headerValue.Trim());
                    }
                    else if (headerName.Equals("X-AcctSyncApplicationName")) {
                        record.Description = headerValue.Trim();
                    }
                    else if (headerName.Equals("X-AcctSyncCompanyFile")) {
                        record.Owner = headerValue.Trim();
                    } else if (headerName.Equals("X-AcctSyncConnectionMode")) {
                        record.ParentId = DataHelper.ParseInt(headerValue.Trim());
                    }
                    else if (headerName.Equals("X-AcctSyncMIC")) {
                        record.Category = headerValue.Trim();
                    } else if (headerName.Equals("X-AcctSyncAuthFlags")) {
                        record.Tag = headerValue.Trim();
                    }
                    else if (headerName.Equals("X-QBPOS")) {
                        record.IsActive = headerValue.ToLower().Equals("true");
                    }
                    else if (headerName.Equals("X-QBPOSPractice")) {
                        record.IsLocked = headerValue.ToLower().Equals("true");
                    }
                    else if (headerName.Equals("X-QBPOSVersion")) {
                        record.Version = headerValue.Trim();
                    }
                    else if (headerName.Equals("X-DelayAfterOpen")) {
                        record.Revision = DataHelper.ParseInt(headerValue.Trim());
                    }
                    else if (parser.GetLength() == 0) {
                        if (record.Status == 0) {
                            record.Kind = 4; // All HTTP POST requests hould always have a Content-Length header

                        }
                        else {
                            record.Kind = 3; // Processing request body data
                            this.SetEol(connectionId, "", 0);
                            record.Note = "";
                        }
                    }
                    break;
                case 3: // Processing request body data
                    // Credentials are checked on every body piece, not once; a rejection sends 401
                    // and closes the connection.
                    if (this.Authorize(connectionId, record)) {
                        record.Note += parser.GetText();
                        this.RaiseRequest(connectionId, record.RowIndex, parser.GetText());
                        // The request runs once the collected text reaches the Content-Length. For
                        // example, with Content-Length 300, pieces of 200 and 100 characters
                        // trigger it on the second piece. The comparison counts characters of the
                        // decoded text.
                        if (record.Note.Length >= record.Status) {
                            this.ProcessXmlRequest(connectionId);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Linear, case-insensitive search for the first account with this user name, returning -1
        /// when none matches. With duplicate names the earliest account wins.
        /// </summary>
        private int FindAccountIndex(string userName) {
            int found = -1;
            int index = 0;
            while (index < accounts.GetCount()) {
                LoginInfo account = (LoginInfo)accounts.GetAt(index);
                if (TextCodec.EqualsIgnoreCase(account.GetUserName(), userName)) {
                    found = index;
                    break;
                }
                index++;
            }
            return found;
        }
        /// <summary>
        /// Decodes Basic credentials and accepts them in one of three ways. A matching account with
        /// auth mode 1 is checked through a Windows logon. Any other matching account is checked by
        /// password compare. With no matching account, the special admin name is accepted when
        /// AdminAuth is set. The Authorization event can then overturn the verdict. On rejection it
        /// answers 401 and closes; on success it stores the account index in record.RowIndex.
        /// </summary>
        private bool Authorize(string connectionId, RequestRecord record) {
            // Cleared first so a rejected call leaves no account index from an earlier call.
            record.RowIndex = -1;

            string credentials = record.Label.Trim();
            if (credentials.StartsWith("Basic ")) {
                credentials = credentials.Substring(6).Trim();
            }
            // After the Basic prefix is removed, the value is Base64-decoded and split into user
            // and password with the header name/value helpers; missing parts become empty strings
            // below.
            credentials = TextCodec.GetString(TextCodec.DecodeBase64(TextCodec.GetBytes(credentials))).Trim();
            string userName = HttpHeaders.GetName(credentials);
            string password = HttpHeaders.GetValue(credentials);
            if (userName == null) {
                userName = "";
            }
            if (password == null) {
                password = "";
            }
            // A one-element array lets an Authorization event handler change the verdict in place.
            bool[] accepted = new bool[] { false };
            int accountIndex = -1;
            try {
                accountIndex = this.FindAccountIndex(userName);
                if (accountIndex != -1) {
                    LoginInfo account = (LoginInfo)accounts.GetAt(accountIndex);
                    if (account.GetAuthMode() == 1) {
                        string domain = "";
                        string user = userName;
                        int separator = user.IndexOf("\\");
                        if (separator > -1) {
                            domain = user.Substring(0, separator);
                            user = user.Substring(separator + 1);
                        }
                        System.IntPtr token = System.IntPtr.Zero;
                        if (LogonUser(user, domain, password, (this.useInteractiveLogon ? 2 : 3), 0, out token)) {
                            accepted[0] = true;
                            CloseHandle(token);
                        }
                        else {
                            // A failed logon reports the last system error as a status message
                            // through OnWarning.
                            this.OnWarning(ErrorMessages.GetLastErrorMessage());
                            accepted[0] = false;
                        }
                    }
                    else {
                        // The stored password is accepted in two forms. Plain text is compared
                        // directly. Otherwise the supplied password's UTF-8 bytes are digested
                        // with algorithm 2, encoded with format 8, and the resulting string is
                        // compared to the stored value.
                        if (password.Equals(account.GetPassword())) {
                            accepted[0] = true;
                        }
                        else {
                            AuthMessageBuilder digest = new AuthMessageBuilder((object)null, new object());
                            digest.SetAlgorithm(2);
                            digest.SetEncodeOutput(true);
                            digest.SetInput(TextCodec.EncodeUtf8(password));
                            digest.Compute();
                            QbMessage encoded = new QbMessage((object)null, new object());
                            encoded.SetInput(digest.GetResult());
                            encoded.Format = 8;
                            encoded.Encode();
                            if (TextCodec.ToDigestString(encoded.GetOutput()).Equals(account.GetPassword())) {
                                accepted[0] = true;
                            }
                        }
                    }
                }
                else if (userName.Equals("\\rclocaladmin\\") && this.GetConnections().Length > 0 && password.Equals(this.GetConnections())) {
                    accepted[0] = true;
                }
            }
            catch (System.Exception) {
                accepted[0] = false;
            }
            this.RaiseAuthorization(connectionId, accountIndex, userName, password, accepted);
            if (!accepted[0]) {
                // The WWW-Authenticate header asks the client to resend Basic credentials.
                string response = "HTTP/1.0 401 Authorization Required\r\n";
                response += "WWW-Authenticate: Basic realm=\"IBizQB Remote Connector\"\r\n";

                response += "Connection: close\r\n";
                response += "\r\n\r\n"; // HTTP doesn't require a response body
                this.SendToConnection((object)connectionId, TextCodec.GetBytes(response));
                this.LogStatus(connectionId, "Connection refused: " + userName);
                LogLastRequest(connectionId, "refused: authorization required", record.Timestamp);
                SetConnected(connectionId, false);
                return false;
            }
            else {
                record.RowIndex = accountIndex;
                return true;
            }
        }
        /// <summary>
        /// Decides whether a request only reads data. It parses the XML and finds the message
        /// container under the root element: QBPOSXMLMsgsRq when the connection is in QBPOS mode,
        /// QBXMLMsgsRq otherwise. It requires at least one child, and every child name must end in
        /// QueryRq. CustomerQueryRq alone passes; CustomerQueryRq plus InvoiceAddRq fails. A
        /// missing container, no children or a parse error count as not read-only, so the caller
        /// refuses.
        /// </summary>
        private bool IsReadOnlyRequest(string connectionId, string requestXml) {
            try {
                XmlTextCodec parser = new XmlTextCodec();
                parser.SetBuildDom(true);
                parser.Parse(requestXml);
                string path = "/" + connection.GetRootElementName() + "/" + (connection.IsQbpos() ? "QBPOSXMLMsgsRq" : "QBXMLMsgsRq");
                if (parser.HasXPath(path)) {
                    parser.SetXPath(path);
                    int childCount = parser.GetChildCount();
                    if (childCount > 0) {
                        ConnectionList children = parser.GetChildren();
                        for (int index = 0; index < childCount; index++) {
                            XmlNode child = (XmlNode)children.Get(index);
                            string childName = child.GetName();
                            if (!childName.EndsWith("QueryRq")) {
                                return false;
                            }
                        }
                        return true;
                    }
                    else {
                        this.LogStatus(connectionId, "Error when checking if request is read-only: invalid request.");
                        return false;
                    }
                }
                else {
                    this.LogStatus(connectionId, "Error when checking if request is read-only: invalid request.");
                    return false;
                }
            }
            catch (System.Exception ex) {
                this.LogStatus(connectionId, "Error when checking if request is read-only: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns whether the address may connect. An empty list allows anyone. Otherwise the
        /// addresses that "localhost" resolves to are allowed before any entry is checked. After
        /// that, each comma-separated entry is tried as an exact address, a '*' pattern, or a host
        /// name resolved through DNS.
        /// </summary>
        private bool IsClientAllowed(string allowed, string address) {
            if (string.IsNullOrEmpty(allowed)) {
                return true;
            }
            string[] entries = allowed.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            System.Net.IPAddress[] localAddresses = System.Net.Dns.GetHostAddresses("localhost");
            for (int index = 0; index < localAddresses.Length; index++) {
                if (localAddresses[index].ToString().Equals(address)) {
                    return true;
                }
            }
            for (int index = 0; index < entries.Length; index++) {
                string entry = entries[index].Trim();
                if (entry.Equals(address)) {
                    return true;
                }
                if (entry.Contains("*")) {
                    string candidate = address;
                    string pattern = entry;
                    while (candidate.Length > 0 && pattern.Length > 0) {
                        if (pattern == "*") {
                            return true;
                        }
                        if (pattern[0] == '*') {
                            while (pattern.Length > 0 && pattern[0] == '*') {
                                pattern = pattern.Substring(1);
                            }
                            // Trailing stars match everything left.
                            if (pattern.Length == 0) {
                                return true;
                            }
                            int starIndex = pattern.IndexOf("*");
                            string literal = starIndex < 0 ? pattern : pattern.Substring(0, starIndex);
                            int matchIndex = candidate.IndexOf(literal);
                            if (matchIndex < 0) {
                                break;
                            }
                            candidate = candidate.Substring(matchIndex);
                        }
                        else {
                            int starIndex = pattern.IndexOf("*");
                            // No star left in the pattern, so the remaining address must equal it
                            // exactly.
                            if (starIndex < 0) {
                                if (pattern.Equals(candidate)) {
                                    return true;
                                }
                                break;
                            }
                            else if (candidate.Length >= starIndex && candidate.Substring(0, starIndex).Equals(pattern.Substring(0, starIndex))) {
                                candidate = candidate.Substring(starIndex);
                                pattern = pattern.Substring(starIndex);
                            }
                            else {
                                break;
                            }
                        }
                    }
                }
                else {
                    // Other entries are resolved through DNS on each check, so a host name entry
                    // matches any of its current addresses; a failed lookup throws out of this
                    // method.
                    System.Net.IPAddress[] hostAddresses = System.Net.Dns.GetHostAddresses(entry);
                    for (int hostIndex = 0; hostIndex < hostAddresses.Length; hostIndex++) {
                        if (hostAddresses[hostIndex].ToString().Equals(address)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Appends an account whose list position becomes its index for events and the ReadOnly
        /// setting. Auth mode 1 selects the Windows logon in Authorize, and any other value selects
        /// the password compare. Duplicate names can be added, but lookups match only the first.
        /// </summary>
        public void AddConnectionAccount(string userName, string password, string companyFile, int authMode) {
            accounts.Add((object)new LoginInfo(userName, password, companyFile, authMode));
        }
        /// <summary>
        /// Handles a newly connected client. It logs, sets CRLF line splitting for the request line
        /// and headers, notifies the sink, and creates the record in the waiting-for-POST state.
        /// </summary>
        protected internal override void OnConnectionClosed(string connectionId, int statusCode, string description) {
            this.LogStatus(connectionId, "Client has connected.");
            this.SetEol(connectionId, "\r\n", 2);
            RequestRecord record;
            if (eventSink != null) {
                eventSink.FireConnected(connectionId, statusCode, description);
            }
            // The start time is recorded only while LogLastRequest is on; otherwise Timestamp
            // keeps its default.
            record = new RequestRecord(connectionId, 4);
            if (this.IsListening()) {
                record.Timestamp = System.DateTime.Now;
            }
            this.requestRecords.Append(record);
        }
        /// <summary>
        /// Removes the client's record. The Disconnected notification runs in finally, so it fires
        /// even if finding or removing the record throws.
        /// </summary>
        protected internal override void OnConnectionDropped(string connectionId, int statusCode, string description) {
            this.LogStatus(connectionId, "Client has disconnected.");
            try {
                this.requestRecords.RemoveAt(this.requestRecords.IndexOf((object)connectionId));
            }
            finally {
                if (eventSink != null) {
                    eventSink.FireDisconnected(connectionId, statusCode, description);
                }
            }
        }
        /// <summary>
        /// Forwards to the sink when one was supplied; otherwise the message is dropped.
        /// </summary>
        protected internal void RaiseStatus(string connectionId, string message) {
            if (eventSink != null) {
                eventSink.FireStatus(connectionId, message);
            }
        }
        /// <summary>
        /// The accepted array is passed through, so a handler can set accepted[0] and change the
        /// verdict Authorize acts on.
        /// </summary>
        protected internal void RaiseAuthorization(string connectionId, int accountIndex, string userName, string password, bool[] accepted) {
            if (eventSink != null) {
                eventSink.FireAuthorization(connectionId, accountIndex, userName, password, accepted);
            }
        }
        /// <summary>
        /// Raised once per body piece, with the account index Authorize has just set.
        /// </summary>
        protected internal void RaiseRequest(string connectionId, int accountIndex, string request) {
            if (eventSink != null) {
                eventSink.FireRequest(connectionId, accountIndex, request);
            }
        }
        protected internal void RaiseResponse(string connectionId, int accountIndex, string response) {
            if (eventSink != null) {
                eventSink.FireResponse(connectionId, accountIndex, response);
            }
        }
        protected internal void RaiseHeader(string connectionId, string name, string value) {
            if (eventSink != null) {
                eventSink.FireHeader(connectionId, name, value);
            }
        }
        /// <summary>
        /// Get/set dispatcher for configuration keys. A read returns the current value as text, and
        /// a write stores the value and returns an empty string. Unrecognised keys go to the base
        /// class.
        /// </summary>
        protected internal override string ReadSetting(QueryRequest2 setting) {
            // Both key names reach the same authFlags value.
            if (setting.Matches("DefaultAuthFlags") || setting.Matches("AuthFlags")) {
                if (!setting.IsWrite()) {
                    return "" + authFlags;
                }
                else {
                    authFlags = setting.GetInt();
                    return "";
                }
            }
            else if (setting.Matches("DefaultConnectionString")) {
                if (!setting.IsWrite()) {
                    return defaultConnectionString;
                }
                else {
                    defaultConnectionString = setting.GetString();
                    return "";
                }
            }
            else if (setting.Matches("ConnectedToQB")) {
                if (!setting.IsWrite()) {
                    return (this.GetBindExclusively() ? "True" : "False");
                }
                else {
                    // Writing False drops the session. Writing True opens one with
                    // DefaultConnectionString, failing with SDK error 104 if a session is already
                    // held.
                    if (!setting.GetBool()) {
                        connection.Disconnect();
                        return "";
                    }
                    else {
                        if (this.GetBindExclusively()) {
                            throw new SdkException(104, "Already connected to QuickBooks.");
                        }
                        // This path leaves activeConnectionString as it was, so the next request's
                        // string is compared with that earlier value, not with the default string
                        // used here.
                        connection.SetConnectionString(defaultConnectionString);
                        connection.PrepareConnection();
                        this.LogStatus("", "Opened persistent connection to QuickBooks.");
                        return "";
                    }
                }
            }
            else if (setting.Matches("UseInteractiveLogon")) {
                if (!setting.IsWrite()) {
                    return "" + useInteractiveLogon;
                }
                else {
                    useInteractiveLogon = setting.GetBool();
                    return "";
                }
            }
            else if (setting.Matches("PersistentIdleTimeout")) {
                if (!setting.IsWrite()) {
                    return "" + connection.RequestProcessor.GetPersistentIdleTimeout();
                }
                else {
                    connection.RequestProcessor.SetPersistentIdleTimeout(setting.GetInt());
                    return "";
                }
            }
            else if (setting.Matches("QBPOS")) {
                if (!setting.IsWrite()) {
                    return "" + connection.RequestProcessor.IsQbpos();
                }
                else {
                    connection.RequestProcessor.SetQbpos(setting.GetBool());
                    return "";
                }
            }
            else if (setting.Matches("QBPOSVersion")) {
                if (!setting.IsWrite()) {
                    return connection.RequestProcessor.GetQbposVersion();
                }
                else {
                    connection.RequestProcessor.SetQbposVersion(setting.GetString());
                    return "";
                }
            }
            else if (setting.Matches("QBPOSComputerName")) {
                if (!setting.IsWrite()) {
                    return connection.RequestProcessor.GetQbposComputerName();
                }
                else {
                    connection.RequestProcessor.SetQbposComputerName(setting.GetString());
                    return "";
                }
            }
            else if (setting.Matches("QBPOSPractice")) {
                if (!setting.IsWrite()) {
                    return "" + connection.RequestProcessor.IsQbposPractice();
                }
                else {
                    connection.RequestProcessor.SetQbposPractice(setting.GetBool());
                    return "";
                }
            }
            else if (setting.Matches("DelayAfterOpen")) {
                if (!setting.IsWrite()) {
                    return "" + connection.RequestProcessor.GetDelayAfterOpen();
                }
                else {
                    connection.RequestProcessor.SetDelayAfterOpen(setting.GetInt());
                    return "";
                }
            }
            else if (setting.Matches("ReadOnly")) {
                // ReadOnly is indexed by account position; an out-of-range index neither reads nor
                // writes and returns an empty string.
                int index = setting.GetIndex();
                if (index < 0 || index >= accounts.GetCount()) {
                    return "";
                }
                LoginInfo account = (LoginInfo)accounts.Get(index);
                if (!setting.IsWrite()) {
                    return account.IsTrusted() ? "True" : "False";
                }
                else {
                    account.SetTrusted(setting.GetBool());
                    return "";
                }
            }
            else if (setting.Matches("AllowedClients")) {
                if (!setting.IsWrite()) {
                    return this.GetAllowedClients();
                }
                else {
                    this.SetAllowedClients(setting.GetString());
                    return "";
                }
            }
            else if (setting.Matches("LogLastRequest")) {
                // The LogLastRequest key maps onto IsListening and Stop, which read and write the
                // logLastRequest flag.
                if (!setting.IsWrite()) {
                    return (this.IsListening() ? "True" : "False");
                }
                else {
                    this.Stop(setting.GetBool());
                    return "";
                }
            }
            else if (setting.Matches("AdminAuth")) {
                if (!setting.IsWrite()) {
                    return this.GetConnections();
                }
                else {
                    this.SetAdminAuth(setting.GetString());
                    return "";
                }
            }
            else {
                return base.ReadSetting(setting);
            }
        }
        public void OnProgress(int percent, string message) {
        }

        /// <summary>
        /// Warnings, such as a failed Windows logon, are reported as server-wide status messages
        /// with id -1.
        /// </summary>
        public void OnWarning(string message) {
            RaiseStatus("-1", message);
        }
    }
}
