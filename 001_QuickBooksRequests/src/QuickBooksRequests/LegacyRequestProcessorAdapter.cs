using System;
using System.Linq;
using System.Runtime.InteropServices;
namespace QuickBooksRequests
{
    // .NET COM Interop Wrapper object for the RequestProcessor ActiveX object.
    internal sealed class LegacyRequestProcessorAdapter : ICommandOptions
    {

        //Private member variables
        int errorCode;
        /// <summary>
        /// Null until SetCommandPair casts the new object. Every later member dereferences it, so
        /// SetCommandPair must run first.
        /// </summary>
        ILegacyRequestProcessor processor;

        //Public member functions
        // LegacyRequestProcessorAdapter is the constructor for the object
        public LegacyRequestProcessorAdapter()
        { errorCode = 0; }

        //Function used to clear all error codes from the wrapped object.
        public void Reset() { errorCode = 0; }

        //This function initializes the Request Processor object.
        public void SetCommandPair(string ticket, string appName)
        {
            //Create the actual object and save the reference to it as the interface
            //that it needs to support.
            Object comObject;
            // Creation, cast and the call share one try block, so a failure at any step is only
            // recorded in errorCode and nothing is thrown. A failed cast also leaves processor
            // unset.
            try
            {
                comObject = new LegacyRequestProcessorCoClass();
                this.processor = (ILegacyRequestProcessor)comObject;
                this.processor.Y(ticket, appName);
            }
            catch (COMException ex)
            {
                // The HRESULT is stored unchanged. errorCode is never cleared on success; it keeps
                // the last failure until Reset.
                errorCode = ex.ErrorCode;
            }
            catch (InvalidCastException ex)
            {
                // This also catches an InvalidCastException raised by the Y call, not only by the
                // cast above.
                errorCode = -2;		//Interface not supported by the object.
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
                // 1 maps to SingleCompany and 2 to MultiCompany. Any other value, including 0 and
                // negatives, maps to DontCare.
                switch (mode)
                {
                    case 1:
                        response = this.processor.B(QBCompanyFile, ResponseMode.iOMode_SingleCompany);
                        break;
                    case 2:
                        response = this.processor.B(QBCompanyFile, ResponseMode.iOMode_MultiCompany);
                        break;
                    default:
                        response = this.processor.B(QBCompanyFile, ResponseMode.iOMode_DontCare);
                        break;
                }
            }
            catch (COMException ex)
            {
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
                // On a COM failure this returns an empty string and records the code.
                return this.processor.n(passwordCode, infoRequest);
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
                this.processor.B(QBCompanyFile);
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
                this.processor.B();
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
                return this.processor.A(reqMsg);
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                return "";
            }
        }

        public short GetFlags()
        {
            try
            {
                // -1 stands for a COM failure, and the HRESULT is then in errorCode.
                return this.processor.A();
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
                return -1;
            }
        }

        public short GetMode()
        {
            try
            {
                return this.processor.J();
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
                // A COM failure returns "" before any joining, the same result as a null or empty
                // list.
                versionList = this.processor.J(flags);
            }
            catch (COMException ex)
            {
                errorCode = ex.ErrorCode;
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

        // Functions used to set/get the Computer name of the computer we are connecting to
        public void SetHost(string value) { }
        /// <summary>
        /// Host, label and practice mode are not kept by this class. The setters ignore their
        /// argument, and the getters return "" or false.
        /// </summary>
        public string GetHost()
        {
            string value = "";
            return value;
        }
        // Functions used to set/get the QuickBooks Version
        public void SetLabel(string value) { }
        public string GetLabel()
        {
            string value = "";
            return value;
        }
        // Functions used to set/get the IsPracticeMode
        public bool HasTransaction()
        {
            bool value = false;
            return value;
        }
        public void SetTransaction(bool value) { }

        /// <summary>
        /// The mixed-session flag is not kept here either: SetLogged ignores its value and IsLogged
        /// always returns false.
        /// </summary>
        public bool IsLogged() { bool value = false; return value; }
        public void SetLogged(bool value) { }

        // Functions used to Retrieve Error data for the last error that
        // occurred on this object.
        // Not supported on this old RequestProcessor object
        public string GetDatabase()
        {
            // This text is fixed and does not depend on errorCode.
            string value = "Error messages not supported by RequestProcessor object.";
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
