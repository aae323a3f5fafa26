/*
 * These tests exercise the local cache of a QuickBooks connection in two ways: through connection
 * strings and commands, and directly through QueryCache, its provider and DatabaseClient. The
 * helpers open a connection whose cache file sits next to the sample company file, run SQL
 * straight on that cache database and build named parameter lists. The helpers and the sync-status
 * test open the cache connection before running SQL and release or close it in a finally block, so
 * a failing assertion does not leave it open. Tests that create files delete them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.QuickBooks;
using System.IO;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    // The local cache: its jobs through QuickBooksConnection and QuickBooksCommand (Offline, the CACHE statement's
    // transactions), the cache database loaded by its type name (the SQLite stand-in over Mono.Data.Sqlite) and the SQL
    // its dialect renders.
    public class CacheTests
    {
        private const string Sqlite = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";

        // A connection to the sample company whose cache is the file cache.db beside it.
        private static QuickBooksConnection Open(SampleCompany company, string settings = "")
        {
            string cache = Path.Combine(Path.GetDirectoryName(company.FilePath), "cache.db");
            // The extra settings are appended after CacheLocation, so they must be
            // semicolon-separated pairs; for example, Open(company, "Offline=true") ends with
            // "CacheLocation='…cache.db';Offline=true", and the default empty string adds nothing.
            QuickBooksConnection connection = new QuickBooksConnection("CompanyFile='" + company.FilePath + "';CacheLocation='" + cache + "';" + settings);
            connection.Open();
            return connection;
        }

        private static int Execute(QuickBooksConnection connection, string sql)
        {
            return new QuickBooksCommand(sql, connection).ExecuteNonQuery();
        }

        // The only row of a query of the connection's cache database.
        private static object[] CacheRow(QuickBooksConnection connection, string sql)
        {
            // The cache belongs to the connection's internal connection, so SQL here bypasses the
            // command parser and runs in the cache's own dialect.
            QueryCache cache = connection.InternalConnection.CacheDatabase;
            cache.OpenConnection();
            IDataReader reader = cache.ExecuteReader(sql, CommandBehavior.Default, null);
            try
            {
                Assert.True(reader.Read());
                object[] row = new object[reader.FieldCount];
                reader.GetValues(row);
                // A second row fails the test, so the query must return exactly one row.
                Assert.False(reader.Read());
                return row;
            }
            finally
            {
                reader.Close();
                cache.ReleaseConnection();
            }
        }

        // Runs statements on the connection's cache database.
        internal static void CacheStatement(QuickBooksConnection connection, params string[] statements)
        {
            QueryCache cache = connection.InternalConnection.CacheDatabase;
            cache.OpenConnection();
            try
            {
                foreach (string sql in statements) cache.ExecuteNonQuery(sql, null);
            }
            finally
            {
                cache.ReleaseConnection();
            }
        }

        /// <summary>
        /// Arguments alternate name and value, with names at even indexes, so the count must be
        /// even.
        /// </summary>
        private static ItemList<NamedValue> Values(params object[] namesAndValues)
        {
            ItemList<NamedValue> values = new ItemList<NamedValue>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                values.Add(new NamedValue((string)namesAndValues[i], namesAndValues[i + 1]));
                // GetAt(i / 2) is the pair just added; for example, i = 4 gives the third pair at
                // index 2. DateTime values are typed "datetime" and every other value "string".
                values.GetAt(i / 2).TypeName = namesAndValues[i + 1] is DateTime ? "datetime" : "string";
            }
            return values;
        }

        // Offline answers the queries from the cache file, with QuickBooks gone (AutoCache keeps there the rows a query reads).
        [Fact]
        public void OfflineAnswersFromTheCacheFile()
        {
            using (SampleCompany company = new SampleCompany())
            {
                // Once the company file is gone, the rows read below can only come from the cache
                // file.
                File.Delete(company.FilePath);
                using (QuickBooksConnection connection = Open(company, "Offline=true"))
                {
                    CacheStatement(connection, "CREATE TABLE [Customers] ([ID] VARCHAR(50) PRIMARY KEY, [Name] VARCHAR(100))",
                        "INSERT INTO [Customers] ([ID], [Name]) VALUES ('80000006-1400000000', 'Baker, Chris')",
                        "INSERT INTO [Customers] ([ID], [Name]) VALUES ('80000007-1400000000', 'Cook, Brian')");
                    // Rows come back in insertion order, so Baker comes before Cook.
                    Assert.Equal(new[] { "Baker, Chris", "Cook, Brian" }, ProviderJobTests.Read(connection, "SELECT * FROM Customers", "Name"));
                    Assert.Equal(new[] { "80000006-1400000000" }, ProviderJobTests.Read(connection, "SELECT ID, Name FROM Customers WHERE Name = 'Baker, Chris'", "ID"));
                }
            }
        }

        // The replicator's sync status table, written as CacheReplicator writes it, on a cache file of the default provider.
        [Fact]
        public void SqliteDialectStatementsRunOnTheCacheFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "cache-" + Guid.NewGuid().ToString("N") + ".db");
            // The "data source=file:" form matches what the default location produces in the next
            // test.
            QueryCache cache = new QueryCache(Sqlite, "data source=file:" + file);
            DbProviderBase provider = cache.GetConnectionManager().GetDbProvider();
            // The provider's type helpers fill the column types, so the rendered DDL follows the
            // cache's dialect.
            string create = provider.RenderStatement(SqlStatement.Parse(string.Format("CREATE TABLE EVDEFEN_SYNC_STATUS (TableName {0}, LastModTime {1}, Status {2}, Info {3}, PRIMARY KEY (TableName))",
                provider.VarcharType(100), provider.DateTimeType(), provider.VarcharType(1), provider.TextType())));
            string insert = provider.RenderStatement(SqlStatement.Create("INSERT INTO EVDEFEN_SYNC_STATUS (TableName, LastModTime, Status, Info) VALUES (@tbl, @lastmod, @status, @info)", true));
            string select = provider.RenderStatement(SqlStatement.Parse("SELECT * FROM EVDEFEN_SYNC_STATUS WHERE TableName=@tbl"));
            // Rendering brackets every identifier and moves the separate PRIMARY KEY clause onto
            // its column.
            Assert.Equal("CREATE TABLE [EVDEFEN_SYNC_STATUS] ([TableName] VARCHAR(100) PRIMARY KEY, [LastModTime] DATETIME, [Status] VARCHAR(1), [Info] TEXT)", create);
            Assert.Equal("INSERT INTO [EVDEFEN_SYNC_STATUS] ([TableName], [LastModTime], [Status], [Info]) VALUES (@tbl, @lastmod, @status, @info)", insert);
            // The WHERE condition comes back in parentheses with spaces around the equals sign.
            Assert.Equal("SELECT * FROM [EVDEFEN_SYNC_STATUS] WHERE ([TableName] = @tbl)", select);
            cache.OpenConnection();
            try
            {
                cache.ExecuteNonQuery(create, null);
                // ExecuteNonQuery returns the number of rows affected, so each single-row insert
                // reports 1.
                Assert.Equal(1, cache.ExecuteNonQuery(insert, Values("tbl", "Customers", "lastmod", new DateTime(2020, 1, 2, 3, 4, 5), "status", "S", "info", "")));
                Assert.Equal(1, cache.ExecuteNonQuery(insert, Values("tbl", "Vendors", "lastmod", new DateTime(2021, 1, 1), "status", "E", "info", "x")));
                // Reusing the TableName "Customers" breaks the primary key. Assert.Throws needs
                // the exact type Exception, not a subclass.
                Assert.Throws<Exception>(() => cache.ExecuteNonQuery(insert, Values("tbl", "Customers", "lastmod", DateTime.Now, "status", "S", "info", "")));
                IDataReader reader = cache.ExecuteReader(select, CommandBehavior.Default, Values("tbl", "Customers"));
                Assert.True(reader.Read());
                // The DATETIME column returns the stored value to the second.
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), reader["LastModTime"]);
                Assert.Equal("S", reader["Status"]);
                Assert.False(reader.Read());
                reader.Close();
            }
            finally
            {
                cache.CloseConnection();
            }
            // TableExists still answers after CloseConnection, which the table checks below rely
            // on.
            Assert.True(cache.TableExists("EVDEFEN_SYNC_STATUS"));
            // This file only ever held the sync table, so Customers is absent.
            Assert.False(cache.TableExists("Customers"));
            File.Delete(file);
        }

        // Without CacheLocation the cache is the provider's .db file, which the write probe of the folder leaves in place.
        [Fact]
        public void DefaultCacheLocationKeepsTheCacheFileThatIsThere()
        {
            MetadataCacheConnection settings = new MetadataCacheConnection();
            string file = settings.FindFilePath("System.Data.CData.QuickBooks.db", true);
            File.WriteAllText(file, "cached rows");
            try
            {
                // With no CacheLocation, the connection string names the provider's .db file in
                // the found folder.
                Assert.Equal("data source=file:" + file, settings.GetCacheConnectionString());
                // The contents are unchanged, so building the connection string did not overwrite
                // the file that was already there.
                Assert.Equal("cached rows", File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        // The cache provider setting picks the dialect: quoting and column types.
        [Theory]
        [InlineData(Sqlite, "CREATE TABLE [S] ([Name] VARCHAR(100) PRIMARY KEY, [At] DATETIME, [N] INT)")]
        [InlineData("System.Data.SqlClient", "CREATE TABLE [S] ([Name] NVARCHAR(100) PRIMARY KEY, [At] DATETIME, [N] INT)")]
        [InlineData("MySql.Data.MySqlClient.MySqlConnection", "CREATE TABLE `S` (`Name` VARCHAR(100) PRIMARY KEY, `At` DATETIME, `N` INT)")]
        [InlineData("Npgsql", "CREATE TABLE \"S\" (\"Name\" VARCHAR(100) PRIMARY KEY, \"At\" TIMESTAMP, \"N\" INTEGER)")]
        public void CacheProviderPicksTheDialect(string providerName, string expected)
        {
            DatabaseClient client = new DatabaseClient(providerName, "data source=x");
            string sql = string.Format("CREATE TABLE S (Name {0}, At {1}, N {2}, PRIMARY KEY (Name))",
                client.GetSizedTypeDeclaration("string", 100), client.GetSizedTypeDeclaration("datetime", 0), client.GetSizedTypeDeclaration("int", 0));
            // For the same input, SqlClient gives NVARCHAR, MySQL quotes with backticks, and
            // Npgsql quotes with double quotes and uses TIMESTAMP and INTEGER.
            Assert.Equal(expected, client.FormatSqlFragment(SqlStatement.Parse(sql)));
        }

        // CACHE BEGIN/COMMIT/ROLLBACK open and end a transaction of the cache database under an id, which CACHE ... TRANSACTION
        // id works in.
        [Fact]
        public void CacheTransactionsAreOpenedAndEndedById()
        {
            using (SampleCompany company = new SampleCompany())
            using (QuickBooksConnection connection = Open(company))
            {
                CacheStatement(connection, "CREATE TABLE [Clients] ([Name] VARCHAR(100))", "INSERT INTO [Clients] ([Name]) VALUES ('Cook, Brian')");
                Execute(connection, "CACHE BEGIN TRANSACTION cachetx1");
                // An id cannot be opened twice while its transaction is open.
                Assert.Contains("already open", Assert.ThrowsAny<Exception>(() => Execute(connection, "CACHE BEGIN TRANSACTION cachetx1")).Message);
                // The rename runs inside cachetx1 and takes effect only on commit.
                Execute(connection, "CACHE [Clients] TRANSACTION cachetx1 RENAME TO Known");
                Execute(connection, "CACHE COMMIT cachetx1");
                // After the commit, the old table name is gone from the cache.
                Assert.False(connection.InternalConnection.CacheDatabase.TableExists("Clients"));
                // The count comes back as a long, so the expected row uses 1L.
                Assert.Equal(new object[] { 1L, "Cook, Brian" }, CacheRow(connection, "SELECT COUNT(*), MAX([Name]) FROM [Known]"));
                // A committed id is released, so rolling it back reports that it does not exist.
                Assert.Contains("does not exist", Assert.ThrowsAny<Exception>(() => Execute(connection, "CACHE ROLLBACK cachetx1")).Message);
                // The TRANSACTION keyword is optional in BEGIN and in ROLLBACK.
                Execute(connection, "CACHE BEGIN cachetx2");
                Execute(connection, "CACHE ROLLBACK TRANSACTION cachetx2");
                Assert.Contains("does not exist", Assert.ThrowsAny<Exception>(() => Execute(connection, "CACHE COMMIT cachetx2")).Message);
                // BEGIN without an id is rejected.
                Assert.Contains("Transaction Id was missing", Assert.ThrowsAny<Exception>(() => Execute(connection, "CACHE BEGIN")).Message);
                // A table name with no action after it is an invalid CACHE statement.
                Assert.Contains("Invalid query", Assert.ThrowsAny<Exception>(() => Execute(connection, "CACHE [Known]")).Message);
            }
        }
    }
}
