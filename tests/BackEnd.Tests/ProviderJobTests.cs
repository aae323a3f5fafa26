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

        // The rows of a query, each as its columns' values joined by "|".
        internal static List<string> Read(QuickBooksConnection cnn, string sql, params string[] columns)
        {
            List<string> values = new List<string>();
            using (QuickBooksDataReader rdr = new QuickBooksCommand(sql, cnn).ExecuteReader())
            {
                while (rdr.Read()) values.Add(string.Join("|", Array.ConvertAll(columns, column => rdr[column].ToString())));
            }
            return values;
        }

        // Job 1 (MainWindow.UpdateDSMaster_Click): the company named in CompanyFile answers the company info, customer and
        // account queries, with the account types the program filters on (INCOME, BANK, OTHERCURRENTASSET).
        [Fact]
        public void CompanyCustomersAndAccountsComeFromTheNamedCompanyFile()
        {
            string file = CopyCompany("Job Test Company " + Guid.NewGuid().ToString("N").Substring(0, 6));
            string name = XDocument.Load(file).Root.Element("CompanyRet").Element("CompanyName").Value;
            using (QuickBooksConnection cnn = new QuickBooksConnection("CompanyFile=" + file + ";ApplicationName=BackEnd Tests;Timeout=30;AutoCache=false;Offline=false"))
            {
                cnn.Open();
                Assert.Equal(new[] { name }, Read(cnn, "SELECT * FROM CompanyInfo", "Name"));
                Assert.Contains("80000006-1400000000|Baker, Chris", Read(cnn, "SELECT ID,Name FROM Customers", "ID", "Name"));
                Assert.Equal(new[] { "1000|Checking|BANK", "1200|Accounts Receivable|ACCOUNTSRECEIVABLE", "1499|Undeposited Funds|OTHERCURRENTASSET",
                    "4000|Sales|INCOME", "6300|Rent|EXPENSE" }, Read(cnn, "SELECT ID,Name,Type,Number FROM Accounts ORDER BY Number", "Number", "Name", "Type"));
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
