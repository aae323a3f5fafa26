// Stands in for the QuickBooks SDK request processor and QuickBooks Desktop: the QBXMLRP2 RequestProcessor2
// co-class as a plain .NET class (creatable under Mono), answering from the stand-in QuickBooksDesktop.
namespace QuickBooksRequests
{
    public sealed class ExtendedRequestProcessorCoClass : IExtendedRequestProcessor, IAuthorizedRequestProcessor, IPreferenceProvider
    {
        private readonly QuickBooksDesktop quickBooks = new QuickBooksDesktop();

        public void G(string appId, string appName) => this.quickBooks.OpenConnection(appId, appName);
        public void Q(string appId, string appName, RequestFlags connectionType) => this.quickBooks.OpenConnection(appId, appName);
        public IPreferenceProvider C() => this;
        public string w(string companyFile, ResponseMode mode) => this.quickBooks.BeginSession(companyFile);
        public string c(string ticket, string request) => this.quickBooks.ProcessRequest(ticket, request);
        public void p(string ticket) => this.quickBooks.EndSession(ticket);
        public void c() => this.quickBooks.CloseConnection();
        public string H(string ticket) => this.quickBooks.CompanyFileName(ticket);
        public short G() => QuickBooksDesktop.MajorVersion;
        public short w() => QuickBooksDesktop.MinorVersion;
        public string[] c(string ticket) => this.quickBooks.QbxmlVersions(ticket);
    }
}
