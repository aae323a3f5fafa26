/*
 * Runs accounting requests on a dedicated STA worker thread, against a local request processor, a
 * remote connector over HTTP, or a local point-of-sale connector. Each public entry point first
 * stores its arguments in fields, then starts the worker if needed, then sets iCurrentOperation to
 * a code. RunWorker dispatches on that code, stores the result in sResult and resets the code to
 * 0; WaitForWorker loops until it sees 0. A non-empty sSessionTicket marks an open persistent
 * session that later ExecuteRequest calls reuse. Such a session is closed when the settings differ
 * or when the inactivity deadline in dwLastTickCount passes. The property setters only store
 * values; OpenSession and ProcessRemoteRequest read them.
 */
using System;

namespace QuickBooksRequests
{
	internal sealed class QbSyncSession : IBlobWriter
	{
		#region Fields

		/// <summary>
		/// Request types received from callers. The 10x codes are intercepted by ExecuteRequest and
		/// never reach the processor as request kinds.
		/// </summary>
		private const int reqProcess = 0;
		private const int reqClose = 1;
		private const int reqOpenAndProcessRequest = 101;
		private const int reqCloseAfterProcessRequest = 102;
		private const int reqGetDllVersion = 103;
		private const int reqGetLastError = 104;

		/// <summary>
		/// Numeric policy values passed to the processor in OpenSession. The setters below accept
		/// only the matching names.
		/// </summary>
		private const int ump_Required = 1;
		private const int ump_Optional = 2;

		private const int pdp_Required = 1;
		private const int pdp_Optional = 2;
		private const int pdp_NotNeeded = 3;

		private string sSample;
		private string sQBApplicationID;
		private string sQBApplicationName;
		private string sQBCompanyFile;
		private string sResult;
		private string sHTTPUser;
		private string sHTTPURL;
		private string sHTTPProxy;
		/// <summary>
		/// bCanceled is set by AbortRequest and read by WaitForWorker after the wait ends.
		/// </summary>
		private bool bCanceled;
		private int iHTTPTimeout;
		/// <summary>
		/// This and the other request fields are overwritten by each entry point before the worker
		/// runs. They are therefore shared state between the calling thread and the worker.
		/// </summary>
		private int iReqType;
		private int iQBConnectionMode;
		private int iPersistentDelayAfterClose;
		private ProviderBase rPConfigurationSettings;
		private byte[] baFileData;
		/// <summary>
		/// InternalObject is the object both threads lock on. It is set only by the two-argument
		/// constructor, and lock needs a non-null object.
		/// </summary>
		private object InternalObject;
		private System.Threading.Thread oThread;
		internal string LastErrorDetail = "";
		private string sQBXMLVersion = "";
		private string sRecordToFile = "";
		private string sAppPath = "";
		private string sPosAppVersion = "Sync Client - www.sync-client.example";
		/// <summary>
		/// iCurrentOperation is the hand-off code between the threads. 0 means idle; 1 to 5 select
		/// the local, remote, open, close and point-of-sale operations in RunWorker.
		/// </summary>
		private int iCurrentOperation = 0;
		private int AuthFlags = 0;
		private bool bInteractiveLogin = false;
		private int iUserMessagePolicy = ump_Optional;
		private int iPersonalDataPolicy = pdp_Optional;
		private bool bPointOfSale = false;
		private string sQBPOSVersion = "11";
		private string sPointOfSaleSettings = "";
		private bool bQBPOSPractice = false;
		private bool bValidateQBXMLVersion = false;
		private int iDelayAfterOpen = 0;
		private bool bThreadRunning = false;
		private ICommandOptions pIQuickBooks = null;
		private string sSessionTicket = "";
		private string StringSus = "";
		/// <summary>
		/// iTimeoutMs holds the inactivity timeout in milliseconds. 0 disables the timeout and lets
		/// sessions opened for one request close after it.
		/// </summary>
		private int iTimeoutMs = 0;
		/// <summary>
		/// dwLastTickCount holds the Environment.TickCount deadline for closing an idle session, or
		/// 0 when no deadline is set.
		/// </summary>
		private int dwLastTickCount = 0;

		#endregion

		#region Constructors

		public QbSyncSession()
		{
		}

		#endregion

		#region Methods

		#pragma warning disable 1591
		public void SetAuthFlags(int i)
		{
			AuthFlags = i;
		}

		#pragma warning disable 1591
		public int GetAuthFlags()
		{
			int returnValue = AuthFlags;
			return returnValue;
		}

		#pragma warning disable 1591
		public void SetInteractiveLogin(bool b)
		{
			bInteractiveLogin = b;
		}

		#pragma warning disable 1591
		public bool GetInteractiveLogin()
		{
			bool returnValue = bInteractiveLogin;
			return returnValue;
		}

		#pragma warning disable 1591
		public void SetUserAgent(string value)
		{
			sPosAppVersion = value;
		}

		#pragma warning disable 1591
		public string GetUserAgent()
		{
			string returnValue = sPosAppVersion;
			return returnValue;
		}

