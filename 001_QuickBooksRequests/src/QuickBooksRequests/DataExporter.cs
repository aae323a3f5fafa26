using System;
using System.Data;

namespace QuickBooksRequests {

  internal class DataExporter
  {
    private MetadataCacheConnection connection;
    private ItemList<NamedValue> parameters;
    private SqlStatement statement;
    private int dataMode;
    private String targetUrl;
    private String tableName;

    public DataExporter(MetadataCacheConnection cs, SqlStatement ct, ItemList<NamedValue> cu, int i) {
      connection = cs;
      statement = ct;
      parameters = cu;
      dataMode = i;
      tableName = statement.e().N();
      this.targetUrl = statement.e().G();
    }

    // Configure a DataReader that will provide the rows we want to insert
    public DataReaderBase Execute() {
      CommandExecutor command = new CommandExecutor();
      command.SetConnection(connection);
      CacheQueryExecutor executor = new CacheQueryExecutor(connection);
      executor.cacheManager = command;
      QueryDescriptor query = (QueryDescriptor) statement.e().c();
      // Clearing the target parts here lets ToSql produce the SELECT that feeds the export; the
      // target name and url were already read in the constructor.
      query.InDatabaseName = null;
      query.IntoTableName = null;
      SqlStatement selectStatement = new SqlStatement(query.ToSql(), query, SqlStatement.StatementKind.Select);
      DataReaderBase dataReader = executor.Execute(selectStatement);
    
      // This is the data provider that will append the given data to the 
      // underlying data file.
      //
      // The data provider supports two url's in the format of
      //
      // Simple: [dbtype://LocalFilePath]
      // Separated: [dbtype://filename=LocalFilePath;delimiter=DelimiterToken
      //
      // Where the delimiters can be semicolon, comma or tab or can be the actual value.
      int recordsInserted = 0;
    
      if (dataReader != null) {
        // tableName is the last fallback, so when targetUrl is empty the table name itself is
        // parsed as the provider url.
        CsvExportProvider dataProvider = NewDataProvider(this.targetUrl, null, null, tableName);
        dataProvider.Open();
        DataTable schemaTable = dataReader.GetTable();

        // create the table using the data from the schema
        SqlStatement createStatement = SqlStatement.E(CreateCreateSql(tableName, schemaTable));
        // The create statement runs with dataMode before the insert is prepared, so the target
        // exists first; the per-row inserts pass 0 instead.
        dataProvider.Execute(createStatement, parameters, dataMode);

        // define the insert sql
        SqlStatement insertStatement = SqlStatement.E(CreateInsertSql(tableName, schemaTable));
        dataProvider.Prepare(insertStatement);

        // One value list is reused for every row and filled by position, so its order must match
        // the placeholder order from CreateInsertSql; both come from the same schema rows.
        ItemList<NamedValue> columnValues = BuildColumnValues(schemaTable);

        // iterate through each row of the table and append the data to the file
        while (dataReader.HasRows()) {
          for (int i = 0; i < columnValues.I(); i++) {
            columnValues.W(i).Value = dataReader.GetValue(i);
          }
          DataReaderBase s = dataProvider.Execute(insertStatement, columnValues, 0);
          recordsInserted += s.GetDepth();
        }

        if (dataReader != null) {
          dataReader.Reset();
        }

        // terminate and finish the geneated file
        dataProvider.Close();
      }
    
      // With no reader the count stays 0 and nothing is opened or written.
      return new EmptyDataReader(recordsInserted);
    }
  
    /// <summary>
    /// Builds the create table statement from the given schema table.
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="schemaTable"></param>
    /// <returns></returns>
    private static String CreateCreateSql(String tableName, DataTable schemaTable) {
      // An empty table name or a null schema yields an empty statement instead of throwing.
      if (StringUtil.wG(tableName) || schemaTable == null) {
        return "";
      }

      CreateTableSpec createTable = new CreateTableSpec();
      createTable.adx = tableName;
      createTable.V = new ItemList<ColumnDef>();
      for (int i = 0; i < schemaTable.Rows.Count; i++) {
        ColumnDef columnInfo = new ColumnDef();
        columnInfo.C = (String)schemaTable.Rows[i]["ColumnName"];
        columnInfo.d = "" + (int)schemaTable.Rows[i]["ColumnSize"];
        columnInfo.i = DataHelper.TypeToSchemaName((System.Type)schemaTable.Rows[i]["DataType"]);
        // The schema table must contain ColumnName, ColumnSize, DataType and ISKEY, or these
        // lookups fail.
        columnInfo.Y = ((bool)schemaTable.Rows[i]["ISKEY"]);
        createTable.V.Add(columnInfo);
      }
      return createTable.T(GetDialect());
    }

