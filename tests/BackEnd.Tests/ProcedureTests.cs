using System;
using System.Data;
using System.Data.CData.QuickBooks;
using System.IO;
using System.Linq;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    // Procedures and qualified table names through QuickBooksCommand: the call forms of a procedure reach the result of
    // EXEC, and a table named with its schema is that table.
    public class ProcedureTests
    {
        // A connection whose Location holds a procedure that echoes its tag (it needs no answer of QuickBooks).
        private static QuickBooksConnection OpenWithProcedure(string folder)
        {
            // The file goes in the connection's Location folder so the provider finds Echo there.
            // It sets Echoed to "tag " followed by the Tag input, so Tag 'x' yields "tag x".
            File.WriteAllText(Path.Combine(folder, "Echo.mirorel"), "<mirorel:script><mirorel:info title=\"Echo\" desc=\"Echoes its tag.\">"
                + "<input name=\"Tag\" desc=\"A tag.\" /><output name=\"Echoed\" desc=\"The tag.\" /></mirorel:info>"
                + "<mirorel:set attr=\"echoed\" value=\"tag [_input.tag]\" /><mirorel:push /></mirorel:script>");
            QuickBooksConnection connection = new QuickBooksConnection("Location='" + folder + "'");
            connection.Open();
            return connection;
        }

        [Fact]
        public void StoredProcedureNameAndCallEscapeGiveTheExecResult()
        {
            using (SampleCompany company = new SampleCompany())
            using (QuickBooksConnection connection = OpenWithProcedure(Path.GetDirectoryName(company.FilePath)))
            {
                // These are three forms of one call: EXEC with a named parameter,
                // CommandType.StoredProcedure with a parameter collection, and the ODBC {call}
                // escape with a positional argument. All three must give the same scalar.
                Assert.Equal("tag x", new QuickBooksCommand("EXEC Echo @Tag='x'", connection).ExecuteScalar());
                QuickBooksCommand byName = new QuickBooksCommand("Echo", connection) { CommandType = CommandType.StoredProcedure };
                byName.Parameters.Add(new QuickBooksParameter("@Tag", "x"));
                Assert.Equal("tag x", byName.ExecuteScalar());
                Assert.Equal("tag x", new QuickBooksCommand("{call Echo('x')}", connection).ExecuteScalar());
            }
        }

        [Fact]
        public void DeriveParametersFillsTheProceduresInputs()
        {
            using (SampleCompany company = new SampleCompany())
            using (QuickBooksConnection connection = OpenWithProcedure(Path.GetDirectoryName(company.FilePath)))
            {
                QuickBooksCommand command = new QuickBooksCommand("Echo", connection) { CommandType = CommandType.StoredProcedure };
                // The parameters come from the procedure's own info block, so its one declared
                // input becomes @Tag with type String.
                QuickBooksCommandBuilder.DeriveParameters(command);
                QuickBooksParameter tag = Assert.Single(command.Parameters.Cast<QuickBooksParameter>());
                Assert.Equal("@Tag", tag.ParameterName);
                Assert.Equal(DbType.String, tag.DbType);
            }
        }

        // GetSchemaTable reports the schema QuickBooks, and QuickBooksCommandBuilder qualifies the table with it.
        [Theory]
        [InlineData("SELECT * FROM QuickBooks.Customers", "Customers")]
        [InlineData("INSERT INTO [EvdeFen].[QuickBooks].[JournalEntryLines] ([LineType]) VALUES (@p1)", "JournalEntryLines")]
        public void QualifiedTableNameParsesToTheTable(string sql, string table)
        {
            // A two-part name and a bracketed three-part name must both reduce to the bare table
            // name in Prefix.
            Assert.Equal(table, SqlStatement.Parse(sql).A.Prefix);
        }

        // The table's operation runs and sends its first request (an unknown table sends none).
        [Fact]
        public void QualifiedSelectRunsTheTable()
        {
            // Sent answers the first request with an HTTP 500, so only one request is seen.
            // HostQueryRq shows up only if the qualified name resolved to a known table.
            Assert.Contains("<HostQueryRq/>", ProviderJobTests.Sent("SELECT ID,Name FROM [QuickBooks].[Customers]"));
        }
    }
}
