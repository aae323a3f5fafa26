/*
 * Exports query results to a delimited text file and describes the columns of a parsed query or of
 * result rows. CsvExportProvider is used in a fixed order: SetConnection, Open to pick the file
 * and delimiter, Execute with a create statement to write the header, Prepare, Execute once per
 * row, then Close. IDataTable resolves each select-list entry against the schemas of the main and
 * joined tables, and wraps each one in a ColumnDefinition, which reads typed metadata with
 * fallback defaults. QueryExportCommand runs a query and writes its schema, while
 * SchemaReaderResult serves column descriptions built from supplied columns or from the names
 * found in the data rows.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace QuickBooksRequests {
  /// <summary>
  /// Writes the exported rows to a delimited text file.
  /// </summary>
  internal sealed class CsvExportProvider
  {
    /// <summary>
    /// Only stores the statement, which later lets Execute write data rows; the reader it returns
    /// stays null.
    /// </summary>
    public DataReaderBase Prepare(SqlStatement statement) {
      insertStatement = statement;
      DataReaderBase result = null;

      return result;
    }

    /// <summary>
    /// Picks the work from the statement: when ctrl.W() is non-null it goes to WriteHeader,
    /// otherwise a non-null ctrl.D() writes one data row from columnValues.
    /// </summary>
    public DataReaderBase Execute(SqlStatement statement, ItemList<NamedValue> columnValues,  int dataMode) {
      SqlStatement ctrl = statement;
      if (ctrl.W() != null) {
        this.WriteHeader(ctrl.W());
      }
      else if (ctrl.D() != null) {
        // Any non-null statement given to Prepare opens the gate; its content is never read, and
        // without Prepare data rows are silently dropped.
        if (insertStatement != null) {
          WriteRow(columnValues);
        }
      }

      // Every call returns a reader built with 1, including calls that wrote nothing.
      return new EmptyDataReader(1);
    }

    /// <summary>
    /// Needs SetConnection first, because the file name and delimiter come from the connection
    /// properties.
    /// </summary>
    public void Open() {
      String filename = connection.GetProperty("filename");
      if (StringUtil.wG(filename)) {
        filename = connection.GetProperty("_connection");
      }

      // Under the shared lock an IChannelToken is built for the file name, and B() is called on it
      // when its a() holds, before the file is opened.
      lock (syncRoot) {
        IChannelToken tmp = new IChannelToken(filename);
        if (tmp.a()) {
          tmp.B();
        }
      }

      // Opens for appending; if a writer is already open it is kept and this file name is not
      // used.
      OpenFile(filename);

      // handle alternate delimiters
      String delimiter = connection.GetProperty("delimiter");
      // Named tokens map to characters ("tab" to a tab, "semicolon" to ";", "comma" to ","); any
      // other value, such as "|", is used exactly as given.
      if (StringUtil.wG(delimiter)) {
        delimiter = ",";
      }
      else if (TextHelper.W(delimiter, "tab")) {
        delimiter = "\t";
      }
      else if (TextHelper.W(delimiter, "semicolon")) {
        delimiter = ";";
      }
      else if (TextHelper.W(delimiter, "comma")) {
        delimiter = ",";
      }

      // Open must run before Execute so the header and rows are joined with this delimiter.
      this.delimiter = delimiter;
    }

    /// <summary>
    /// Must be called before Open, which reads every setting from this connection.
    /// </summary>
    public void SetConnection(MetadataCacheConnection value) {
      connection = value;
    }

    /// <summary>
    /// After Close the writer is null, so later Write calls do nothing until OpenFile runs again.
    /// </summary>
    public void Close() {
      CloseFile();
    }

    /// <summary>
    /// Writes the header row with the column names
    /// </summary>
    /// <param name="createTable"></param>
    private void WriteHeader(CreateTableSpec createTable) {
      // The C value of every ColumnDef, in list order, becomes one line, which is wrapped in an
      // outer list and passed to StringUtil.ff with the delimiter.
      ItemList<ColumnDef> columns = createTable.V;
      LineItemList createQuery = new LineItemList();
      for (int i = 0; i < columns.I(); i++) {
        ColumnDef createColumn = columns.W(i);
        createQuery.Add(createColumn.C);
      }
      LineItemList vo = new LineItemList();
      vo.Add(createQuery);
      String createString = StringUtil.ff(vo, delimiter, false);
      // Written without a flush; StreamWriter flushes buffered text when CloseFile closes it.
      Write(createString, false);
    }

    /// <summary>
    /// Insert a new row into the output csv file
    /// </summary>
    /// <param name="columns"></param>
    /// <returns></returns>
    private int WriteRow(ItemList<NamedValue> columns) {
      // Values are taken in list order, so they line up with the header only if columnValues
      // follows the same column order as the create statement.
      LineItemList insertSql = new LineItemList();
      for (int ii = 0; ii < columns.I(); ii++) {
        insertSql.Add(columns.W(ii).Value);
      }
      LineItemList vo = new LineItemList();
      vo.Add(insertSql);
      String insertString = StringUtil.ff(vo, delimiter, false);
      Write(insertString, false);
      // Each call reports one row, whatever the number of values.
      int rowsAffected = 1;
      return rowsAffected;
    }

    /// <summary>
    /// Open the file for writing
    /// </summary>
    /// <param name="filename"></param>
    private void OpenFile(String filename) {
      lock (syncRoot) {
        if (writer == null) {
          // Append mode keeps any existing file content and adds new text after it, encoded as
          // UTF-8.
          writer = new System.IO.StreamWriter(filename, true, System.Text.Encoding.UTF8);
        }
      }
    }

    /// <summary>
    /// Close the file stream if necessary
    /// </summary>
    private void CloseFile() {
      lock (syncRoot) {
        if (writer != null) {
          writer.Close();
        }
        // Cleared so a later OpenFile creates a fresh writer instead of reusing a closed one.
        writer = null;
      }
    }

    /**
     * MTServerWrite determines if the stream is flushed after writing
     */
    private void Write(String s, bool MTServerWrite) {
      // Null text, or a call with no open writer, is ignored; a flush happens only when the flag
      // is true, and both callers here pass false.
      lock (syncRoot) {
        if (writer != null && s != null) {
          writer.Write(s);
          if (MTServerWrite) {
            writer.Flush();
          }
        }
      }
    }

    private KeyedCollection<String, CacheEntry> cacheEntries = new KeyedCollection<String, CacheEntry>();
    /// <summary>
    /// Static, so every CsvExportProvider instance shares this one lock for opening, writing and
    /// closing.
    /// </summary>
    private static Object syncRoot = new Object();
    private MetadataCacheConnection connection;
    /// <summary>
    /// Set by Prepare; non-null is the only condition Execute checks before writing data rows.
    /// </summary>
    private SqlStatement insertStatement;
    private System.IO.TextWriter writer = null;
    /// <summary>
    /// Resolved by Open; WriteHeader and WriteRow both join fields with it.
    /// </summary>
    private String delimiter;
  }

  /// <summary>
  /// Abstract factory for an ExpressionVisitor; ProviderRegistry decides which subclass is current.
  /// </summary>
  internal abstract class OperationBase
  {
    public abstract ExpressionVisitor Create();
  }

  internal sealed class DefaultOperation : OperationBase
  {
    /// <summary>
    /// Returns a new SelectTextResolver on every call.
    /// </summary>
    public override ExpressionVisitor Create() {
      ExpressionVisitor result = new SelectTextResolver();
      return result;
    }
  }

  /// <summary>
  /// Holds process-wide state in static fields, so a registration affects every later GetCurrent
  /// call.
  /// </summary>
  internal sealed class ProviderRegistry
  {
    /// <summary>
    /// u forwards to Register and b to GetCurrent.
    /// </summary>
    public static void u(OperationBase discriminator) { Register(discriminator); }
    public static OperationBase b() { return GetCurrent(); }

    /// <summary>
    /// Keeps at most one instance per concrete type: a second instance of a type already present is
    /// ignored, so the first one registered stays. New types go to the front, so registering A and
    /// then B gives [B, A] and GetCurrent returns B.
    /// </summary>
    public static void Register(OperationBase discriminator) {
      foreach (OperationBase d in registered) {
        if (discriminator.GetType().Equals(d.GetType())) {
          return;
        }
      }
      registered.Insert(0, discriminator);
    }

    /// <summary>
    /// Returns the most recently registered distinct type, or the shared DefaultOperation when
    /// nothing is registered.
    /// </summary>
    public static OperationBase GetCurrent() {
      OperationBase result;

      if (registered.I() > 0) {
        result = registered.W(0);
      }
      else {
        result = defaultOperation;
      }
      return result;
    }

    private static ItemList<OperationBase> registered = new ItemList<OperationBase>();
    private static NamedValueStore settings = OperationRegistry.ConnectionSettings;
    private static DefaultOperation defaultOperation = new DefaultOperation();
  }

  internal class IDataTable
  {
      /// <summary>
      /// BuildColumns runs here, so schema lookups and any QueryException from an unknown column
      /// surface from the constructor.
      /// </summary>
      public IDataTable(SqlStatement ctrl, MetadataCacheConnection cC) {
          statement = ctrl;
          query = ctrl.A;
          connection = cC;
      
          BuildColumns();
      }

      public ItemList<ColumnDefinition> GetColumnsFor(String qualifier) {
          // Lowercased because LoadTable stores its keys lowercased; a null qualifier throws, and
          // an unknown table yields a new empty list.
          qualifier = qualifier.ToLower();
          if (tableColumns.ContainsKey(qualifier)) {
              return tableColumns.c(qualifier);
          }
          else {
              return new ItemList<ColumnDefinition>();
          }
      }
    
      public ItemList<ColumnDefinition> GetTableColumns() {
          // The main table is query.Prefix; joined tables are reachable only through
          // GetColumnsFor.
          ItemList<ColumnDefinition> tm = GetColumnsFor(GetTableName());
          return tm;
      }
    
      public String GetTableName() {
          String result = query.Prefix;
          return result;
      }
    
      public SqlStatement GetStatement() {
          SqlStatement result = statement;
          return result;
      }

      public SqlStatement l() { return GetStatement(); }
      public SqlStatement GetMetadata() { return GetStatement(); }

      // the key columns of the table, and those of them the statement uses
      public ItemList<ColumnDefinition> GetKeyColumns() {
          ItemList<ColumnDefinition> keys = new ItemList<ColumnDefinition>();
          foreach (ColumnDefinition column in GetTableColumns()) {
              if (column.IsKey()) {
                  keys.Add(column);
              }
          }
          return keys;
      }
      /// <summary>
      /// Filters the selected Columns, so keys not in the select list are absent here even though
      /// GetKeyColumns returns them.
      /// </summary>
      public ItemList<ColumnDefinition> IndexColumns {
          get {
              ItemList<ColumnDefinition> keys = new ItemList<ColumnDefinition>();
              foreach (ColumnDefinition column in Columns) {
                  if (column.IsKey()) {
                      keys.Add(column);
                  }
              }
              return keys;
          }
      }
      public bool HasIndex {
          // Recomputed on every read by rebuilding IndexColumns.
          get { return IndexColumns.Size() > 0; }
      }

      /// <summary>
      /// This method iterates through the parsed table references and 
      /// builds the list of columns that /could/ be queried, setting up
      /// a mapping between the column and the underlying table.
      /// </summary>
      private void BuildColumns() {
          // Aliases are recorded before any column is resolved, because ResolveColumn maps a
          // qualifier through them. Alias keys are lowercased and table values keep their case.
          KeyIterator vz = query.Defaults.W();

          while (vz.Pr()) {
              // map each alias to its table
              String sTable = (String)vz.Ph();
              aliases.e(sTable.ToLower(), query.Defaults.c(sTable));
          }

          // build out the table information
          LoadTable(query.Prefix);
          if (query.Joins.I() > 0) {
              foreach (SchemaEntry control in query.Joins) {
                  if (control.Label != null && control.Label.Length > 0) {
                      LoadTable(control.Label);
                  }
              }
          }

          // Star and deleted-row queries ignore the select list and take columns from every loaded
          // table, in the iteration order of tableColumns.
          IsStarQuery = query is QueryDescriptor && SchemaInfo.ValidateStarColumn((QueryDescriptor)query);
          bool isDeletedQuery = query is GetDeletedStatement;

          // get the parts of the queries we will use based on the fields selected...
          if (IsStarQuery || isDeletedQuery) {
              // build up the set based on the tables that exist already
              for (KeyIterator tables = tableColumns.W(); tables.Pr(); ) {
                  String table = (String)tables.Ph();
                  foreach (ColumnDefinition tm in tableColumns.c(table)) {
                      // queries for deleted rows only use the key columns
                      if (isDeletedQuery && !tm.IsKey()) {
                          continue;
                      }

                      this.Columns.Add(tm);
                  }
              }
          }
          else {
              // idx counts every select entry, including skipped ones, so ordinals match
              // select-list positions: if entry 1 is an unknown function, the next column still
              // gets 2.
              int idx = 0;
              foreach (ColumnRef target in query.Columns) {

                  ColumnDefinition column = null;

                  if (target.W == ColumnKind.Function) {
                      // When the connection returns no procedure, column stays null and the entry
                      // adds nothing to Columns.
                      FunctionCall formula = connection.GetProcedure(target.f);
                      if (formula != null) {
                          // get some of the formula information to build up the column
                          // def in a dynamic manner
                          FunctionDefinition formulaInfo = formula.GetDefinition();
                          // Defaults are size 2000 and scale 6; a CastFunction with Length 50 and
                          // Scale -1 gives size "50" and keeps scale "6".
                          String maximumSize = "2000";
                          String defaultNumericScale = "" + 6;
                          bool isIdProperty = false;
                          if (formulaInfo is CastFunction) {
                              CastFunction rtFunc = (CastFunction)formulaInfo;
                              // override the defaults if specified in function definition
                              if (rtFunc.Length > 0) {
                                  maximumSize = "" + rtFunc.Length;
                              }
                              if (rtFunc.Scale >= 0) {
                                  defaultNumericScale = "" + rtFunc.Scale;
                              }

                              // The argument taken from formula.Call is resolved like a field
                              // reference, so a missing column throws, and the generated column
                              // counts as a key when that argument column is one.
                              ColumnDefinition argumentColumn = ResolveColumn(formula.Call.O().W(0));
                              isIdProperty = argumentColumn.IsKey();
                          }

                          // create a forced column object for the given table where the only
                          // important bit is the alias property, everything else is 'made up'
                          IPropertyMap dyncolumninfo = SchemaInfo.BuildColumnRow(connection.GetCatalogName(), connection.GetSchemaName(),
                              query.Prefix, target.x, maximumSize, idx, formulaInfo.ReturnType,
                              isIdProperty, false, null,
                              string.Concat("This column is automatically generated and maps to the formula ", formulaInfo.Name), null, defaultNumericScale, false, null,
                                  false);
                          column = new ColumnDefinition(dyncolumninfo);
                      }
                  }
                  else if (target.W == ColumnKind.Constant) {
                      SqlToken constant = target.w;
                      String columnType = "string";
                      // Numbers become "int" when int.Parse succeeds and "double" otherwise: "42"
                      // is int, while "4.5" and "3000000000" (beyond Int32) are double.
                      if (constant.Kind == ArgumentKind.Number) {
                          try {
                              int.Parse(constant.Text);
                              columnType = "int";
                          }
                          catch (Exception) {
                              columnType = "double";
                          }
                      }
                      else if (constant.Kind == ArgumentKind.Boolean) {
                          columnType = "bool";
                      }
                      IPropertyMap dyncolumninfo = SchemaInfo.CreateDescribedColumnRow(connection.GetCatalogName(), connection.GetSchemaName(),
                              query.Prefix, target.x, idx, columnType, false, false,
                              "This column ia automatically generated and maps to a constant.");
                      column = new ColumnDefinition(dyncolumninfo);
                  }
                  else { // field column
                      // ResolveColumn throws when no loaded table has the field, which aborts
                      // construction.
                      column = ResolveColumn(target);
                  }

                  if (column != null) {
                      // Set on the copy returned by FindColumn, so GetAlias can prefer the
                      // reference's f value without altering the cached definition.
                      column.Reference = target;
                      this.Columns.Add(column);
                  }
                  idx++;
              }
          }
      }

      /// <summary>
      /// Retrieve the column definition for all columns in the given table.  Table here is defined
      /// by connection/catalog/schema/tablename
      /// </summary>
      /// <param name="namePart"></param>
      /// <returns></returns>
      private void LoadTable(String namePart) {
          // Stored under the lowercased name, which is the form GetColumnsFor and ResolveColumn
          // use for lookup.
          ItemList<IPropertyMap> discoveredColumns = connection.GetSchemaForTable(namePart);
          tableColumns.e(namePart.ToLower(), ToColumnDefinitions(discoveredColumns));
      }

      private static ItemList<ColumnDefinition> ToColumnDefinitions(ItemList<IPropertyMap> columns) {
          ItemList<ColumnDefinition> result = new ItemList<ColumnDefinition>();
          foreach (IPropertyMap column in columns) {
              ColumnDefinition tm = new ColumnDefinition(column);
              result.Add(tm);
          }
          return result;
      }

      /// <summary>
      /// Retrieve the given column from the given table
      /// </summary>
      /// <param name="columnName"></param>
      /// <param name="columns"></param>
      /// <returns></returns>
      private ColumnDefinition FindColumn(String columnName, ItemList<ColumnDefinition> columns) {
          foreach (ColumnDefinition column in columns) {
              if (TextHelper.W(columnName, column.GetName())) {
                  // A copy is returned, so setting Reference on the result leaves the shared entry
                  // in tableColumns untouched; the copy shares the same IPropertyMap.
                  return column.Copy();
              }
          }
          return null;
      }

      /// <summary>
      /// Given the passed in column reference, determine the column we are attempting
      /// to do some work on
      /// </summary>
      /// <param name="target"></param>
      /// <returns></returns>
      private ColumnDefinition ResolveColumn(ColumnRef target) {
          // For "o.Id" with alias o mapped to Orders, the qualifier is lowercased, translated to
          // "orders", and Id is looked up there. An unqualified name, or a miss, falls through to
          // scanning every table with the full name.
          String columnName = target.x;
          int pos = columnName.IndexOf('.');
          if (pos > -1) {
              String columnPart = TextHelper.K(columnName, 0, pos).ToLower();
              String columnNamePart = TextHelper.t(columnName, pos + 1);

              // ****************************************************************
              // CHECK THE TABLE DEFINITIONS FIRST
              // *****************************************************************

              // check outer table first
              if (aliases.ContainsKey(columnPart.ToLower())) {
                  // Lowercased again because alias values keep their original case while
                  // tableColumns keys are lowercase.
                  columnPart = aliases.c(columnPart).ToLower();
              }

              // see if the qualifier is raw table name
              if (tableColumns.ContainsKey(columnPart)) {
                  ColumnDefinition tm = FindColumn(columnNamePart, tableColumns.c(columnPart));
                  if (tm != null) {
                      return tm;
                  }
              }
          }

          // ****************************************************************
          // LAST CHANCE, SEE IF ANY OF THE EXISTING TABLES MATCH
          // ****************************************************************
          for (KeyIterator iter = tableColumns.W(); iter.Pr(); ) {
              // The scan searches for the whole text, qualifier included, and the first table in
              // iteration order that matches wins.
              String table = ((String)iter.Ph()).ToLower();
              if (tableColumns.ContainsKey(table)) {
                  ColumnDefinition tm = FindColumn(columnName, tableColumns.c(table));
                  if (tm != null) {
                      return tm;
                  }
              }
          }
          // Reached only when no loaded table holds the column.
          throw MessageFormatter.i("QueryException", "The column [{0}] does not exist", new object[] { columnName });
      }

      /// <summary>
      /// Keyed by lowercased table name; each list holds that table's full schema in discovery
      /// order.
      /// </summary>
      private KeyedCollection<String, ItemList<ColumnDefinition>> tableColumns = new KeyedCollection<String, ItemList<ColumnDefinition>>();
      private KeyedCollection<String, String> aliases = new KeyedCollection<String, String>();
      /// <summary>
      /// Selected columns in select-list order, or every loaded column for star and deleted-row
      /// queries.
      /// </summary>
      public ItemList<ColumnDefinition> Columns = new ItemList<ColumnDefinition>();
      public bool IsStarQuery;
      private SqlStatement statement;
      private SelectQuery query;
      private MetadataCacheConnection connection;
  }
    
  /// <summary>
  /// Wraps one schema row; each getter swallows read errors and falls back to a default, so callers
  /// never see FileReadException from it.
  /// </summary>
  internal class ColumnDefinition {

    public ColumnDefinition(IPropertyMap column) {
      this.column = column;
    }
    
    public String GetName() {
      // Returns "" when the schema read throws FileReadException.
      String name = "";
      try {
        name = SchemaInfo.GetColumnName(column);
      } catch (FileReadException) {
      }
      return name;
    }
    
    public String GetAlias() {
      String name;
      // The reference's f value wins unless StringUtil.wG holds for it; otherwise the schema name
      // is used.
      if (Reference != null && !StringUtil.wG(Reference.f)) {
        name = Reference.f;
      } else {
        name = GetName();
      }
      return name;
    }
    
    public bool IsKey() {
      bool isKey = false;
      try {
        isKey = SchemaInfo.IsKeyColumn(column);
      } catch (FileReadException) {
      }
      return isKey;
    }

    public String GetDataType() {
      String type = "string";
      try {
        // first see if the data type is set as 'SystemDataType'
        type = column.PX("SystemDataType");
        // see if this is a custom column
        if (StringUtil.wG(type)) {
          type = column.PX("TYPE_NAME");
        }
      } catch (FileReadException) {
        // default to string
      }
      return type;
    }
    
    public String GetColumnSize() {
      // "2000" is used only when the read throws; an empty value is returned as read.
      String size = "2000";
      try {
        size = column.PX("ColumnSize");
      } catch (FileReadException) {
      }
      return size;
    }

    public String GetPrecision() {
      String precision = null;
      try {
        // Any exception is caught here, unlike the other getters; null or empty gives "38".
        precision = column.PX("NumericPrecision");
      }
      catch (Exception) {
        // do nothing
      }
      if (precision == null || precision.Length <= 0) {
        precision = "" + 38;
      }
      return precision;
    }

    public String GetScale() {
      String scale = null;
      try {
        scale = column.PX("NumericScale");
      } catch (FileReadException) {
      }
      if (scale == null || scale.Length <= 0) {
        // Null or empty gives "6"; only FileReadException is caught.
        scale = "" + 6;
      }
      return scale;
    }
    
    public ColumnDefinition Copy() {
      // Shares the same IPropertyMap and Reference; only the wrapper is new.
      ColumnDefinition ret = new ColumnDefinition(column);
      ret.Reference = this.Reference;
      return ret;
    }

    public int GetProviderType() {
      // Stays 16 when the read throws FileReadException.
      int result = 16;
      try {
        String providerTypeValue = column.PX("ProviderType");
        // When StringUtil.wG holds for the stored value, the type is derived from GetDataType
        // through DataHelper; otherwise the text and 16 go to StringUtil.t.
        if (StringUtil.wG(providerTypeValue)) {
          // compute the provider type if they didn't supply it...
          String assignedType = this.GetDataType();
          result = (int)DataHelper.ToDbType(DataHelper.GetTypeByName(assignedType));
        }
        else {
          result = StringUtil.t(providerTypeValue, result);
        }
      } catch (FileReadException) {
      }
      return result;
    }

    private IPropertyMap column;
    internal ColumnRef Reference;

    // an input or output of an operation info (IEntryHandle): name, xs:type, required, alias
    internal String k;
    internal String C;
    internal bool e;
    internal String s;

    /// <summary>
    /// These members forward to the named getters above with no extra logic.
    /// </summary>
    public String GetDisplayName() { return GetAlias(); }
    public String GetTypeName() { return GetDataType(); }
    public String GetSize() { return GetColumnSize(); }
    public int GetDbType() { return GetProviderType(); }
    public String q() { return GetDataType(); }
    public String p() { return GetColumnSize(); }
    public String G() { return GetPrecision(); }
    public String c() { return GetScale(); }
  }

  internal class RowFactory
  {
    public static IPropertyMap CreateAlwaysTrue() {
      // Each call wraps a new DataRow2 and calls t(true) on the adapter, so no instance is shared;
      // N and CreateRow forward here.
      DataRow2 alwaysTrue = new DataRow2();
      DataServiceAdapter result = new DataServiceAdapter(alwaysTrue);
      result.t(true);
      return result;
    }
    public static IPropertyMap N() { return CreateAlwaysTrue(); }
    public static IPropertyMap CreateRow() { return CreateAlwaysTrue(); }
  }

  internal class QueryExportCommand
  {
    public static void Execute(ConnectionHost component, IDocumentModel ctx, String connectionUrl) {
      // Reads the query text from the "query" value of ctx and its parameters through
      // ProviderHelpers.
      Execute(component, ctx, connectionUrl, ctx.Yh("query"), ProviderHelpers.GetParameters(ctx));
    }

    public static void Execute(ConnectionHost component, IDocumentModel ctx, String connectionUrl,
        String query, ItemList<NamedValue> args) {
      MetadataCacheConnection providerCfg = null;
      DataReaderBase entities = null;
      bool ownsProvider = false;

      System.Exception err = null;
      try {
        // An empty URL reuses the command's connection; a given URL builds, attaches and opens a
        // new one, which this method owns and closes.
        if (connectionUrl == null || connectionUrl.Length <= 0) {
          providerCfg = ProviderHelpers.GetConnectionFromCommand(ctx);
        } else {
          providerCfg = ProviderHelpers.ParseConnectionString(connectionUrl);
          component.Attach(providerCfg);
          providerCfg.OpenConnection();
          ownsProvider = true;
        }
        bool includePks = BoolParser.I(ctx.Yh("includepks"));
        LineItemList targetColumns = null;
        // With "includepks" set, an empty list goes to the internal query call and then to
        // WriteTableSchema; otherwise WriteTableSchema gets null.
        if (includePks) {
          targetColumns = new LineItemList();
            entities = ProviderHelpers.ExecuteQueryInternal(providerCfg, query, args, 1, targetColumns);
        }
        else {
          entities = ProviderHelpers.ExecuteQuery(providerCfg, query, args, 1);
        }

        ProviderHelpers.WriteTableSchema(entities, ctx, targetColumns);
      }
      catch (System.Exception e) {
        // Only the message is kept; the original exception type and stack are not passed on.
        throw new FileReadException("select", e.Message);
      }
      finally {
        if (providerCfg != null) {
          // Runs on failure too, so ctx receives the connection string whenever a connection was
          // created.
          ctx.Pu().Po("data:connection", providerCfg.GetConnectionString(false));
        }
        try {
          if (entities != null) {
            entities.Reset();
          }
        }
        catch (System.Exception e) {
          err = e;
        }
        try {
          if (ownsProvider && providerCfg != null) {
            providerCfg.Close();
          }
        }
        catch (System.Exception e) {
          err = e;
        }
      }
      // Cleanup errors are rethrown only when the main work succeeded, since a failure already
      // left through the catch; if both cleanup steps fail, the close error wins.
      if (err != null) {
        throw new FileReadException("select", err.Message);
      }
    }
  }

  internal class SchemaReaderResult : DataReaderBase
  {
    /// <summary>
    /// Parameter metadata is optional: a failed lookup leaves parameterInfo empty, and
    /// CreateColumnInfo then uses the row names and a size of 2000.
    /// </summary>
    public SchemaReaderResult(String tableName, ItemList<IPropertyMap> queryColumns, ItemList<IPropertyMap> entities, MetadataCacheConnection tserver) {
      rows = entities;
      this.connection = tserver;
      try {
          parameterInfo = tserver.GetProcedureParameterList(tableName);
      }
      catch (System.Exception) {
          // do nothing as this is non-critical
      }
      InitializeColumns(tableName, queryColumns, tserver.IsFlatProcedureResults());
    }

    private void InitializeColumns(String tableName, ItemList<IPropertyMap> queryColumns, bool expandAggregates) {
      columns.Clear();
      // Supplied column descriptions take priority; they are derived from the data rows only when
      // none are given.
      if (queryColumns.I() > 0) {
        columns = queryColumns;
      }
      else {
        BuildColumnsFromRows(tableName, expandAggregates);
      }
    }

    /// <summary>
    /// Walks every row so later rows can add names. With k repeats, the flatten flag cuts k to 0 or
    /// 1; otherwise a k above 1 adds columnName plus '#', then columnName plus '#' joined with
    /// StringUtil.wX of 1 through k. A k of 0 adds nothing.
    /// </summary>
    private void BuildColumnsFromRows(String tableName, bool supportsAggExpansion) {
      if (rows.I() == 0) {
        return;
      }

      int outColumnIdx = 0;
      ItemList<String> foundColumns = new ItemList<String>();
      for (int j = 0; j < rows.I(); j++) {
        IPropertyMap row = rows.W(j);
        String[] colNames = row.PA();
        for (int i = 0; i < colNames.Length; i++) {
          String columnName = colNames[i];

          // k is the number of duplicates
          int k = row.Pk(columnName);
          if (supportsAggExpansion) {
            k = k > 0 ? 1 : 0;
          }

          // see if this is one of many columns of the given type...
          if (k > 1) {
            // add the 0th position representation
            String columnDupName = columnName + '#';
            // foundColumns keeps names unique across rows, and ordinals rise in discovery order,
            // so new names from later rows go at the end.
            if (!foundColumns.Contains(columnDupName)) {
              IPropertyMap col = CreateColumnInfo(tableName, columnDupName, outColumnIdx++);
              columns.Add(col);
              foundColumns.Add(columnDupName);
            }
          }
          for (int m = 0; m < k; m++) {
            String dupColumnName;
            if (k > 1) {
              dupColumnName = columnName + '#' + StringUtil.wX(m + 1);
            }
            else {
              dupColumnName = columnName;
            }
            if (!foundColumns.Contains(dupColumnName)) {
              IPropertyMap col = CreateColumnInfo(tableName, dupColumnName, outColumnIdx++);
              columns.Add(col);
              foundColumns.Add(dupColumnName);
            }
          }

        }
      }
    }

    private IPropertyMap CreateColumnInfo(String tableName, String columnName, int ordinal) {
      IPropertyMap dataTypeCol = FindParameterInfo(columnName);
      String maximumSize = null;
      if (dataTypeCol != null) {
          // Size comes from the parameter's "info:columnsize" when present, else "2000"; the
          // matching parameter's "info:name" also replaces the column name, and every such column
          // is typed "string".
          maximumSize = dataTypeCol.PX("info:columnsize");
      }
      if (maximumSize == null || maximumSize.Length <= 0) {
          maximumSize = "2000";
      }
      IPropertyMap columnInfo = SchemaInfo.BuildColumnRow(this.connection.GetCatalogName(), this.connection.GetSchemaName(), tableName,
          dataTypeCol != null ? dataTypeCol.PX("info:name") : columnName, maximumSize, ordinal,
          "string", false, true, null, "", "",
          "", false, null, false);
      return columnInfo;
    }

    private IPropertyMap FindParameterInfo(String dbcName) {
      // Returns the first parameter whose "info:name" matches through TextHelper.W, or null.
      foreach (IPropertyMap row in parameterInfo) {
        if (TextHelper.W(dbcName, row.PX("info:name"))) {
          return row;
        }
      }
      return null;
    }

    public override List<IPropertyMap> GetRows() {
        // Returns the column descriptions, so each "row" read from this reader describes one
        // column.
        List<IPropertyMap> result = columns;
        return result;
    }

    public override System.Data.DataTable GetTable() {
      DataTable schemaTable = MetadataSchemaProvider.CreateTable(columns);
      return schemaTable;
    }

    public override bool IsDbNull() {
      bool resul = rows.I() > 0;
      return resul;
    }

    public override int GetFieldCount() {
      int result = rows.I();
      return result;
    }

    public override bool HasRows() {
      if (rows == null)
        return false;

      // Moves the cursor forward before testing it, so it serves as the loop step: with two rows
      // the calls return true, true, then false.
      position++;
      return position < rows.I();
    }

    public override bool MoveNext() {
      if (rows == null)
        return false;

      // Only checks that the cursor is inside the rows; it never moves it.
      if (position < 0)
        return false;

      if (position >= rows.I())
        return false;

      return true;
    }

    public override Object GetValue(int columnIdx) {
      // Needs a cursor already placed by HasRows; the name comes from the column's "ColumnName"
      // entry.
      if (columnIdx < 0 || columnIdx >= columns.I()) {
        throw new System.Exception("IndexOutOfRangeException");
      }
      IPropertyMap columnDef = columns.W(columnIdx);
      IPropertyMap row = rows.W(position);
      String columnName = columnDef.Pg("ColumnName", 0);
      // managed to run into column names pop'd from SP's that might
      // be all lower...
      if (row.PL()) {
        columnName = columnName.ToLower();
      }
      Object result = null;
      // determine if the given column either
      // a) is missing from the row
      // b) is a normal element
      // c) is a repeating element
      int length = row.Pk(columnName);
      // A count of 0 gives null and 1 gives the single value; larger counts pass each value to
      // sb.PL followed by the separator.
      if (length == 0) {
        result = null;
      }
      else if (length == 1) {
        result = row.PX(columnName);
      }
      else {
        TextBuilder sb = new TextBuilder();
        for (int i = 0; i < length; i++) {
          sb.PL(row.Pg(columnName, i));
          sb.PL(separator);
        }
        result = sb.ToString();
      }
      return result;
    }

    public override void Reset() {
      // After Reset, HasRows and MoveNext return false until new rows are set.
      rows = null;
      position = -1;
    }

    private MetadataCacheConnection connection;
    private ItemList<IPropertyMap> columns = new ItemList<IPropertyMap>();
    private ItemList<IPropertyMap> rows = null;
    private ItemList<IPropertyMap> parameterInfo = new ItemList<IPropertyMap>();
    /// <summary>
    /// -1 means before the first row; the first HasRows call moves it to 0.
    /// </summary>
    private int position = -1;
    /// <summary>
    /// Placed after every value of a repeated element in GetValue.
    /// </summary>
    private String separator = ";";
    private KeyedCollection<int, int> columnIndexes = new KeyedCollection<int, int>();
  }

  internal class EmptyMarker
  {

  }
}