		#pragma warning disable 1591
		/// <summary>
		/// Matching ignores case. Null or unrecognized text leaves the current policy unchanged, so
		/// the default stays umpOptional.
		/// </summary>
		public void SetUserMessagePolicy(string value)
		{
			value = value == null ? "" : value.ToLower();

// Constants are not case-sensitive.

			if (value.Equals("umpoptional"))
			{
				iUserMessagePolicy = ump_Optional;
			}
			else if (value.Equals("umprequired"))
			{
				iUserMessagePolicy = ump_Required;
			}
		}

		#pragma warning disable 1591
		/// <summary>
		/// Any stored value other than umpRequired is reported as "umpOptional".
		/// </summary>
		public string GetUserMessagePolicy()
		{
			string returnValue;

			switch(iUserMessagePolicy)
			{
			case ump_Optional:

				returnValue = "umpOptional";
				break;

			case ump_Required:

				returnValue = "umpRequired";
				break;

			default:

				returnValue = "umpOptional";
				break;
			}

			return returnValue;
		}

		#pragma warning disable 1591
		/// <summary>
		/// Same matching as SetUserMessagePolicy. Unrecognized text keeps the current value.
		/// </summary>
		public void SetPersonalDataPolicy(string value)
		{
			value = value == null ? "" : value.ToLower();

// Constants are not case-sensitive.

			if (value.Equals("pdpnotneeded"))
			{
				iPersonalDataPolicy = pdp_NotNeeded;
			}
			else if (value.Equals("pdpoptional"))
			{
				iPersonalDataPolicy = pdp_Optional;
			}
			else if (value.Equals("pdprequired"))
			{
				iPersonalDataPolicy = pdp_Required;
			}
		}

		#pragma warning disable 1591
		public string GetPersonalDataPolicy()
		{
			string returnValue;

			switch(iPersonalDataPolicy)
			{
			case pdp_NotNeeded:

				returnValue = "pdpNotNeeded";
				break;

			case pdp_Optional:

				returnValue = "pdpOptional";
				break;

			case pdp_Required:

				returnValue = "pdpRequired";
				break;

			default:

				returnValue = "pdpOptional";
				break;
			}

			return returnValue;
		}

		#pragma warning disable 1591
		public void SetPosMode(bool b)
		{
			bPointOfSale = b;
		}

		#pragma warning disable 1591
		public bool GetPosMode()
		{
			bool returnValue = bPointOfSale;
			return returnValue;
		}

		#pragma warning disable 1591
		public void SetPosVersion(string value)
		{
			sQBPOSVersion = value;
		}

		#pragma warning disable 1591
		public string GetPosVersion()
		{
			string returnValue = sQBPOSVersion;
			return returnValue;
		}

		#pragma warning disable 1591
		public void SetPosPractice(string value)
		{
			sPointOfSaleSettings = value;
		}

		#pragma warning disable 1591
		public string GetPosPractice()
		{
			string returnValue = sPointOfSaleSettings;
			return returnValue;
		}

		#pragma warning disable 1591
		public void SetPosPracticeEnabled(bool b)
		{
			bQBPOSPractice = b;
		}

		#pragma warning disable 1591
		public bool GetPosPracticeEnabled()
		{
			bool returnValue = bQBPOSPractice;
			return returnValue;
		}

		#pragma warning disable 1591
		public int GetDelayAfterOpen()
		{
			int returnValue = iDelayAfterOpen;
			return returnValue;
		}

		#pragma warning disable 1591
		public void SetDelayAfterOpen(int i)
		{
			iDelayAfterOpen = i;
		}

		#pragma warning disable 1591
		public void SetRecordFilePath(string value)
		{
			sRecordToFile = value;
		}

		#pragma warning disable 1591
		public string GetRecordFilePath()
		{
			string returnValue = sRecordToFile;
			return returnValue;
		}

		#pragma warning restore 1591

		#pragma warning disable 1591
		/// <summary>
		/// The only constructor that sets the lock object and the settings provider. Settings that
		/// are not a ProviderBase are stored as null.
		/// </summary>
		public QbSyncSession(object aSynchronizingObject, object aConfigurationSettings)
		{
			InternalObject = aSynchronizingObject;
			SetContext(  aConfigurationSettings);
		}

		#pragma warning disable 1591
		public int GetTimeoutSeconds()
		{
			// Integer division by 1000, so a stored 1500 ms would read back as 1 second.
			int returnValue = iTimeoutMs / 1000;
			return returnValue;
		}

		#pragma warning disable 1591
		public void SetTimeoutSeconds(int i)
		{
			// The value is stored in milliseconds, so 30 becomes 30000.
			iTimeoutMs = i * 1000;
		}

