using System;
using System.Data.Common;
using System.Data.CData.QuickBooks;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests {
  // The public ADO.NET types: the provider factory and the command parameters.
  public class AdoTypesTests {
    // 002_QBDesktop's BatchView statement.
    private const string JournalEntryInsert = "Insert Into JournalEntryLines (Date,ReferenceNumber,LineType#1, LineAccountID#1, LineAmount#1,LineEntityID#1,LineClass#1,LineMemo#1,LineType#2, LineAccountID#2, LineAmount#2,LineEntityID#2,LineClass#2,LineMemo#2) Values (@Date,@ReferenceNumber,'Debit',@DebitAccountID,@DebitAmount,@DebitEntityID,@DebitClass,@DebitMemo,'Credit',@CreditAccountID,@CreditAmount,@CreditEntityID,@CreditClass,@CreditMemo)";

    // Generic ADO.NET code: the factory found from a connection, its objects plugged into each other.
    [Fact]
    public void FactoryCreatesTheProvidersObjectsThatWorkTogether() {
      // GetFactory(DbConnection) reads the connection's protected DbProviderFactory property, so
      // this holds only while QuickBooksConnection returns the single Instance there.
      DbProviderFactory factory = DbProviderFactories.GetFactory(new QuickBooksConnection());
      Assert.Same(QuickBooksProviderFactory.Instance, factory);
      DbConnectionStringBuilder settings = factory.CreateConnectionStringBuilder();
      settings["CompanyFile"] = "C:\\co.qbw";
      DbConnection connection = factory.CreateConnection();
      connection.ConnectionString = settings.ConnectionString;
      DbCommand command = factory.CreateCommand();
      command.Connection = connection;
      DbParameter parameter = factory.CreateParameter();
      parameter.ParameterName = "@Name";
      command.Parameters.Add(parameter);
      DbDataAdapter adapter = factory.CreateDataAdapter();
      adapter.SelectCommand = command;
      DbCommandBuilder builder = factory.CreateCommandBuilder();
      builder.DataAdapter = adapter;
      // Lookup by name ignores the '@' prefix and letter case, so "name" finds the parameter added
      // as "@Name".
      Assert.Same(parameter, command.Parameters["name"]);
      // A ']' inside an identifier is escaped with a backslash before bracketing: a]b becomes
      // [a\]b] (the C# literal doubles the backslash).
      Assert.Equal("[a\\]b]", builder.QuoteIdentifier("a]b"));
    }

    [Fact]
    public void CommandBindsItsParametersByNameIntoTheStatement() {
      using (QuickBooksConnection connection = new QuickBooksConnection("URL=" + RemoteConnectorTests.ClosedUrl() + ";Timeout=5"))
      using (QuickBooksCommand command = new QuickBooksCommand(JournalEntryInsert, connection)) {
        // Names come with and without '@' and in other case; each must still reach its @
        // placeholder in the statement.
        command.Parameters.Add(new QuickBooksParameter("@ReferenceNumber", "Batch:7"));
        command.Parameters.Add(new QuickBooksParameter("DebitAmount", "25.00"));
        command.Parameters.AddWithValue("@creditamount", "26.00");
        command.Parameters.Add(new QuickBooksParameter("@DebitMemo", DBNull.Value));
        // What QuickBooks makes of the entry is not this test's concern: only the statement handed on to the scripts.
        Record.Exception(() => command.ExecuteNonQuery());
        // The bound values are keyed by the INSERT's column names, #1 and #2 marking the debit and
        // credit line; lookup ignores case.
        UpdateFieldProvider bound = connection.InternalConnection.executionHandler;
        Assert.Equal("Batch:7", bound.GetValue("ReferenceNumber"));
        Assert.Equal("25.00", bound.GetValue("LineAmount#1"));
        Assert.Equal("26.00", bound.GetValue("lineamount#2"));
        // A literal in the VALUES list is bound as well as the parameters.
        Assert.Equal("Credit", bound.GetValue("LineType#2"));
        // DBNull.Value is bound as null.
        Assert.Null(bound.GetValue("LineMemo#1"));
      }
    }

    // A connection string as a user writes it: spaces around '=', quoted values holding ';' or an apostrophe; a new one
    // replaces the old one whole.
    [Fact]
    public void ConnectionStringKeepsQuotedValuesAndIsReplacedWhole() {
      // Quoted values keep their ';', a doubled apostrophe inside quotes stands for one, and
      // "Company File" with a space sets CompanyFile.
      using (QuickBooksConnection connection = new QuickBooksConnection("Company File = 'C:\\Data\\A;B.qbw';Password='it''s'")) {
        Assert.Equal("C:\\Data\\A;B.qbw", connection.connString.CompanyFile);
        Assert.Equal("it's", connection.connString.Password);
        // The new string is not merged with the old: reading it back gives exactly the text just
        // set.
        connection.ConnectionString = "Timeout=5";
        Assert.Equal("Timeout=5", connection.ConnectionString);
      }
    }
  }
}
