// Stands in for the QuickBooks SDK request processor and QuickBooks Desktop: the enums of the request
// processor's type library that the adapters in Schema/QuickBooks pass (only the values they use).
namespace QuickBooksRequests
{
    // QBFileMode: how BeginSession opens the company file.
    public enum ResponseMode
    {
        iOMode_SingleCompany,
        iOMode_MultiCompany,
        iOMode_DontCare
    }

    // QBXMLRPUnattendedModePrefType: whether the application may run while QuickBooks is not running.
    public enum UnattendedMode
    {
        iAUP_Allow,
        iAUP_NoUI
    }

    // QBXMLRPPersonalDataPrefType: whether the application may read personal data.
    public enum PersonalDataPref
    {
        iPDPP_AlwaysAllow,
        iPDPP_AskAlways,
        iPDPP_NeverAllow
    }

    // QBXMLRPConnectionType: the connection type of OpenConnection2.
    public enum RequestFlags
    {
        ipt_Mixed
    }
}
