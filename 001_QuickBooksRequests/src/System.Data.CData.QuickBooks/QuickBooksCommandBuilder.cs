/*
 * Generates insert, update and delete commands for a data adapter on top of DbCommandBuilder. It
 * quotes identifiers with characters read from the shared connection settings, defaulting to
 * square brackets, and names parameters with an @ prefix. The base class gets column metadata by
 * running the select command with CommandBehavior.SchemaOnly. The builder also hooks into the
 * adapter's RowUpdating event so the base logic can supply generated commands during updates.
 */
using QuickBooksRequests;
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.QuickBooks
{
  public class QuickBooksCommandBuilder : DbCommandBuilder
  {
    public QuickBooksCommandBuilder()
    {
      this.QuotePrefix = OperationRegistry.ConnectionSettings.GetString("IdentifierOpenQuote", "[");
      this.QuoteSuffix = OperationRegistry.ConnectionSettings.GetString("IdentifierCloseQuote", "]");
    }

    public QuickBooksCommandBuilder(QuickBooksDataAdapter dataAdapter)
      : this()
    {
      this.DataAdapter = dataAdapter;
    }

    /// <summary>
    /// A null command is reported as a wrapped ArgumentNullException. Otherwise the command fills
    /// its own parameters from the procedure schema.
    /// </summary>
    public static void DeriveParameters(QuickBooksCommand command)
    {
      if (command == null)
        throw ErrorFactory.WrapException((Exception) new ArgumentNullException("command"));
      else
        command.FillDeriveParameters();
    }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause)
    {
    }

    public override string QuoteIdentifier(string unquoted)
    {
      // Backslash is escaped first so the backslashes added before brackets are not escaped again.
      // Brackets are escaped whatever the quote characters are, so with the defaults a]b becomes
      // [a\]b].
      string UNQUOTED = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
      return this.QuotePrefix + UNQUOTED + this.QuoteSuffix;
    }

    public override string UnquoteIdentifier(string quoted)
    {
      if (string.IsNullOrEmpty(quoted))
        return quoted;
      // Only text starting with '[' is unquoted, regardless of QuotePrefix. The first and last
      // characters are dropped and escapes are undone with backslash last, so [a\]b] gives a]b.
      if ((int) quoted[0] == 91)
      {
        return quoted.Substring(1, quoted.Length - 2).Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
      }
      else
        return quoted;
    }

    public override ConflictOption ConflictOption
    {
      get
      {
        // The getter reports CompareRowVersion regardless of any value passed to the setter.
        return ConflictOption.CompareRowVersion;
      }
      set
      {
        base.ConflictOption = value;
      }
    }

    public QuickBooksDataAdapter DataAdapter
    {
      get
      {
        return (QuickBooksDataAdapter) base.DataAdapter;
      }
      set
      {
        base.DataAdapter = (DbDataAdapter) value;
      }
    }

    public new QuickBooksCommand GetDeleteCommand()
    {
      return (QuickBooksCommand) base.GetDeleteCommand();
    }

    public new QuickBooksCommand GetDeleteCommand(bool useColumnsForParameterNames)
    {
      return (QuickBooksCommand) base.GetDeleteCommand(useColumnsForParameterNames);
    }

    public new QuickBooksCommand GetInsertCommand()
    {
      return (QuickBooksCommand) base.GetInsertCommand();
    }

    public new QuickBooksCommand GetInsertCommand(bool useColumnsForParameterNames)
    {
      return (QuickBooksCommand) base.GetInsertCommand(useColumnsForParameterNames);
    }

    protected override string GetParameterName(int ordinal)
    {
      // Ordinal 3 yields @p3. Placeholders use the same text, so generated SQL refers to
      // parameters by name.
      return "@p" + (object) ordinal;
    }

    protected override string GetParameterName(string name)
    {
      return "@" + name;
    }

    protected override string GetParameterPlaceholder(int ordinal)
    {
      return this.GetParameterName(ordinal);
    }

    protected override DataTable GetSchemaTable(DbCommand srcCommand)
    {
      // The finally block closes the reader even if GetSchemaTable throws.
      IDataReader dataReader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly);
      try
      {
        return dataReader.GetSchemaTable();
      }
      finally
      {
        dataReader.Close();
      }
    }

    public new QuickBooksCommand GetUpdateCommand()
    {
      return (QuickBooksCommand) base.GetUpdateCommand();
    }

    public new QuickBooksCommand GetUpdateCommand(bool useColumnsForParameterNames)
    {
      return (QuickBooksCommand) base.GetUpdateCommand(useColumnsForParameterNames);
    }

    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      // An adapter equal to the current DataAdapter is unsubscribed and any other adapter is
      // subscribed. This matches the base DataAdapter setter, which calls this method for the
      // outgoing adapter and then for the incoming one.
      if (adapter == this.DataAdapter)
        ((QuickBooksDataAdapter) adapter).RowUpdating -= new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
      else
        ((QuickBooksDataAdapter) adapter).RowUpdating += new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
    }

    private void OnRowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e)
    {
      // Forwards to the base RowUpdatingHandler, which supplies the generated command for the row
      // being updated.
      this.RowUpdatingHandler(e);
    }
  }
}
