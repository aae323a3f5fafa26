using System;
using System.Collections.Generic;
using System.Data.CData.QuickBooks;
using Xunit;

namespace BackEnd.Tests
{
    // The provider's jobs as 002_QBDesktop runs them: through QuickBooksConnection and QuickBooksCommand, with the URL of a
    // Remote Connector, a listener on 127.0.0.1 that receives the qbXML the provider sends to QuickBooks.
    public class ProviderJobTests
    {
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

        // The qbXML request that a query sends.
        internal static string Sent(string sql)
        {
            string request = RemoteConnectorTests.Sent(url =>
            {
                using (QuickBooksConnection cnn = new QuickBooksConnection("URL=" + url + ";ApplicationName=BackEnd Tests;Timeout=20"))
                {
                    cnn.Open();
                    new QuickBooksCommand(sql, cnn).ExecuteReader();
                }
            });
            return request.Substring(request.IndexOf("<?xml"));
        }

        // Job 1 (MainWindow.UpdateDSMaster_Click): the company info, customer and account queries ask QuickBooks for their lists.
        [Fact]
        public void CompanyCustomersAndAccountsAreAskedOfQuickBooks()
        {
            Assert.Contains("<QBXMLMsgsRq onError=\"stopOnError\"><CompanyQueryRq", Sent("SELECT * FROM CompanyInfo"));
            Assert.Contains("<CustomerQueryRq>", Sent("SELECT ID,Name FROM Customers"));
            Assert.Contains("<AccountQueryRq", Sent("SELECT ID,Name,Type,Number FROM Accounts ORDER BY Number"));
        }

        // A WHERE on a table's key or name column reaches QuickBooks as the operation's inputs (the scripts look up by id or
        // name, a journal entry by its exact reference number, as BatchView's batches are numbered).
        [Fact]
        public void WhereOnKeyOrNameAsksForTheNamedRowsOnly()
        {
            Assert.Contains("<JournalEntryQueryRq><RefNumber>Batch:1</RefNumber>", Sent("SELECT * FROM JournalEntryLines WHERE ReferenceNumber='Batch:1'"));
            Assert.Contains("<CustomerQueryRq><FullName>Baker, Chris</FullName></CustomerQueryRq>", Sent("SELECT ID,Name FROM Customers WHERE Name='Baker, Chris'"));
            Assert.Contains("<AccountQueryRq><ListID>80000003-1400000000</ListID></AccountQueryRq>", Sent("SELECT ID,Name FROM Accounts WHERE ID='80000003-1400000000'"));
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