		#pragma warning disable 1591
		public string GetSessionTicket()
		{
			string returnValue = sSessionTicket;
			return returnValue;
		}

// The callers' names (the connector server, the components) of the members above.
		public string GetTicket() { return GetSessionTicket(); }
		public int GetPersistentIdleTimeout() { return GetTimeoutSeconds(); }
		public void SetPersistentIdleTimeout(int i) { SetTimeoutSeconds(i); }
		public void CheckIdle() { CheckSessionTimeout(); }
		public bool IsQbpos() { return GetPosMode(); }
		public void SetQbpos(bool b) { SetPosMode(b); }
		public string GetQbposVersion() { return GetPosVersion(); }
		public void SetQbposVersion(string value) { SetPosVersion(value); }
		public bool IsQbposPractice() { return GetPosPracticeEnabled(); }
		public void SetQbposPractice(bool b) { SetPosPracticeEnabled(b); }
		public string GetQbposComputerName() { return GetPosPractice(); }
		public void SetQbposComputerName(string value) { SetPosPractice(value); }
		#pragma warning restore 1591

		#pragma warning disable 1591
		/// <summary>
		/// iCurrentOperation is reset to 0 before Start, so the new thread idles until the caller
		/// sets a code. The caller must set the fields before calling this and the code after it.
		/// </summary>
		private void StartWorker()
		{
			iCurrentOperation = 0;
			bThreadRunning = true;
			oThread = new System.Threading.Thread(new System.Threading.ThreadStart(RunWorker));
			oThread.SetApartmentState(System.Threading.ApartmentState.STA);
			oThread.Start();
		}

		#pragma warning disable 1591
// Waits until the worker thread has finished the current operation.
		private string WaitForWorker()
		{
			// The lock is taken on the same object RunWorker holds, and the loop waits here until
			// the worker has reset the code to 0.
			lock(InternalObject)
			{
				ThreadUtil.v(InternalObject);

				while(iCurrentOperation != 0)
				{
					rPConfigurationSettings.gw(100);
				}
			}

			// After an abort, the fixed error string replaces whatever the worker stored.
			if (bCanceled)
			{
				return "Error: " + 12345;
			}

			return sResult;
		}

		#pragma warning disable 1591
		private void SetContext(object rpconfigurationsettings)
		{
			if (rpconfigurationsettings is ProviderBase)
			{
				rPConfigurationSettings = (ProviderBase)rpconfigurationsettings;
			}
			else
			{
				rPConfigurationSettings = null;
			}
		}

		#pragma warning restore 1591

		/// <summary>
		/// H forwards a status message only when the settings provider is a QbConnection; otherwise
		/// the message is dropped.
		/// </summary>
		private void H(string str)
		{
			if (rPConfigurationSettings != null)
			{
				if (rPConfigurationSettings is QbConnection)
				{
					((QbConnection)(object)rPConfigurationSettings).NotifyMessage(str);
				}
			}
		}

		/// <summary>
		/// When this is true, the full request and response texts are also sent through H.
		/// </summary>
		private bool IsTraceEnabled()
		{
			if (rPConfigurationSettings != null)
			{
				if (rPConfigurationSettings is QbConnection)
				{
					return ((QbConnection)(object)rPConfigurationSettings).IsDebugTrace();
				}
			}

			return false;
		}

		#pragma warning disable 1591
// Runs the request on the worker thread and returns its result.
		public string SendRequestWithPath(string sample, string apppath)
		{
			// Point-of-sale path: sAppPath is the target handed to the local connector's uf in
			// ProcessPosRequest.
			bCanceled = false;

// Store the passed-in parameter in a temp member variable.

			sSample = sample;
			sAppPath = apppath;

			StartWorker();
			iCurrentOperation = 5;

			string returnString = WaitForWorker();
			// Clearing the flag ends RunWorker's loop, so each call of this kind uses its own
			// worker thread.
			bThreadRunning = false;

			return returnString;
		}

		#pragma warning disable 1591
// Runs the request on the worker thread and returns its result.
// The names of httpuser, httpurl and httpproxy are swapped: ProcessRemoteRequest posts to httpuser (the Remote
// Connector URL) as httpurl's user with httpproxy's password (the client's uf, AW and Au).
		public string SendRemoteRequest(string xmldata, int reqtype, string httpuser, string httpurl, string httpproxy, int httptimeout, string qbapplicationid, string qbapplicationname, string qbcompanyfile, int qbconnectionmode, int delayafterclose, string qbxmlversion, byte[] filedata)
		{
			// The file data is kept for WriteBlobFile, which may set the cancel flag while the
			// remote request runs.
			bCanceled = false;

// Store the passed-in parameter in a temp member variable.

			sSample = xmldata;
			iReqType = reqtype;
			sHTTPUser = httpuser;
			sHTTPURL = httpurl;
			sHTTPProxy = httpproxy;
			iHTTPTimeout = httptimeout;
			sQBApplicationID = qbapplicationid;
			sQBApplicationName = qbapplicationname;
			sQBCompanyFile = qbcompanyfile;
			iQBConnectionMode = qbconnectionmode;
			iPersistentDelayAfterClose = delayafterclose;
			sQBXMLVersion = qbxmlversion;
			baFileData = filedata;

			StartWorker();

			iCurrentOperation = 2;

			string returnString = WaitForWorker();
			// The remote path never keeps a session, so the worker stops after every request.
			bThreadRunning = false;

			return returnString;
		}

