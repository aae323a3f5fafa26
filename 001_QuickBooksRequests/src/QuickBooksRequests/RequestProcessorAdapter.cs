/*
 * Wraps a COM request-processor object behind ICommandOptions and turns COM failures into a stored
 * numeric code instead of exceptions. SetCommandPair creates the object and casts it. When the
 * object supports the authorized interface, it also pushes the stored preferences, and then it
 * starts the session, so the preference setters must be called before it. The connection and
 * request methods forward to the stored processor and return "" or -1 on a COMException. The code
 * stays available to GetTimeoutValue until Reset clears it. The host, label and practice-mode
 * accessors keep no state here.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
namespace QuickBooksRequests
{
    // .NET COM Interop Wrapper object for the RequestProcessor ActiveX object.
    internal sealed class RequestProcessorAdapter : ICommandOptions
    {

        //Private member variables
        int errorCode = 0;
        /// <summary>
        /// Set by SetCommandPair and left null if creation or the cast fails, so every forwarding
        /// method depends on that setup having succeeded.
        /// </summary>
        IExtendedRequestProcessor processor;
        /// <summary>
        /// Sent during SetCommandPair only when nonzero; the default 0 means no call is made for
        /// it.
        /// </summary>
        int authFlags = 0;
        bool readOnly = false;
        /// <summary>
        /// The default 2 takes the iAUP_Allow branch, as does every value other than 1.
        /// </summary>
        int unattendedModePref = 2;
        /// <summary>
        /// The default 2 maps to iPDPP_AskAlways in SetCommandPair.
        /// </summary>
        int personalDataPref = 2;
        /// <summary>
        /// When true and the object implements IAuthorizedRequestProcessor, SetCommandPair opens
        /// with the ipt_Mixed flag instead of the plain two-argument call.
        /// </summary>
        bool useMixedSession = false;

        //Public member functions
        // RequestProcessorAdapter is the constructor for the object
        public RequestProcessorAdapter() { errorCode = 0; }

        //Function used to clear all error codes from the wrapped object.
        public void Reset() { errorCode = 0; }

        //This function initializes the Request Processor object.
        public void SetCommandPair(string ticket, string appName)
        {
            //Create the actual object and save the reference to it as the interface
            //that it needs to support.
            Object comObject;
            // On a creation failure the COM ErrorCode is stored, or -1 for any other exception,
            // and the method returns early so processor stays unset.
            try
            {
                comObject = new ExtendedRequestProcessorCoClass();
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                return;
            }
            catch (Exception ex)
            {
                errorCode = -1;
                return;
            }
            try
            {
                // A failed cast records -2 and returns before any preference or session call is
                // made.
                this.processor = (IExtendedRequestProcessor)comObject;
            }
            catch (InvalidCastException ex)
            {
                errorCode = -2;		//Interface not supported by the object.
                return;
            }
            //Turn on AuthFlags (if possible and requested)
            IAuthorizedRequestProcessor authorizedProcessor;
            IPreferenceProvider preferences;
            IComMessenger messenger;
            // Preferences are applied only when the object implements IAuthorizedRequestProcessor
            // and the object returned by C() is an IComMessenger; otherwise this whole block is
            // skipped without recording anything.
            if (this.processor is IAuthorizedRequestProcessor)
            {
                authorizedProcessor = (IAuthorizedRequestProcessor)(this.processor);
                preferences = authorizedProcessor.C();
                messenger = null;
                if (preferences is IComMessenger) messenger = (IComMessenger)preferences;
                if (messenger != null)
                {
                    // Unlike the rest of the class, failures in this preference block are not
                    // stored in errorCode but rethrown as SdkException 701, so callers of
                    // SetCommandPair must expect an exception from here.
                    try
                    {
                        if (GetRetryCount() != 0)
                            messenger.D(GetRetryCount());
                    }
                    catch (COMException csex)
                    {
                        throw new SdkException(701, "The current Request Processor does not support AuthFlags.");
                    }
                    catch (Exception ex)
                    {
                        throw new SdkException(701, "The current Request Processor does not support AuthFlags.");
                    }
                    try
                    {
                        // The read-only flag is always sent once a messenger is found, even when
                        // it is false.
                        messenger.u(IsEnabled());
                    }
                    catch (COMException csex)
                    {
                        throw new SdkException(701, "The current Request Processor does not support PutIsReadOnly.");
                    }
                    catch (Exception ex)
                    {
                        throw new SdkException(701, "The current Request Processor does not support PutIsReadOnly.");
                    }
                    try
                    {
                        // Mapping: 1 gives iAUP_NoUI, while 2 and any other value, for example 0
                        // or 5, give iAUP_Allow.
                        switch (GetBatchSize())
                        {
                            case 2:
                                messenger.V(UnattendedMode.iAUP_Allow);
                                break;
                            case 1:
                                messenger.V(UnattendedMode.iAUP_NoUI);
                                break;
                            default:
                                messenger.V(UnattendedMode.iAUP_Allow);
                                break;
                        }
                    }
                    catch (COMException csex)
                    {
                        throw new SdkException(701, "The current Request Processor does not support PutUnattendedModePref.");
                    }
                    catch (Exception ex)
                    {
                        throw new SdkException(701, "The current Request Processor does not support PutUnattendedModePref.");
                    }
                    try
                    {
                        // Mapping: 3 gives iPDPP_AlwaysAllow, 1 gives iPDPP_NeverAllow, and 2 or
                        // any other value, for example 7, gives iPDPP_AskAlways.
                        switch (GetIsolation())
                        {
                            case 3:
                                messenger.t(PersonalDataPref.iPDPP_AlwaysAllow);
                                break;
                            case 2:
                                messenger.t(PersonalDataPref.iPDPP_AskAlways);
                                break;
                            case 1:
                                messenger.t(PersonalDataPref.iPDPP_NeverAllow);
                                break;
                            default:
                                messenger.t(PersonalDataPref.iPDPP_AskAlways);
                                break;
                        }
                    }
                    catch (COMException csex)
                    {
                        throw new SdkException(701, "The current Request Processor does not support PutPersonalDataPref.");
                    }
                    catch (Exception ex)
                    {
                        throw new SdkException(701, "The current Request Processor does not support PutPersonalDataPref.");
                    }
                }
            }
            // Runs after the preference block so the preferences are in place first; failures here
            // are recorded as -2 for a cast, the COM ErrorCode, or -1 for anything else, rather
            // than thrown.
            try
            {
                // The type check is repeated because authorizedProcessor is only assigned inside
                // the earlier block, which may have been skipped.
                if ((this.processor is IAuthorizedRequestProcessor) && (this.useMixedSession == true))
                {
                    authorizedProcessor = (IAuthorizedRequestProcessor)(this.processor);
                    authorizedProcessor.Q(ticket, appName, RequestFlags.ipt_Mixed);
                }
                else
                {
                    this.processor.G(ticket, appName);
                }
            }
            catch (InvalidCastException ex)
            {
                errorCode = -2;		//Interface not supported by the object.
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                errorCode = -1;
            }
        }

        //This function opens a connection to a QuickBooks company data file
        public string FormatText(string QBCompanyFile, int newMode)
        {
            string response;
            try
            {
                int mode = newMode;
                // Mode 1 selects iOMode_SingleCompany, 2 selects iOMode_MultiCompany, and any
                // other number, for example 0 or 3, selects iOMode_DontCare.
                switch (mode)
                {
                    case 1:
                        response = this.processor.w(QBCompanyFile, ResponseMode.iOMode_SingleCompany);
                        break;
                    case 2:
                        response = this.processor.w(QBCompanyFile, ResponseMode.iOMode_MultiCompany);
                        break;
                    default:
                        response = this.processor.w(QBCompanyFile, ResponseMode.iOMode_DontCare);
                        break;
                }
            }
            catch (COMException ex)
            {
                // Only COMException is caught, so other exceptions propagate. An empty response
                // can also be a real result, so callers should check GetTimeoutValue to tell the
                // two apart.
                errorCode = ex.ErrorCode;
                response = "";
            }
            return response;
        }

        //This function returns information about the QuickBooks company data file
        public string ReplaceText(string passwordCode, string infoRequest)
        {
            try
            {
                // On a COM failure this returns "" and keeps the ErrorCode for GetTimeoutValue.
                return this.processor.c(passwordCode, infoRequest);
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                return "";
            }
        }

        //This function closes a connection to a QuickBooks company data file
        public void SetCommandText(string QBCompanyFile)
        {
            try
            {
                // Takes the same file string that was passed to FormatText; a COM failure is
                // recorded silently and nothing is returned.
                this.processor.p(QBCompanyFile);
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
            }
        }

        //This function releases the Request Processor object when finished
        public void ClearCommand()
        {
            try
            {
                // COM failures are stored but not rethrown, so the caller must check
                // GetTimeoutValue to know whether this step succeeded.
                this.processor.c();
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
            }

        }

        //This function processes a request to QuickBooks and returns the response
        public string SetDatabase(string reqMsg)
        {
            try
            {
                // An empty string is returned on COM failure, which the caller cannot tell apart
                // from an empty reply without checking the stored code.
                return this.processor.H(reqMsg);
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                return "";
            }
        }

        /// <summary>
        /// Returns -1 as a sentinel when the COM call fails, with the code stored for
        /// GetTimeoutValue.
        /// </summary>
        public short GetFlags()
        {
            try
            {
                return this.processor.G();
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                return -1;
            }
        }

        /// <summary>
        /// Uses the same -1 sentinel and error recording as GetFlags.
        /// </summary>
        public short GetMode()
        {
            try
            {
                return this.processor.w();
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                return -1;
            }
        }

        //This function returns the supported versions of QuickBooks installed
        public string SetUser(string flags)
        {
            string versions = "";
            string[] versionList = null;
            try
            {
                versionList = this.processor.c(flags);
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                return "";
            }
            // A null list yields "" without setting an error. Otherwise each entry is followed by
            // a newline, so ["A","B"] becomes "A\nB\n" with a trailing newline.
            if (versionList != null)
            {
                for (int index = 0; index < versionList.Length; index++)
                {
                    versions = versions + versionList[index] + '\n';
                }
            }
            return versions;
        }

        // Used to Set Auth Flags
        public void SetRetryCount(int value)
        {
            // Only stored here; it takes effect at the next SetCommandPair, and only if it is
            // nonzero.
            this.authFlags = value;
        }
        // Used to Get Auth Flags
        public int GetRetryCount()
        {
            int value = this.authFlags;
            return value;
        }
        // Used to Get If Read Only Request
        public bool IsEnabled()
        {
            bool value = this.readOnly;
            return value;
        }
        // Used to Set If Read Only Request
        public void SetEnabled(bool value)
        {
            // Read by SetCommandPair and sent to the messenger there; changing it afterwards has
            // no effect on the current session.
            this.readOnly = value;
        }
        // Used to Get UnattendedModePref
        public int GetBatchSize()
        {
            int value = this.unattendedModePref;
            return value;
        }
        // Used to Set UnattendedModePref
        public void SetBatchSize(int value)
        {
            // Any int is accepted, but only 1 changes the outcome away from iAUP_Allow.
            this.unattendedModePref = value;
        }
        // Used to Get PersonalDataPref
        public int GetIsolation()
        {
            int value = this.personalDataPref;
            return value;
        }
        // Used to Set PersonalDataPref
        public void SetIsolation(int value)
        {
            // Any int is accepted; only 1 and 3 differ from the iPDPP_AskAlways default branch.
            this.personalDataPref = value;
        }

        // Functions used to set/get the Computer name of the computer we are connecting to
        public void SetHost(string value) { }
        /// <summary>
        /// SetHost discards its value, so this always returns "".
        /// </summary>
        public string GetHost()
        {
            string value = "";
            return value;
        }
        // Functions used to set/get the QuickBooks Version
        public void SetLabel(string value) { }
        /// <summary>
        /// SetLabel discards its value, so this always returns "".
        /// </summary>
        public string GetLabel()
        {
            string value = "";
            return value;
        }

        // Functions used to set/get the IsPracticeMode
        public bool HasTransaction()
        {
            // SetTransaction discards its value, so this always reports false.
            bool value = false;
            return value;
        }
        public void SetTransaction(bool value) { }


        /// <summary>
        /// Reads the flag that decides whether SetCommandPair opens with ipt_Mixed; it must be set
        /// before that call to matter.
        /// </summary>
        public bool IsLogged() { bool value = this.useMixedSession; return value; }
        public void SetLogged(bool value) { this.useMixedSession = value; }

        // Functions used to Retrieve Error data for the last error that
        // occurred on this object.
        // Not supported on this old RequestProcessor object
        public string GetDatabase()
        {
            // The exception message is never kept, so this fixed text is returned regardless of
            // what failed.
            string value = "Error messages not supported by RequestProcessor object.";
            return value;
        }

        public int GetTimeoutValue()
        {
            // Returns the last stored code; a nonzero value persists across later successful calls
            // until Reset sets it back to 0.
            int value = errorCode;
            return value;
        }


    }
}
