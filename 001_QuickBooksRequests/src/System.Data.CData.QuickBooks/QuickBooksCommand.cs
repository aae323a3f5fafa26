/*
 * Implements an ADO.NET command on top of an internal executor. Timeout, command type and
 * connection are stored in a CommandExecutor rather than in fields, so each constructor creates
 * that object first. Command text is parsed lazily into SqlStatement objects on first execution,
 * and the cached parse is dropped whenever the text changes. Each execution opens the connection
 * if needed, packs parameters, command type and behavior into a new CacheQueryExecutor, and passes
 * it with the parsed statements to a QuickBooksDataReader. ExecuteNonQuery and ExecuteScalar are
 * built on that reader, and stored-procedure parameters can be filled from the connection's
 * ProcedureParameters schema.
 */
using QuickBooksRequests;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;

namespace System.Data.CData.QuickBooks
{
  [Designer("System.Data.CData.QuickBooks.QuickBooksCommandDesigner, System.Data.CData.QuickBooks.Designer, Version=15.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  public class QuickBooksCommand : DbCommand, ICloneable
  {
    private QuickBooksConnection providerqbv4Connection = null;
    private QuickBooksTransaction transaction = null;
    private QuickBooksParameterCollection parameters = new QuickBooksParameterCollection();
    /// <summary>
    /// Holds the timeout, the numeric command type and the internal connection. CommandTimeout,
    /// CommandType and Connection all read or write through it, so it must exist before any of them
    /// is used.
    /// </summary>
    internal CommandExecutor commandObj;
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
    private bool designTimeVisible = true;
    private string commandText = "";
    /// <summary>
    /// Executor built by the most recent ExecuteDataReader call; each execution replaces it.
    /// </summary>
    private CacheQueryExecutor context = (CacheQueryExecutor) null;
    /// <summary>
    /// Parsed form of commandText. Null means it has not been parsed yet, and EnsureCommand fills
    /// it on the next execution.
    /// </summary>
    private SqlStatement[] statements = (SqlStatement[]) null;

    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof (AboutQuickBooksConnectionTypeEditor), typeof (UITypeEditor))]
    [DefaultValue("CData ADO.NET Provider for QuickBooks 2015 - www.provider.example")]
    public string About
    {
      get
      {
        // The getter returns a fixed string and the setter discards any assigned value.
        return "CData ADO.NET Provider for QuickBooks 2015 [Build 5998]";
      }
      set
      {
      }
    }

    public QuickBooksCommand()
      : this((string) null, (QuickBooksConnection) null)
    {
    }

    public QuickBooksCommand(string commandText)
      : this(commandText, (QuickBooksConnection) null)
    {
    }

    public QuickBooksCommand(QuickBooksCommand cmd)
      : this(cmd.CommandText, cmd.Connection)
    {
      // Chaining created a new CommandExecutor, so timeout and command type are copied into it
      // explicitly. Each parameter is added as its Clone() result rather than shared with the
      // source command.
      this.CommandTimeout = cmd.CommandTimeout;
      this.CommandType = cmd.CommandType;
      this.DesignTimeVisible = cmd.DesignTimeVisible;
      this.Transaction = cmd.Transaction;
      this.UpdatedRowSource = cmd.UpdatedRowSource;
      IEnumerator enumerator = cmd.Parameters.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          QuickBooksParameter current = (QuickBooksParameter) enumerator.Current;
          this.Parameters.Add((object) current.Clone());
        }
      }
      finally
      {
        if (enumerator is IDisposable)
          (enumerator as IDisposable).Dispose();
      }
    }

    public QuickBooksCommand(string commandText, QuickBooksConnection providerqbv4Connection)
    {
      // Must run before Connection is assigned, because the Connection setter calls
      // UpdateConnection, which dereferences commandObj.
      this.CreateSpecificCommand();
      this.Connection = providerqbv4Connection;
      this.CommandText = commandText;
    }

    public override string CommandText
    {
      get
      {
        return this.commandText;
      }
      set
      {
        // Null is stored as an empty string. Clearing statements forces the new text to be parsed
        // on the next execution.
        this.commandText = value ?? "";
        this.statements = (SqlStatement[]) null;
      }
    }

    protected override DbConnection DbConnection
    {
      get
      {
        return (DbConnection) this.providerqbv4Connection;
      }
      set
      {
        this.providerqbv4Connection = (QuickBooksConnection) value;
        this.UpdateConnection();
      }
    }

    public QuickBooksConnection Connection
    {
      get
      {
        return this.providerqbv4Connection;
      }
      set
      {
        this.providerqbv4Connection = value;
        this.UpdateConnection();
      }
    }

    public override int CommandTimeout
    {
      get
      {
        return this.commandObj.GetTimeout();
      }
      set
      {
        this.commandObj.SetTimeout(value);
      }
    }

    public override CommandType CommandType
    {
      get
      {
        // The executor stores the type as a number, mapped through ToCommandType and
        // FromCommandType.
        return this.ToCommandType(this.commandObj.GetCommandType());
      }
      set
      {
        this.commandObj.SetCommandType(this.FromCommandType(value));
      }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get
      {
        return (DbParameterCollection) this.Parameters;
      }
    }

    public QuickBooksParameterCollection Parameters
    {
      get
      {
        return this.parameters;
      }
    }

    [Browsable(false)]
    [DefaultValue(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignOnly(true)]
    public override bool DesignTimeVisible
    {
      get
      {
        return this.designTimeVisible;
      }
      set
      {
        this.designTimeVisible = value;
      }
    }

    protected override DbTransaction DbTransaction
    {
      get
      {
        return (DbTransaction) this.Transaction;
      }
      set
      {
        this.Transaction = (QuickBooksTransaction) value;
      }
    }

    public QuickBooksTransaction Transaction
    {
      get
      {
        return this.transaction;
      }
      set
      {
        this.transaction = value;
      }
    }

    public override UpdateRowSource UpdatedRowSource
    {
      get
      {
        return this.updatedRowSource;
      }
      set
      {
        this.updatedRowSource = value;
      }
    }

    public override void Cancel()
    {
    }

    protected override DbParameter CreateDbParameter()
    {
      return (DbParameter) new QuickBooksParameter();
    }

    public QuickBooksParameter CreateParameter()
    {
      return new QuickBooksParameter();
    }

    public override int ExecuteNonQuery()
    {
      // Runs the command as a reader, closes it and returns its RecordsAffected.
      DbDataReader dataReader = this.ExecuteDbDataReader(CommandBehavior.Default);
      int recordsAffected = dataReader.RecordsAffected;
      dataReader.Close();
      return recordsAffected;
    }

    public override object ExecuteScalar()
    {
      // Returns column 0 of the first row, or null when there are no rows. The reader is disposed
      // in either case.
      this.VerifyConnectionPresentAndOpen();
      IDataReader dataReader = this.ExecuteReader();
      try
      {
        if (dataReader.Read())
          return dataReader.GetValue(0);
      }
      finally
      {
        if (dataReader != null)
          dataReader.Dispose();
      }
      return (object) null;
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return (DbDataReader) this.ExecuteDataReader(behavior);
    }

    private QuickBooksDataReader ExecuteDataReader(CommandBehavior behavior)
    {
      // Runs outside the try, so a missing connection or an open or license failure surfaces
      // unwrapped rather than as the error 500 below.
      this.VerifyConnectionPresentAndOpen();
      try
      {
        QuickBooksDataReader reader = (QuickBooksDataReader) null;
        // With CommandBehavior.CloseConnection, closing the reader also closes the connection
        // through OnDataReaderClosed. Otherwise the handler is null, and subscribing it later adds
        // nothing.
        EventHandler eventHandler = ((behavior & CommandBehavior.CloseConnection) != CommandBehavior.Default ? new EventHandler(this.OnDataReaderClosed) : (EventHandler) null);
        // Parses the text only when no cached parse exists.
        this.EnsureCommand();
        this.context = new CacheQueryExecutor();
        this.context.cacheManager = this.commandObj;
        this.context.context = this.providerqbv4Connection.InternalConnection;
        // Parameters are passed as NamedValue items. The cast holds because DeriveParameters
        // builds an ItemList.
        this.context.ConvertDateParameters((ItemList<NamedValue>) this.DeriveParameters());
        this.context.bulkOperationCount = DataHelper.CommandTypeToInt(this.CommandType);
        this.context.executionFlags = DataHelper.CommandBehaviorToInt(behavior);
        reader = new QuickBooksDataReader(this.statements, this.context);
        reader.Closed += eventHandler;
        return reader;
      }
      catch (Exception ex)
      {
        // Any failure from parsing through reader construction is rethrown with code 500,
        // embedding the original message.
        throw ErrorFactory.CreateException(500, MessageFormatter.Format("Could not execute the specified command: {0}", new object[1]
        {
          (object) ex.Message
        }));
      }
    }

    public new QuickBooksDataReader ExecuteReader()
    {
      // DbCommand.ExecuteReader calls ExecuteDbDataReader with CommandBehavior.Default, so this
      // returns the reader built by ExecuteDataReader.
      return (QuickBooksDataReader) ((DbCommand) this).ExecuteReader();
    }

    public new QuickBooksDataReader ExecuteReader(CommandBehavior behavior)
    {
      return (QuickBooksDataReader) ((DbCommand) this).ExecuteReader(behavior);
    }

    /// <summary>
    /// Statements are parsed at execution time instead of here.
    /// </summary>
    public override void Prepare()
    {
    }

    public void BuildParameters()
    {
    }

    internal void FillDeriveParameters()
    {
      string commandText = this.commandText;
      if (!string.IsNullOrEmpty(commandText))
      {
        try
        {
          // Existing parameters are cleared before the schema lookup, so a failed lookup leaves
          // the collection empty.
          this.parameters.Clear();
          // Looks up the ProcedureParameters schema restricted to the procedure named by
          // commandText and adds one parameter per returned row.
          DataTable schema = this.Connection.GetSchema("ProcedureParameters", new string[1]
          {
            commandText
          });
          IEnumerator enumerator = schema.Rows.GetEnumerator();
          try
          {
            while (enumerator.MoveNext())
            {
              DataRow current = (DataRow) enumerator.Current;
              string str = current["ParameterName"] as string;
              DbType dbType = DataHelper.ToDbType(current["DataType"] as Type);
              QuickBooksParameter quickBooksParameter = new QuickBooksParameter(str, dbType);
              string strB = current["Mode"] as string;
              // Mode values OUT and INOUT match case-insensitively. Null or any other value, such
              // as IN, gives Input.
              ParameterDirection parameterDirection = ParameterDirection.Input;
              if (strB != null)
              {
                if (strB.Equals("OUT", StringComparison.InvariantCultureIgnoreCase))
                  parameterDirection = ParameterDirection.Output;
                else if (strB.Equals("INOUT", StringComparison.InvariantCultureIgnoreCase))
                  parameterDirection = ParameterDirection.InputOutput;
              }
              quickBooksParameter.Direction = parameterDirection;
              this.parameters.Add((object) quickBooksParameter);
            }
            return;
          }
          finally
          {
            if (enumerator is IDisposable)
              (enumerator as IDisposable).Dispose();
          }
        }
        catch (Exception ex)
        {
          // Any failure, including a schema lookup error, passes through
          // ErrorFactory.WrapException.
          throw ErrorFactory.WrapException(ex);
        }
      }
      else
        throw ErrorFactory.CreateException(500, MessageFormatter.Format("{0} property has not been initialized", new object[1]
        {
          (object) "CommandText"
        }));
    }

    private List<NamedValue> DeriveParameters()
    {
      // Builds the executor's parameter list. Names are stripped of their prefix via
      // GetUnprefixedName, and DBNull values become null.
      List<NamedValue> list = new ItemList<NamedValue>();
      IEnumerator enumerator = this.Parameters.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          QuickBooksParameter current = (QuickBooksParameter) enumerator.Current;
          NamedValue parameterValue = new NamedValue(current.GetUnprefixedName(), current.Value == (object) DBNull.Value ? (object) null : current.Value);
          // Direction is encoded as an ordinal: Input is 0, Output is 1 and InputOutput is 2.
          // ReturnValue and any other direction fall to the default case and also get 1.
          switch (current.Direction)
          {
            case ParameterDirection.Input:
              parameterValue.Ordinal = 0;
              break;
            case ParameterDirection.InputOutput:
              parameterValue.Ordinal = 2;
              break;
            case ParameterDirection.Output:
            default:
              parameterValue.Ordinal = 1;
              break;
          }
          // The DbType is passed on as a schema type name.
          parameterValue.TypeName = DataHelper.DbTypeToSchemaName(current.DbType);
          list.Add(parameterValue);
        }
      }
      finally
      {
        if (enumerator is IDisposable)
          (enumerator as IDisposable).Dispose();
      }
      return list;
    }

    private void UpdateConnection()
    {
      // A null connection passes null to the executor, detaching it.
      MetadataCacheConnection cacheConnection = (MetadataCacheConnection) null;
      if (this.providerqbv4Connection != null)
        cacheConnection = this.providerqbv4Connection.InternalConnection;
      this.commandObj.SetConnection(cacheConnection);
    }

    object ICloneable.Clone()
    {
      return (object) new QuickBooksCommand(this);
    }

    private void CreateSpecificCommand()
    {
      this.commandObj = new CommandExecutor();
    }

    private void VerifyConnectionPresentAndOpen()
    {
      // A missing connection raises error 240, and a connection that is not open is opened
      // implicitly. CheckLicense runs on every call.
      if (this.Connection == null)
        throw ErrorFactory.CreateException(240);
      else if (this.Connection.State != ConnectionState.Open)
        this.Connection.Open();
      this.Connection.CheckLicense();
    }

    /// <summary>
    /// Maps the executor's numbers to CommandType: 1 is Text, 4 is StoredProcedure and 512 is
    /// TableDirect. Any other value reads as Text. FromCommandType is the inverse, so each of the
    /// three types survives a round trip.
    /// </summary>
    private CommandType ToCommandType(int val)
    {
      switch (val)
      {
        case 1:
          return CommandType.Text;
        case 4:
          return CommandType.StoredProcedure;
        case 512:
          return CommandType.TableDirect;
        default:
          return CommandType.Text;
      }
    }

    private int FromCommandType(CommandType type)
    {
      switch (type)
      {
        case CommandType.Text:
          return 1;
        case CommandType.StoredProcedure:
          return 4;
        case CommandType.TableDirect:
          return 512;
        default:
          return 1;
      }
    }

    /// <summary>
    /// Subscribed only for readers opened with CommandBehavior.CloseConnection. It does nothing
    /// when the command has no connection at that point.
    /// </summary>
    private void OnDataReaderClosed(object sender, EventArgs e)
    {
      if (this.Connection == null)
        return;
      this.Connection.Close();
    }

    private void EnsureCommand()
    {
      // Skips parsing while the cached statements still belong to the current text.
      if (this.statements != null)
        return;
      try
      {
        // The PreserveNameHierarchy flag from the shared connection settings controls how names
        // are parsed.
        this.statements = SqlStatement.Parse(this.commandText, OperationRegistry.ConnectionSettings.GetBoolean("PreserveNameHierarchy"));
      }
      catch (Exception ex)
      {
        // With strict parsing off, the error is dropped and statements stays null, so the next
        // execution attempts the parse again.
        if (this.providerqbv4Connection.IsStrictParsing())
          throw ex;
      }
    }
  }
}