		#pragma warning disable 1591
		public string ExecuteRequest(string xmldata, int reqtype, string sqbApplicationId, string sqbApplicationName, string sqbCompanyFile, int iqbConnectionMode, bool bValidateClientVersion, int iqbDelayAfterClose, string sqbXMLVersion)
		{
			bCanceled = false;

			// The comparison runs before the fields are overwritten, so it compares the new
			// arguments with the settings of the session already open. All string arguments must
			// be non-null.
			if (CheckNotOkayToPersist(reqtype, sqbApplicationId, sqbApplicationName, sqbCompanyFile, iqbConnectionMode, sqbXMLVersion))
			{
// Need to reconnect.

				H("Need to close old persistent connection.");
				CloseSession();
			}

// Store the passed-in parameter in a temp member variable.

			sSample = xmldata;
			iReqType = reqtype;
			sQBApplicationID = sqbApplicationId;
			sQBApplicationName = sqbApplicationName;
			sQBCompanyFile = sqbCompanyFile;
			iQBConnectionMode = iqbConnectionMode;
			iPersistentDelayAfterClose = iqbDelayAfterClose;
			sQBXMLVersion = sqbXMLVersion;

			bValidateQBXMLVersion = bValidateClientVersion;

			// A worker is started only when no session is open. With an open session, the worker
			// from the earlier call is still looping and picks up the new code.
			if (sSessionTicket.Equals(""))
// Open needs to occur.
			{
				StartWorker();
			}

			// 101 only opens the session and 102 only closes it; neither processes sSample. The
			// close code leaves sResult unchanged, so the caller gets the value the previous
			// operation stored.
			if (reqtype == reqOpenAndProcessRequest)
			{
				iCurrentOperation = 3;
			}
			else if (reqtype == reqCloseAfterProcessRequest)
			{
				iCurrentOperation = 4;
			}
			else
			{
				iCurrentOperation = 1;
			}

			string returnString = WaitForWorker();

			// The worker is stopped only when no session remains open afterwards. A persistent
			// session keeps its worker alive for the next call.
			if (sSessionTicket.Equals(""))
// Open needed to occur.
			{
				bThreadRunning = false;
			}

			return returnString;
		}

		#pragma warning disable 1591
		/// <summary>
		/// Interrupt requires that a worker was started; oThread is set only by StartWorker.
		/// </summary>
		public void AbortRequest()
		{
			bCanceled = true;
			oThread.Interrupt();
		}

		#pragma warning disable 1591
// Main worker method. Spun off in different thread.
		public void RunWorker()
		{
			lock(InternalObject)
			{
				while(bThreadRunning)
				{
					if (iCurrentOperation != 0 /* none */)
					{
						switch(iCurrentOperation)
						{
						case 1:

							sResult = ProcessLocalRequest();
							break;

						case 2:

							sResult = ProcessRemoteRequest();
							break;

						case 3:

							sResult = OpenSession();
							break;

						case 4:

							CloseSession();
							break;
						case 5:
							sResult = ProcessPosRequest();
							break;
						}

						iCurrentOperation = 0;
					}

					ThreadUtil.v(InternalObject);
					ThreadUtil.R(InternalObject, 100);
				}
			}
		}
		#pragma warning restore 1591

		#pragma warning disable 1591
		/// <summary>
		/// Picks the processor object. Outside point-of-sale mode, the current adapter gets a rank:
		/// Legacy is 1, RequestProcessorAdapter is 2, and null or anything else is 0. Rank 2 is
		/// required when the qbXML version is empty or when QbConnection.IsVersionNewer(version,
		/// "3.0") is true; otherwise rank 1 is required. An adapter with at least the required rank
		/// is kept, so a rank-2 adapter also serves rank-1 requests. Otherwise the session is
		/// closed and the required adapter is created.
		/// </summary>
		private void EnsureProcessor()
		{
			if (!bPointOfSale)
			{
				int pluginVersion = 0;
				int iExpectedPluginVersion;

				if (pIQuickBooks == null)
				{
					pluginVersion = 0; /* unknown */
				}
				else
				{
					if (pIQuickBooks is LegacyRequestProcessorAdapter)
					{
						pluginVersion = 1;
// V1.x
					}
					else
					{
						if (pIQuickBooks is RequestProcessorAdapter)
						{
							pluginVersion = 2; /* V2.x */
						}
					}
				}

				iExpectedPluginVersion = 1;
				if (QbConnection.IsVersionNewer(sQBXMLVersion, "3.0"))
				{
					iExpectedPluginVersion = 2;
				}
				if (sQBXMLVersion.Length == 0)
				{
					iExpectedPluginVersion = 2;
				}

				if (pluginVersion >= iExpectedPluginVersion)
				{
					return;
// we are using the "right" plugin.
				}

				if (pIQuickBooks != null)
				{
					CloseSession();
				}

				if (iExpectedPluginVersion == 1)
				{
					pIQuickBooks = new LegacyRequestProcessorAdapter();
				}
				else if (iExpectedPluginVersion == 2)
				{
					pIQuickBooks = new RequestProcessorAdapter();
				}
				return;
			}

// When talking to Point of Sale, access is always provided by its own session object.
			if (pIQuickBooks != null)
			{
				CloseSession();
// Release the old object.
			}

			pIQuickBooks = new QbPosConnectionSession();
		}

