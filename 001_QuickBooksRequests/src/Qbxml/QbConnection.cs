using System;
using System.Collections.Generic;

namespace QuickBooksRequests {
	/// <summary>
	/// Root of the qbXML components: connection string and qbXML version, the request
	/// envelope, the round trip to QuickBooks through a QbSyncSession (the local request
	/// processor, or a Remote Connector when the connection string names a URL), the
	/// status rules of the responses and the events sent to the owner.
	/// </summary>
	internal abstract class QbConnection : IConnectorConfig {
		internal static int SessionCounter = 0;

		/// <summary>
		/// The session that carries the requests to QuickBooks.
		/// </summary>
		internal QbSyncSession RequestProcessor;

		/// <summary>
		/// The owner that receives the events of this component.
		/// </summary>
		internal IWarningSink Notifier;

		public string QbxmlVersion = "6.0";

		/// <summary>
		/// The SSL server certificate to accept (SSLAcceptServerCert).
		/// </summary>
		internal string Certificate = "";

		internal string QboeFinalSessionTicket = "";
		internal bool SingleSignon = false;

		// Settings of the connection string that the session reads.
		internal string FirewallHost = "", FirewallPassword = "", FirewallUser = "";
		internal int FirewallPort, FirewallType;
		internal string ProxyServer = "", ProxyUser = "", ProxyPassword = "";
		internal int ProxyPort, ProxyAuthorization, ProxySsl;
		internal string LocalHost = "";
		internal int LocalPort;
		/// <summary>
		/// Timeout in seconds of a request.
		/// </summary>
		internal int f;

		private string connectionString = "";
		private Dictionary<string, string> settings;
		private bool connectionStringLoaded = true;
		private string url = "", user = "", password = "", applicationName = "", companyFile = "";
		private int delayAfterClose;
		private bool qboe;
		private int connectionMode;
		private bool qbpos;
		private bool enforceMaxLength = true;
		private bool ignoreQboeWarnings;
		private bool debugTrace;
		/// <summary>
		/// The QBRequestId sent as newMessageSetID with the next request.
		/// </summary>
		private string messageSetId = "";

		protected QbConnection(object owner) {
			if (owner != null) {
				this.SyncRoot = owner;
			}
			this.RequestProcessor = new QbSyncSession(this.SyncRoot, this);
		}

		internal object Owner {
			get { return this.SyncRoot; }
		}

		/// <summary>
		/// The Remote Connector URL; empty when QuickBooks is reached locally.
		/// </summary>
		internal string Url {
			get {
				this.EnsureConnectionStringLoaded(false);
				return this.url;
			}
		}

		#region Settings

		public void SetConnectionString(string value) {
			this.connectionString = value ?? "";
			this.connectionStringLoaded = false;
		}

		public string GetConnectionString() {
			return this.connectionString;
		}

		/// <summary>
		/// Reads the connection string into the settings, if not done yet (or again, when reload is set).
		/// </summary>
		public void EnsureConnectionStringLoaded(bool reload) {
			if (this.connectionStringLoaded && !reload) {
				return;
			}
			this.settings = ParseConnectionString(this.connectionString);
			this.url = this.Setting("URL");
			this.user = this.Setting("User");
			this.password = this.Setting("Password");
			this.applicationName = this.Setting("ApplicationName");
			this.companyFile = this.Setting("CompanyFile");
			this.f = this.Number("Timeout");
			this.delayAfterClose = this.Number("DelayAfterClose");
			this.FirewallHost = this.Setting("FirewallHost");
			this.FirewallPassword = this.Setting("FirewallPassword");
			this.FirewallUser = this.Setting("FirewallUser");
			this.FirewallPort = this.Number("FirewallPort");
			this.FirewallType = this.Number("FirewallType");
			this.ProxyServer = this.Setting("ProxyServer");
			this.ProxyUser = this.Setting("ProxyUser");
			this.ProxyPassword = this.Setting("ProxyPassword");
			this.ProxyPort = this.Number("ProxyPort");
			this.ProxyAuthorization = this.Number("ProxyAuthorization");
			this.ProxySsl = this.Number("ProxySSL");
			this.LocalHost = this.Setting("LocalHost");
			this.LocalPort = this.Number("LocalPort");
			this.QboeFinalSessionTicket = this.Setting("QBOESessionTicket");
			this.qboe = (this.Setting("QBOELogin") + this.Setting("QBOEConnectionTicket") + this.QboeFinalSessionTicket).Length > 0;
			this.connectionStringLoaded = true;
		}

