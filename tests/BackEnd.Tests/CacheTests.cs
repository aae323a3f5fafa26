using System;
using System.Data;
using System.Data.CData.QuickBooks;
using System.IO;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    // The local cache: the cache database loaded by its type name (the SQLite stand-in over Mono.Data.Sqlite), the SQL
    // its dialect renders, and the CACHE statement run by CacheQueryExecutor the way QuickBooksCommand runs it.
    public class CacheTests
    {
        private const string Sqlite = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cache-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // A connection to a copy of the sample company whose cache is the file cache.db beside it.
        private static QuickBooksConnection Open(string folder, string settings = "")
        {
            string company = Path.Combine(folder, "company.xml");
            if (!File.Exists(company))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/QuickBooksStandIn/SampleCompany.xml"), company);
            }
            QuickBooksConnection connection = new QuickBooksConnection("CompanyFile='" + company + "';Location='" + folder + "';CacheLocation='" + Path.Combine(folder, "cache.db") + "';" + settings);
            connection.Open();
            return connection;
        }

        // What QuickBooksCommand.ExecuteReader does with the command text.
        private static QuickBooksDataReader Run(QuickBooksConnection connection, string sql)
        {
            CacheQueryExecutor executor = new CacheQueryExecutor();
            executor.cacheManager = new CommandExecutor();
            executor.cacheManager.SetConnection(connection.InternalConnection);
            executor.context = connection.InternalConnection;
            executor.ConvertDateParameters(new ItemList<NamedValue>());
            executor.bulkOperationCount = DataHelper.CommandTypeToInt(CommandType.Text);
            executor.executionFlags = DataHelper.CommandBehaviorToInt(CommandBehavior.Default);
            return new QuickBooksDataReader(SqlStatement.Parse(sql, false), executor);
        }

        private static ItemList<NamedValue> Values(params object[] namesAndValues)
        {
            ItemList<NamedValue> values = new ItemList<NamedValue>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                values.Add(new NamedValue((string)namesAndValues[i], namesAndValues[i + 1]));
                values.GetAt(i / 2).TypeName = namesAndValues[i + 1] is DateTime ? "datetime" : "string";
            }
            return values;
        }

        // The replicator's sync status table, written as CacheReplicator writes it, on a cache file of the default provider.
        [Fact]
        public void SqliteDialectStatementsRunOnTheCacheFile()
        {
            QueryCache cache = new QueryCache(Sqlite, "data source=file:" + Path.Combine(NewFolder(), "cache.db"));
            DbProviderBase provider = cache.GetConnectionManager().GetDbProvider();
            string create = provider.RenderStatement(SqlStatement.Parse(string.Format("CREATE TABLE EVDEFEN_SYNC_STATUS (TableName {0}, LastModTime {1}, Status {2}, Info {3}, PRIMARY KEY (TableName))",
                provider.VarcharType(100), provider.DateTimeType(), provider.VarcharType(1), provider.TextType())));
            string insert = provider.RenderStatement(SqlStatement.Create("INSERT INTO EVDEFEN_SYNC_STATUS (TableName, LastModTime, Status, Info) VALUES (@tbl, @lastmod, @status, @info)", true));
            string select = provider.RenderStatement(SqlStatement.Parse("SELECT * FROM EVDEFEN_SYNC_STATUS WHERE TableName=@tbl"));
            Assert.Equal("CREATE TABLE [EVDEFEN_SYNC_STATUS] ([TableName] VARCHAR(100) PRIMARY KEY, [LastModTime] DATETIME, [Status] VARCHAR(1), [Info] TEXT)", create);
            Assert.Equal("INSERT INTO [EVDEFEN_SYNC_STATUS] ([TableName], [LastModTime], [Status], [Info]) VALUES (@tbl, @lastmod, @status, @info)", insert);
            Assert.Equal("SELECT * FROM [EVDEFEN_SYNC_STATUS] WHERE ([TableName] = @tbl)", select);
            cache.OpenConnection();
            try
            {
                cache.ExecuteNonQuery(create, null);
                Assert.Equal(1, cache.ExecuteNonQuery(insert, Values("tbl", "Customers", "lastmod", new DateTime(2020, 1, 2, 3, 4, 5), "status", "S", "info", "")));
                Assert.Equal(1, cache.ExecuteNonQuery(insert, Values("tbl", "Vendors", "lastmod", new DateTime(2021, 1, 1), "status", "E", "info", "x")));
                Assert.Throws<Exception>(() => cache.ExecuteNonQuery(insert, Values("tbl", "Customers", "lastmod", DateTime.Now, "status", "S", "info", "")));
                IDataReader reader = cache.ExecuteReader(select, CommandBehavior.Default, Values("tbl", "Customers"));
                Assert.True(reader.Read());
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), reader["LastModTime"]);
                Assert.Equal("S", reader["Status"]);
                Assert.False(reader.Read());
                reader.Close();
            }
            finally
            {
                cache.CloseConnection();
            }
            Assert.True(cache.TableExists("EVDEFEN_SYNC_STATUS"));
            Assert.False(cache.TableExists("Customers"));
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
            Assert.Equal(expected, client.FormatSqlFragment(SqlStatement.Parse(sql)));
        }

        // CACHE BEGIN/COMMIT/ROLLBACK: a transaction of the cache database under an id, that CACHE ... TRANSACTION id works in.
        [Fact]
        public void CacheTransactionsAndRename()
        {
            using (QuickBooksConnection connection = Open(NewFolder()))
            {
                QueryCache cache = connection.InternalConnection.CacheDatabase;
                cache.OpenConnection();
                cache.ExecuteNonQuery("CREATE TABLE [Old] ([x] TEXT)", null);
                cache.ReleaseConnection();
                Run(connection, "CACHE BEGIN TRANSACTION cachetx1");
                Assert.Contains("already open", Assert.ThrowsAny<Exception>(() => Run(connection, "CACHE BEGIN TRANSACTION cachetx1")).Message);
                Run(connection, "CACHE [Old] TRANSACTION cachetx1 RENAME TO New");
                Run(connection, "CACHE COMMIT cachetx1");
                Assert.True(cache.TableExists("New"));
                Assert.False(cache.TableExists("Old"));
                Assert.Contains("does not exist", Assert.ThrowsAny<Exception>(() => Run(connection, "CACHE ROLLBACK cachetx1")).Message);
                Run(connection, "CACHE BEGIN cachetx2");
                Run(connection, "CACHE ROLLBACK TRANSACTION cachetx2");
                Assert.Contains("does not exist", Assert.ThrowsAny<Exception>(() => Run(connection, "CACHE COMMIT cachetx2")).Message);
                Assert.Contains("Transaction Id was missing", Assert.ThrowsAny<Exception>(() => Run(connection, "CACHE BEGIN")).Message);
                Run(connection, "CACHE [New] RENAME TO Newer");
                Assert.True(cache.TableExists("Newer"));
                Assert.Contains("Invalid query", Assert.ThrowsAny<Exception>(() => Run(connection, "CACHE [Newer]")).Message);
            }
        }
    }
}
