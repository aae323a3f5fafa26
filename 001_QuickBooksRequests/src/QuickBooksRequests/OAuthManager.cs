/*
 * Keeps a connection supplied with OAuth tokens. EnsureAccessToken loads any saved settings file
 * into the connection's properties, then asks CalculateOAuthNeeds whether the access token is
 * missing, near expiry or expired. It then runs the get or refresh procedure through OAuthFlow and
 * ExecuteOAuthFlow. Tokens, expiry and company id live in connection properties under both a live
 * name and a _persist_ name. SaveOAuthSettings writes the _persist_ values to the settings file as
 * name=value lines, and LoadOAuthSettings reads them back on the next call. A static lock
 * serializes this work inside the process, and a .lock path beside the settings file is polled
 * before tokens are fetched. ShouldUseOAuth is a separate check that does not run this sequence.
 */
using System;
using System.Data.Common;
using System.IO;


namespace QuickBooksRequests
{
	/// <summary>
	/// Acquires, refreshes and persists the OAuth tokens used by a connection
	/// </summary>
	internal class OAuthManager {
		/// <summary>
		/// The connection both supplies the settings read here and receives every token value
		/// stored back, so all token state lives in its properties.
		/// </summary>
		MetadataCacheConnection connection;
		/// <summary>
		/// Set by LoadOAuthSettings; when it is empty, EnsureAccessToken skips the lock-file wait
		/// and runs the flow directly.
		/// </summary>
		String OAuthSettingsLocation = null;
		/// <summary>
		/// Initialized to true, so read and write failures on the settings file are rethrown as
		/// OauthException errors.
		/// </summary>
		bool _allowexceptions = true;

		/// <summary>
		/// Returned by CalculateOAuthNeeds; OAuthFlow turns every value other than NONE into a get
		/// or refresh call, or into no call.
		/// </summary>
		internal enum AuthState {
			NONE = 0,
			EXPIRED = 1,
			REFRESH = 2,
			GETANDREFRESH = 3,
			GET = 4
		}

		/// <summary>
		/// Parsed form of the 'initiateoauth' setting, as produced by GetInitiateOAuth.
		/// </summary>
		static class OAuthInitiate {
			internal const int OFF = 0;
			internal const int GETANDREFRESH = 1;
			internal const int REFRESH = 2;
		}

		/// <summary>
		/// Selectors for ExecuteOAuthFlow: refresh runs RefreshOAuthAccessToken.mirorel and get
		/// runs GetOAuthAccessToken.mirorel.
		/// </summary>
		const int FLOW_REFRESH = 0;
		const int FLOW_GET = 1;

		public OAuthManager(MetadataCacheConnection connection) {
			this.connection = connection;
		}
		//------------------------------------------------
		public bool ShouldUseOAuth() {
			// All three conditions must hold: 'useoauth' is exactly '*', initiateoauth is not OFF,
			// and I() on the procedures found for GetOAuthAccessToken is nonzero.
			String useoauth = OperationRegistry.ConnectionSettings.g("useoauth");
			if (!"*".Equals(useoauth)) {
				return false;
			}
			if (GetInitiateOAuth() == OAuthInitiate.OFF) {
				return false;
			}
			ItemList<IPropertyMap> procedures = connection.GetProcedures("GetOAuthAccessToken");
			return procedures.I() != 0;
		}