		#pragma warning disable 1591
// Closes the connection if we have been inactive too long.
		public void CheckSessionTimeout()
		{
			// Three early exits: no timeout configured, no deadline set, or no open session.
			if (iTimeoutMs == 0) // not doing an inactivity timeout
			{
				return;
			}

			if (dwLastTickCount == 0)
			{
				return;
			}

			if (sSessionTicket.Length == 0)
			{
				return;
			}

			// The deadline comes from ResetInactivityTimer. With a 30-second timeout set at
			// TickCount 1,000,000, the session closes once TickCount exceeds 1,030,000.
			if (System.Environment.TickCount > dwLastTickCount)
			{
				H("QuickBooks persistent connection timeout. Closing the connection/session.");
				CloseSession();
			}
		}

		#pragma warning disable 1591
// Returns true if the open session does not match the requested settings.

		private bool CheckNotOkayToPersist(int reqtype, string sqbApplicationId, string sqbApplicationName, string sqbCompanyFile, int iqbConnectionMode, string sqbXMLVersion)
		{
			if (sSessionTicket.Length == 0)
			{
				return false; // In effect, but unimportant since no connection is open.
			}

			// A close request never counts as a mismatch, so it closes the session that is open
			// instead of first reopening it.
			if (reqtype == reqCloseAfterProcessRequest)
			{
				return false;
// Special consideration given to this code.
			}

			if (!sqbApplicationId.Equals(sQBApplicationID))
			{
				return true;
			}

			if (!sqbApplicationName.Equals(sQBApplicationName))
			{
				return true;
			}

			if (!sqbCompanyFile.Equals(sQBCompanyFile))
			{
				return true;
			}

			if (iqbConnectionMode != iQBConnectionMode)
			{
				return true;
			}

			// This is the same rank test as EnsureProcessor. A session open on an adapter of too
			// low a rank for the new qbXML version must be closed, so a suitable adapter can be
			// created.
			if (!bPointOfSale)
			{
				int pluginVersion = 0;
				int iExpectedPluginVersion;

				if (pIQuickBooks == null)
				{
					pluginVersion = 0; /* unknown */
				}
				else
				{
					if (pIQuickBooks is LegacyRequestProcessorAdapter)
					{
						pluginVersion = 1;
// V1.x
					}
					else
					{
						if (pIQuickBooks is RequestProcessorAdapter)
						{
							pluginVersion = 2; /* V2.x */
						}
					}
				}

				iExpectedPluginVersion = 1;
				if (QbConnection.IsVersionNewer(sQBXMLVersion, "3.0"))
				{
					iExpectedPluginVersion = 2;
				}
				if (sQBXMLVersion.Length == 0)
				{
					iExpectedPluginVersion = 2;
				}

				if (pluginVersion < iExpectedPluginVersion)
				{
					return true;
// right plugin not active: re-construct.
				}
			}

			return false;
		}

		#pragma warning disable 1591
		private void ResetInactivityTimer()
		{
			if (iTimeoutMs > 0)
			{
				// The deadline is pushed forward after every processed request, so only inactivity
				// closes the session.
				dwLastTickCount = System.Environment.TickCount + iTimeoutMs;
			}
			else
			{
				dwLastTickCount = 0;
			}
		}

		#pragma warning disable 1591
// Opens the connection and the session with the company file.
		public string OpenSession()
		{
			EnsureProcessor();

			StringSus = "";
			// The session settings go to the processor before SetCommandPair, in this fixed order.
			pIQuickBooks.SetRetryCount(this.AuthFlags);
			pIQuickBooks.SetEnabled(this.bInteractiveLogin);
			pIQuickBooks.SetBatchSize(this.iUserMessagePolicy);
			pIQuickBooks.SetIsolation(this.iPersonalDataPolicy);
			pIQuickBooks.SetLogged(this.bValidateQBXMLVersion);

			if (bPointOfSale)
			{
				pIQuickBooks.SetLabel(sQBPOSVersion);
				pIQuickBooks.SetTransaction(bQBPOSPractice);
				if (sPointOfSaleSettings.Length > 0)
				{
					pIQuickBooks.SetHost(sPointOfSaleSettings);
				}
			}

			string sActualId;
			sActualId = sQBApplicationID;
			// In point-of-sale mode an empty application ID is replaced by "POSAppID" before
			// SetCommandPair.
			if (bPointOfSale && sActualId.Length == 0)
			{
				sActualId = "POSAppID";
// POS mode needs *something* here.
			}
			pIQuickBooks.SetCommandPair(sActualId, sQBApplicationName);
			// A non-zero GetTimeoutValue marks a failure. The error text is "Error: " plus the
			// code, with GetDatabase text added in point-of-sale mode. Dropping pIQuickBooks makes
			// EnsureProcessor build a new object next time.
			if (pIQuickBooks.GetTimeoutValue() != 0)
			{
				StringSus = (!GetPosMode()) ? ("Error: " + pIQuickBooks.GetTimeoutValue()) : ("Error: " + pIQuickBooks.GetTimeoutValue() + " " + pIQuickBooks.GetDatabase());
				pIQuickBooks = null;
				return StringSus;
			}

			H("Connection to QuickBooks opened.");

			// The ticket returned here is what marks the session as open for every other method.
			sSessionTicket = pIQuickBooks.FormatText(sQBCompanyFile, iQBConnectionMode);
			if (pIQuickBooks.GetTimeoutValue() != 0)
			{
				StringSus = (!GetPosMode()) ? ("Error: " + pIQuickBooks.GetTimeoutValue()) : ("Error: " + pIQuickBooks.GetTimeoutValue() + " " + pIQuickBooks.GetDatabase());
				pIQuickBooks.ClearCommand();
				pIQuickBooks = null;
				return StringSus;
			}

			if (iDelayAfterOpen > 0)
			{
				System.Threading.Thread.Sleep(iDelayAfterOpen);
			}

			H("Session with company file opened.");
			// Success returns an empty string. On failure the error text is also kept in StringSus
			// for ProcessLocalRequest.
			return "";
		}