    private static String CreateInsertSql(String tableName, DataTable schemaTable) {
      if (StringUtil.wG(tableName) || schemaTable == null) {
        return "";
      }

      DefaultInsertStatement insertTable = new DefaultInsertStatement();
      insertTable.Prefix = tableName;
      insertTable.Columns = new ItemList<ColumnRef>();
      for (int i = 0; i < schemaTable.Rows.Count; i++) {
        String columnName = (String)schemaTable.Rows[i]["ColumnName"];
        insertTable.Columns.Add(new ColumnRef(columnName, "", SqlToken.Placeholder));
      }
      return insertTable.RenderSql(GetDialect());
    }

    private static ItemList<NamedValue> BuildColumnValues(DataTable schemaTable) {
      ItemList<NamedValue> result = new ItemList<NamedValue>();
      if (schemaTable != null) {
        for (int i = 0; i < schemaTable.Rows.Count; i++) {
          String columnName = (String)schemaTable.Rows[i]["ColumnName"];
          String columnType = DataHelper.TypeToSchemaName((System.Type)schemaTable.Rows[i]["DataType"]);
          NamedValue columnValue = new NamedValue(columnName, null);
          columnValue.TypeName = columnType;
          result.Add(columnValue);
        }
      }
      return result;
    }

    /// <summary>
    /// Creates the data provider for the first url that is not empty and
    /// configures it with the options given in that url.
    /// </summary>
    /// <param name="url"></param>
    /// <param name="url2"></param>
    /// <param name="url3"></param>
    /// <param name="url4"></param>
    /// <returns></returns>
    private static CsvExportProvider NewDataProvider(String url, String url2, String url3, String url4) {
      // The first non-empty url wins, in argument order.
      String urlToUse = url;
      if (StringUtil.wG(urlToUse)) {
        urlToUse = url2;
      }
      if (StringUtil.wG(urlToUse)) {
        urlToUse = url3;
      }
      if (StringUtil.wG(urlToUse)) {
        urlToUse = url4;
      }

      String[] urlParts = ParseUrlParts(urlToUse);

      // determine if we have a valid connection url or not
      if (urlParts == null || urlParts.Length != 2) {
        throw new FileReadException("", MessageFormatter.n("Invalid database url: '{0}'", new object[] { urlToUse }));
      }

      String type = urlParts[0];
      String args = urlParts[1];

      CsvExportProvider dataProvider;
      // "csv" is the only accepted type; every other type throws.
      if (TextHelper.W(type, "csv")) {
        dataProvider = new CsvExportProvider();
      } else {
        throw new FileReadException("", MessageFormatter.n("Invalid database url: '{0}'", new object[] { urlToUse }));
      }

      MetadataCacheConnection providerConnection = new MetadataCacheConnection("Data Export Provider");
      // The whole argument text is kept under "_connection" alongside the parsed pairs.
      providerConnection.StoreProperty("_connection", args);
      ConnectionStringParser parser = new ConnectionStringParser(args);
      // Parsing stops at the first null pair or the first exception; pairs stored before that are
      // kept.
      while (true) {
        try {
          NameValuePair pair = parser.ParseNextPair();
          if (pair == null) {
            break;
          }
          providerConnection.StoreProperty(pair.name, pair.H);
        }
        catch (Exception) {
          break;
        }
      }
      dataProvider.SetConnection(providerConnection);
      return dataProvider;
    }

    private static String[] ParseUrlParts(String url) {
      String lowerCaseUrl;
      int delim;
      if (url != null) {
        lowerCaseUrl = url.ToLower();
        
        // split at the '://' separator
        delim = lowerCaseUrl.IndexOf("://");
        // IndexOf finds the first "://", so any later one stays in the arguments part.
        if (delim > -1) {
          return new String[] { 
                    TextHelper.K(url, 0, delim), TextHelper.K(url, delim + 3, url.Length) };
        }
      }
      return null;
    }

    /// <summary>
    /// Always the default dialect, shared by the create and insert statements.
    /// </summary>
    private static ReplicationMode GetDialect() {
      ReplicationMode result = ReplicationMode.Default;
      return result;
    }
  }
}
