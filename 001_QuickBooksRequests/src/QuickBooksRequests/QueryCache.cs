/*
 * Keeps a local cache database in step with incoming records: it checks, creates and adjusts cache
 * tables, writes rows one at a time, and records table and procedure metadata in fixed bookkeeping
 * tables. A DatabaseClient owned by the class runs every statement, and a TableCommandCache builds
 * the insert, update, delete and select commands for the active table. A caching run goes
 * BeginCache, then any number of SubmitChange, SubmitAlternateChange, ApplyRowChange or ClearTable
 * calls, then EndCache, which commits or rolls back. OpenConnection and ReleaseConnection keep a
 * reference count, so nested helpers share one physical connection and only the outermost release
 * closes it.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.Common;

namespace QuickBooksRequests {
  /// <summary>
  /// Holds one cache connection plus the state of at most one active caching run; isCaching and
  /// changeSetID decide which write methods are allowed.
  /// </summary>
  internal class QueryCache {
    public IParameterSetter logger;
    public ItemList<string> cachedNames;
    /// <summary>
    /// Set by BeginCache and cleared by EndCache; a second BeginCache throws while it is true.
    /// </summary>
    private bool isCaching;
    private String connectionName;
    private DatabaseClient cacheConn;
    /// <summary>
    /// Chosen per run in BeginCache; EndCache commits when this or its releaseAnyway argument is
    /// true, and rolls back otherwise.
    /// </summary>
    private bool closeConnectionAfterCache;
    private IRequestEventSink eventSink;
    private TableCommandCache builder;
    /// <summary>
    /// The table of the active run, null outside BeginCache and EndCache.
    /// </summary>
    internal IDataTable currentTable;

    /// <summary>
    /// Name of the cache table for the active run; PreCache rejects writes while it is null or
    /// empty, and EndCache resets it to null.
    /// </summary>
    private String changeSetID = null;
    /// <summary>
    /// Count of outstanding OpenConnection calls. OpenConnection resets it to 0 whenever it
    /// physically opens, and ReleaseConnection closes the connection when it falls to 0 or below.
    /// </summary>
    private int connectionStack = 0;
    /// <summary>
    /// While this is true, ReleaseConnection never decrements the count or closes the connection.
    /// </summary>
    private bool connectionOpenedMulti = false;
    private int connectionTimeout = 5 * 1000;
    public bool closeOnDispose = true;
    private KeyedCollection<string, ItemList<string>> columnCache = new KeyedCollection<string, ItemList<string>>();
    private ParserOptions Options = new ParserOptions();
    /// <summary>
    /// Number of row changes since the last batch commit; only FlushBatch reads and updates it.
    /// </summary>
    private int commitBatchCounter = 0;
    /// <summary>
    /// In bulk mode BeginCache leaves auto-commit alone, EndCache neither commits nor rolls back,
    /// and FlushBatch does nothing.
    /// </summary>
    internal bool isBulkMode = false;

    /// <summary>
    /// Uses CacheBehavior.JDBC and default ParserOptions.
    /// </summary>
    public QueryCache(String driver, String connectionString) 
      : this(driver, connectionString, CacheBehavior.JDBC, new ParserOptions()) {
    }

    public QueryCache(String driver, String connectionString, CacheBehavior type, ParserOptions opts)
    {
      // Both the driver and the connection string must be non-null and non-empty; either check
      // throws before any connection object is built.
      if(driver == null || driver.Length == 0) {
        throw MessageFormatter.CreateException("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]); 
      }
      if(connectionString == null || connectionString.Length == 0) {
        throw MessageFormatter.CreateException("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]); 
      }
      cacheConn = new DatabaseClient(driver, connectionString, type, opts);

      // Must come after cacheConn is assigned, because ApplyOptions configures the provider that
      // the client exposes.
      ApplyOptions(opts);

      builder = new TableCommandCache(this);
    }

    /// <summary>
    /// Opens the connection and keeps it open for the whole run; the matching ReleaseConnection is
    /// in EndCache. If EnsureTable throws, isCaching stays false but the connection count has
    /// already been raised.
    /// </summary>
    public void BeginCache(String changeSetID, IDataTable table, bool ignoreIfNotNull, bool closeConnectionAfterCache, IRequestEventSink eventSink) {
      if (isCaching) {
        throw MessageFormatter.CreateException("CacheException", "Cannot cache until the previous caching operation has completed.", new object[0]);
      }
      this.changeSetID = changeSetID;
      this.eventSink = eventSink;
      OpenConnection();
      // Runs the table check and any CREATE or ALTER before auto-commit is turned off below, so
      // those schema statements are not part of the run's transaction.
      this.EnsureTable(changeSetID, table, ignoreIfNotNull);
      
      if (!isBulkMode) {
        cacheConn.SetAutoCommit(false);
      }
      this.isCaching = true;
      // A fresh command builder per run, so commands prepared for an earlier table are not reused.
      this.builder = new TableCommandCache(this);
      this.currentTable = table;

      this.closeConnectionAfterCache = closeConnectionAfterCache;
    }

    /// <summary>
    /// Each syntax feature is turned on only when its flag is present in the options, while range
    /// checking is always set from GetAllowSubqueries.
    /// </summary>
    internal void ApplyOptions(ParserOptions opts) {
      this.Options = opts;

      if (Options.HasFlags(1)) this.cacheConn.GetProvider().GetSyntax().EnableFlagOne(Options.GetFlagOne());
      
      if (Options.HasFlags(2)) this.cacheConn.GetProvider().GetSyntax().EnableFlagTwo(Options.GetFlagTwo());

      this.cacheConn.GetProvider().SetRangeCheck(Options.GetAllowSubqueries());
    }

    internal ParserOptions GetOptions() {
      ParserOptions retVal = Options;
      return retVal;
    }
    public String GetActiveTableName()
    {
      String retVal = changeSetID;
      return retVal;
    }
    
    /// <summary>
    /// Finishing a run: the transaction is ended only for a run that started outside bulk mode, and
    /// the cleanup in the finally block runs even if the commit or rollback throws.
    /// </summary>
    public void EndCache(bool releaseAnyway) {
      try
      {
        changeSetID = null;
        // If no run is active, nothing is committed or rolled back, but the builder and connection
        // are still released below.
        if (isCaching && !isBulkMode)
        {
          if (releaseAnyway || closeConnectionAfterCache) {
            cacheConn.CommitTransaction();
          } else {
            cacheConn.RollbackTransaction();
          }
        }
      }
      finally
      {
        if (builder != null)
        {
          try
          {
            // Errors while releasing prepared commands are swallowed so that the state reset and
            // connection release after it still happen.
            builder.ReleaseCommands();
          }
          catch (Exception)
          {
          }
        }
        isCaching = false;
        currentTable = null;
        eventSink = null;
        // Balances the OpenConnection made in BeginCache; the physical connection closes only if
        // no other caller still holds it open.
        ReleaseConnection();
      }
    }

    /// <summary>
    /// Reference-counted open. For example, BeginCache opens (count 1), TableExists opens and
    /// releases (2, then 1), and EndCache releases (0, close). When the connection is found closed,
    /// the count restarts at 0 before the increment, so stale counts from a lost connection are
    /// dropped.
    /// </summary>
    public virtual void OpenConnection()
    {
      if (cacheConn.IsConnectionClosed())
      {
        cacheConn.OpenConnection();
        
        // Builds the label that the open, release and close log lines use to identify the
        // connection.
        connectionName = cacheConn.GetProvider().GetConnectionString() + "[" + StringUtil.ToHex(cacheConn.GetConnectionString()) + "]";
        WriteLog(StringUtil.Format("Opening connection: {0}.", new string[] { connectionName }), 4);
        connectionStack = 0;
      }
      connectionStack += 1;
    }
    /// <summary>
    /// Returns at once on a closed connection without touching the count; otherwise it decrements
    /// and closes only when the count reaches 0 or below.
    /// </summary>
    public virtual void ReleaseConnection()
    {
      if (cacheConn.IsConnectionClosed()) 
      {
        return;
      }
      if (!connectionOpenedMulti)
      {
        if (--connectionStack <= 0)
        {
          cacheConn.Close();
          WriteLog(StringUtil.Format("Releasing connection: {0}.", new string[] { connectionName }), 4);
        }
      }
    }
    /// <summary>
    /// Closes the connection whatever the count is, and sets the count to 0 so later
    /// ReleaseConnection calls see a closed connection and do nothing.
    /// </summary>
    public virtual void CloseConnection()
    {
      if (cacheConn == null || cacheConn.IsConnectionClosed())
      {
        return;
      }
      WriteLog(MessageCatalog.FormatMessage("Closing connection: {0}.", new object[] { connectionName }), 2);
      connectionStack = 0;
      cacheConn.Close();
    }
    
    internal DatabaseClient GetConnectionManager() {
      return cacheConn;
    }

    /// <summary>
    /// Public select entry point; it logs at level 2, while internal schema probes call
    /// ExecuteReaderCore with level 4.
    /// </summary>
    public virtual IDataReader ExecuteReader(String sql, CommandBehavior behavior, ItemList<NamedValue> parameters) {
      IDataReader retVal = ExecuteReaderCore(sql, behavior, parameters, 2);
      return retVal;
    }
    /// <summary>
    /// A null parameter list becomes an empty list in ConvertParameters, so callers may pass null.
    /// </summary>
    public virtual IDataReader ExecuteReaderCore(String sql, CommandBehavior behavior, ItemList<NamedValue> parameters, int logLevel) {
      IDataReader retVal = ExecuteSelect(sql, behavior, ConvertParameters(parameters), logLevel);
      return retVal;
    }

    private IDataReader ExecuteSelect(String sql, CommandBehavior behavior, ItemList<QueryParameter2> parameters, int logLevel) {
      InternalExecuteSelect(sql, behavior, parameters, logLevel);

      // The reader comes from the client after InternalExecuteSelect has run the command; the
      // caller is responsible for closing it.
      IDataReader retVal = cacheConn.GetReader();
      return retVal;
    }
    
    /// <summary>
    /// Runs the SQL as a stored procedure rather than a plain text command, with the given behavior
    /// and converted parameters.
    /// </summary>
    public virtual IDataReader ExecuteBatchReader(string sql, CommandBehavior behavior, ItemList<NamedValue> parameters) {
      ItemList<QueryParameter2> args = ConvertParameters(parameters);

      WriteLog(BuildLogMessage(sql, args), 2);

      // Unlike the other execute paths this throws a plain Exception, and it logs the statement
      // before checking the connection.
      if (cacheConn.IsConnectionClosed()) {
        throw new Exception("You must first connect.");
      }
      cacheConn.PrepareStoredProcedure(sql);
      cacheConn.SetCommandBehavior(behavior);
      foreach (QueryParameter2 arg in args)
      {
        cacheConn.AddParameterObject(arg);
      }
      cacheConn.ExecuteReaderCommand();
      IDataReader retVal = cacheConn.GetReader();
      return retVal;
    }
    
    public virtual int ExecuteNonQuery(string sql, ItemList<NamedValue> parameters) {
      int retVal = ExecuteUpdate(sql, ConvertParameters(parameters));
      return retVal;
    }
    
    /// <summary>
    /// Turns named, type-named values into provider parameters; the DbType of each comes from its
    /// type name through MapDbType. Returns an empty list for null input so later loops need no
    /// null check.
    /// </summary>
    private ItemList<QueryParameter2> ConvertParameters(ItemList<NamedValue> parameters) {
      ItemList<QueryParameter2> retVal = new ItemList<QueryParameter2>();
      if (parameters == null) {
        return retVal;
      }
      foreach(NamedValue arg in parameters) {
        QueryParameter2 param = new QueryParameter2(MapDbType(arg.TypeName), arg.Value);
        param.SetName(arg.Name);
        retVal.Add(param);
      }
      return retVal;
    }
    
    /// <summary>
    /// Two steps: the type name is resolved to a System.Type, and that Type is then converted to a
    /// DbType; a name DataHelper cannot resolve is handled however those helpers handle it.
    /// </summary>
    protected internal DbType MapDbType(String dbTypeName) {
      Type type = DataHelper.GetTypeByName(dbTypeName);
      DbType retVal = DataHelper.ToDbType(type);
      return retVal;
    }
    
    /// <summary>
    /// Every update through this path is logged at level 4.
    /// </summary>
    private int ExecuteUpdate(String sql, ItemList<QueryParameter2> parameters) {
      int retVal = InternalExecuteUpdate(sql, parameters, 4);
      return retVal;
    }
    
    /// <summary>
    /// Prepares a text command from SQL; a null parameter list adds no parameters. Returns the
    /// affected-row count reported by the client.
    /// </summary>
    private int InternalExecuteUpdate(String sql, ItemList<QueryParameter2> parameters, int logLevel) {
      WriteLog(BuildLogMessage(sql, parameters), logLevel);
      if (cacheConn.IsConnectionClosed()) {
        throw MessageFormatter.CreateException("ExecuteException", "You must first connect.", new object[0]);
      }
      cacheConn.PrepareCommand(sql, false);
      if (parameters != null) {
        foreach(QueryParameter2 param in parameters) {
          cacheConn.AddParameterObject(param);
        }
      }
      cacheConn.ExecuteNonQuery();
      int retVal = cacheConn.GetRecordsAffected();
      return retVal;
    }
    
    /// <summary>
    /// Same as the SQL overload but runs an already built command from the builder; the sql
    /// argument is used only for the log message.
    /// </summary>
    private int InternalExecuteUpdate(DbCommand command, String sql, ItemList<QueryParameter2> parameters)
    {
      WriteLog(BuildLogMessage(sql, parameters), 4);
      if (cacheConn.IsConnectionClosed()) {
        throw MessageFormatter.CreateException("ExecuteException", "You must first connect.", new object[0]);
      }
      cacheConn.SetCommand(command);
      if (parameters != null) {
        foreach(QueryParameter2 param in parameters) {
          cacheConn.AddParameterObject(param);
        }
      }
      cacheConn.ExecuteNonQuery();
      int retVal = cacheConn.GetRecordsAffected();
      return retVal;
    }

    /// <summary>
    /// Runs a prebuilt command as a reader; parameters must not be null here because they are
    /// iterated without a check, which holds for the builder lists passed in.
    /// </summary>
    private void InternalExecuteQuery(DbCommand command, String sql, CommandBehavior behavior, ItemList<QueryParameter2> parameters, int logLevel) {
      WriteLog(BuildLogMessage(sql, parameters), logLevel);
      if (cacheConn.IsConnectionClosed()) {
        throw MessageFormatter.CreateException("ExecuteException", "You must first connect.", new object[0]);
      }
      cacheConn.SetCommand(command);
      cacheConn.SetCommandBehavior(behavior);
      // Parameters are added after SetCommand, so they attach to the command just installed.
      foreach(QueryParameter2 param in parameters) {
        cacheConn.AddParameterObject(param);
      }
      cacheConn.ExecuteReaderCommand();
    }

    private void InternalExecuteQuery(DbCommand command, String sql, CommandBehavior behavior, ItemList<QueryParameter2> parameters) {
      InternalExecuteQuery(command, sql, behavior, parameters, 2);
    }

    public int GetRowsAffected()
    {
      int retVal = cacheConn.GetRecordsAffected();
      return retVal;
    }

    /// <summary>
    /// The text-command counterpart of InternalExecuteQuery; its parameter list comes from
    /// ConvertParameters and is never null.
    /// </summary>
    private void InternalExecuteSelect(String sql, CommandBehavior behavior, ItemList<QueryParameter2> parameters, int logLevel) {
      WriteLog(BuildLogMessage(sql, parameters), logLevel);
      if (cacheConn.IsConnectionClosed()) {
        throw MessageFormatter.CreateException("ExecuteException", "You must first connect.", new object[0]);
      }
      cacheConn.PrepareCommand(sql, false);
      cacheConn.SetCommandBehavior(behavior);

      foreach(QueryParameter2 param in parameters) {
        cacheConn.AddParameterObject(param);
      }
      cacheConn.ExecuteReaderCommand();
    }
    
    /// <summary>
    /// For example, SQL "DELETE FROM t" with an unnamed parameter valued 5 and a parameter named id
    /// holding null gives "Executing cache query: [DELETE FROM t] Args: [p1='5',id='NULL']".
    /// Unnamed parameters take a 1-based positional name.
    /// </summary>
    private String BuildLogMessage(String sql, ItemList<QueryParameter2> parameters) {
      // Constructs a log message containing the query and parameters
      
      TextBuilder sb = new TextBuilder();
      sb.Append(MessageCatalog.FormatMessage("Executing cache query: [{0}] ", new object[] { sql }));
      // With no parameters the message holds only the query part, without an Args section.
      if ((parameters != null) && (parameters.Count() > 0)) {
        sb.Append(MessageCatalog.FormatMessage("Args: ", new object[0]));
        sb.Append("[");
        bool firstTime = true;
        for (int p = 1; p <= parameters.Count(); p++) {
          if (!firstTime) {
            sb.Append(",");
          }
          QueryParameter2 param = parameters.Get(p - 1);
          // p counts from 1 for the fallback name while Get uses p - 1 for the zero-based index.
          String name = param.GetName() == null ? "p" + p : param.GetName();
          String val =  param.GetValue() == null ? "NULL" : param.GetValue().ToString();
          sb.Append(name).Append("=").Append("'").Append(val).Append("'");
          firstTime = false;
        }
        sb.Append("]");
      }
      String safeMessage = sb.ToString();
      return safeMessage;
    }
    
    /// <summary>
    /// Tables whose metadata carries a query are skipped entirely; otherwise an existing table is
    /// reconciled with the definition and a missing one is created.
    /// </summary>
    private void EnsureTable(String changeSetID, IDataTable table, bool ignoreIfNotNull)
    {
      if (table.GetMetadata().GetQuery() == null)
      {
        if (TableExists(changeSetID))
        {
          EnsureSchema(changeSetID, table, ignoreIfNotNull);
        }
        else
        {
          CreateTable(changeSetID, table);
        }
      }
    }
    
    /// <summary>
    /// Reads a comma-separated list from the provider defaults and returns true if any entry equals
    /// the table name, ignoring case. The loop keeps going after a match, so duplicates change
    /// nothing.
    /// </summary>
    public bool ShouldReplicateTable(String tableName)
    {
      bool retVal = false;
      String[] connections = StringUtil.Split(OperationRegistry.ProviderSettings.GetDefaultValue("replicatequeryindividualrecords"), ",");

      foreach(var conn in connections)
      {
        if (StringUtil.EqualsIgnoreCase(conn, tableName))
        {
          retVal = true;
        }
      }
      return retVal;
    }
    
    /// <summary>
    /// Returns true if the given table exists
    /// </summary>
    public bool TableExists(String tableName)
    {
      // The probe selects with WHERE 0=1, so it returns no rows and only checks that the table can
      // be read.
      IDataReader reader = null;
      bool retVal = false;
      try
      {
        OpenConnection();
        DbProviderBase provider = GetConnectionManager().GetProvider();
        String qtd = provider.RenderStatement(SqlStatement.Create("SELECT * FROM [" + tableName + "] WHERE 0=1", true));
        reader = ExecuteReaderCore(qtd, CommandBehavior.Default, null, 4);
        // Reaching this line means the SELECT succeeded, which is the only proof of existence
        // used.
        retVal = true;
      }
      catch (Exception)
      {
        // Any failure gives false, including a connection or syntax error, so EnsureTable would
        // then try to create the table.
        retVal = false;
      }
      finally
      {
        try
        {
          // Errors from the release and from closing the reader are swallowed so that the result
          // is still returned.
          ReleaseConnection();
        }
        catch (Exception)
        {
        }
        if (reader != null)
        {
          try
          {
            reader.Close();
          }
          catch (Exception)
          {
          }
        }
      }
      return retVal;
    }
    
    /// <summary>
    /// Builds one CREATE TABLE from the column definitions, with each name quoted by the client and
    /// each type declared by it. For key columns Id and Code and a plain column Name, the statement
    /// ends with ", PRIMARY KEY (Id, Code))", written in the client's quoted form.
    /// </summary>
    private void CreateTable(String tableName, IDataTable table)
    {
      OpenConnection();
      var sb = new TextBuilder();
      TextBuilder primaryKeys = new TextBuilder();
      
      sb.Append("CREATE TABLE ").Append(cacheConn.QuoteIdentifier(tableName)).Append(" (");
      bool first = true;
      try
      {
        foreach(ColumnDefinition column in table.Columns) {
          if (!first)
          {
            sb.Append(", ");
          }
          String columnName = column.GetName();
          String columnType = cacheConn.GetColumnDeclaration(column);
          sb.Append(cacheConn.QuoteIdentifier(columnName)).Append(" ").Append(columnType);
          if (column.IsKey())
          {
            if (primaryKeys.Length() > 0)
            {
              primaryKeys.Append(", ");
            }
            primaryKeys.Append(cacheConn.QuoteIdentifier(columnName));
          }
          first = false;
        }

        // The key clause is added only when there are key columns and the quoting option is on;
        // otherwise the table gets no primary key.
        if (primaryKeys.Length() > 0 && Options.GetQuoting())
        {
          // The two closing parentheses end the key list and then the column list.
          sb.Append(", PRIMARY KEY (").Append(primaryKeys).Append("))");
        }
        else
        {
          sb.Append(")");
        }
        
        var sql = sb.ToString();
        LogEvent(3, sql);
        // Runs with an empty parameter list through the text-command path at log level 2.
        InternalExecuteUpdate(sql, new ItemList<QueryParameter2>(), 2);
      }
      finally
      {
        ReleaseConnection();
      }
    }

    /// <summary>
    /// Reconciles an existing cache table with the definition: missing columns may be added, extra
    /// columns are only reported, and type or size differences are logged by CompareColumns.
    /// </summary>
    private void EnsureSchema(String tableName, IDataTable table, bool ignoreIfNotNull)
    {
      ItemList<ColumnDefinition> toAdd = new ItemList<ColumnDefinition>();
      ItemList<String> toRemove = new ItemList<String>();
      CompareColumns(tableName, table, toAdd, toRemove);

      // Logs possible renames when a column to add has a display name equal, ignoring case, to a
      // column to remove; it only logs and changes neither list.
      foreach(ColumnDefinition added in toAdd)
      {
        foreach(String removed in toRemove)
        {
          if (added.GetDisplayName().ToLower().Equals(removed.ToLower()))
          {
            LogEvent(4, "Possible renaming of columns was detected. Columns have been added and removed from the table. Column: [" + added.GetDisplayName() + "].");
            break;
          }
        }
      }

      try
      {
        if (toAdd.Count() > 0)
        {
          // Columns are added only when ignoreIfNotNull is set and the client reports
          // identity-column support; in every other case a needed addition throws.
          if (!(ignoreIfNotNull && cacheConn.SupportsIdentityColumns()))
          {
            // This throw is inside the try, so the catch below wraps it and the caller sees the
            // "Unable to alter the table schema" message with this text inside it.
            throw MessageFormatter.CreateException("EnsureSchemaException", "Unable to cache data. The table schema has been modified.", new object[0]);
          }
          foreach(ColumnDefinition column in toAdd)
          {
            String columnType = cacheConn.GetColumnDeclaration(column);
            AddColumn(tableName, column.GetName(), columnType);
          }
        }
        // Extra columns are handled only when the client reports foreign-key support, and
        // RemoveColumn then logs without dropping anything.
        if (toRemove.Count() > 0 && cacheConn.SupportsForeignKeys())
        {
          foreach(String column in toRemove)
          {
            RemoveColumn(tableName, column);
          }
        }
      }
      catch (Exception ex)
      {
        throw MessageFormatter.CreateException("EnsureSchemaException", "Unable to alter the table schema. Error: {0}", new object[] { StringUtil.ErrorString(ex) });
      }
    }

    /// <summary> 
    /// Compare the schema defined for the table with the schema that exists in the given cache table
    /// </summary>
    /// <param name="tableName">
    ///  The name of the table
    /// </param>
    /// <param name="table">
    ///  The metadata for the table to make sure the cache is compatible with
    /// </param>
    /// <param name="toAdd">
    ///  A list of columns that are present in the definition but not the actual
    /// </param>
    /// <param name="toRemove">
    ///  A list of columns that are present in the actual but not the definition
    /// </param>
    internal int CompareColumns(String tableName, IDataTable table, ItemList<ColumnDefinition> toAdd, ItemList<String> toRemove)
    {
      // Holds its own connection reference so the schema probe and the reader's use stay on one
      // open connection.
      OpenConnection();
      try
      {
        var cmdSql = "SELECT * FROM " + cacheConn.QuoteIdentifier(tableName) + " WHERE 0=1";
        // SchemaOnly with WHERE 0=1 reads column metadata without fetching data.
        IDataReader reader = ExecuteReaderCore(cmdSql, CommandBehavior.SchemaOnly, null, 4);
        
        ItemList<String> existingColumns = new ItemList<String>();
        
        //  get a list of existing columns
        int fieldCount = reader.FieldCount;
        for (int i = 0; i < fieldCount; i++)
        {
          existingColumns.Add(reader.GetName(i));
        }
        
        DataTable schemaMap = reader.GetSchemaTable();
        
        // Schema rows are read by ordinal, assuming row i of the schema table describes field i of
        // the reader.
        for (int i = 0; i < fieldCount; i++)
        {
          Type type = (Type)schemaMap.Rows[i]["DataType"];
          int iType;
          try
          {
            // A .NET type with no DbType mapping is treated as DbType.Object instead of failing
            // the comparison.
            iType = (int)DataHelper.ToDbType(type);
          }
          catch
          {
            iType = (int)DbType.Object;
          }
          String columnName = schemaMap.Rows[i]["ColumnName"] as string;
          int size = (int)schemaMap.Rows[i]["ColumnSize"];
          
          foreach(ColumnDefinition column in table.Columns)
          {
            if (StringUtil.EqualsIgnoreCase(columnName, column.GetName()))
            {
              String schemaSType = column.GetTypeName();
              int schemaIType = column.GetDbType();
              // A type mismatch is only logged at level 1; it does not put the column into either
              // list.
              if (schemaIType != iType)
              {
                WriteLog(MessageCatalog.FormatMessage("Column {0} datatype '{1}' does not match the datatype found in the cache.", 
                                         new object[] { column.GetDisplayName(), schemaSType }), 1);
              }
              else if ((schemaIType == (int)DbType.String) && (size != StringUtil.GetLongInt(column.GetSize(), -1)))
              {
                // Size is checked only for string columns whose types already match.
                WriteLog(MessageCatalog.FormatMessage("Column {0} size ({1}) does not match the column size found in the cache ({2}).", 
                                         new object[] { column.GetDisplayName(), column.GetSize(), size }), 1);
              }
            }
          }
        }
        // The reader is closed before the list comparison, which needs only the names gathered
        // above.
        reader.Close();
        
        // Definition columns with no existing column of the same name, ignoring case, go into
        // toAdd.
        foreach(ColumnDefinition metaColumn in table.Columns)
        {
          String name = metaColumn.GetName();
          bool found = false;
          for (int i = 0; i < existingColumns.Count(); i++)
          {
            if (StringUtil.EqualsIgnoreCase(existingColumns.Get(i), name))
            {
              found = true;
              break;
            }
          }
          if (!found)
          {
            toAdd.Add(metaColumn);
          }
        }
        // Existing columns with no definition column of the same name, ignoring case, go into
        // toRemove.
        foreach(String existing in existingColumns)
        {
          bool found = false;
          foreach(ColumnDefinition metaColumn in table.Columns)
          {
            if (StringUtil.EqualsIgnoreCase(existing, metaColumn.GetName()))
            {
              found = true;
              break;
            }
          }
          if (!found)
          {
            toRemove.Add(existing);
          }
        }
      }
      finally
      {
        ReleaseConnection();
      }
      
      int retVal;
      
      // Additions outrank removals: a table that needs both returns 1.
      if (toAdd.Count() > 0)
      {
        retVal = 1; // Some columns needed to be added
      }
      else if (toRemove.Count() > 0)
      {
        retVal = -1; // Some columns needed to be removed, but none were added
      }
      else
      {
        retVal = 0; // No columns added or removed
      }
      return retVal;
    }

    private void RemoveColumn(String tableName, String columnName) {
      InternalAlter(tableName, columnName, null, true);
    }

    private void AddColumn(String tableName, String columnName, String columnMeta) {
      InternalAlter(tableName, columnName, columnMeta, false);
    }

    /// <summary>
    /// A removal only logs that the column stays; only additions issue ALTER TABLE.
    /// </summary>
    private void InternalAlter(String tableName, String columnName, String columnMeta, bool isRemoveColumn) {
      if (isRemoveColumn)
      {
        LogEvent(4, "Column '" + columnName + "' is missing. This column will not be dropped from the database.");
      }
      else
      {                   
        var sql = "ALTER TABLE " + cacheConn.QuoteIdentifier(tableName) + " ADD " + cacheConn.QuoteIdentifier(columnName) + " " + columnMeta;
        LogEvent(3, sql);
        // The lock is static, so ALTER statements from every QueryCache instance in the process
        // run one at a time, together with DropTable.
        lock(syncRoot_)
        {
          OpenConnection();
          try{
            InternalExecuteUpdate(sql, null, 2);
          }
          finally
          {
            ReleaseConnection();
          }
        }
      }
    }

    /// <summary>
    /// Messages go to the sink set by BeginCache; outside a run the sink is null and messages are
    /// dropped.
    /// </summary>
    private void LogEvent(int level, String message) {
      if (eventSink != null) {
        eventSink.LogInfo(level, message);
      }
    }

    /// <summary>
    /// Deletes every row of the active run's table with no WHERE clause; PreCache throws first if
    /// no run is active.
    /// </summary>
    public void ClearTable() {
      PreCache();
      String sql = "DELETE FROM {0}";
      var tableName = cacheConn.QuoteIdentifier(changeSetID);
      var allRecordsSql = StringUtil.Format(sql, new string[] { tableName });
      
      ExecuteUpdate(allRecordsSql, new ItemList<QueryParameter2>());
    }
    
    /// <summary>
    /// Holds an outer connection reference so that TableExists's own open and release do not close
    /// the connection before the DROP runs.
    /// </summary>
    public void DropTable(String tableName) {
      lock(syncRoot_) {
        OpenConnection();
        try{
          if (TableExists(tableName)) {
            ExecuteUpdate("DROP TABLE " + cacheConn.QuoteIdentifier(tableName), null);
          }
        }
        finally
        {
          ReleaseConnection();
        }
      }
    }
    
    /// <summary>
    /// Guard for writes that need an active run; the changeSetID set by BeginCache is the only
    /// thing checked.
    /// </summary>
    private void PreCache() {
      if (StringUtil.IsNullOrEmpty(changeSetID))
      {
        throw MessageFormatter.CreateException("EnsureChangeSetException", "Can only modify cache while in a change set that is active", new object[0]);
      }
    }
    
    /// <summary>
    /// Commits every Offset changes when not in bulk mode and Offset is positive. With Offset 3 the
    /// counter reaches 3 over the first three changes, the fourth call commits before incrementing,
    /// and the counter resets to 0 then becomes 1, so commits happen before changes 4, 7, 10 and so
    /// on.
    /// </summary>
    private void FlushBatch() {
      if (!(isBulkMode || Options.GetOffset() <= 0)) {
        if (commitBatchCounter >= Options.GetOffset()) {
          cacheConn.CommitTransaction();
          WriteLog(MessageCatalog.FormatMessage("Submitting Transaction: ", new object[0]), 2);
          // Committing ends the current transaction, so auto-commit is switched off again to keep
          // the next batch in a transaction.
          cacheConn.SetAutoCommit(false);
          commitBatchCounter = 0;
        }
        commitBatchCounter++;
      }
    }

    /// <summary>
    /// Inserts the row through the builder's insert command; the sink logs the change before the
    /// PreCache check, so a rejected write is still logged.
    /// </summary>
    public void SubmitChange(IResultSet2 row) {
      if (eventSink != null) {
        eventSink.LogRowChange(changeSetID, row);
      }
      PreCache();
      FlushBatch();
      DbCommand cacheCommand = builder.GetInsertCommand(row);
      // The builder supplies the parameter values for the command it just produced, so
      // GetCachedRows must follow GetInsertCommand.
      ItemList<QueryParameter2> args = builder.GetCachedRows();
      InternalExecuteUpdate(cacheCommand, builder.InsertSql(), args);
    }

    /// <summary>
    /// Same sequence as SubmitChange but with the builder's delete command.
    /// </summary>
    public void SubmitAlternateChange(IResultSet2 row) {
      if (eventSink != null) {
        eventSink.LogDelete(changeSetID, row);
      }
      PreCache();
      FlushBatch();
      DbCommand cacheCommand = builder.GetDeleteCommand(row);
      ItemList<QueryParameter2> args = builder.GetCachedRows();
      InternalExecuteUpdate(cacheCommand, builder.DeleteSql(), args);
    }

    /// <summary>
    /// A null select command from the builder counts as "not found", so ApplyRowChange then
    /// inserts.
    /// </summary>
    private bool RowExists(IResultSet2 row) {
      DbCommand cacheCommand = builder.GetSelectCommand(row);
      bool retVal;
      if (cacheCommand == null) {
        retVal = false;
      } else {
        ItemList<QueryParameter2> args = builder.GetCachedRows();
        InternalExecuteQuery(cacheCommand, builder.SelectSql(), CommandBehavior.Default, args, 5);
        // Returns whether the select produced a first row; the reader comes from the client.
        retVal = cacheConn.ReadRow();
      }
      return retVal;
    }
    
    /// <summary>
    /// When the builder says a requery is needed, the update command is run as a query and the
    /// result is 1 if it returns a row, else 0; otherwise the affected-row count is returned.
    /// </summary>
    private int UpdateRow(IResultSet2 row) {
      if (eventSink != null) {
        eventSink.LogRowInsert(changeSetID, row);
      }
      PreCache();
      FlushBatch();
      DbCommand cacheCommand = builder.GetUpdateCommand(row);
      ItemList<QueryParameter2> args = builder.GetCachedRows();
      int retVal;
      if (builder.NeedsRequery()) {
        InternalExecuteQuery(cacheCommand, builder.UpdateSql(), CommandBehavior.Default, args);
        bool found = cacheConn.ReadRow();
        // The reader is closed right away so later commands on the same connection are not blocked
        // by it.
        cacheConn.CloseDataReader();
        retVal = found ? 1 : 0;
      } else {
        retVal = InternalExecuteUpdate(cacheCommand, builder.UpdateSql(), args);
      }
      return retVal;
    }

    public virtual String BuildSql(SqlStatement query) {
      String retVal = cacheConn.FormatSqlFragment(query);
      return retVal;
    }
    
    /// <summary>
    /// Runs the SQL text that GetQualifiedName returns for the table and column as an update
    /// statement.
    /// </summary>
    public void ExecuteRawCommand(String tableName, String columnName) {
      OpenConnection();
      try{
        String sql = cacheConn.GetQualifiedName(tableName, columnName);
        ExecuteUpdate(sql, null);
      }
      finally
      {
        ReleaseConnection();
      }
    }
    
    /// <summary>
    /// Upsert: checks for the row with the builder's select and then updates or inserts. PreCache
    /// runs here before RowExists, and again inside the chosen method.
    /// </summary>
    public void ApplyRowChange(IResultSet2 row) {
      this.PreCache();
      if (RowExists(row)) {
        UpdateRow(row);
      } else {
        SubmitChange(row);
      }
    }

    /// <summary>
    /// Returns true when at least two table names start with "asys_table", ignoring case;
    /// asys_tables and asys_tablecolumns from EnsureMetadataTables together meet this. Any error
    /// yields false.
    /// </summary>
    public bool HasUserTables() {
      try
      {
        OpenConnection();
        String[] tables = cacheConn.GetTableNames();
        int count = 0;
        foreach (String table in tables)
        {
          if (table.ToLower().StartsWith("asys_table"))
          {
            count++;
          }
        }
        if (count >= 2)
        {
          return true;
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        ReleaseConnection();
      }
      return false;
    }
    
    /// <summary>
    /// Holds an outer connection reference so the six create steps share one physical connection.
    /// </summary>
    public void EnsureMetadataTables() 
    {
      this.OpenConnection();
      try
      {
        CreateTablesTable();
        CreateTableColumnsTable();
        CreateProceduresTable();
        CreateProcedureParametersTable();
        CreateConstraintsTable();
        CreateConstraintColumnsTable();
      }
      finally
      {
        this.ReleaseConnection();
      }
    }

    /// <summary>
    /// columns holds name and type in alternating pairs, so {"Id", t1, "Name", t2} declares Id t1
    /// and Name t2; an odd length would read past the end. An existing table is dropped first, so
    /// its rows are lost.
    /// </summary>
    private void CreateMetadataTable(String tableName, String[] columns, String primaryKey)
    {
      this.OpenConnection();
      try
      {
        ItemList<QueryParameter2> args = new ItemList<QueryParameter2>();
        if (TableExists(tableName))
        {
          ExecuteUpdate("DROP TABLE " + cacheConn.QuoteIdentifier(tableName), args);
        }
        TextBuilder sb = new TextBuilder(MessageCatalog.FormatMessage("CREATE TABLE ", new object[0]));
        sb.Append(cacheConn.QuoteIdentifier(tableName)).Append(" (");
        for (int i = 0; i < columns.Length; i += 2)
        {
          if (i > 0)
          {
            sb.Append(", ");
          }
          sb.Append(cacheConn.QuoteIdentifier(columns[i])).Append(" ").Append(columns[i + 1]);
        }
        sb.Append(MessageCatalog.FormatMessage(",", new object[0]));
        // The primary key is always the single column named by primaryKey.
        sb.Append(MessageCatalog.FormatMessage("PRIMARY KEY ({0}))", new object[] { cacheConn.QuoteIdentifier(primaryKey) }));

        WriteLog(MessageCatalog.FormatMessage("Running command: {0}", new object[] { sb.ToString() }), 2);
        ExecuteUpdate(sb.ToString(), args);
        WriteLog(MessageCatalog.FormatMessage("Command completed successfully: {0}", new object[] { sb.ToString() }), 2);
      }
      finally
      {
        this.ReleaseConnection();
      }
    }

    /// <summary>
    /// Every column is a 200-length string; the key is ConstraintId, not Id.
    /// </summary>
    private void CreateConstraintColumnsTable()
    {
      String stringType = cacheConn.GetSizedTypeDeclaration("string", 200);
      CreateMetadataTable("asys_constraintcolumns", new String[] {
        "Id", stringType,
        "ConstraintId", stringType,
        "ColumnId", stringType
      }, "ConstraintId");
    }

    /// <summary>
    /// Columns follow the order that the INSERT in SaveConstraints fills: id, table name,
    /// constraint name and constraint type.
    /// </summary>
    private void CreateConstraintsTable()
    {
      String stringType = cacheConn.GetSizedTypeDeclaration("string", 200);
      String typeType = cacheConn.GetSizedTypeDeclaration("string", 40);
      CreateMetadataTable("asys_constraints", new String[] {
        "Id", stringType,
        "TableName", stringType,
        "ConstraintName", stringType,
        "ConstraintType", typeType
      }, "Id");
    }

    /// <summary>
    /// The column order must match the seven parameters of SaveProcedureParameter's INSERT.
    /// </summary>
    private void CreateProcedureParametersTable()
    {
      String stringType = cacheConn.GetSizedTypeDeclaration("string", 200);
      String directionType = cacheConn.GetSizedTypeDeclaration("string", 10);
      String intType = cacheConn.GetSizedTypeDeclaration("int", 0);
      CreateMetadataTable("asys_procedureparameters", new String[] {
        "Id", stringType,
        "ProcedureName", stringType,
        "ParameterName", stringType,
        "Ordinal", intType,
        "Direction", directionType,
        "DataType", stringType,
        "Scale", intType
      }, "Id");
    }

    private void CreateProceduresTable()
    {
      String stringType = cacheConn.GetSizedTypeDeclaration("string", 200);
      CreateMetadataTable("asys_procedures", new String[] {
        "Id", stringType,
        "ProcedureName", stringType,
        "ProcedureType", stringType
      }, "Id");
    }

    /// <summary>
    /// The nine columns must stay in the order that SaveColumn supplies its nine parameters,
    /// because its INSERT names no columns.
    /// </summary>
    private void CreateTableColumnsTable()
    {
      String stringType = cacheConn.GetSizedTypeDeclaration("string", 200);
      String intType = cacheConn.GetSizedTypeDeclaration("int", 0);
      CreateMetadataTable("asys_tablecolumns", new String[] {
        "Id", stringType,
        "TableName", stringType,
        "ColumnName", stringType,
        "Ordinal", intType,
        "IsNullable", intType,
        "DataType", stringType,
        "IsDbGenerated", intType,
        "IsOwnedByDB", intType,
        "Scale", intType
      }, "Id");
    }

    /// <summary>
    /// Five string columns, matching the five parameters supplied by SaveTable.
    /// </summary>
    private void CreateTablesTable()
    {
      String stringType = cacheConn.GetSizedTypeDeclaration("string", 200);
      CreateMetadataTable("asys_tables", new String[] {
        "Id", stringType,
        "TableName", stringType,
        "TableType", stringType,
        "CatalogName", stringType,
        "SchemaName", stringType
      }, "Id");
    }

    /// <summary>
    /// Writes one asys_tables row, one asys_tablecolumns row per column, and then constraint rows
    /// for key columns, all under one outer connection reference.
    /// </summary>
    public void SaveTableMetadata(String tableName, bool isView, ItemList<IPropertyMap> columns) {
      try {
        this.OpenConnection();
        SaveTable(tableName, isView ? "VIEW" : "TABLE");
        foreach (IPropertyMap column in columns) {
          SaveColumn(tableName, column);
        }
        this.SaveConstraints(tableName, columns);
      }
      finally
      {
        this.ReleaseConnection();
      }
    }

    private String GetParameterName(String name) {
      String prefix = cacheConn.GetParameterPrefix();
      String retVal = prefix + name;
      return retVal;
    }

    /// <summary>
    /// For each key column, writes one asys_constraints row and one asys_constraintcolumns row,
    /// both keyed by the same generated name.
    /// </summary>
    private void SaveConstraints(String tableName, ItemList<IPropertyMap> columns) {
      this.OpenConnection();
      try {
        ItemList<IPropertyMap> keys = new ItemList<IPropertyMap>();
        foreach (IPropertyMap column in columns) {
          if (SchemaInfo.IsKeyColumn(column)) {
            keys.Add(column);
          }
        }
        if (keys.Count() > 0) {
          foreach (IPropertyMap key in keys) {
            String columnName = SchemaInfo.GetColumnName(key);
            String sql = "INSERT INTO asys_constraints VALUES (" + GetParameterName("p1") + "," + GetParameterName("p2") + "," + GetParameterName("p3") + ",'PRIMARY KEY')";
            ItemList<QueryParameter2> args = new ItemList<QueryParameter2>();
            // For table Orders and column Id this gives "pk_Orders_Id", used as both the
            // constraint id and its name.
            String constraintName = "pk_" + tableName + "_" + columnName;
            args.Add(new QueryParameter2(DatabaseClient.StringType, constraintName));
            args.Add(new QueryParameter2(DatabaseClient.StringType, tableName));
            args.Add(new QueryParameter2(DatabaseClient.StringType, constraintName));
            this.ExecuteUpdate(sql, args);
            // The list is cleared and refilled for the second INSERT, whose three values are the
            // constraint id, the constraint id again and the column's row id.
            args.Clear();

            sql = "INSERT INTO asys_constraintcolumns VALUES (" + GetParameterName("p1") + "," + GetParameterName("p2") + "," + GetParameterName("p3") + ")";
            args.Add(new QueryParameter2(DatabaseClient.StringType, constraintName));
            args.Add(new QueryParameter2(DatabaseClient.StringType, constraintName));
            args.Add(new QueryParameter2(DatabaseClient.StringType, SchemaInfo.GetRowId(key)));
            this.ExecuteUpdate(sql, args);
          }
        }
      }
      finally
      {
        this.ReleaseConnection();
      }
    }

    /// <summary>
    /// The nine values are added in the column order of asys_tablecolumns, since the INSERT has no
    /// column list.
    /// </summary>
    private void SaveColumn(String tableName, IPropertyMap column) {
      this.OpenConnection();
      try {
        String sql = "INSERT INTO asys_tablecolumns VALUES (" + GetParameterName("p1") + "," + GetParameterName("p2") + "," + GetParameterName("p3") + "," + GetParameterName("p4") + "," + GetParameterName("p5") + "," + GetParameterName("p6") + "," + GetParameterName("p7") + "," + GetParameterName("p8") + "," + GetParameterName("p9") + ")";
        String dataType = SchemaInfo.GetSystemDataTypeName(column);
        String lowerType = dataType.ToLower();
        // Both checks use the lowercased name, so "Bool" becomes "boolean" and "Decimal" becomes
        // "double"; other names are stored unchanged.
        if (lowerType.Equals("bool")) {
          dataType = "boolean";
        }
        if (lowerType.Equals("decimal")) {
          dataType = "double";
        }

        ItemList<QueryParameter2> args = new ItemList<QueryParameter2>();
        args.Add(new QueryParameter2(DatabaseClient.StringType, SchemaInfo.GetRowId(column)));
        args.Add(new QueryParameter2(DatabaseClient.StringType, tableName));
        args.Add(new QueryParameter2(DatabaseClient.StringType, SchemaInfo.GetColumnName(column)));
        args.Add(new QueryParameter2(DatabaseClient.IntType, SchemaInfo.GetOrdinal(column)));
        args.Add(new QueryParameter2(DatabaseClient.IntType, SchemaInfo.GetIsNullable(column)));
        args.Add(new QueryParameter2(DatabaseClient.StringType, dataType));
        args.Add(new QueryParameter2(DatabaseClient.IntType, SchemaInfo.IsGeneratedColumn(column)));
        args.Add(new QueryParameter2(DatabaseClient.IntType, SchemaInfo.IsOwnedByDb(column)));
        args.Add(new QueryParameter2(DatabaseClient.IntType, SchemaInfo.GetDefaultScale(column)));
        this.ExecuteUpdate(sql, args);
      }
      finally
      {
        this.ReleaseConnection();
      }
    }

    /// <summary>
    /// The table name fills both the id and the name column, followed by the type ("TABLE" or
    /// "VIEW") and two fixed strings for the catalog and schema columns.
    /// </summary>
    private void SaveTable(String tableName, String tableType) {
      this.OpenConnection();
      try {
        String sql = "INSERT INTO asys_tables VALUES (" + GetParameterName("p1") + "," + GetParameterName("p2") + "," + GetParameterName("p3") + "," + GetParameterName("p4") + "," + GetParameterName("p5") + ")";

        ItemList<QueryParameter2> metaArgs = new ItemList<QueryParameter2>();
        metaArgs.Add(new QueryParameter2(DatabaseClient.StringType, tableName));
        metaArgs.Add(new QueryParameter2(DatabaseClient.StringType, tableName));
        metaArgs.Add(new QueryParameter2(DatabaseClient.StringType, tableType));
        metaArgs.Add(new QueryParameter2(DatabaseClient.StringType, "CData"));
        metaArgs.Add(new QueryParameter2(DatabaseClient.StringType, "QuickBooks"));
        this.ExecuteUpdate(sql, metaArgs);
      }
      finally
      {
        this.ReleaseConnection();
      }
    }

    /// <summary>
    /// Writes one asys_procedures row, then one asys_procedureparameters row per parameter, under a
    /// single outer connection reference.
    /// </summary>
    public void SaveProcedures(String procedureName, ItemList<IPropertyMap> parameters) {
      this.OpenConnection();
      try {
        SaveProcedure(procedureName, "PROCEDURE");
        foreach (IPropertyMap parameter in parameters) {
          this.SaveProcedureParameter(procedureName, parameter);
        }
      }
      finally
      {
        this.ReleaseConnection();
      }
    }

    /// <summary>
    /// The values come straight from the parameter's named properties, in the column order of
    /// asys_procedureparameters.
    /// </summary>
    private void SaveProcedureParameter(String procedureName, IPropertyMap parameter) {
      this.OpenConnection();
      try {
        String sql = "INSERT INTO asys_procedureparameters VALUES (" + GetParameterName("p1") + "," + GetParameterName("p2") + "," + GetParameterName("p3") + "," + GetParameterName("p4") + "," + GetParameterName("p5") + "," + GetParameterName("p6") + "," + GetParameterName("p7") + ")";
        ItemList<QueryParameter2> args = new ItemList<QueryParameter2>();
        args.Add(new QueryParameter2(DatabaseClient.StringType, parameter.GetProperty("Id")));
        args.Add(new QueryParameter2(DatabaseClient.StringType, parameter.GetProperty("ProcedureName")));
        args.Add(new QueryParameter2(DatabaseClient.StringType, parameter.GetProperty("ParameterName")));
        args.Add(new QueryParameter2(DatabaseClient.IntType, parameter.GetProperty("Ordinal")));
        args.Add(new QueryParameter2(DatabaseClient.StringType, parameter.GetProperty("Direction")));
        args.Add(new QueryParameter2(DatabaseClient.StringType, parameter.GetProperty("DataType")));
        args.Add(new QueryParameter2(DatabaseClient.IntType, parameter.GetProperty("Scale")));
        this.ExecuteUpdate(sql, args);
      }
      finally
      {
        this.ReleaseConnection();
      }
    }

    /// <summary>
    /// The procedure name is stored as both the id and the name.
    /// </summary>
    private void SaveProcedure(String procedureName1, String procedureType1) {
      this.OpenConnection();
      try {
        String sql = "INSERT INTO asys_procedures VALUES (" + GetParameterName("p1") + "," + GetParameterName("p2") + "," + GetParameterName("p3") + ")";
        ItemList<QueryParameter2> args;

        args = new ItemList<QueryParameter2>();
        args.Add(new QueryParameter2(DatabaseClient.StringType, procedureName1));
        args.Add(new QueryParameter2(DatabaseClient.StringType, procedureName1));
        args.Add(new QueryParameter2(DatabaseClient.StringType, procedureType1));
        this.ExecuteUpdate(sql, args);
      }
      finally
      {
        this.ReleaseConnection();
      }
    }
    
    /// <summary>
    /// Does nothing when no logger has been assigned.
    /// </summary>
    public void WriteLog(String message, int level) {
      if (logger != null) {
        logger.SetParameter(message, level);
      }
    }

    /// <summary>
    /// Static, so one lock is shared by every instance; it serializes ALTER TABLE in InternalAlter
    /// and DropTable across caches.
    /// </summary>
    private static readonly object syncRoot_ = new object();
  }
}
