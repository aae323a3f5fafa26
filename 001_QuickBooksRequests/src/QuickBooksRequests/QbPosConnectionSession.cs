using System;
using System.Linq;
using System.Runtime.InteropServices;
namespace QuickBooksRequests
{
    // .NET COM Interop Wrapper object for the RequestProcessor ActiveX object.
    internal sealed class QbPosConnectionSession : ICommandOptions
    {

        //Private member variables
        int errorCode;
        /// <summary>
        /// Stays null until a COM failure or the unknown-error path sets it. Reset does not clear
        /// it.
        /// </summary>
        string errorMessage;
        bool practiceMode = false;
        IQbPosSession session;
        string posVersion = "";
        string computerName = "";

        //Public member functions
        // QbPosConnectionSession is the constructor for the object
        public QbPosConnectionSession()
        {
            errorCode = 0;
            // The local machine name is the default target, and SetHost can replace it. FormatText
            // refuses a null or empty name.
            computerName = System.Environment.MachineName;
        }

        //Function used to clear all error codes from the wrapped object.
        public void Reset()
        {
            errorCode = 0;
        }

        //This function initializes the Request Processor object.
        public void SetCommandPair(string ticket, string appName)
        {
            //Create the actual object and save the reference to it as the interface
            //that it needs to support.
            Object comObject;
            // Creation, cast and the call each have their own try block, so each stage records its
            // own code and returns early. If creation or the cast fails, session stays null.
            try
            {
                comObject = new QbPosSessionCoClass();
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                errorMessage = ex.Message;
                return;
            }
            catch (Exception ex)
            {
                // A non-COM failure during creation sets -1 but leaves errorMessage unchanged.
                errorCode = -1;
                return;
            }
            try
            {
                session = (IQbPosSession)comObject;
            }
            catch (InvalidCastException ex)
            {
                errorCode = -2;		//Interface not supported by the object.
                return;
            }
            try
            {
                // An InvalidCastException from this call is reported as -2, the same code as a
                // failed cast.
                session.u(ticket, appName);
            }
            catch (InvalidCastException ex)
            {
                errorCode = -2;		//Interface not supported by the object.
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                errorMessage = ex.Message;
            }
            catch (Exception ex)
            {
                errorCode = -1;
                errorMessage = "Unknown Error.";
            }
        }

        //This function opens a connection to a POS company data file
        public string FormatText(string POSCompanyFile, int newMode)
        {
            string response;
            try
            {
                // SdkException is not a COMException, so these checks throw out of FormatText
                // instead of being recorded in errorCode. The computer name is checked before the
                // version.
                if (computerName == null || computerName.Length == 0)
                    throw new SdkException(701, "Can't get computer name, please set the value manually.");
                if (posVersion == null || posVersion.Length == 0)
                    throw new SdkException(701, "Please set QuickBooks POS version number.");
                // For example, "PC1", "Store" and "11" give "Computer Name=PC1;Company
                // Data=Store;Version=11". Practice mode appends ";Practice=Yes".
                string preferences = "";
                if (practiceMode == false)
                    preferences = string.Format("Computer Name={0};Company Data={1};Version={2}",
                                            computerName, POSCompanyFile, posVersion);
                else
                    preferences = string.Format("Computer Name={0};Company Data={1};Version={2};Practice=Yes",
                                            computerName, POSCompanyFile, posVersion);
                response = session.r(preferences);
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                errorMessage = ex.Message;
                response = "";
            }
            return response;
        }

        //This function returns information about the POS company data file
        public string ReplaceText(string passwordCode, string infoRequest)
        {
            try
            {
                // On a COM failure this returns an empty string and records both the code and the
                // message.
                return session.Y(passwordCode, infoRequest);
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                errorMessage = ex.Message;
                return "";
            }
        }

        //This function closes a connection to a POS company data file
        public void SetCommandText(string POSCompanyFile)
        {
            try
            {
                session.a(POSCompanyFile);
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                errorMessage = ex.Message;
            }
        }

        //This function releases the Request Processor object when finished
        public void ClearCommand()
        {
            try
            {
                session.r();
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                errorMessage = ex.Message;
            }

        }

        //This function processes a request to QuickBooks POS and returns the response
        public string SetDatabase(string reqMsg)
        {
            try
            {
                return session.v(reqMsg);
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                errorMessage = ex.Message;
                return "";
            }
        }

        public short GetFlags()
        {
            try
            {
                // -1 stands for a COM failure, and the code and message are then recorded.
                return session.a();
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                errorMessage = ex.Message;
                return -1;
            }
        }

        public short GetMode()
        {
            try
            {
                return session.v();
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                errorMessage = ex.Message;
                return -1;
            }
        }

        //This function returns the supported versions of QuickBooks POS installed
        public string SetUser(string flags)
        {
            string versions = "";
            string[] versionList = null;
            try
            {
                // A COM failure returns "" before any joining, the same result as a null or empty
                // list.
                versionList = session.U(flags);
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                errorMessage = ex.Message;
                return "";
            }
            if (versionList != null)
            {
                for (int index = 0; index < versionList.Length; index++)
                {
                    // Every entry is followed by a newline, so {"a","b"} gives "a\nb\n".
                    versions = versions + versionList[index] + '\n';
                }
            }
            return versions;
        }

        // Used to Set Auth Flags
        public void SetRetryCount(int value) { }
        // Used to Get Auth Flags
        public int GetRetryCount() { int value = 0; return value; }
        // Used to Get If Read Only Request
        public bool IsEnabled() { bool value = false; return value; }
        // Used to Set If Read Only Request
        public void SetEnabled(bool value) { }
        // Used to Get UnattendedModePref
        public int GetBatchSize() { int value = 2; return value; }
        // Used to Set UnattendedModePref
        public void SetBatchSize(int value) { }
        // Used to Get PersonalDataPref
        public int GetIsolation() { int value = 2; return value; }
        // Used to Set PersonalDataPref
        public void SetIsolation(int value) { }
        public bool IsLogged() { bool value = false; return value; }
        public void SetLogged(bool value) { }
        // Functions used to set/get the Computer name of the computer we are connecting to
        public void SetHost(string value)
        {
            // Null or "" is accepted here; the next FormatText call then throws.
            computerName = value;
        }
        public string GetHost()
        {
            string value = computerName;
            return value;
        }
        // Functions used to set/get the QuickBooks POS Version
        public void SetLabel(string value)
        {
            // Must be non-empty before FormatText, which checks it after the computer name.
            posVersion = value;
        }
        public string GetLabel()
        {
            string value = posVersion;
            return value;
        }
        // Functions used to set/get the IsPracticeMode
        public bool HasTransaction()
        {
            bool value = practiceMode;
            return value;
        }
        public void SetTransaction(bool value)
        {
            practiceMode = value;
        }
        // Functions used to Retrieve Error data for the last error that
        // occurred on this object.
        public string GetDatabase()
        {
            // Returns the message of the last COM failure, "Unknown Error.", or null if neither
            // was recorded.
            string value = errorMessage;
            return value;
        }

        /// <summary>
        /// Returns the last recorded error code, or 0 if none was recorded since construction or
        /// Reset.
        /// </summary>
        public int GetTimeoutValue()
        {
            int value = errorCode;
            return value;
        }


    }
}
