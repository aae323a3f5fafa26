using System;
using System.Collections.Generic;
using System.Data.CData.QuickBooks;
using QuickBooksRequests;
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

        // Job 1 (MainWindow.UpdateDSMaster_Click) and BatchView's insert: each table script calls the provider's table
        // operation, which first asks QuickBooks for its qbXML versions (the connection's version is under a hidden name).
        [Fact]
        public void CompanyCustomersAndAccountsAreAskedOfQuickBooks()
        {
            foreach (string sql in new[] { "SELECT * FROM CompanyInfo", "SELECT ID,Name FROM Customers WHERE Name='Baker, Chris'", "SELECT ID,Name,Type,Number FROM Accounts ORDER BY Number",
                "SELECT * FROM JournalEntryLines WHERE ReferenceNumber='Batch:1'", "INSERT INTO JournalEntryLines (ReferenceNumber, LineType#1) VALUES ('Batch:1', 'Debit')" })
            {
                Assert.Contains("<QBXMLMsgsRq onError=\"stopOnError\"><HostQueryRq/></QBXMLMsgsRq>", Sent(sql));
            }
        }

        // A query's criteria and columns reach the table operation as the script reads them (the _query item,
        // FilterQueryTranslator): the item and class filters give their own match types, a deletion type its bound value, and a
        // nested call its own text.
        [Fact]
        public void QueryCriteriaAndColumnsReachTheTableOperation()
        {
            using (QuickBooksConnection cnn = new QuickBooksConnection(""))
            {
                cnn.Open();
                SqlStatement query = SqlStatement.Parse("SELECT * FROM Customers WHERE ItemName = 'Widget' AND ClassId LIKE '80%'");
                QueryProvider criteria = new QueryProvider(0, query, null, cnn.InternalConnection);
                Assert.Equal("Name", criteria.GetValue("QBItemMatchType"));
                Assert.Equal("IDWithChildren", criteria.GetValue("QBClassMatchType"));
                ItemList<NamedValue> type = new ItemList<NamedValue>();
                type.Add(new NamedValue("type", "Invoice"));
                Assert.Equal("Invoice", new QueryProvider(0, SqlStatement.Parse("SELECT * FROM Customers WHERE TxnDelType = @type"), type, cnn.InternalConnection).GetValue("QBDelType"));
                Assert.Equal("CONCAT(LTRIM(Name),ID)", new QueryProvider(0, SqlStatement.Parse("SELECT CONCAT(LTRIM(Name), ID) FROM Customers"), null, cnn.InternalConnection).GetValue("SelectColumns"));
            }
        }

        // MainWindow's account query sorts by Number, which QuickBooks does not: with SupportEnhancedSQL the executor loads the
        // table (CacheQueryExecutor.ExecuteLocally) to run the SELECT itself, and the load's failure is its own.
        [Fact]
        public void EnhancedSqlSortIsTheExecutorsOwn()
        {
            using (QuickBooksConnection cnn = new QuickBooksConnection("URL=" + RemoteConnectorTests.ClosedUrl() + ";Timeout=5;SupportEnhancedSQL=true"))
            {
                cnn.Open();
                Exception error = Assert.ThrowsAny<Exception>(() => Read(cnn, "SELECT ID,Name,Type,Number FROM Accounts ORDER BY Number", "Name"));
                Assert.Contains("Unable to load the requested data", error.Message);
            }
        }

        // A failed post to a Remote Connector (the "Error: -4" answer of the session) surfaces as the provider's exception.
        [Fact]
        public void RemoteConnectorFailureSurfacesAsProviderException()
        {
            using (QuickBooksConnection cnn = new QuickBooksConnection("URL=" + RemoteConnectorTests.ClosedUrl() + ";Timeout=5"))
            {
                cnn.Open();
                Exception error = Assert.ThrowsAny<Exception>(() => Read(cnn, "SELECT * FROM CompanyInfo", "Name"));
                Assert.Contains("Connection refused", error.Message);
            }
        }
    }
}