		private string Setting(string name) {
			string value;
			return this.settings.TryGetValue(name, out value) ? value : "";
		}

		private int Number(string name) {
			int value;
			return int.TryParse(this.Setting(name), out value) ? value : 0;
		}

		/// <summary>
		/// Reads Name="value" (or 'value', or value) pairs separated by spaces or semicolons.
		/// </summary>
		private static Dictionary<string, string> ParseConnectionString(string text) {
			Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			int pos = 0;
			while (pos < text.Length) {
				if (char.IsWhiteSpace(text[pos]) || text[pos] == ';') {
					pos++;
					continue;
				}
				int equals = text.IndexOf('=', pos);
				if (equals < 0) {
					break;
				}
				string name = text.Substring(pos, equals - pos).Trim();
				pos = equals + 1;
				int end;
				if (pos < text.Length && (text[pos] == '"' || text[pos] == '\'')) {
					end = text.IndexOf(text[pos], pos + 1);
					end = end < 0 ? text.Length : end;
					settings[name] = text.Substring(pos + 1, end - pos - 1);
					pos = end + 1;
				} else {
					for (end = pos; end < text.Length && !char.IsWhiteSpace(text[end]) && text[end] != ';'; end++) {
					}
					settings[name] = text.Substring(pos, end - pos);
					pos = end;
				}
			}
			return settings;
		}

		public virtual void SetQbxmlVersion(string version) {
			this.QbxmlVersion = version;
		}

		public string GetQbxmlVersion() {
			return this.QbxmlVersion;
		}

		/// <summary>
		/// True when version is at least required (an empty requirement always holds).
		/// Edition prefixes (CA, UK, AU, OZ) are ignored.
		/// </summary>
		internal static bool IsVersionNewer(string version, string required) {
			if (required == null || required.Length == 0) {
				return true;
			}
			int[] have = ParseVersion(version), need = ParseVersion(required);
			if (have == null || need == null) {
				return false;
			}
			return have[0] != need[0] ? have[0] > need[0] : have[1] >= need[1];
		}

		private static int[] ParseVersion(string version) {
			string[] parts = (version ?? "").TrimStart('C', 'A', 'U', 'K', 'O', 'Z').Split('.');
			int major, minor = 0;
			if (!int.TryParse(parts[0], out major) || (parts.Length > 1 && !int.TryParse(parts[1], out minor))) {
				return null;
			}
			return new int[] { major, minor };
		}

		/// <summary>
		/// True when the qbXML version in use is at least minVersion.
		/// </summary>
		public bool IsCurrentVersionNewer(string minVersion) {
			return IsVersionNewer(this.QbxmlVersion, minVersion);
		}

		/// <summary>
		/// True when the qbXML version in use is at most maxVersion (an empty limit always holds).
		/// </summary>
		public bool IsVersionAtLeast(string maxVersion) {
			return maxVersion == null || maxVersion.Length == 0 || IsVersionNewer(maxVersion, this.QbxmlVersion);
		}

		/// <summary>
		/// The QuickBooks file open mode: 0 don't care, 1 single user, 2 multi user.
		/// </summary>
		public void SetConnectionMode(int mode) {
			this.connectionMode = mode;
		}

		/// <summary>
		/// Whether requests go to QuickBooks Point of Sale (qbposXML) instead of QuickBooks.
		/// </summary>
		public void SetQbposMode(bool value) {
			this.qbpos = value;
			this.RequestProcessor.SetPosMode(value);
		}

		public bool IsQbpos() {
			return this.qbpos;
		}

		/// <summary>
		/// True when the connection string holds QuickBooks Online Edition credentials.
		/// </summary>
		public bool HasQboeCredentials() {
			this.EnsureConnectionStringLoaded(false);
			return this.qboe;
		}

		public bool IsEnforceMaxLength() {
			return this.enforceMaxLength;
		}

		/// <summary>
		/// Whether the session writes the xml it sends and receives to the status events.
		/// </summary>
		public void SetDebugTrace(bool value) {
			this.debugTrace = value;
		}

		public bool IsDebugTrace() {
			return this.debugTrace;
		}

		/// <summary>
		/// Writes a field of the component by name, as a configuration setting.
		/// </summary>
		public virtual void SetSpecialField(string name, string value) {
			this.Config(name + "=" + value);
		}