		#pragma warning disable 1591
// Essentially close the current persistent connection, if any.
		public void CloseSession()
		{
			// An empty ticket means no session. This makes repeated closes harmless and means
			// EnsureProcessor only closes when something is open.
			if (sSessionTicket.Equals("")) // Already closed.
			{
				return;
			}

			StringSus = "";

			pIQuickBooks.SetCommandText(sSessionTicket);

			H("Session with company file closed.");

			pIQuickBooks.ClearCommand();

			H("Connection to QuickBooks closed.");

			// Clearing the ticket and the deadline together stops CheckSessionTimeout from acting
			// on a closed session.
			sSessionTicket = "";
			dwLastTickCount = 0;

			if (iPersistentDelayAfterClose > 0)
			{
				System.Threading.Thread.Sleep(iPersistentDelayAfterClose);
			}

			pIQuickBooks.Reset();
		}

		#pragma warning disable 1591
// Essentially do a prepare, open (if applicable), request, close (if applicable).
		private string ProcessLocalRequest()
		{
			// bOpenNow records whether this call opens the session. Unless a timeout keeps it,
			// such a session is closed again before returning.
			string returnData = "";

			bool bOpenNow = sSessionTicket.Equals("");

			// A reqClose request clears the stored company file before the session is opened.
			if (iReqType == reqClose)
			{
				sQBCompanyFile = "";
			}

			EnsureProcessor(); // Get the right "connection" object.

			if (sSessionTicket.Equals("") && iReqType != reqCloseAfterProcessRequest) // One must be opened.
			{
				// On a failed open, the error text stored by OpenSession is returned and nothing
				// is posted.
				if (!OpenSession().Equals("")) // Failure code.
				{
					return StringSus; // Since the error was from OpenSession.
				}
			}

			H("Posting data to QuickBooks request processor.");

			switch(iReqType)
			{
			case reqProcess:

				if (IsTraceEnabled())
				{
					H(sSample);
				}
				returnData = pIQuickBooks.ReplaceText(sSessionTicket, sSample);
				ResetInactivityTimer();

				if (bOpenNow && iTimeoutMs > 0)
				{
// An inactivity timeout keeps the session open.
					bOpenNow = false;
				}

				break;

			case reqClose:

				returnData = pIQuickBooks.SetDatabase(sSessionTicket);
				ResetInactivityTimer();

				if (bOpenNow && iTimeoutMs > 0)
				{
// An inactivity timeout keeps the session open.
					bOpenNow = false;
				}

				break;

			// GetFlags and GetMode give the major and minor parts. For example, 13 and 0 give
			// "13.0". A -1 in either part gives the fixed message instead.
			case reqGetDllVersion:

				int major;
				int minor;

				major = pIQuickBooks.GetFlags();
				minor = pIQuickBooks.GetMode();

				if (major == -1 || minor == -1)
				{
					returnData = "Unable to determine Request Processor DLL version.";
				}
				else
				{
					returnData = major + "." + minor;
				}

				ResetInactivityTimer();

				if (bOpenNow && iTimeoutMs > 0)
				{
// An inactivity timeout keeps the session open.
					bOpenNow = false;
				}

				break;

			case reqGetLastError:

				returnData = pIQuickBooks.SetUser(sSessionTicket);
				ResetInactivityTimer();

				if (bOpenNow && iTimeoutMs > 0)
				{
// An inactivity timeout keeps the session open.
					bOpenNow = false;
				}

				break;

			default:

				returnData = "";
				break;
			}

			H("Response received from QuickBooks request processor.");

			// A processor error overrides any returned data with "Error: " plus the code.
			if (pIQuickBooks.GetTimeoutValue() != 0)
			{
				returnData = "Error: " + pIQuickBooks.GetTimeoutValue();
			}

			// With iTimeoutMs at 0, a session opened for this request is closed here. With a
			// timeout it stays open until CheckSessionTimeout, a settings mismatch or a close
			// request.
			if (bOpenNow)
			{
// The session was opened for this request only.
				CloseSession();
			}

			if (IsTraceEnabled())
			{
				H(returnData);
			}

			return returnData;
		}

