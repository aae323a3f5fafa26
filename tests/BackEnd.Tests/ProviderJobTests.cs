using System;
using System.Collections.Generic;
using System.Data.CData.QuickBooks;
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace BackEnd.Tests
{
    // The provider's jobs as 002_QBDesktop runs them: through QuickBooksConnection and QuickBooksCommand, against a
    // copy of the QuickBooks stand-in's sample company (sessions write back to it).
    public class ProviderJobTests
    {
        private static string CopyCompany(string companyName)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "BackEnd.sln"))) dir = Path.GetDirectoryName(dir);
            XDocument company = XDocument.Load(Path.Combine(dir, "stubs", "QuickBooksStandIn", "SampleCompany.xml"));
            company.Root.Element("CompanyRet").Element("CompanyName").Value = companyName;
            string file = Path.Combine(Path.GetTempPath(), "company-" + Guid.NewGuid().ToString("N") + ".xml");
            company.Save(file);
            return file;
        }

        internal static List<string> Read(QuickBooksConnection cnn, string sql, string column)
        {
            List<string> values = new List<string>();
            using (QuickBooksDataReader rdr = new QuickBooksCommand(sql, cnn).ExecuteReader())
            {
                while (rdr.Read()) values.Add(rdr[column].ToString());
            }
            return values;
        }

        // Job 1 (MainWindow / settings windows): the company named in CompanyFile answers the company info and customer queries.
        [Fact]
        public void CompanyInfoAndCustomersComeFromTheNamedCompanyFile()
        {
            string file = CopyCompany("Job Test Company " + Guid.NewGuid().ToString("N").Substring(0, 6));
            string name = XDocument.Load(file).Root.Element("CompanyRet").Element("CompanyName").Value;
            using (QuickBooksConnection cnn = new QuickBooksConnection("CompanyFile=" + file + ";ApplicationName=BackEnd Tests;Timeout=30;AutoCache=false;Offline=false"))
            {
                cnn.Open();
                Assert.Equal(new[] { name }, Read(cnn, "SELECT * FROM CompanyInfo", "Name"));
                Assert.Contains("Baker, Chris", Read(cnn, "SELECT * FROM Customers", "Name"));
                cnn.Close();
            }
            File.Delete(file);
        }

        // Issue 9: a failed post to a Remote Connector (the "Error: -4" answer of the session) surfaces as the provider's exception.
        [Fact]
        public void RemoteConnectorFailureSurfacesAsProviderException()
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (QuickBooksConnection cnn = new QuickBooksConnection("URL=http://127.0.0.1:" + port + "/;Timeout=5"))
            {
                cnn.Open();
                Exception error = Assert.ThrowsAny<Exception>(() => Read(cnn, "SELECT * FROM CompanyInfo", "Name"));
                Assert.Contains("Connection refused", error.Message);
            }
        }
    }
}