		//------------------------------------------------
		void LoadOAuthSettings() {
			// GetConnectionSetting turns an unset location into an empty string, so the
			// StartsWith, Contains and Length checks below need no null test.
			OAuthSettingsLocation = GetOAuthSettingsLocation();

			if (OAuthSettingsLocation.StartsWith("%APPDATA%")) {
				OAuthSettingsLocation = StringUtil.D(OAuthSettingsLocation, "%APPDATA%", DataHelper.GetAppDataFolder());
			}

			// Forward slashes are rewritten only when IChannelToken.x() equals a backslash.
			if (OAuthSettingsLocation.Contains("/") && (IChannelToken.x().Equals("\\"))) {//this is a file
				OAuthSettingsLocation = StringUtil.D(OAuthSettingsLocation, "/", "\\");
			}

			if (OAuthSettingsLocation.Length > 0) {
				String oAuthSettingsPath = OAuthSettingsLocation;
				bool isTempOAuthSettingsLocation = false;

				// For the default location under the application data folder only: if a() is false
				// there but true for OAuthSettings.txt in the product data folder, that second
				// file is read instead and flagged as temporary.
				if (OAuthSettingsLocation.Equals(DataHelper.GetAppDataFolder() + "\\EvdeFen\\QuickBooks Data Provider\\OAuthSettings.txt")) {
					IChannelToken appDataOAuthSettingsFolder = new IChannelToken(OAuthSettingsLocation);
					if (!appDataOAuthSettingsFolder.a()) {
						IChannelToken tmpOAuthSettingsFolder = new IChannelToken(StringUtil.x(DataHelper.GetProductDataFolder(), "OAuthSettings.txt"));
						if (tmpOAuthSettingsFolder.a()) {
							oAuthSettingsPath = StringUtil.x(DataHelper.GetProductDataFolder(), "OAuthSettings.txt");
							isTempOAuthSettingsLocation = true;

						}
					}

				} else {
					IChannelToken normalOAuthSettingsDir = new IChannelToken(OAuthSettingsLocation);
					// A location where a() is true but S() is false is treated as a folder, and
					// OAuthSettings.txt inside it becomes both the stored location and the path to
					// read.
					if (normalOAuthSettingsDir.a() && !normalOAuthSettingsDir.S()) {
						// directory exists, but no settings inside
						OAuthSettingsLocation = StringUtil.x(OAuthSettingsLocation, "OAuthSettings.txt");
						oAuthSettingsPath = OAuthSettingsLocation;
					}
				}
				IChannelToken oAuthSettingsFile = new IChannelToken(oAuthSettingsPath);
				if (oAuthSettingsFile.a()) { // OAuthSettings file exists
					StreamReader sr = null;
					try {
						sr = new StreamReader(oAuthSettingsPath);
						String line;
						// Each line is trimmed and split around its first '='. For
						// 'companyid=123', idx is 9, and TextHelper.K and TextHelper.t get the
						// positions on either side to give name and value. Lines with no '=' are
						// skipped, and a repeated name is simply stored again.
						while ((line = sr.ReadLine()) != null) {
							String settingLine = line.Trim();
							int idx = settingLine.IndexOf("=");
							if (idx != -1) {
								String settingName = TextHelper.K(settingLine, 0, idx);
								String settingValue = TextHelper.t(settingLine, idx + 1);
								connection.StoreProperty(settingName, settingValue);
							}
						}
					} catch (Exception exc) {
						// A read failure is thrown only while _allowexceptions is true; lines
						// stored before the failure remain on the connection.
						if (_allowexceptions) {
							throw MessageFormatter.i("OauthException", "An error was encountered when reading the OAuthSettings: [{0}]", StringUtil.my(exc));
						}
					} finally {
						if (sr != null) {
							try {
								sr.Close();
							} catch (Exception e) {
							}
						}
						// The temporary copy from the product data folder has B() called on it
						// after reading, whether or not reading succeeded; errors from that step
						// are swallowed.
						if (isTempOAuthSettingsLocation) {
							try {
								oAuthSettingsFile.B();
							} catch (Exception e) {
							}
						}

					}
				}
			}
		}
		//------------------------------------------------
		void SaveOAuthSettings() {
			if (StringUtil.wG(OAuthSettingsLocation)) {
				return;
			}
			// The parent folder from v() gets W() when a() is false for it. An existing file gets
			// B() before the new text is written.
			IChannelToken oAuthSettingsFile = new IChannelToken(OAuthSettingsLocation);
			String oAuthSettingsFolder = oAuthSettingsFile.v();
			IChannelToken dir = new IChannelToken(oAuthSettingsFolder);
			if (!dir.a()) {
				dir.W();
			}
			if (oAuthSettingsFile.a()) {
				oAuthSettingsFile.B();
			}
			try {
				TextBuilder st = new TextBuilder();
				String ls = Environment.NewLine;
				// Each _persist_ value becomes one name=value line in this fixed order, written
				// only when wG is false for it; these are the lines LoadOAuthSettings parses. The
				// companyid line has no trailing newline.
				if (!StringUtil.wG(GetConnectionSetting("_persist_token_timestamp")))
					st.PL("_persist_token_timestamp").PL("=").PL(GetConnectionSetting("_persist_token_timestamp")).PL(ls);
				if (!StringUtil.wG(GetConnectionSetting("_persist_oauthexpiresin")))
					st.PL("_persist_oauthexpiresin").PL("=").PL(GetConnectionSetting("_persist_oauthexpiresin")).PL(ls);
				if (!StringUtil.wG(GetConnectionSetting("_persist_oauthaccesstoken")))
					st.PL("_persist_oauthaccesstoken").PL("=").PL(GetConnectionSetting("_persist_oauthaccesstoken")).PL(ls);
				if (!StringUtil.wG(GetConnectionSetting("_persist_oauthrefreshtoken")))
					st.PL("_persist_oauthrefreshtoken").PL("=").PL(GetConnectionSetting("_persist_oauthrefreshtoken")).PL(ls);
				if (!StringUtil.wG(GetConnectionSetting("_persist_oauthaccesstokensecret")))
					st.PL("_persist_oauthaccesstokensecret").PL("=").PL(GetConnectionSetting("_persist_oauthaccesstokensecret")).PL(ls);
				if (!StringUtil.wG(GetConnectionSetting("_persist_oauthserverurl")))
					st.PL("_persist_oauthserverurl").PL("=").PL(GetConnectionSetting("_persist_oauthserverurl")).PL(ls);
				if (!StringUtil.wG(GetConnectionSetting("_persist_companyid")))
					st.PL("_persist_companyid").PL("=").PL(GetConnectionSetting("_persist_companyid"));
				// The whole text is built first and then handed with the location to StringUtil.y
				// in a single call.
				StringUtil.y(st.ToString(), OAuthSettingsLocation);
			} catch (Exception exc) {
				if (_allowexceptions) {
					throw MessageFormatter.i("OauthException", "An error was encountered when writing the OAuthSettings to disk: [{0}]", StringUtil.my(exc));
				}
			}
		}
		//------------------------------------------------
		public void EnsureAccessToken() {
			// A value set for any property named in 'xauthproperties' ends the method before the
			// lock is taken or any file is read.
			if (HasXAuthPropertyValues()) {
				return;
			}
			// OAuthLockKey is static, so every OAuthManager in the process queues here.
			// LoadOAuthSettings runs first so that persisted tokens and settings count in the
			// checks that follow.
			lock (OAuthLockKey) {
				LoadOAuthSettings();
				if (GetInitiateOAuth() == OAuthInitiate.OFF) {
					return;
				}
				String oAuthClientId = GetConnectionSetting("oauthclientid");
				String oAuthClientSecret = GetConnectionSetting("oauthclientsecret");
				String setting = (GetConnectionSetting("oauthgranttype") == null ? "" : GetConnectionSetting("oauthgranttype"));
				bool hasCertificateSettings = !StringUtil.wG(GetConnectionSetting("oauthjwtcert"));
				bool hasEmbeddedOAuthToken = OperationRegistry.ConnectionSettings.k("HasEmbeddedOAuthToken");
				// Client id and secret are demanded only when there is no JWT certificate, no
				// embedded token and the grant type is not PASSWORD. Even then, a non-empty
				// 'xauthproperties' list makes the method return instead of throwing.
				if ((0 == oAuthClientId.Length || 0 == oAuthClientSecret.Length) && !hasCertificateSettings
					&& !hasEmbeddedOAuthToken && !TextHelper.W(setting, "PASSWORD")) {
					bool hasXAuthProperties = HasXAuthProperties();
					if (!hasXAuthProperties) {
						throw MessageFormatter.i("OauthException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
					}
					//if we have XAuthUsername and XAuthPassword, continue
					return;
				}
				AuthState oAuthValue = CalculateOAuthNeeds();
				if (oAuthValue != AuthState.NONE) {
					// With a settings location, token work happens only after StringUtil.l returns
					// a non-empty id for it; that id is passed to StringUtil.J in the finally
					// block.
					if (OAuthSettingsLocation.Length > 0) {
						String waitId = StringUtil.l((String)null, OAuthSettingsLocation);
						try {
							long lockStart = Clock.c();
							// waitTime is the connection timeout scaled by 1000, but never below
							// the lease time, and the lease is at least 1000, which is also its
							// default. With a timeout of 30, waitTime is 30000 and the lease 1000.
							long waitTime = (long)(connection.GetTimeout() * 1000);
							int oauthTokenLeaseTime = StringUtil.t(GetConnectionSetting("OAuthTokenLeaseTime"), 1000);
							if (oauthTokenLeaseTime < 1000) {
								oauthTokenLeaseTime = 1000;
							}
							if (waitTime < oauthTokenLeaseTime) {
								waitTime = oauthTokenLeaseTime;
							}
							// Before polling, S() of the .lock path is compared with lockStart -
							// waitTime, and a smaller value gets J() on that path. Inside the
							// loop, each pass calls StringUtil.N on FileLockKey with 50. Once
							// waitTime has passed, the same comparison against lockStart either
							// restarts the clock or calls J().
							if (StringUtil.S(OAuthSettingsLocation + ".lock") < (lockStart - waitTime)) {
								StringUtil.J(OAuthSettingsLocation + ".lock");
							}
							while (waitId.Equals("")) {
								StringUtil.N(OAuthManager.FileLockKey, 50, true);
								if ((Clock.c() > (lockStart + waitTime))) {
									if (StringUtil.S(OAuthSettingsLocation + ".lock") > lockStart) {
										lockStart = Clock.c();
									} else {
										StringUtil.J(OAuthSettingsLocation + ".lock");
									}
								}
								waitId = StringUtil.l((String)null, OAuthSettingsLocation);
							}
							// Settings are re-read and needs recalculated after the wait, because
							// the file may have changed meanwhile; the result can now be NONE,
							// which the check below handles.
							LoadOAuthSettings();
							oAuthValue = CalculateOAuthNeeds();
							// For REFRESH or GETANDREFRESH the code keeps calling StringUtil.N
							// until the lease time has passed before any flow runs. The lease test
							// is always true here because the lease was floored at 1000.
							if (((oAuthValue == AuthState.REFRESH) || (oAuthValue == AuthState.GETANDREFRESH)) && (oauthTokenLeaseTime > 0)) {
								long loopStart = Clock.c();
								while ((Clock.c() - loopStart) < oauthTokenLeaseTime) {
									StringUtil.N(OAuthManager.FileLockKey, 50, true);
								}
							}
							//this is here because it might end up being none later
							if (oAuthValue != AuthState.NONE) {
								OAuthFlow(oAuthValue, hasCertificateSettings);
							}
						} finally {
							StringUtil.J(waitId);
						}
					} else {
						//No OAuthSettings File, do OAuth
						OAuthFlow(oAuthValue, hasCertificateSettings);
					}
				}

				// After any flow, the access token (live or persisted), token secret, server URL
				// and company id are copied to their live names; empty values are not stored.
				String oAuthAccessToken = GetOAuthAccessToken();
				if (oAuthAccessToken.Length > 0) {
					this.connection.StoreProperty("oauthaccesstoken", oAuthAccessToken);
				}
				String oAuthAccessTokenSecret = GetConnectionSetting("_persist_oauthaccesstokensecret");
				if (oAuthAccessTokenSecret.Length > 0) {
					this.connection.StoreProperty("oauthaccesstokensecret", oAuthAccessTokenSecret);
				}
				String oAuthServerUrl = GetConnectionSetting("_persist_oauthserverurl");
				if (oAuthServerUrl.Length > 0)
					this.connection.StoreProperty("oauthserverurl", oAuthServerUrl);
				String companyId = GetConnectionSetting("_persist_companyid");
				if (companyId.Length > 0) {
					this.connection.StoreProperty("companyid", companyId);
				}
			}
		}

		/// <summary>
		/// GET with GETANDREFRESH initiation runs the get flow. EXPIRED or REFRESH runs get when
		/// certificate settings exist, otherwise refresh if a refresh token exists, otherwise get
		/// only under GETANDREFRESH. GET with any other initiation, or GETANDREFRESH, runs refresh
		/// only when a refresh token exists. Settings are saved in every case, even when no flow
		/// ran.
		/// </summary>
		private void OAuthFlow(AuthState type, bool hasCertificateSettings) {
			int initiateOAuth = GetInitiateOAuth();
			String oauthRefreshToken = GetOAuthRefreshToken();
			if (type == AuthState.GET && initiateOAuth == OAuthInitiate.GETANDREFRESH) {
				ExecuteGetFlow();
			}
			else {
				if (type == AuthState.EXPIRED || type == AuthState.REFRESH) {
					if (hasCertificateSettings) {
						ExecuteGetFlow();
					} else {
						if (oauthRefreshToken.Length > 0) {
							ExecuteRefreshFlow();
						} else {
							if (initiateOAuth == OAuthInitiate.GETANDREFRESH) {
								ExecuteGetFlow();
							}
						}
					}
				} else {
					if ((type == AuthState.GET || type == AuthState.GETANDREFRESH) && oauthRefreshToken.Length > 0) {
						ExecuteRefreshFlow();
					}
				}
			}
			SaveOAuthSettings();
		}
		private String GetOAuthSettingsLocation() {
			String location = GetConnectionSetting("OAuthSettingsLocation");
			return location;
		}
		private String GetOAuthAccessToken() {
			String oAuthAccessToken = GetConnectionSetting("oauthaccesstoken");
			if (oAuthAccessToken.Length == 0) {
				oAuthAccessToken = GetConnectionSetting("_persist_oauthaccesstoken");
			}
			return oAuthAccessToken;
		}
		/// <summary>
		/// When the live value is empty, the persisted one is read and stored under the live name,
		/// even if it is empty too.
		/// </summary>
		private String GetExpiration() {
			String expiration = GetConnectionSetting("expiresin");
			if (expiration.Length == 0) {
				expiration = GetConnectionSetting("_persist_oauthexpiresin");
				connection.StoreProperty("expiresin", expiration);
			}
			return expiration;
		}
		/// <summary>
		/// Same fallback as GetExpiration: an empty live refresh token is replaced by the persisted
		/// one, which is then stored under the live name.
		/// </summary>
		private String GetOAuthRefreshToken() {
			String oAuthRefreshToken = GetConnectionSetting("oauthrefreshtoken");
			if (oAuthRefreshToken.Length == 0) {
				oAuthRefreshToken = GetConnectionSetting("_persist_oauthrefreshtoken");
				connection.StoreProperty("oauthrefreshtoken", oAuthRefreshToken);
			}
			return oAuthRefreshToken;
		}

		/// <summary>
		/// Order matters: GETANDREFRESH is tested before REFRESH. Anything matching neither name
		/// goes to DataHelper.ParseBoolean, so a true value gives GETANDREFRESH and any other value
		/// gives OFF.
		/// </summary>
		private int GetInitiateOAuth() {
			String initiateOAuth = GetConnectionSetting("initiateoauth");
			if (StringUtil.wG(initiateOAuth) || TextHelper.W(initiateOAuth, "OFF")) {
				return OAuthInitiate.OFF;
			} else if (TextHelper.W(initiateOAuth, "GETANDREFRESH")) {
				return OAuthInitiate.GETANDREFRESH;
			} else if (TextHelper.W(initiateOAuth, "REFRESH")) {
				return OAuthInitiate.REFRESH;
			} else {
				if (DataHelper.ParseBoolean(initiateOAuth)) {
					// handle legacy TRUE setting
					return OAuthInitiate.GETANDREFRESH;
				} else {
					return OAuthInitiate.OFF;
				}
			}
		}
		/// <summary>
		/// Unset properties come back as an empty string, so every caller can test Length without
		/// checking for null.
		/// </summary>
		private String GetConnectionSetting(String settingName) {
			String setting = (connection.GetProperty(settingName) == null ? "" : connection.GetProperty(settingName));
			return setting;
		}

		/// <summary>
		/// Only checks that 'xauthproperties' names something; HasXAuthPropertyValues instead needs
		/// a value set for at least one listed name.
		/// </summary>
		private bool HasXAuthProperties() {
			String xauthProperties = OperationRegistry.ConnectionSettings.g("xauthproperties");
			return (xauthProperties.Length > 0);
		}
		/// <summary>
		/// Returns true at the first listed property with a non-empty value; the names are the
		/// entries StringUtil.S yields from 'xauthproperties' with ','.
		/// </summary>
		private bool HasXAuthPropertyValues() {
			String xauthProperties = OperationRegistry.ConnectionSettings.g("xauthproperties");
			if (xauthProperties.Length > 0) {
				String[] properties = StringUtil.S(xauthProperties, true, ',');
				foreach (String property in properties) {
					String pValue = GetConnectionSetting(property);
					if (pValue.Length > 0) {
						return true;
					}
				}
			}
			return false;
		}
		private void ExecuteGetFlow() {
			ExecuteOAuthFlow(FLOW_GET);
		}
		private void ExecuteRefreshFlow() {
			ExecuteOAuthFlow(FLOW_REFRESH);
		}
		private void ExecuteOAuthFlow(int type) {
			IKeyReference parameters = new IKeyReference();
			ItemList<IPropertyMap> results = null;
			// The timestamp is taken before the request, so CalculateOAuthNeeds measures a token's
			// age from the moment it was requested.
			connection.StoreProperty("_persist_token_timestamp", "" + Clock.c());
			switch (type) {
				case FLOW_GET:
					parameters.l("authmode", "APP");
					// The get flow sends authmode APP; the refresh flow sends the current refresh
					// token, which GetOAuthRefreshToken may take from the persisted copy.
					results = connection.ExecuteRequest("GetOAuthAccessToken.mirorel", parameters, 0, ExecuteFlags.Procedure);
					break;
				case FLOW_REFRESH:
					parameters.l("oauthrefreshtoken", GetOAuthRefreshToken());
					results = connection.ExecuteRequest("RefreshOAuthAccessToken.mirorel", parameters, 0, ExecuteFlags.Procedure);
					break;
			}

			// Only the row from results.W(0) is read. Each field found there is stored under both
			// its live and its _persist_ name, so SaveOAuthSettings can write it. Fields that wG
			// rejects leave both names unchanged.
			if (results.I() > 0) {
				IPropertyMap returnValue = results.W(0);
				String value = null;
				value = returnValue.PX("oauthaccesstoken");
				if (!StringUtil.wG(value)) {
					connection.StoreProperty("oauthaccesstoken", value);
					connection.StoreProperty("_persist_oauthaccesstoken", value);
				}
				value = returnValue.PX("oauthaccesstokensecret");
				if (!StringUtil.wG(value)) {
					connection.StoreProperty("oauthaccesstokensecret", value);
					connection.StoreProperty("_persist_oauthaccesstokensecret", value);
				}
				value = returnValue.PX("oauthrefreshtoken");
				if (!StringUtil.wG(value)) {
					connection.StoreProperty("oauthrefreshtoken", value);
					connection.StoreProperty("_persist_oauthrefreshtoken", value);
				}
				value = returnValue.PX("expiresin");
				if (!StringUtil.wG(value)) {
					connection.StoreProperty("expiresin", value);
					connection.StoreProperty("_persist_oauthexpiresin", value);
				}
				value = returnValue.PX("companyid");
				if (!StringUtil.wG(value)) {
					connection.StoreProperty("companyid", value);
					connection.StoreProperty("_persist_companyid", value);
				}
			}
		}
		/// <summary>
		/// No access token gives GET; a token without an expiry or timestamp gives GETANDREFRESH.
		/// long.Parse throws on non-numeric stored values. For expiresIn 3600, expiresMs is
		/// 3,600,000: an age up to 3,240,000 ms gives NONE, ages above that but below 3,601,000
		/// give REFRESH, and 3,601,000 or more gives EXPIRED.
		/// </summary>
		private AuthState CalculateOAuthNeeds() {
			if (GetOAuthAccessToken().Length <= 0) {
				return AuthState.GET;
			}
			String expiration = GetExpiration();
			String timestamp = GetConnectionSetting("_persist_token_timestamp");
			if (expiration.Length <= 0 || timestamp.Length <= 0) {
				return AuthState.GETANDREFRESH;
			}

			long expiresIn = long.Parse(expiration);

			if (expiresIn == -1) {
				// Non expiring token, no refresh necessary.
				return AuthState.NONE;
			}

			long tokenTS = long.Parse(timestamp);
			long now = Clock.c();
			long timeSinceIssued = now - tokenTS;
			// ExpiresIn is in seconds, convert to ms
			long expiresMs = expiresIn * 1000;
			// Refresh only once more than 90% of the token's lifetime has passed
			if (timeSinceIssued > (expiresMs * 0.9)) {
				// If more than the total time has passed, the token has expired
				if (timeSinceIssued >= (expiresMs + 1000)) {
					return AuthState.EXPIRED;
				} else {
					return AuthState.REFRESH;
				}
			}
			return AuthState.NONE;
		}

		/// <summary>
		/// FileLockKey is passed to StringUtil.N during the waits; OAuthLockKey guards
		/// EnsureAccessToken across all instances.
		/// </summary>
		private static Object FileLockKey = new Object();
		private static Object OAuthLockKey = new Object();
	}
}
