// Stands in for the QuickBooks SDK request processor and QuickBooks Desktop: the request-processor
// interfaces that the adapters in Schema/QuickBooks call, as plain .NET interfaces (no COM imports) with
// the members the adapters call under the names they call.
namespace QuickBooksRequests
{
    // QBXMLRP2 IRequestProcessor2 (RequestProcessorAdapter).
    public interface IExtendedRequestProcessor
    {
        void G(string appId, string appName);                     // OpenConnection
        string w(string companyFile, ResponseMode mode);          // BeginSession, returns the ticket
        string c(string ticket, string request);                  // ProcessRequest
        void p(string ticket);                                    // EndSession
        void c();                                                 // CloseConnection
        string H(string ticket);                                  // GetCurrentCompanyFileName
        short G();                                                // MajorVersion
        short w();                                                // MinorVersion
        string[] c(string ticket);                                // QBXMLVersionsForSession
    }

    // QBXMLRP2 IRequestProcessor3: OpenConnection2 and AuthPreferences.
    public interface IAuthorizedRequestProcessor
    {
        void Q(string appId, string appName, RequestFlags connectionType);
        IPreferenceProvider C();
    }

    // QBXMLRP2 AuthPreferences: the adapter sets the preferences through IComMessenger when the object has it.
    public interface IPreferenceProvider
    {
    }

    // QBXMLRP IRequestProcessor, version 1 (LegacyRequestProcessorAdapter).
    public interface ILegacyRequestProcessor
    {
        void Y(string appId, string appName);                     // OpenConnection
        string B(string companyFile, ResponseMode mode);          // BeginSession
        string n(string ticket, string request);                  // ProcessRequest
        void B(string ticket);                                    // EndSession
        void B();                                                 // CloseConnection
        string A(string ticket);                                  // GetCurrentCompanyFileName
        short A();                                                // MajorVersion
        short J();                                                // MinorVersion
        string[] J(string ticket);                                // QBXMLVersionsForSession
    }

    // QBPOSXMLRP IRequestProcessor (QbPosConnectionSession).
    public interface IQbPosSession
    {
        void u(string appId, string appName);                     // OpenConnection
        string r(string connectionString);                        // BeginSession("Computer Name=..;Company Data=..;Version=..")
        string Y(string ticket, string request);                  // ProcessRequest
        void a(string ticket);                                    // EndSession
        void r();                                                 // CloseConnection
        string v(string ticket);                                  // GetCurrentCompanyFileName
        short a();                                                // MajorVersion
        short v();                                                // MinorVersion
        string[] U(string ticket);                                // QBXMLVersionsForSession
    }
}
