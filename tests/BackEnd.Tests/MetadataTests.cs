/*
 * Reads the provider's metadata the way a caller would, through GetSchema collections and SQL
 * commands on an opened QuickBooksConnection. Open builds each connection from a settings string,
 * and Names flattens a schema table into sorted strings so the asserts do not depend on row order.
 * Most tests use a default connection. One test opens in offline mode against a cache file, which
 * it fills with SQL before reading the rows back through a data adapter.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.CData.QuickBooks;
using System.IO;
using System.Linq;
using Xunit;

namespace BackEnd.Tests
{
    // The provider's metadata as a user reads it (QuickBooksConnection.GetSchema, SQL): the embedded table scripts listed
    // by their methods, and what the listings decide.
    public class MetadataTests
    {
        /// <summary>
        /// An empty settings string opens a connection with the builder's defaults.
        /// </summary>
        private static QuickBooksConnection Open(string settings = "")
        {
            QuickBooksConnection connection = new QuickBooksConnection(settings);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Each row becomes the value of column, followed by a space and the value of type when
        /// type is given. For example, a row with TABLE_NAME Accounts and TABLE_TYPE VIEW gives
        /// "Accounts VIEW". Sorting the results makes the comparison independent of the order the
        /// provider returns rows in.
        /// </summary>
        private static string[] Names(DataTable table, string column, string type = null)
        {
            return table.Rows.Cast<DataRow>().Select(row => row[column] + (type == null ? "" : " " + row[type])).OrderBy(name => name).ToArray();
        }

        [Fact]
        public void TablesViewsAndProceduresAreListedApart()
        {
            using (QuickBooksConnection connection = Open())
            {
                Assert.Equal(new[] { "Accounts VIEW", "CompanyInfo VIEW", "Customers VIEW", "JournalEntryLines BASE TABLE" }, Names(connection.GetSchema("Tables"), "TABLE_NAME", "TABLE_TYPE"));
                // Distinct collapses the rows to one pair, so every table must report the same
                // catalog and schema.
                Assert.Equal(new[] { "EvdeFen QuickBooks" }, Names(connection.GetSchema("Tables"), "TABLE_CATALOG", "TABLE_SCHEMA").Distinct());
                Assert.Equal(new[] { "Accounts", "CompanyInfo", "Customers" }, Names(connection.GetSchema("Views"), "TABLE_NAME"));
                Assert.Equal(new[] { "CloseConnection", "CreateReportSchema", "ExecuteReport", "ExecuteStoredProcedure", "GetDeleted", "ListMerge", "TestConnection" },
                    Names(connection.GetSchema("Procedures"), "PROCEDURE_NAME"));
                // The third restriction selects the table. IsKey shows that ID is the only key
                // column of Customers.
                Assert.Equal(new[] { "ID True", "Name False" }, Names(connection.GetSchema("Columns", new[] { null, null, "Customers", null }), "ColumnName", "IsKey"));
            }
        }

        [Fact]
        public void WriteToAGetOnlyTableIsRefused()
        {
            using (QuickBooksConnection connection = Open())
            {
                // Customers is listed as a VIEW, so an UPDATE against it fails before anything is
                // sent, with the message checked below.
                Exception error = Assert.ThrowsAny<Exception>(() => new QuickBooksCommand("UPDATE Customers SET Name='Baker, Christopher' WHERE ID='80000006-1400000000'", connection).ExecuteNonQuery());
                Assert.Contains("Views cannot be updated.", error.Message);
            }
        }

        [Fact]
        public void ConnectionPropertiesAreTheBuildersProperties()
        {
            using (QuickBooksConnection connection = Open())
            {
                DataTable properties = connection.GetSchema("ConnectionProperties");
                // The expected list holds the names of every builder property that has a
                // DisplayNameAttribute. Both sides are sorted, so the collection must hold exactly
                // those properties, with none added and none missing.
                Assert.Equal(typeof(QuickBooksConnectionStringBuilder).GetProperties().Where(p => p.IsDefined(typeof(DisplayNameAttribute), false)).Select(p => p.Name).OrderBy(name => name),
                    Names(properties, "Name"));
                // Single also requires that QBXMLVersion appears exactly once in the collection.
                DataRow version = properties.Select("Name = 'QBXMLVersion'").Single();
                Assert.Equal("QBDEFAULT", version["Default"]);
                Assert.Contains("13.0", (string)version["Values"]);
            }
        }

        // JournalEntryLines is keyed by its line: the lines of one entry fill a table whose schema has that key.
        [Fact]
        public void JournalEntryLinesFillTheSchemaThatTheirKeyMakes()
        {
            // The cache file is placed next to the sample company's file, so it sits in a
            // directory the test already owns.
            using (SampleCompany company = new SampleCompany())
            using (QuickBooksConnection connection = Open("Offline=true;CacheLocation='" + Path.Combine(Path.GetDirectoryName(company.FilePath), "cache.db") + "'"))
            {
                // LineId, not ID, is declared PRIMARY KEY, because both rows share the entry ID
                // T-1 and only the line ID tells them apart.
                CacheTests.CacheStatement(connection, "CREATE TABLE [JournalEntryLines] ([ID] VARCHAR(50), [LineId] VARCHAR(50) PRIMARY KEY, [LineType] VARCHAR(10))",
                    "INSERT INTO [JournalEntryLines] ([ID], [LineId], [LineType]) VALUES ('T-1', 'L-1', 'Debit')",
                    "INSERT INTO [JournalEntryLines] ([ID], [LineId], [LineType]) VALUES ('T-1', 'L-2', 'Credit')");
                QuickBooksDataAdapter adapter = new QuickBooksDataAdapter("SELECT * FROM JournalEntryLines", connection);
                DataTable lines = new DataTable();
                // FillSchema runs before Fill so the table takes its primary key from the source
                // schema. A plain Fill would leave PrimaryKey empty.
                adapter.FillSchema(lines, SchemaType.Source);
                adapter.Fill(lines);
                Assert.Equal(new[] { "LineId" }, lines.PrimaryKey.Select(column => column.ColumnName));
                // Names sorts its values, so Credit comes before Debit even though Debit was
                // inserted first.
                Assert.Equal(new[] { "Credit", "Debit" }, Names(lines, "LineType"));
            }
        }

        // The restrictions of Views, ViewColumns, Procedures and ProcedureParameters in the order that MetaDataCollections gives
        // (catalog, owner, table or procedure, column or parameter),
        // and the collection under the name it lists (Indexes).
        [Fact]
        public void CollectionsFollowTheMetaDataCollectionsTable()
        {
            using (QuickBooksConnection connection = Open())
            {
                Assert.Equal(new[] { "Customers" }, Names(connection.GetSchema("Views", new[] { null, null, "Customers" }), "TABLE_NAME"));
                Assert.Equal(new[] { "Customers ID", "Customers Name" }, Names(connection.GetSchema("ViewColumns", new[] { null, null, "Customers", null }), "VIEW_NAME", "COLUMN_NAME"));
                Assert.Equal(new[] { "GetDeleted" }, Names(connection.GetSchema("Procedures", new[] { null, null, "GetDeleted" }), "PROCEDURE_NAME"));
                // Each parameter of GetDeleted is one row, and Distinct reduces them to the
                // procedure name.
                Assert.Equal(new[] { "GetDeleted" }, Names(connection.GetSchema("ProcedureParameters", new[] { null, null, "GetDeleted", null }), "ProcedureName").Distinct());
                // Contains is used here because the Indexes collection can list other tables as
                // well.
                Assert.Contains("Customers", Names(connection.GetSchema("Indexes"), "TableName"));
            }
        }
    }
}