		/// <summary>
		/// Reads a field of the component by name, as a configuration setting.
		/// </summary>
		public virtual string GetSpecialField(string name) {
			return this.Config(name);
		}

		internal void ResetMessageSetId() {
			this.messageSetId = "";
		}

		protected internal override string GetContextValue(QueryRequest2 request) {
			bool read = request.IsRead();
			if (request.NameIs("AuthFlags")) {
				if (read) {
					return "" + this.RequestProcessor.GetAuthFlags();
				}
				this.RequestProcessor.SetAuthFlags(request.GetIntValue());
			} else if (request.NameIs("UserAgent")) {
				if (read) {
					return this.RequestProcessor.GetUserAgent();
				}
				this.RequestProcessor.SetUserAgent(request.GetValue());
			} else if (request.NameIs("DelayAfterOpen")) {
				if (read) {
					return "" + this.RequestProcessor.GetDelayAfterOpen();
				}
				this.RequestProcessor.SetDelayAfterOpen(request.GetIntValue());
			} else if (request.NameIs("RecordToFile")) {
				if (read) {
					return this.RequestProcessor.GetRecordFilePath();
				}
				this.RequestProcessor.SetRecordFilePath(request.GetValue().Trim('"'));
			} else if (request.NameIs("EnforceMaxLength")) {
				if (read) {
					return this.enforceMaxLength ? "True" : "False";
				}
				this.enforceMaxLength = request.GetBoolValue();
			} else if (request.NameIs("IgnoreQBOEWarnings")) {
				if (read) {
					return this.ignoreQboeWarnings ? "True" : "False";
				}
				this.ignoreQboeWarnings = request.GetBoolValue();
			} else if (request.NameIs("SSLAcceptServerCert")) {
				if (read) {
					return this.Certificate;
				}
				this.Certificate = request.GetValue();
			} else if (request.NameIs("QBRequestId")) {
				if (read) {
					return this.messageSetId;
				}
				this.messageSetId = request.GetValue();
			} else {
				return base.GetContextValue(request);
			}
			return "";
		}

		#endregion

		#region Request envelope

		public string GetRootElementName() {
			return this.qbpos ? "QBPOSXML" : "QBXML";
		}

		/// <summary>
		/// The start of a request message, up to the opening message set tag. The operation
		/// does not change it.
		/// </summary>
		public string BuildRequestMessage(int operation) {
			string root = this.GetRootElementName();
			string message = "<?xml version=\"1.0\"?><?" + root.ToLower() + " version=\"" + this.QbxmlVersion + "\"?><" + root + "><" + root + "MsgsRq onError=\"stopOnError\"";
			if (this.messageSetId.Length > 0) {
				message += " newMessageSetID=\"" + XmlTextCodec.EscapeXml(this.messageSetId) + "\"";
			}
			return message + ">";
		}

		internal string GetRequestMessage() {
			return this.BuildRequestMessage(0);
		}

		public string GetMessageFooter() {
			string root = this.GetRootElementName();
			return "</" + root + "MsgsRq></" + root + ">";
		}

		#endregion

		#region Sending

		public string SendMessage(string request) {
			return this.SendRequest(request, 0);
		}

		/// <summary>
		/// Sends a request to QuickBooks and returns the response. The type is the session's
		/// request type: 0 a qbXML request, 1 the open company file, 101 open the connection,
		/// 102 close it, 103 the request processor version, 104 the supported qbXML versions,
		/// 105 authorize.
		/// </summary>
		internal string SendRequest(string request, int type) {
			string result = this.Post(request, type) ?? "";
			if (!result.StartsWith("Error: ")) {
				return result;
			}
			string[] parts = result.Substring(7).Trim().Split(new char[] { ' ' }, 2);
			int code;
			if (!int.TryParse(parts[0], out code)) {
				throw new QuickBooksException(699, result);
			}
			if (code == -4) {
				throw new QuickBooksException(601, this.RequestProcessor.LastErrorDetail);
			}
			int error = ProcessorError(code);
			throw new QuickBooksException(error, QuickBooksException.DescribeError(error) + (parts.Length > 1 ? " " + parts[1] : "") + " (" + (code < 0 ? "0x" + code.ToString("X8") : "" + code) + ")");
		}