		#pragma warning disable 1591
// Sends the request to the Remote Connector.
		private string ProcessRemoteRequest()
		{
			RemoteConnectorClient http = null;
			string header;

			try
			{
				// Passing this makes this session the blob writer, so WriteBlobFile can cancel on
				// matching data. A failing oL("*") call is ignored.
				http = new RemoteConnectorClient(this, new object());
				try
				{
					http.oL("*");
				}
				catch (SdkException)
				{
				}

				http.AW(this.sHTTPURL);
				http.Au(this.sHTTPProxy);
				// A timeout of 0 falls back to 30.
				http.gm((this.iHTTPTimeout == 0) ? 30 : this.iHTTPTimeout);

				if (this.sPosAppVersion != null && this.sPosAppVersion.Length > 0)
				{
					http.Af(this.sPosAppVersion);
				}

				// Header lines are joined with CRLF. The MIC line has no trailing CRLF, and the
				// optional AuthFlags line brings its own leading CRLF, so the block never ends in
				// a line break.
				header = "";
				header = header + "X-AcctSyncVersion: 1.0.2\r\n";
				header = header + "X-AcctSyncInteractionType: " + iReqType + "\r\n";
				if (sQBApplicationID != null && !sQBApplicationID.Equals(""))
				{
					header = header + "X-AcctSyncApplicationId: " + sQBApplicationID + "\r\n";
				}
				header = header + "X-AcctSyncApplicationName: " + sQBApplicationName + "\r\n";
				if (sQBCompanyFile != null && !sQBCompanyFile.Equals(""))
				{
					header = header + "X-AcctSyncCompanyFile: " + sQBCompanyFile + "\r\n";
				}
				header = header + "X-AcctSyncConnectionMode: " + iQBConnectionMode + "\r\n";
				header = header + "X-QBXMLVersion: " + sQBXMLVersion + "\r\n";
				header = header + "X-QBPOS: " + (bPointOfSale ? "True" : "False") + "\r\n";
				if (bPointOfSale)
				{
					header = header + "X-QBPOSPractice: " + (bQBPOSPractice ? "True" : "False") + "\r\n";
					header = header + "X-QBPOSVersion: " + sQBPOSVersion + "\r\n";
				}
				if (iDelayAfterOpen > 0)
				{
					header = header + "X-DelayAfterOpen: " + iDelayAfterOpen + "\r\n";
				}

				// The checksum is computed over sSample, so any change to the payload must happen
				// before this line.
				header = header + "X-AcctSyncMIC: " + Checksum.ComputeChecksum(sSample);

				if (this.AuthFlags != 0)
				{
					header = header + "\r\nX-AcctSyncAuthFlags: " + this.AuthFlags;
				}
				http.JA(header);

				if (sRecordToFile != null && !sRecordToFile.Equals(""))
				{
// The web service records all its activity in this file.

					http.t("RecordToFile=\"" + sRecordToFile + "\"");
				}

				// Firewall, proxy and local binding settings are copied only when the settings
				// provider is a QbConnection.
				if (this.rPConfigurationSettings != null && this.rPConfigurationSettings is QbConnection)
				{
					http.YO().uT(((QbConnection)(object)rPConfigurationSettings).FirewallHost);
					http.YO().uC(((QbConnection)(object)rPConfigurationSettings).FirewallPassword);
					http.YO().ub(((QbConnection)(object)rPConfigurationSettings).FirewallPort);
					http.YO().ud(((QbConnection)(object)rPConfigurationSettings).FirewallType);
					http.YO().uh(((QbConnection)(object)rPConfigurationSettings).FirewallUser);
					http.Hp().B(((QbConnection)(object)rPConfigurationSettings).ProxyAuthorization);
					http.Hp().y(((QbConnection)(object)rPConfigurationSettings).ProxyPassword);
					http.Hp().c(((QbConnection)(object)rPConfigurationSettings).ProxyPort);
					http.Hp().I(((QbConnection)(object)rPConfigurationSettings).ProxySsl);
					http.Hp().x(((QbConnection)(object)rPConfigurationSettings).ProxyServer);
					http.Hp().e(((QbConnection)(object)rPConfigurationSettings).ProxyUser);
					http.or(((QbConnection)(object)rPConfigurationSettings).LocalHost);
					http.oj(((QbConnection)(object)rPConfigurationSettings).LocalPort);
				}

				http.AN(TextCodec.CC(sSample));
				http.JC(0);

				H("Posting data to Remote Connector.");
				if (IsTraceEnabled())
				{
					H(sSample);
				}

				// The request is posted to sHTTPUser; the response is read from Hm afterwards.
				http.uf(sHTTPUser);

				H("Response received from Remote Connector.");

				byte[] dataBuffer;
				dataBuffer = http.Hm();
				if (IsTraceEnabled())
				{
					H(TextCodec.N(dataBuffer));
				}

				// A response ending in bytes 13 then 10 (CR LF) loses those two bytes before
				// decoding. Point-of-sale responses are decoded with TextCodec.G or Cu, others
				// with D or N.
				if (dataBuffer.Length > 1)
				{
					if (dataBuffer[dataBuffer.Length - 1] == 10)
					{
						if (dataBuffer[dataBuffer.Length - 2] == 13)
						{
							if (!this.bPointOfSale)
							{
								return TextCodec.D(dataBuffer, 0, dataBuffer.Length - 2);
							}
							return TextCodec.G(dataBuffer, 0, dataBuffer.Length - 2);
						}
					}
				}

				if (!this.bPointOfSale)
				{
					return TextCodec.N(dataBuffer);
				}
				return TextCodec.Cu(dataBuffer);
			}
			catch (System.Exception e)
			{
				string eMsg;
				eMsg = SdkException.MessageOf(e);
				string htmlMsg;
				htmlMsg = "517 Server Error: ";
				int htmlIndex;
				// When the message contains the "517 Server Error: " marker, the parts of eMsg
				// before and after the marker are passed through TextCodec.B and sy and joined.
				// The marker itself is left out.
				htmlIndex = eMsg.IndexOf(htmlMsg);
				if (htmlIndex != -1)
				{
				    eMsg = TextCodec.B(eMsg, 0, htmlIndex) + TextCodec.sy(eMsg, htmlIndex + htmlMsg.Length);
				}
				this.LastErrorDetail = eMsg;
				// Every failure returns the same "Error: -4"; the message is kept in
				// LastErrorDetail.
				return "Error: -4";
			}
		}

