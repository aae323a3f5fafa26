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

        // Job 2 (BatchView.ProcessBatch): the journal entry insert as the program sends it ends as one entry in the company
        // file with its debit and credit line, and reads back one row per line.
        [Fact]
        public void BatchJournalEntryIsStoredWithItsTwoLines()
        {
            string file = CopyCompany("Batch Test Company");
            using (QuickBooksConnection cnn = new QuickBooksConnection("CompanyFile=" + file + ";ApplicationName=BackEnd Tests;Timeout=30;AutoCache=false;Offline=false"))
            {
                cnn.Open();
                using (QuickBooksCommand cmd = new QuickBooksCommand())
                {
                    cmd.CommandText = "Insert Into JournalEntryLines (Date,ReferenceNumber,LineType#1, LineAccountID#1, LineAmount#1,LineEntityID#1,LineClass#1,LineMemo#1,LineType#2, LineAccountID#2, LineAmount#2,LineEntityID#2,LineClass#2,LineMemo#2) Values (@Date,@ReferenceNumber,'Debit',@DebitAccountID,@DebitAmount,@DebitEntityID,@DebitClass,@DebitMemo,'Credit',@CreditAccountID,@CreditAmount,@CreditEntityID,@CreditClass,@CreditMemo)";
                    string[] values = { "@Date", new DateTime(2024, 1, 31).ToString("MM/dd/yyyy"), "@ReferenceNumber", "Batch:42",
                        "@DebitAccountID", "80000001-1400000000", "@DebitAmount", string.Format("{0:0.00}", 25m), "@DebitEntityID", "80000006-1400000000",
                        "@DebitClass", "", "@DebitMemo", "Gift", "@CreditAccountID", "80000003-1400000000", "@CreditAmount", string.Format("{0:0.00}", 25m),
                        "@CreditEntityID", "80000006-1400000000", "@CreditClass", "", "@CreditMemo", "Gift" };
                    for (int i = 0; i < values.Length; i += 2) cmd.Parameters.Add(new QuickBooksParameter(values[i], values[i + 1]));
                    cmd.Connection = cnn;
                    Assert.Equal(1, cmd.ExecuteNonQuery());
                }
                Assert.Equal(new[] { "Batch:42|Debit|Checking|25.00|Baker, Chris", "Batch:42|Credit|Sales|25.00|Baker, Chris" },
                    Read(cnn, "SELECT * FROM JournalEntryLines", "ReferenceNumber", "LineType", "LineAccount", "LineAmount", "LineEntityName"));
            }
            XElement entry = XDocument.Load(file).Root.Element("JournalEntryRet");
            Assert.Equal("2024-01-31", (string)entry.Element("TxnDate"));
            Assert.Equal("80000001-1400000000|25.00|Gift|80000006-1400000000", Line(entry.Element("JournalDebitLine")));
            Assert.Equal("80000003-1400000000|25.00|Gift|80000006-1400000000", Line(entry.Element("JournalCreditLine")));
            File.Delete(file);
        }

        // A WHERE on a table's key or name column reaches QuickBooks as the operation's inputs (the scripts look up by id or
        // name, a journal entry by its exact reference number, as BatchView's batches are numbered): the named rows only.
        [Fact]
        public void WhereOnKeyOrNameReturnsTheNamedRowsOnly()
        {
            string file = CopyCompany("Where Test Company");
            using (QuickBooksConnection cnn = new QuickBooksConnection("CompanyFile=" + file + ";ApplicationName=BackEnd Tests;Timeout=30;AutoCache=false;Offline=false"))
            {
                cnn.Open();
                foreach (string batch in new[] { "Batch:1", "Batch:10" })
                    new QuickBooksCommand("INSERT INTO JournalEntryLines (Date,ReferenceNumber,LineType#1,LineAccountID#1,LineAmount#1,LineType#2,LineAccountID#2,LineAmount#2) VALUES ('01/31/2024','" + batch + "','Debit','80000001-1400000000','5.00','Credit','80000003-1400000000','5.00')", cnn).ExecuteNonQuery();
                Assert.Equal(new[] { "Batch:1|Debit", "Batch:1|Credit" }, Read(cnn, "SELECT * FROM JournalEntryLines WHERE ReferenceNumber='Batch:1'", "ReferenceNumber", "LineType"));
                Assert.Equal(new[] { "80000006-1400000000|Baker, Chris" }, Read(cnn, "SELECT ID,Name FROM Customers WHERE Name='Baker, Chris'", "ID", "Name"));
                Assert.Equal(new[] { "80000003-1400000000|Sales" }, Read(cnn, "SELECT ID,Name FROM Accounts WHERE ID='80000003-1400000000'", "ID", "Name"));
            }
            File.Delete(file);
        }

        private static string Line(XElement line)
        {
            return line.Element("AccountRef").Element("ListID").Value + "|" + line.Element("Amount").Value + "|" + line.Element("Memo").Value + "|" + line.Element("EntityRef").Element("ListID").Value;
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
