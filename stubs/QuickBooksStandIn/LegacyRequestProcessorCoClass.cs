// Stands in for the QuickBooks SDK request processor and QuickBooks Desktop: the QBXMLRP RequestProcessor
// (version 1) co-class as a plain .NET class (creatable under Mono), answering from the stand-in QuickBooksDesktop.
namespace QuickBooksRequests
{
    public sealed class LegacyRequestProcessorCoClass : ILegacyRequestProcessor
    {
        private readonly QuickBooksDesktop quickBooks = new QuickBooksDesktop();

        public void Y(string appId, string appName) => this.quickBooks.OpenConnection(appId, appName);
        public string B(string companyFile, ResponseMode mode) => this.quickBooks.BeginSession(companyFile);
        public string n(string ticket, string request) => this.quickBooks.ProcessRequest(ticket, request);
        public void B(string ticket) => this.quickBooks.EndSession(ticket);
        public void B() => this.quickBooks.CloseConnection();
        public string A(string ticket) => this.quickBooks.CompanyFileName(ticket);
        public short A() => QuickBooksDesktop.MajorVersion;
        public short J() => QuickBooksDesktop.MinorVersion;
        public string[] J(string ticket) => this.quickBooks.QbxmlVersions(ticket);
    }
}