		#pragma warning disable 1591
		private string ProcessPosRequest()
		{
			LocalConnectorClient pS = null;
			try
			{
				if (IsTraceEnabled())
				{
					H("Posting Data.");
					H(sSample);
				}
				
				pS = new LocalConnectorClient(this, new object());
				
				pS.AN(TextCodec.CC(sSample));
				pS.JC(0);
				int timeout;
				// The settings provider must be a QbConnection here, since it is cast without a
				// check. A timeout of 0 falls back to 30.
				timeout = ((QbConnection)rPConfigurationSettings).f;
				pS.gm((timeout == 0) ? 30 : timeout);
				pS.Ar("");
				
				if (sRecordToFile != null && !sRecordToFile.Equals(""))
				{
// The web service records all its activity in this file.

					pS.t("RecordToFile=\"" + sRecordToFile + "\"");
				}


				if (this.rPConfigurationSettings != null && this.rPConfigurationSettings is QbConnection)
				{
					pS.YO().uT(((QbConnection)rPConfigurationSettings).FirewallHost);
					pS.YO().uC(((QbConnection)rPConfigurationSettings).FirewallPassword);
					pS.YO().ub(((QbConnection)rPConfigurationSettings).FirewallPort);
					pS.YO().ud(((QbConnection)rPConfigurationSettings).FirewallType);
					pS.YO().uh(((QbConnection)rPConfigurationSettings).FirewallUser);
					pS.Hp().B(((QbConnection)rPConfigurationSettings).ProxyAuthorization);
					pS.Hp().y(((QbConnection)rPConfigurationSettings).ProxyPassword);
					pS.Hp().c(((QbConnection)rPConfigurationSettings).ProxyPort);
					pS.Hp().I(((QbConnection)rPConfigurationSettings).ProxySsl);
					pS.Hp().x(((QbConnection)rPConfigurationSettings).ProxyServer);
					pS.Hp().e(((QbConnection)rPConfigurationSettings).ProxyUser);
				}

				pS.uf(sAppPath);
				
				if (IsTraceEnabled())
				{
					H("Received Response.");
					H(TextCodec.N(pS.Hm()));
				}
				
				
				return TextCodec.N(pS.Hm());
			}
			catch (SdkException e)
			{
				string errorPage;
				// Only SdkException is caught. The connector's response text is added to the
				// detail, cut through TextCodec.B when it is longer than 500 characters.
				errorPage = TextCodec.N(pS.Hm());
				if (errorPage.Length > 500)
				{
					errorPage = TextCodec.B(errorPage, 0, 500);
				}
				this.LastErrorDetail = e.ErrorMessage() + ": " + errorPage;
				return "Error: -4";
			}
		}

		#pragma warning disable 1591
		public void SetFileName(string str)
		{
		}

		#pragma warning disable 1591
		public void WriteBlobFile(byte[] data, string method, string url, string m_strContentType, bool[] cancel)
		{
			// If the filter data matches, cancel the request
			if (baFileData != null && TextCodec.z(data, baFileData))
			{
				cancel[0] = true;
			}
		}

		#pragma warning restore 1591

		#endregion

	}
}
