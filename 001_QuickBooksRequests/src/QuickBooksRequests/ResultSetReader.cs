/*
 * Exposes query results as a forward-only reader: the constructor splits the incoming records into
 * leading schema rows and data rows, builds a schema DataTable (from the SELECT list or from all
 * columns), then builds one ColumnInfo per schema row. HasRows advances through the current page
 * and asks the connection for further pages. GetValue then converts the current row's text for a
 * column into a typed value. CreateSchemaTableFromSelect fills indexMap and columnSources, which
 * BindSelectColumns and Rebind later read to set each column's ordinal or source. ErrorFactory2
 * turns numeric codes into exception messages. TableResolver picks a statement's table records and
 * looks up its table or view schema.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace QuickBooksRequests
{
  internal class ResultSetReader : DataReaderBase
  {
    #region Members

    private MetadataCacheConnection connection;
    private System.Data.DataTable schemaTable = null;
    /// <summary>
    /// Data rows of the current page only; HasRows replaces this list each time a new page is
    /// fetched.
    /// </summary>
    private List<IPropertyMap> rows = null;
    /// <summary>
    /// Schema rows after ConvertColumns, returned as-is by GetRows.
    /// </summary>
    private List<IPropertyMap> columnRows = null;
    /// <summary>
    /// Index of currentRow within rows; -1 means no row has been read yet, so the first HasRows
    /// call moves to 0.
    /// </summary>
    private int position = -1;
    /// <summary>
    /// Counts HasRows calls over all pages and is never reset when a page is fetched, so GetValue
    /// compares a running total with connection.rowLimit.
    /// </summary>
    private int rowCount = 0;
    private int columnCount = 0;
    private string culture = "";
    private ColumnInfo[] columns = null;
    private IPropertyMap currentRow = null;
    /// <summary>
    /// Maps column names to positions inside a positional record. It is replaced per page and can
    /// gain entries under select names in CreateSchemaTableFromSelect.
    /// </summary>
    private Hashtable indexMap = new Hashtable();
    private List<String> aliases = new List<String>();
    /// <summary>
    /// Literal tokens or function calls keyed by output column position. The keys match schema row
    /// indexes because both are taken from columnCount before CreateRow increments it.
    /// </summary>
    private KeyedCollection<int, Object> columnSources = new KeyedCollection<int, Object>();
    private bool reportsGmtTime = false;
    private bool convertToGmt = false;

    #endregion

    #region constructor

    public ResultSetReader(List<IPropertyMap> dataRow, SqlStatement statement, MetadataCacheConnection connection)
    {
      this.connection = connection;
      culture = connection.GetProperty("culture");

      // Order matters: Init must build schemaTable and indexMap before BindSelectColumns reads
      // them to size and map the columns array.
      Init(dataRow, statement);
      BindSelectColumns(statement.A);
      this.reportsGmtTime = OperationRegistry.ConnectionSettings.R("ReportsGMTTime", false);

      if (connection != null)
        convertToGmt = connection.ConvertsDateTimeToGmt();
    }

    #endregion

    #region CTrecordset members

    //Return the column descriptions
    public override List<IPropertyMap> GetRows()
    {
      return this.columnRows;
    }

    //Return the schema table
    public override System.Data.DataTable GetTable()
    {
      return this.schemaTable;
    }

    //Return the column value
    public override Object GetValue(int idx)
    {
      // Resolves a value in priority order: trial placeholder, then expression, then formula text,
      // then positional record, then keyed lookup by index.
      ColumnInfo col = null;
      Object ret;

      col = columns[idx];

      // IsLimitedText is only set for non-key string columns when rowLimitExceeded. Such columns
      // show the fixed text once more than rowLimit rows have been advanced through.
      if (col.IsLimitedText && (rowCount > connection.rowLimit))
      {
        ret = "N/A-Trial Version";
      }
      else
      {
        string strVal;

        if (col.ExpressionSource != null && col.UseExpression)
        {
          strVal = col.ExpressionSource.Evaluate(currentRow);
        }
        else if (col.FormulaSource != null && col.UseFormula)
        {
          strVal = col.FormulaSource.Text;
        }
        else if (currentRow.PL())
        {
          ArrayList record = (ArrayList)currentRow.PC();

          // Ordinal stays -1 when no name mapping was found, and the bounds check also covers
          // short records; both cases yield a null string.
          if (col.Ordinal > -1 && col.Ordinal < record.Count)
            strVal = (string)record[col.Ordinal];
          else
            strVal = null;
        }
        else
          strVal = currentRow.PX(idx.ToString());

        bool flag = connection != null && connection.ReplacesInvalidDatesWithNull();
        // Converts the raw string using the schema's SystemDataType and the connection culture.
        // The flag lets invalid dates become null instead of failing.
        Object ret2 = DataHelper.ConvertColumnValue(strVal, col.SystemDataType, culture, flag, reportsGmtTime);

        // Only values that converted to DateTime and whose original type names datetime or time
        // (per StringUtil.kh) are shifted to UTC.
        if (convertToGmt && ret2 is System.DateTime && (StringUtil.kh("datetime", col.OriginalDataType) || StringUtil.kh("time", col.OriginalDataType)))
        {
          ret2 = ((DateTime)ret2).ToUniversalTime();
        }

        ret = ret2;
      }
      return ret;
    }

    public override Boolean MoveNext()
    {
      // Does not advance; it only reports whether the last HasRows call left a current row.
      return currentRow != null;
    }

    //Move to the next record in the data table.
    public override bool HasRows()
    {
      // Advances one row and reports whether one exists. For example, with a 3-row page, calls 1
      // to 3 return true; the 4th finds position 3 not below 3 and tries to fetch another page.
      bool ret;

      if (rows == null)
      {
        ret = false;
      }
      else
      {
        position++;
        // Incremented before the bounds check, so the call that finds no more rows still adds one.
        rowCount++;

        if (position < rows.Count)
        {
          currentRow = rows[position];
          ret = true;
        }
        else
        {
          if (readerContext != null)
          {
            // Another page is requested only when readerContext is set; otherwise reading ends
            // after the first page.
            rows = (List<IPropertyMap>)connection.FetchNextPage(this);

            if (rows.Count > 0)
            {
              // A new page may carry its own column positions, so its index map replaces the old
              // one before Rebind recomputes every column ordinal.
              if (rows[0].PL())
              {
                BindRecordIndexMap(rows[0].PT());
              }
              position = 0;
              currentRow = rows[position];
              Rebind();
              ret = true;
              return ret;
            }
          }
          currentRow = null;
          ret = false;
        }
      }

      return ret;
    }

    private void BindRecordIndexMap(System.Collections.Hashtable pMap)
    {
      this.indexMap = pMap;
    }

    //Close the CTdataRow object by setting all of the 
    //pointers to null
    public override void Reset()
    {
      // Leaves columns, columnRows and rowCount as they are; only row state and the schema table
      // are cleared.
      rows = null;
      this.schemaTable = null;
      position = -1;
      currentRow = null;
    }

    //Return true if there are more records to process; 
    //otherwise, return false.
    public override bool IsDbNull()
    {
      // Returns true whenever the current page has any data rows; it dereferences rows, which
      // Reset sets to null.
      return rows.Count > 0;
    }

    //Return the count of the number of records read from 
    //the data destination.
    public override int GetFieldCount()
    {
      // Counts data rows in the current page, not columns.
      return rows.Count;
    }

    #endregion

    #region Private

    //Create the schema table
    void Init(List<IPropertyMap> records, SqlStatement selectStmt)
    {
      // Read once here to decide between the select-based and the full schema table.
      string isSchemaFlag = connection.GetGlobalSetting("ResultsIncludeSchema");

      rows = new List<IPropertyMap>();
      ItemList<IPropertyMap> recordClone = new ItemList<IPropertyMap>();
      bool gotSchemaInfo = true;
      // Only the leading run of rows carrying the @isschema key counts as schema. For example, [S,
      // S, D, S] gives two schema rows and data rows [D, S], because the flag stays false after
      // the first data row.
      foreach (IPropertyMap row in records)
      {
        if (gotSchemaInfo && row.PX(isSchemaKey) != null)
          recordClone.Add(row);
        else
        {
          gotSchemaInfo = false;
          rows.Add(row);
        }
      }
      // Positional records carry their own name-to-index map; the first data row supplies it for
      // the first page.
      if (rows.Count > 0 && rows[0].PL())
      {
        // Track virtual indices for all columns.
        BindRecordIndexMap(rows[0].PT());
      }

      String tableName2 = null;
      // Taken from records[0], which is a schema row when schema rows are present.
      if (records.Count > 0)
        tableName2 = records[0].PX("TableName");

      List<IPropertyMap> records2 = (List<IPropertyMap>)connection.ConvertColumns(tableName2, recordClone, false);
      columnRows = records2;

      // Case-insensitive, so "columnsonly" also selects the SELECT-driven schema; it also needs a
      // select part on the statement.
      if (isSchemaFlag.Equals("ColumnsOnly", StringComparison.OrdinalIgnoreCase) && selectStmt.A != null)
      {
        schemaTable = CreateSchemaTableFromSelect(selectStmt, records2);
      }
      else
        schemaTable = CreateSchemaTable(records2);
    }

    void BindSelectColumns(SelectQuery pSelectStmt)
    {
      string selectTable = "";
      if (null != pSelectStmt)
      {
        selectTable = pSelectStmt.Prefix.ToLower();
      }

      string isSchemaFlag = connection.GetGlobalSetting("ResultsIncludeSchema");

      // One ColumnInfo is created per schema row, in row order, so column index i matches
      // columnSources key i.
      int cnt = schemaTable.Rows.Count;
      columns = new ColumnInfo[cnt];

      for (int i = 0; i < cnt; i++)
      {
        System.Data.DataRow dRow = schemaTable.Rows[i];
        Type type = dRow["DataType"] as Type;
        bool key = (bool)dRow["IsKey"];
        int size = (int)dRow["ColumnSize"];
        ColumnInfo col = new ColumnInfo();

        col.ColumnName = (string)dRow["ColumnName"];
        col.BaseColumnName = (string)dRow["BaseColumnName"];
        col.IsLimitedText = connection.rowLimitExceeded && ((type == typeof(string)) && !key);
        col.SystemDataType = dRow["SystemDataType"].ToString();
        col.DataType = type;
        col.OriginalDataType = dRow["OriginalDataType"].ToString();

        // Output columns built from functions evaluate per row. Any other registered source is
        // treated as a literal token whose text is the value.
        if (columnSources.c(i) is FunctionCall)
        {
          col.ExpressionSource = (FunctionCall)columnSources.c(i);
          // Expressions are evaluated locally only when OperationRegistry is disabled, the table
          // prefix starts with "sys_", or the function is SCOPE_IDENTITY.
          col.UseExpression = !OperationRegistry.IsEnabled || selectTable.StartsWith("sys_");

          if (col.ExpressionSource != null)
            col.UseExpression |= col.ExpressionSource.GetDefinition().Name.Equals("SCOPE_IDENTITY");
        }
        else
        {
          col.FormulaSource = (SqlToken)columnSources.c(i);
          col.UseFormula = !OperationRegistry.IsEnabled || selectTable.StartsWith("sys_");
        }

        // get the column ordinal.
        if ((col.FormulaSource == null) && (col.ExpressionSource == null) && (indexMap != null))
        {
          // The lower-case name is tried before the exact name here, while Rebind tries the exact
          // name first.
          if (indexMap.ContainsKey(col.BaseColumnName.ToLower()))
          {
            col.Ordinal = (int)indexMap[col.BaseColumnName.ToLower()];
          }
          else if (indexMap.ContainsKey(col.BaseColumnName))
          {
            col.Ordinal = (int)indexMap[col.BaseColumnName];
          }
        }
        columns[i] = col;
      }
    }

    void Rebind()
    {
      foreach (ColumnInfo col in columns)
      {
        // Reset first so a column absent from the new page's map reads as null instead of using a
        // stale position.
        col.Ordinal = -1;

        // get the column ordinal.
        if ((col.FormulaSource == null) && (col.ExpressionSource == null) && (indexMap != null))
        {
          if (indexMap.Contains(col.BaseColumnName))
          {
            col.Ordinal = (int)indexMap[col.BaseColumnName];
          }
          else if (indexMap.Contains(col.BaseColumnName.ToLower()))
          {
            col.Ordinal = (int)indexMap[col.BaseColumnName.ToLower()];
          }
        }
      }
    }

    System.Data.DataTable CreateSchemaTableFromSelect(SqlStatement pSelectStmt, List<IPropertyMap> records)
    {
      System.Data.DataTable schemaTab = new System.Data.DataTable();

      for (int i = 0; i < SchemaInfo.SchemaColumnNames.Length; i++)
      {
        System.Data.DataColumn col = new System.Data.DataColumn(SchemaInfo.SchemaColumnNames[i], SchemaInfo.SchemaColumnTypes[i]);

        schemaTab.Columns.Add(col);
      }

      // Id holds the column name, so two output columns with the same name make Rows.Add throw a
      // constraint exception.
      schemaTab.PrimaryKey = new System.Data.DataColumn[] { schemaTab.Columns["Id"] };

      if (pSelectStmt.A is QueryDescriptor)
      {
        // A lone "*" copies every schema record, but only when the query has no joins; in that
        // case the table stays empty.
        if (pSelectStmt.A.Columns.Count == 1 &&
            (pSelectStmt.A.Columns[0].x).Equals("*"))
        {
          IPropertyMap row = null;
          // We want to return all columns, but caller didn't get all the columns on the table, so let's query the table
          if (pSelectStmt.A.Joins == null || pSelectStmt.A.Joins.I() < 1)
          {
            for (int j = 0; j < records.Count; j++)
            {
              row = (IPropertyMap)records[j];
              string colName = row.PX("ColumnName");

              CreateRow(colName, colName, schemaTab, row);
            }
          }
        }
        else
        {
          ColumnRef selectCol;
          using (ItemEnumerator<ColumnRef> e = pSelectStmt.A.Columns.D())
          {
            while (e.MoveNext())
            {
              selectCol = e.Current;

              // Literal select items become typed columns from the token kind. For example, a
              // number "42" gives int, "4.5" fails int.TryParse and gives double, and a boolean
              // gives bool; anything else is string.
              if (selectCol.W == ColumnKind.Literal)
              {
                SqlToken kolomUusi = (SqlToken)connection.GetFunction(selectCol.f);

                if (kolomUusi != null)
                {
                  String colType = "string";
                  if (kolomUusi.Kind == ArgumentKind.Number)
                  {
                    int range = -1;
                    if (int.TryParse(kolomUusi.Text, out range))
                    {
                      colType = "int";
                    }
                    else
                    {
                      colType = "double";
                    }
                  }
                  else if (kolomUusi.Kind == ArgumentKind.Boolean)
                  {
                    colType = "bool";
                  }

                  IPropertyMap row = SchemaInfo.CreateColumnRow(connection.GetCatalogName(), connection.GetSchemaName(), pSelectStmt.A.Prefix, selectCol.x, schemaTab.Rows.Count - 1, colType, false, false);

                  // Registered under the current columnCount, which CreateRow then increments, so
                  // the key equals this column's schema row index.
                  columnSources.e(columnCount, kolomUusi);

                  CreateRow(selectCol.f, selectCol.x, schemaTab, row);
                }
              }
              else if (selectCol.W == ColumnKind.Function)
              {
                FunctionCall function = (FunctionCall)connection.GetProcedure(selectCol.f);

                if (function != null)
                {
                  FunctionDefinition f = function.GetDefinition();

                  // Defaults are size 2000 and scale 6. A CastFunction overrides size when its
                  // Length is positive and scale when its Scale is zero or more.
                  string size = "2000";
                  string scale = string.Concat(6);
                  bool isKey = false;

                  if (f is CastFunction)
                  {
                    CastFunction agg = (CastFunction)f;
                    if (agg.Length > 0)
                    {
                      size = string.Concat(agg.Length);
                    }
                    if (agg.Scale >= 0)
                    {
                      scale = string.Concat(agg.Scale);
                    }

                    ColumnRef ft = function.Call.O().W(0);
                    // Key status is copied from an earlier output column whose name matches the
                    // cast argument case-insensitively; when several match, the last one wins.
                    foreach (System.Data.DataRow dr in schemaTab.Rows)
                    {
                      if (string.Compare((string)dr["ColumnName"], ft.x, true) == 0)
                      {
                        isKey = (bool)dr["IsKey"];
                      }
                    }
                  }

                  IPropertyMap row = SchemaInfo.BuildColumnRow(connection.GetCatalogName(), connection.GetSchemaName(), pSelectStmt.A.Prefix, selectCol.x, size, schemaTab.Rows.Count - 1, f.ReturnType, isKey, false, null,
                      "This column is automatically generated and maps to the formula " + f.Name, null, scale, false, null, false);

                  columnSources.e(columnCount, function);

                  CreateRow(selectCol.f, selectCol.x, schemaTab, row);
                }
              }
              else
              {
                // Plain columns use the first schema record matching the source name
                // case-insensitively; a name that matches nothing produces no output column.
                for (int j = 0; j < records.Count; j++)
                {
                  IPropertyMap row = (IPropertyMap)records[j];

                  if (string.Compare(row.PX("ColumnName"), selectCol.x, true) == 0)
                  {
                    // Lets the value be found by the select name: it reuses the source column's
                    // position, trying lower-case before exact. Otherwise it appends a new
                    // position equal to the map's count, e.g. 4 when the map holds 4 entries.
                    if (!indexMap.ContainsKey(selectCol.f))
                    {
                      if (indexMap.ContainsKey(selectCol.x.ToLower()))
                      {
                        indexMap.Add(selectCol.f, indexMap[selectCol.x.ToLower()]);
                      }
                      else if (indexMap.ContainsKey(selectCol.x))
                      {
                        indexMap.Add(selectCol.f, indexMap[selectCol.x]);
                      }
                      else
                      {
                        // new virtual index.
                        indexMap.Add(selectCol.f, indexMap.Count);
                      }
                    }
                    CreateRow(selectCol.f, selectCol.x, schemaTab, row);
                    break;
                  }
                }
              }
            }
          }
        }
      }
      return schemaTab;
    }

    System.Data.DataTable CreateSchemaTable(List<IPropertyMap> records)
    {
      System.Data.DataTable schemaTab = new System.Data.DataTable();

      for (int i = 0; i < SchemaInfo.SchemaColumnNames.Length; i++)
      {
        System.Data.DataColumn col = new System.Data.DataColumn(SchemaInfo.SchemaColumnNames[i], SchemaInfo.SchemaColumnTypes[i]);

        schemaTab.Columns.Add(col);
      }

      schemaTab.PrimaryKey = new System.Data.DataColumn[] { schemaTab.Columns["Id"] };

      // Ordinal and ColumnOrdinal are zero-based while ORDINAL_POSITION is one-based; for example,
      // the third record gets 2 and 3.
      int ord = 0;
      foreach (IPropertyMap r in records)
      {
        String colName = r.PX("ColumnName");
        String baseColName = r.PX("BaseColumnName");

        System.Data.DataRow metaRow = schemaTab.NewRow();
        foreach (System.Data.DataColumn col in schemaTab.Columns)
        {
          String colr = col.ColumnName;
          if (colr.Equals("ColumnName") || colr.Equals("Id"))
          {
            metaRow[colr] = colName;
          }
          else if (colr.Equals("Ordinal") || colr.Equals("ColumnOrdinal"))
          {
            metaRow[colr] = ord;
          }
          else if (colr.Equals("ORDINAL_POSITION"))
          {
            metaRow[colr] = ord + 1;
          }
          else
          {
            // All other schema fields are parsed from the record's text for that field name, using
            // the column type and connection culture.
            metaRow[colr] = DataHelper.ConvertValueWithCulture(r.PX(colr), col.DataType, culture);
          }
        }
        // Overrides whatever value the loop set for BaseCatalogName.
        metaRow["BaseCatalogName"] = DBNull.Value;
        schemaTab.Rows.Add(metaRow);
        ord++;
      }
      return schemaTab;
    }

    // create an output row.
    void CreateRow(String pName, String pAlias, System.Data.DataTable schemaTab, IPropertyMap r)
    {
      // Aliases are kept upper-cased and without duplicates.
      if (!aliases.Contains(pAlias.ToUpper()))
      {
        aliases.Add(pAlias.ToUpper());
      }
      System.Data.DataRow metaRow = schemaTab.NewRow();
      foreach (System.Data.DataColumn col in schemaTab.Columns)
      {
        String colName = col.ColumnName;
        if (colName.Equals("ColumnName") || colName.Equals("Id"))
        {
          metaRow[colName] = pName;
        }
        else if (colName.Equals("Ordinal") || colName.Equals("ColumnOrdinal"))
        {
          // columnCount gives the row's position among output rows; it rises by one only after the
          // row is added.
          metaRow[colName] = columnCount;
        }
        else if (colName.Equals("ORDINAL_POSITION"))
        {
          metaRow[colName] = columnCount + 1;
        }
        else if (colName.Equals("OriginalDataType"))
        {
          // OriginalDataType prefers the record's SystemDataType and falls back to DataType when
          // StringUtil.wG accepts the first value.
          String typeName = r.PX("SystemDataType");

          if (StringUtil.wG(typeName))
          {
            typeName = r.PX("DataType");

          }
          metaRow[colName] = typeName;
        }
        else
        {
          metaRow[colName] = DataHelper.ConvertValueWithCulture(r.PX(colName), col.DataType, culture);
        }
      }
      schemaTab.Rows.Add(metaRow);
      columnCount++;
    }
    #endregion

    #region vars

    static String isSchemaKey = "@isschema";

    #endregion
  }

  // Column information 
  internal sealed class ColumnInfo
  {
    public String SystemDataType;
    public Type DataType;
    public FunctionCall ExpressionSource;
    public SqlToken FormulaSource;
    public int Precision;
    public int Scale;
    public String BaseColumnName = "";
    public String ColumnName = "";
    public string OriginalDataType = "";
    public KeyDescriptor KeyInfo = null;
    public Boolean IsLimitedText = false;
    public Boolean UseExpression = true;
    public bool UseFormula = true;
    public Boolean IsHidden = false;
    public int Ordinal = -1;
    internal static byte[] ResourceBytes;
  }

  internal sealed class ErrorFactory2
  {
    /// <summary>
    /// Builds a plain Exception whose message is the text for the code, which is empty for unknown
    /// codes.
    /// </summary>
    internal static System.Exception CreateException(int n)
    {
      System.Exception ret = new System.Exception(GetMessage(n));
      return ret;
    }
    /// <summary>
    /// Joins the code's message and the detail with a colon. For example, 300 with "x" gives
    /// "Cannot read a closed data reader.:x", while an unknown code gives just "x".
    /// </summary>
    internal static System.Exception CreateExceptionWithDetail(int n, string s)
    {
      String es = GetMessage(n);
      System.Exception ret = new System.Exception(
                    (es.Equals("") ? s : (es + ":" + s)));
      return ret;
    }

    internal static String GetMessage(int n)
    {
      // Maps each listed code to a fixed message; any other code returns an empty string.
      String es;
      switch (n)
      {
        case 101:
          es = "The command could not be executed within the specified timeout.";
          break;
        case 200:
          es = "The connection is already open.";
          break;
        case 201:
          es = "Cannot execute a command on a closed connection.";
          break;
        case 240:
          es = "You must specify a connection object before executing the command.";
          break;
        case 300:
          es = "Cannot read a closed data reader.";
          break;
        case 301:
          es = "Cannot access values on result set without calling Read() at least once.";
          break;
        case 302:
          es = "Cannot read past the last record in the result set.";
          break;
        case 401:
          es = "Unable to resolve the function name.";
          break;
        case 402:
          es = "Cannot execute the command. SQL join is not supported.";
          break;
        case 403:
          es = "SQL Server requires OrderBy clause to be set when Limit is used.";
          break;
        case 404:
          es = "The cache database selected does not support for renaming a table.";
          break;
        case 405:
          es = "The primary key must be specified to make changes.";
          break;
        case 406:
          es = "The auto-increment field must be a primary key.";
          break;
        case 407:
          es = "The table can only have one auto-increment field.";
          break;
        case 408:
          es = "The auto-increment field must be an integer.";
          break;
        case 409:
          es = "The table can only have one primary key when there is a auto-increment field.";
          break;
        case 450:
          es = "The specified command cannot be executed when offline.";
          break;
        default:
          es = "";
          break;
      }
      return es;
    }

    internal static System.Exception Wrap(System.Exception e)
    {
      System.Exception eNew = e;
      return eNew;
    }
  }

  internal class TableResolver
  {
    public SqlStatement Command;
    public ItemList<IPropertyMap> TableRecords;
    public KeyedCollection<string, ItemList<IPropertyMap>> TablesByName;
    public ItemList<NamedValue> Parameters;
    public MetadataCacheConnection Context;
    public IKeyReference Options;
    public int ResultIndex;

    /// <summary>
    /// When tables.y() is 1, the only entry's records are taken through the key iterator. Otherwise
    /// the records under the statement's lower-cased prefix from e() are used, leaving TableRecords
    /// null when e() is null.
    /// </summary>
    public TableResolver(
      int pNum, SqlStatement selectStmt, KeyedCollection<string, ItemList<IPropertyMap>> tables, ItemList<NamedValue> joins, IKeyReference pCon, MetadataCacheConnection pConn)
    {
      this.ResultIndex = pNum;
      this.Command = selectStmt;
      this.TablesByName = tables;

      if (tables.y() == 1)
      {
        KeyIterator iterT = tables.W();

        while (iterT.Pr())
        {
          string tableName = (string)iterT.Ph();

          this.TableRecords = tables.c(tableName);
        }
      }
      else
      {
        if (selectStmt.e() != null)
        {
          String tableName = selectStmt.e().Prefix.ToLower();
          this.TableRecords = tables.c(tableName);
        }
      }
      this.Parameters = joins;
      this.Context = pConn;
      this.Options = pCon;
    }

    /// <summary>
    /// Returns the first schema row for the statement's table name, or null when there is no prefix
    /// or no lookup finds anything.
    /// </summary>
    public IPropertyMap FindTable(Boolean pInT)
    {
      IPropertyMap ret = null;

      // If only one table get that table's ID column.
      if (Command.A != null && Command.A.Prefix != null)
      {
        // Lookup order is table then view with last argument 1, then table then view with 2. The
        // first non-empty result is used.
        ItemList<IPropertyMap> row = Context.LoadSchema(LookupKind.Table, Command.A.Prefix.ToLower(), pInT, true, false, 1);

        if (row.I() <= 0)
        {
          row = Context.LoadSchema(LookupKind.View, Command.A.Prefix.ToLower(), pInT, true, false, 1);
        }
        if (row.I() <= 0)
        {
          row = Context.LoadSchema(LookupKind.Table, Command.A.Prefix.ToLower(), pInT, true, false, 2);
        }
        if (row.I() <= 0)
        {
          row = Context.LoadSchema(LookupKind.View, Command.A.Prefix.ToLower(), pInT, true, false, 2);
        }
        if (row.I() > 0)
        {
          ret = row.W(0);
        }

      }
      return ret;
    }
  }
}
