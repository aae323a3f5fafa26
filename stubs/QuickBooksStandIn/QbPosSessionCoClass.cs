// Stands in for the QuickBooks SDK request processor and QuickBooks Desktop: the QuickBooks Point of Sale
// request processor (QBPOSXMLRP) co-class as a plain .NET class (creatable under Mono), answering from the
// stand-in QuickBooksDesktop; the "Company Data" of the connection string names the company file.
using System;
using System.Linq;

namespace QuickBooksRequests
{
    public sealed class QbPosSessionCoClass : IQbPosSession
    {
        private readonly QuickBooksDesktop quickBooks = new QuickBooksDesktop();

        public void u(string appId, string appName) => this.quickBooks.OpenConnection(appId, appName);

        public string r(string connectionString)
        {
            string companyData = (connectionString ?? "").Split(';').Select(part => part.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && pair[0].Trim().Equals("Company Data", StringComparison.OrdinalIgnoreCase))
                .Select(pair => pair[1].Trim()).FirstOrDefault();
            return this.quickBooks.BeginSession(companyData);
        }

        public string Y(string ticket, string request) => this.quickBooks.ProcessRequest(ticket, request);
        public void a(string ticket) => this.quickBooks.EndSession(ticket);
        public void r() => this.quickBooks.CloseConnection();
        public string v(string ticket) => this.quickBooks.CompanyFileName(ticket);
        public short a() => QuickBooksDesktop.MajorVersion;
        public short v() => QuickBooksDesktop.MinorVersion;
        public string[] U(string ticket) => this.quickBooks.QbxmlVersions(ticket);
    }
}