		private string Post(string request, int type) {
			this.EnsureConnectionStringLoaded(false);
			if (this.url.Length > 0) {
				// The session's slots "httpuser", "httpurl", "httpproxy" carry the URL, the user and the password;
				// "filedata" the server certificate to accept (SSLAcceptServerCert, base64 as the SSL events give it).
				return this.RequestProcessor.SendRemoteRequest(request, type, this.url, this.user, this.password, this.f, "", this.applicationName, this.companyFile, this.connectionMode, this.delayAfterClose, this.QbxmlVersion, this.Certificate.Length > 0 ? TextCodec.GetBytes(this.Certificate) : null);
			}
			return this.RequestProcessor.ExecuteRequest(request, type, "", this.applicationName, this.companyFile, this.connectionMode, false, this.delayAfterClose, this.QbxmlVersion);
		}

		/// <summary>
		/// The error number of a request processor (COM) error code.
		/// </summary>
		private static int ProcessorError(int code) {
			switch (unchecked((uint)code)) {
			case 0x80040401: return 601;	// could not access QuickBooks
			case 0x80040403: return 602;	// could not open the company file
			case 0x80040408: return 606;	// could not start QuickBooks
			case 0x80040410: return 607;	// the company file is open in another mode
			case 0x80040414:
			case 0x80040424: return 608;	// a dialog is open / QuickBooks is still starting
			case 0x80040416: return 610;	// no company file open and none named
			case 0x80040418:
			case 0x8004041A:
			case 0x80040420: return 611;	// the application is not allowed in
			case 0x80040422: return 612;	// single user access is not available
			default: return 699;
			}
		}

		/// <summary>
		/// Opens a persistent connection to QuickBooks. A Remote Connector opens one for each request.
		/// </summary>
		public void PrepareConnection() {
			if (this.Url.Length == 0) {
				this.SendRequest("", 101);
			}
		}

		/// <summary>
		/// Closes the persistent connection, if one is open.
		/// </summary>
		public void Disconnect() {
			if (this.RequestProcessor.GetSessionTicket().Length > 0) {
				this.Post("", 102);
			}
		}

		public string OpenCompanyFile() {
			return this.SendRequest("", 1);
		}

		public string GetDllVersion() {
			return this.SendRequest("", 103);
		}

		public string GetSupportedVersionList() {
			return this.SendRequest("", 104);
		}

		public void Dispose() {
			if (this.RequestProcessor.GetSessionTicket().Length > 0) {
				this.Disconnect();
			}
		}

		#endregion

		#region Responses

		/// <summary>
		/// The error for a response status; its ErrorCode() is 0 when the status is no error.
		/// Status 1 (nothing found) is an error only for a Get (operation 3); statuses below
		/// 1000 are warnings, errors only for QuickBooks Online unless IgnoreQBOEWarnings.
		/// </summary>
		internal QuickBooksException CreateResponseException(int code, string message, int operation) {
			if (code == 0 || (code == 1 && operation != 3)) {
				return new QuickBooksException(0, message);
			}
			if (code == 1) {
				return new QuickBooksException(702, message);
			}
			if (code < 1000 && (!this.HasQboeCredentials() || this.ignoreQboeWarnings)) {
				this.NotifyWarning(code, message);
				return new QuickBooksException(0, message);
			}
			return new QuickBooksException(QuickBooksException.TranslateCode(code), message);
		}

		/// <summary>
		/// The error of the sign-on status at xpath of a parsed response, or null.
		/// </summary>
		internal QuickBooksException ParseLoginResponse(XmlTextCodec document, int operation, string xpath) {
			if (!document.HasXPath(xpath)) {
				return null;
			}
			document.SetXPath(xpath);
			QuickBooksException error = this.CreateResponseException(int.Parse(document.GetAttribute("statusCode")), document.GetAttribute("statusMessage"), operation);
			return error.ErrorCode() == 0 ? null : error;
		}

		#endregion

		#region Events

		/// <summary>
		/// Sends a status message to the owner.
		/// </summary>
		public void NotifyMessage(string message) {
			if (this.Notifier != null) {
				this.Notifier.OnWarning(message);
			}
		}

		/// <summary>
		/// Sends a warning to the owner.
		/// </summary>
		public void NotifyWarning(int code, string message) {
			if (this.Notifier != null) {
				this.Notifier.OnProgress(code, message);
			}
		}

		#endregion
	}
}
