/*
 * Provides an abstract ADO.NET connection whose schema collections are answered by GetSchema2.
 * That method defers to session.td when it is set, and otherwise matches the collection name
 * ignoring case and calls a builder. Most builders format a query over a sys_ catalog table, add a
 * TableName or ProcedureName filter when a restriction value is given, and pass it to the abstract
 * ExecuteMetaQuery with the single parameter @p1. The index collections are derived from the
 * tables and columns results. The file also holds the info-message argument type, a reader base
 * class and a reader that yields no rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Globalization;
using Microsoft.Win32;


namespace QuickBooksRequests
{		
  /* base class that providers should derive from for DbConnections */

  public abstract class MetaDataConnection : DbConnection, IDiagnosticsSink
  {

    /// <summary>
    /// Read by GetMetaDataCollections into rows of CollectionName, NumberOfRestrictions and
    /// NumberOfIdentifierParts; these are the names reported to callers, while GetSchema2 decides
    /// which names are actually answered.
    /// </summary>
    private static readonly string MetaDataCollectionsXml =
        "<?xml version='1.0' encoding='utf-8'?>" +
        "<DocumentElement>" +
        "<MetaDataCollections>" +
        "<CollectionName>MetaDataCollections</CollectionName>" +
        "<NumberOfRestrictions>0</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>0</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "<MetaDataCollections>" +
        "<CollectionName>DataSourceInformation</CollectionName>" +
        "<NumberOfRestrictions>0</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>0</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "<MetaDataCollections>" +
        "<CollectionName>DataTypes</CollectionName>" +
        "<NumberOfRestrictions>0</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>0</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "<MetaDataCollections>" +
        "<CollectionName>ReservedWords</CollectionName>" +
        "<NumberOfRestrictions>0</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>0</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "<MetaDataCollections>" +
        "<CollectionName>DataTypes</CollectionName>" +
        "<NumberOfRestrictions>0</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>0</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "<MetaDataCollections>" +
        "<CollectionName>DataTypes</CollectionName>" +
        "<NumberOfRestrictions>0</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>0</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "<MetaDataCollections>" +
        "<CollectionName>Tables</CollectionName>" +
        "<NumberOfRestrictions>4</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>3</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "<MetaDataCollections>" +
        "<CollectionName>Columns</CollectionName>" +
        "<NumberOfRestrictions>4</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>4</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "<MetaDataCollections>" +
        "<CollectionName>Views</CollectionName>" +
        "<NumberOfRestrictions>3</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>3</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "<MetaDataCollections>" +
        "<CollectionName>ViewColumns</CollectionName>" +
        "<NumberOfRestrictions>4</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>4</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "<MetaDataCollections>" +
        "<CollectionName>Indexes</CollectionName>" +
        "<NumberOfRestrictions>4</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>3</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "<MetaDataCollections>" +
        "<CollectionName>IndexColumns</CollectionName>" +
        "<NumberOfRestrictions>5</NumberOfRestrictions>" +
        "<NumberOfIdentifierParts>4</NumberOfIdentifierParts>" +
        "</MetaDataCollections>" +
        "</DocumentElement>";

    /// <summary>
    /// Protected names available to derived classes; those from SupportedJoinOperatorsColumn onward
    /// reuse the standard DbMetaDataColumnNames values.
    /// </summary>
    protected static readonly string Ansi92SqlSupported = "SupportsAnsi92Sql";
    protected static readonly string QuotedIdentifierPartsSupported = "SupportsQuotedIdentifierParts";
    protected static readonly string IdentifierOpenQuote = "IdentifierOpenQuote";
    protected static readonly string IdentifierCloseQuote = "IdentifierCloseQuote";
    protected static readonly string ParameterPrefix = "ParameterPrefix";
    protected static readonly string ParameterPrefixInName = "ParameterPrefixInName";
    protected static readonly string SupportsVerifySql = "SupportsVerifySQL";
    protected static readonly string ColumnAliasSupported = "ColumnAliasSupported";
    protected static readonly string TableAliasSupported = "TableAliasSupported";
    protected static readonly string TableSupported = "TableSupported";
    protected static readonly string UserSupported = "UserSupported";
    protected static readonly string SchemaSupported = "SchemaSupported";
    protected static readonly string CatalogSupported = "CatalogSupported";
    protected static readonly string SupportedJoinOperatorsColumn = DbMetaDataColumnNames.SupportedJoinOperators;
    protected static readonly string GroupByBehaviorColumn = DbMetaDataColumnNames.GroupByBehavior;
    protected static readonly string ParameterNamePattern = DbMetaDataColumnNames.ParameterNamePattern;
    protected static readonly string ParameterMarkerFormat = DbMetaDataColumnNames.ParameterMarkerFormat;
    protected static readonly string ParameterNameMaxLength = DbMetaDataColumnNames.ParameterNameMaxLength;
    protected static readonly string DataSourceProductName = DbMetaDataColumnNames.DataSourceProductName;
    protected static readonly string DataSourceProductVersion = DbMetaDataColumnNames.DataSourceProductVersion;

    /* delegate type and handler for info messages */
    public delegate void InfoMessageHandler(object sender, InfoMessageEventArgs e);
    internal abstract DataTable ExecuteMetaQuery(string cmd, string param, string str, DataTable blankTable);
    /// <summary>
    /// Shared connection state: open checks, the recent results read by GetPrefixedColumns and the
    /// optional td schema source all go through it.
    /// </summary>
    internal MetadataCacheConnection session = new MetadataCacheConnection("ADO.NET Provider");
    private InfoMessageHandler infoMessage = null;
    /// <summary>
    /// Cache for the DataTypes collection: it is filled on the first request and afterwards the
    /// same instance is returned, so changes a caller makes to it stay visible to later requests.
    /// </summary>
    private DataTable dataTypesTable = null;

    /// <summary>
    /// Invariant, case-ignoring comparison, so "tables" or "TABLES" reach the same builder as
    /// "Tables".
    /// </summary>
    protected StringComparer NameComparer = StringComparer.InvariantCultureIgnoreCase;
    internal abstract DataTable GetDataSourceInformationTable();
    public MetaDataConnection() : base()
    {
       
    }

    /// <summary>
    /// Flattens the values of the most recent result into a Hashtable keyed by property name, and
    /// returns an empty table when there is no recent result.
    /// </summary>
    public Hashtable GetPrefixedColumns()
    {

      Hashtable h = new Hashtable();

      List<IPropertyMap> comp = (List<IPropertyMap>)session.GetRecentResults(null);

      if (comp == null || comp.Count == 0)
        return h;

      // Only the last element of the recent results is used.
      IPropertyMap props = comp[comp.Count - 1];
      LineItemList result = ((DataServiceAdapter)props).x().M();
      List<string> GetSchemaNames = new List<string>(props.PA());
      foreach (string key in props.PA())
      {
        // For a key such as "ns:Name", the part before the first colon must be in the LineItemList
        // from x().M() for the bare "Name" to be added as an extra alias; otherwise only the full
        // key is stored.
        int GetSchemaName = key.IndexOf(":");
        string getCol2 = null;
        string d_s = null;
        if (GetSchemaName > -1)
        {
          d_s = key.Substring(0, GetSchemaName);
          getCol2 = key.Substring(GetSchemaName + 1);
          if (!result.Contains(d_s))
          {
            getCol2 = null;
          }
        }
        // When Pk(key) is 1 the value goes under the plain key; otherwise each index j gets the
        // suffix #(j+1), and when it is 0 nothing is added. Example: "ns:Name" with Pk of 2 gives
        // "Name#1", "ns:Name#1", "Name#2" and "ns:Name#2".
        for (int j = 0; j < props.Pk(key); j++)
        {
          if (props.Pk(key) == 1)
          {
            // Aliases equal to any key in the list, or already present, are skipped, so an alias
            // never takes the slot of a real key; the full key itself is added without such a
            // check.
            if (getCol2 != null && !GetSchemaNames.Contains(getCol2) && !h.ContainsKey(getCol2))
            {
              h.Add(getCol2, props.Pg(key, j));
            }
            h.Add(key, props.Pg(key, j));
          }
          else
          {
            if (getCol2 != null && !GetSchemaNames.Contains(getCol2) && !h.ContainsKey(getCol2 + "#" + (j + 1)))
            {
              h.Add(getCol2 + "#" + (j + 1), props.Pg(key, j));
            }
            h.Add(key + "#" + (j + 1), props.Pg(key, j));
          }
        }
      }
      return h;
    }

    protected void ThrowIfConnectionOpen()
    {
      if (session.IsOpen())
      {
        throw ErrorFactory2.CreateExceptionWithDetail(200, MessageFormatter.n("The connection string cannot be modified after the connection has been opened."));
      }
    }

    public void TestConnection2()
    {
      if (!session.IsOpen())
      {
        throw MessageFormatter.i("ConnectionException", "A connection must be opened before it can be tested.");
      }
      session.TestConnection();
    }

    internal bool IsConnectionClosed()
    {
      // Returns true only when the session is neither offline nor in query passthrough; it does
      // not consult IsOpen.
      return !session.IsOffline() && !session.IsQueryPassthrough();
    }

    /* handle meta data sources */
    protected DataTable GetSchema2(string collectionName, string[] restrictions)
    {
      // When session.td is set it answers every collection, before the null-restriction default
      // below is applied.
      if (session.td != null)
      {
        return session.td.D(collectionName, restrictions);
      }
      // setting the defaults
      if (restrictions == null)
      {
        // A null array becomes { "" }, so builders that read restrictions[0] get an empty value
        // and add no filter. An empty array passed by the caller is kept as it is, and builders
        // that read restrictions[0] then throw IndexOutOfRangeException.
        restrictions = new string[1];
        restrictions[0] = "";
      }


      // Example: "columns" with null restrictions reaches GetColumns with { "" }; its length is
      // not 4, so restrictions[0] is used and all columns are returned.
      if (NameComparer.Compare(collectionName, DbMetaDataCollectionNames.MetaDataCollections) == 0)
      {
        return GetMetaDataCollections();
      }
      else if (NameComparer.Compare(collectionName, DbMetaDataCollectionNames.DataSourceInformation) == 0)
      {
        return GetDataSourceInformationTable();
      }
      else if (NameComparer.Compare(collectionName, DbMetaDataCollectionNames.ReservedWords) == 0)
      {
        return GetReservedWords();
      }
      else if (NameComparer.Compare(collectionName, DbMetaDataCollectionNames.DataTypes) == 0)
      {
        // Only this collection is cached; every other collection is rebuilt on each request.
        if (dataTypesTable == null)
        {
          dataTypesTable = GetDataTypes();
        }
        return dataTypesTable;
      }
      else if (NameComparer.Compare(collectionName, "Tables") == 0)
        return GetTables(restrictions);
      else if (NameComparer.Compare(collectionName, "Columns") == 0)
        return this.GetColumns(restrictions);
      else if (NameComparer.Compare(collectionName, "Views") == 0)
        return GetViews(restrictions);
      else if (NameComparer.Compare(collectionName, "ViewColumns") == 0)
        return this.GetViewColumns(restrictions);
      else if (NameComparer.Compare(collectionName, "Procedures") == 0)
        return GetProcedures(restrictions);
      else if (NameComparer.Compare(collectionName, "ProcedureParameters") == 0)
        return GetProcedureParameters(restrictions);
      else if (NameComparer.Compare(collectionName, "Index") == 0 || NameComparer.Compare(collectionName, "Indexes") == 0)
        return GetIndexes(restrictions);
      else if (NameComparer.Compare(collectionName, "IndexColumns") == 0)
        return GetIndexColumns(restrictions);
      else if (NameComparer.Compare(collectionName, "ForeignKeys") == 0)
        return this.GetForeignKeys(restrictions);
      else if (NameComparer.Compare(collectionName, "ConnectionProperties") == 0)
        return LoadConnectionProperties();
      // Unrecognised names yield a table with no columns and no rows rather than an error.
      DataTable dt = new DataTable();
      return dt;
    }

    /* Metadata collections listing all available metadata collections, with number of
     * restrictions and identifier counts.
     */
    private static DataTable GetMetaDataCollections()
    {
      // Columns are declared before ReadXml so the counts load as int rather than text.
      System.Data.DataTable metaCollections = new System.Data.DataTable("MetaDataCollections");
      metaCollections.Locale = System.Globalization.CultureInfo.InvariantCulture;
      metaCollections.Columns.Add("CollectionName", typeof(string));
      metaCollections.Columns.Add("NumberOfRestrictions", typeof(int));
      metaCollections.Columns.Add("NumberOfIdentifierParts", typeof(int));
      metaCollections.BeginLoadData();
      var reader = new System.IO.StringReader(MetaDataCollectionsXml);
      try
      {
        metaCollections.ReadXml(reader);
      }
      finally
      {
        reader.Close();
      }
      metaCollections.AcceptChanges();
      metaCollections.EndLoadData();
      // The sort applies only to DefaultView, so the returned table keeps the XML order;
      // LoadConnectionProperties instead copies its sorted view.
      metaCollections.DefaultView.Sort = "CollectionName ASC";
      return metaCollections;
    }

    /* This function handles "Connection Properties" collection of schema table
     * and loads all the properties available with types and descriptions.
     */
    internal static DataTable LoadConnectionProperties()
    {
      System.Data.DataTable connProps = new System.Data.DataTable("ConnectionProperties");
      connProps.Locale = System.Globalization.CultureInfo.InvariantCulture;
      connProps.Columns.Add("Name", typeof(string));
      connProps.Columns.Add("ShortDescription", typeof(string));
      connProps.Columns.Add("Type", typeof(string));
      connProps.Columns.Add("Values", typeof(string));
      connProps.Columns.Add("Default", typeof(string));
      connProps.Columns.Add("Category", typeof(string));

      connProps.BeginLoadData();
      // Reads the embedded resource sysprops.xml; if it is missing the stream is null and the
      // StreamReader constructor throws ArgumentNullException.
      using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("sysprops.xml"))
      {
        using (var reader = new StreamReader(stream))
        {
          var rdr = new System.IO.StringReader(reader.ReadToEnd());
          try
          {
            connProps.ReadXml(rdr);
          }
          finally
          {
            rdr.Close();
          }
        }
      }

      connProps.AcceptChanges();
      connProps.EndLoadData();
      connProps.DefaultView.Sort = "Category ASC, Name ASC";
      // ToTable copies the sorted view, so the returned rows themselves are ordered by Category
      // and then by Name.
      System.Data.DataTable connProps2 = connProps.DefaultView.ToTable();
      return connProps2;
    }

    /* Reserved words collection has no restrictions, lists all the reserved words */
    protected virtual DataTable GetReservedWords()
    {
      // This overridable default has the ReservedWord column and no rows.
      DataTable resWords = new DataTable();
      resWords.Columns.Add("ReservedWord", typeof(string));
      return resWords;
    }

    /* Basic data types with information. This data is constant for all providers. */
    protected virtual DataTable GetDataTypes()
    {

      DataTable types = CreateDataTypesTable();
      // One row per listed CLR type, sixteen in all, added in this order.
      Type[] Types = new Type[16] { typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal), typeof(DateTime), typeof(Guid), typeof(string), typeof(object), typeof(bool) };
      foreach (Type type in Types)
      {
        this.AddDataType(types, type);
      }
      return types;
    }

    /* helper function, builds the standard data types table */
    protected DataTable CreateDataTypesTable()
    {
      // Column names come from DbMetaDataColumnNames; any column AddDataType leaves unset stays
      // DBNull in its row.
      DataTable types = new DataTable();
      types.Columns.Add(DbMetaDataColumnNames.TypeName, typeof(string));
      types.Columns.Add(DbMetaDataColumnNames.ProviderDbType, typeof(int));
      types.Columns.Add(DbMetaDataColumnNames.ColumnSize, typeof(int));
      types.Columns.Add(DbMetaDataColumnNames.CreateFormat, typeof(string));
      types.Columns.Add(DbMetaDataColumnNames.CreateParameters, typeof(string));
      types.Columns.Add(DbMetaDataColumnNames.DataType, typeof(string));
      types.Columns.Add(DbMetaDataColumnNames.IsAutoIncrementable, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.IsBestMatch, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.IsCaseSensitive, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.IsConcurrencyType, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.IsFixedLength, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.IsFixedPrecisionScale, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.IsLiteralSupported, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.IsLong, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.IsNullable, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.IsSearchable, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.IsSearchableWithLike, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.IsUnsigned, typeof(bool));
      types.Columns.Add(DbMetaDataColumnNames.LiteralPrefix, typeof(string));
      types.Columns.Add(DbMetaDataColumnNames.LiteralSuffix, typeof(string));
      types.Columns.Add(DbMetaDataColumnNames.MaximumScale, typeof(int));
      types.Columns.Add(DbMetaDataColumnNames.MinimumScale, typeof(int));
      return types;
    }

    /* helper function, adds a DataRow to the standard data types table */
    protected void AddDataType(DataTable dataTypes, Type type)
    {
      DataRow row = dataTypes.NewRow();
      row[DbMetaDataColumnNames.TypeName] = type.Name;
      row[DbMetaDataColumnNames.ProviderDbType] = (int)DataHelper.ToDbType(type);
      row[DbMetaDataColumnNames.DataType] = type.ToString();
      row[DbMetaDataColumnNames.IsBestMatch] = true;
      // IsPrimitive is false for decimal, DateTime, Guid and object, so only primitives and string
      // are marked literal-capable. For string the row has TypeName "String" and DataType
      // "System.String", is not fixed length, is searchable and is quoted with ' on both sides.
      row[DbMetaDataColumnNames.IsLiteralSupported] = type.IsPrimitive || type == typeof(string);
      row[DbMetaDataColumnNames.IsNullable] = true;
      row[DbMetaDataColumnNames.IsFixedLength] = (type != typeof(string));
      row[DbMetaDataColumnNames.IsSearchable] = type != typeof(object);
      // Only the four unsigned integer types are marked; sbyte is not.
      row[DbMetaDataColumnNames.IsUnsigned] = (type == typeof(byte) || type == typeof(ushort) || type == typeof(uint) || type == typeof(ulong));
      if (type == typeof(string))
      {
        row[DbMetaDataColumnNames.LiteralPrefix] = "\'";
        row[DbMetaDataColumnNames.LiteralSuffix] = "\'";
      }
      dataTypes.Rows.Add(row);
    }

    /* Indexes collection - Restrictions: Catalog, Owner (Schema IN CS), Table, Index. */
    protected DataTable GetIndexes(string[] restrictions)
    {
      // Each row from GetTables becomes one index named "PrimaryKeys", marked unique and primary;
      // without a type restriction this includes views, because GetTables then merges both
      // sources.
      DataTable dt = GetTables(restrictions);
      DataTable fk = new DataTable("Index");
      fk.Columns.Add("TableName", typeof(string));
      fk.Columns.Add("IndexName", typeof(string));
      fk.Columns.Add("IsUnique", typeof(bool));
      fk.Columns.Add("IsPrimary", typeof(bool));
      fk.Columns.Add(ResultSchema.U, typeof(string));

      foreach (DataRow row in dt.Rows)
      {
        DataRow newRow = fk.NewRow();
        // The lookup "Table_Name" finds the TABLE_NAME alias because DataColumnCollection falls
        // back to a case-insensitive match when no exact one exists.
        newRow[0] = row["Table_Name"];
        newRow[1] = "PrimaryKeys";
        newRow[2] = true;
        newRow[3] = true;
        // The column named by ResultSchema.U repeats the table name.
        newRow[4] = newRow[0];
        fk.Rows.Add(newRow);
      }
      return fk;
    }

    /* Indexes columns collection - Restrictions: Catalog, Owner (Schema in CS), Table,
     * Index, Column.
     */
    protected DataTable GetIndexColumns(string[] restrictions)
    {
      // The restriction array goes unchanged to GetColumns, which picks its table filter by array
      // length; only rows whose IsKey converts to true are kept.
      DataTable dt = this.GetColumns(restrictions);
      DataTable fk = new DataTable("IndexColumns");
      fk.Columns.Add("TableName", typeof(string));
      fk.Columns.Add("IndexName", typeof(string));
      fk.Columns.Add("ColumnName", typeof(string));
      fk.Columns.Add("Ordinal", typeof(int));
      fk.Columns.Add(ResultSchema.U, typeof(string));
      fk.Columns.Add(ResultSchema.I, typeof(string));

      foreach (DataRow row in dt.Rows)
      {
        if (System.Convert.ToBoolean(row["IsKey"]))
        {
          DataRow newRow = fk.NewRow();
          newRow[0] = row["TableName"];
          newRow[1] = "PrimaryKeys";
          newRow[2] = row["ColumnName"];
          // Ordinal comes from the ColumnOrdinal alias in GetColumns, and the last two columns
          // repeat the table and column names.
          newRow[3] = row["ColumnOrdinal"];
          newRow[4] = newRow[0];
          newRow[5] = newRow[2];
          fk.Rows.Add(newRow);
        }
      }
      return fk;
    }

    /* ForeignKeys collection */
    protected DataTable GetForeignKeys(string[] restrictions)
    {
      // Reads sys_keycolumns and keeps only rows whose IsForeignKey text StringUtil.kO accepts,
      // each tagged "FOREIGN KEY" and not deferrable. Any restriction count other than four takes
      // the table name from the first entry.
      string query = "SELECT TableName, ColumnName, IsForeignKey, ReferencedTableName, ReferencedColumnName FROM sys_keycolumns";
      string param = string.Empty;
      /* making this call for expanded restrictions, actual number is 4 */
      if (restrictions.Length == 4)
      {
        param = restrictions[2];
      }
      else
      {
        param = restrictions[0];
      }
      if (!string.IsNullOrEmpty(param))
      {
        query += " WHERE TableName=@p1";
      }
      DataTable dt = ExecuteMetaQuery(query, "@p1", param, new DataTable());
      DataTable fk = new DataTable("ForeignKeys");
      fk.Columns.Add("TABLE_NAME", typeof(string));
      fk.Columns.Add("COLUMN_NAME", typeof(string));
      fk.Columns.Add("FOREIGN_KEY_TABLE_NAME", typeof(string));
      fk.Columns.Add("FOREIGN_KEY_COLUMN_NAME", typeof(string));
      fk.Columns.Add("TYPE", typeof(string));
      fk.Columns.Add("IS_DEFERRABLE", typeof(string));
      fk.Columns.Add("INITIALLY_DEFERRED", typeof(string));

      foreach (DataRow row in dt.Rows)
      {
        /* adding up foreign key columns only */
        if (StringUtil.kO(row["IsForeignKey"].ToString(), false))
        {
          DataRow newRow = fk.NewRow();
          newRow[0] = row["TableName"];
          newRow[1] = row["ColumnName"];
          newRow[2] = row["ReferencedTableName"];
          newRow[3] = row["ReferencedColumnName"];
          newRow[4] = "FOREIGN KEY";
          newRow[5] = "NO";
          newRow[6] = "NO";
          fk.Rows.Add(newRow);
        }
      }
      return fk;
    }


    /* Tables collection - Restrictions: Catalog, Owner, Table, TableType */
    protected DataTable GetTables(string[] restrictions)
    {
      // {0} becomes the TABLE_TYPE literal and {1} the source table, so sys_tables yields "BASE
      // TABLE" rows and sys_views yields "VIEW" rows.
      string query = "SELECT CatalogName as TABLE_CATALOG, SchemaName as TABLE_SCHEMA, TableName as TABLE_NAME, '{0}' as TABLE_TYPE FROM {1}";
      string param = "";

      // The table-name filter is the third restriction; the fourth, when present, selects the type
      // and is compared ignoring case.
      if (restrictions.Length > 2)
      {
        param = restrictions[2];
      }

      int tableType = 0;
      if (restrictions.Length > 3)
      {
        if (restrictions[3] == null)
        {
          tableType = 0;
        }
        else if (String.Compare("TABLE", restrictions[3], true) == 0 || String.Compare("BASE TABLE", restrictions[3], true) == 0)
        {
          tableType = 1;
        }
        else if (String.Compare("VIEW", restrictions[3], true) == 0)
        {
          tableType = 2;
        }
        else
        {
          /* code for unknown type, returning with 0 records */
          string str = String.Format(query, "BASE TABLE", "sys_tables") + " WHERE 0=1 ";
          // An unknown type runs the table query with WHERE 0=1, which returns the usual columns
          // and no rows. The TableName filter is appended only after this branch, so this query
          // carries a single WHERE.
          DataTable dt = ExecuteMetaQuery(str, "@p1", param, new DataTable());
          return dt;
        }
      }

      if (!string.IsNullOrEmpty(param))
      {
        query += " WHERE TableName=@p1";
      }

      // Format runs after the WHERE clause is appended, so both queries carry the filter. Example:
      // { null, null, "Orders", "VIEW" } runs the sys_views query with TableName=@p1 and @p1 set
      // to "Orders".
      string tableQuery = String.Format(query, "BASE TABLE", "sys_tables");
      string viewQuery = String.Format(query, "VIEW", "sys_views");
      switch (tableType)
      {
        case 1:
          {
            return ExecuteMetaQuery(tableQuery, "@p1", param, new DataTable());
          }
        case 2:
          {
            return ExecuteMetaQuery(viewQuery, "@p1", param, new DataTable());
          }
        default:
          {
            // With no type or a null type both queries run, and the view rows are merged into the
            // table result.
            DataTable dt = ExecuteMetaQuery(tableQuery, "@p1", param, new DataTable());
            DataTable dt2 = ExecuteMetaQuery(viewQuery, "@p1", param, new DataTable());
            dt.Merge(dt2);
            return dt;
          }
      }
    }

    /* Columns collection - Restrictions: Catalog, Owner (Schema in CS), Table, Column
     * the method enumerates both Tables and Views columns
     */
    protected DataTable GetColumns(string[] restrictions)
    {/* aliasing column names */
      // Aliases map the catalog columns to schema-table names; IsKey is read twice, as IsUnique
      // and IsKey, and SystemDataType three times, into a ResultSchema blank table.
      string query = @"SELECT 
                       ColumnName, Ordinal as ColumnOrdinal, TableName, ColumnSize,
                       IsDBGenerated as IsAutoIncrement,
                       IsKey as IsUnique, IsKey, SystemDataType as DataType,
                       SystemDataType as NonVersionedProviderType,
                       IsNullable as AllowDBNull, SystemDataType as ProviderType,
                       ProviderType as CompactDataType,
                       IsExpression, IsReadOnly,
                       Description, NumericScale, 
					   NumericPrecision,
                       ORDINAL_POSITION,
                       TableName as TABLE_NAME,
                       ColumnName as COLUMN_NAME
                     FROM sys_tablecolumns";
      string param = string.Empty; /* string, tablename */
      /* making this call for expanded restrictions, actual number is 4 */
      if (restrictions.Length == 4)
      {
        param = restrictions[2];
      }
      else
      {
        param = restrictions[0];
      }
      /* preparing parameterized clauses */
      if (!string.IsNullOrEmpty(param))
      {
        query += " WHERE TableName=@p1";
      }
      DataTable dt = ExecuteMetaQuery(query, "@p1", param, new ResultSchema());
      return dt;
    }

    /* Views collection - Restrictions: Catalog, Owner (Schema in CS), Table */
    protected DataTable GetViews(string[] restrictions)
    {
      string query = "SELECT CatalogName as TABLE_CATALOG, SchemaName as TABLE_SCHEMA, TableName as TABLE_NAME, 'NONE' as CHECK_OPTION, 'NO' as IS_UPDATEABLE FROM sys_views";
      // Exactly three restrictions use the third entry as the view name; any other length uses the
      // first.
      string param = restrictions.Length == 3 ? restrictions[2] : restrictions[0]; /* string, tablename */
      if (!string.IsNullOrEmpty(param))
      {
        query += " WHERE TableName=@p1";
      }
      DataTable dt = ExecuteMetaQuery(query, "@p1", param, new DataTable());
      return dt;
    }

    /* ViewColumns collection - Restrictions: Catalog, Owner (Schema in CS), Table, Column */
    protected DataTable GetViewColumns(string[] restrictions)
    {/* aliasing column names */

      // Same column mapping as GetColumns but over sys_viewcolumns, with TableName also returned
      // as VIEW_NAME and no ORDINAL_POSITION.
      string query = @"SELECT 
                       ColumnName, Ordinal as ColumnOrdinal, TableName, ColumnSize,
                       IsDBGenerated as IsAutoIncrement,
                       IsKey as IsUnique, IsKey, SystemDataType as DataType,
                       SystemDataType as NonVersionedProviderType,
                       IsNullable as AllowDBNull, SystemDataType as ProviderType,
                       ProviderType as CompactDataType,
                       IsExpression, IsReadOnly,
                       Description,NumericScale, 
                       NumericPrecision,
                       TableName as TABLE_NAME,
                       TableName as VIEW_NAME,
                       ColumnName as COLUMN_NAME
                     FROM sys_viewcolumns";
      // Exactly four restrictions use the third entry; other lengths use the first.
      string param = restrictions.Length == 4 ? restrictions[2] : restrictions[0]; /* string, tablename */
      if (!string.IsNullOrEmpty(param))
      {
        query += " WHERE TableName=@p1";
      }
      DataTable dt = ExecuteMetaQuery(query, "@p1", param, new ViewColumnMetaTable());
      return dt;
    }

    /* Procedures collection - Restrictions: Catalog, Owner (Schema in CS), Name */
    protected DataTable GetProcedures(string[] restrictions)
    {
      // Filters by ProcedureName, taken from the third of exactly three restrictions or else from
      // the first.
      string query = "SELECT CatalogName as PROCEDURE_CATALOG, SchemaName as PROCEDURE_SCHEMA, ProcedureName as PROCEDURE_NAME FROM sys_procedures";
      string param = restrictions.Length == 3 ? restrictions[2] : restrictions[0]; /* string, procedure name */
      if (!string.IsNullOrEmpty(param))
      {
        query += " WHERE ProcedureName=@p1";
      }
      DataTable dt = ExecuteMetaQuery(query, "@p1", param, new DataTable());
      return dt;
    }

    /* ProcedureParameters collection - Restrictions: Catalog, Owner (Schema in CS), Name, Parameter  */
    protected DataTable GetProcedureParameters(string[] restrictions)
    {
      string query = @"SELECT
                       ProcedureName, ParameterName, Ordinal,
                       Direction as Mode, SystemDataType as DataType,
                       SystemDataType as ProviderType, Description
                     FROM sys_procedureparameters";
      // Filters by ProcedureName, taken from the third of exactly four restrictions or else from
      // the first; Direction is returned as Mode.
      string param = restrictions.Length == 4 ? restrictions[2] : restrictions[0]; /* string, procedure name */
      if (!string.IsNullOrEmpty(param))
      {
        query += " WHERE ProcedureName=@p1";
      }
      DataTable dt = ExecuteMetaQuery(query, "@p1", param, new ProcedureParameterTable());

      return dt;
    }

    /// <summary>
    /// With disposing true the connection is closed before base disposal; with false, Close is
    /// skipped.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        Close();
      }
      base.Dispose(disposing);
    }

    void IDiagnosticsSink.Log(String str, int status)
    {
      // Messages are dropped when no handler is assigned to infoMessage.
      if (infoMessage != null)
      {
        infoMessage(this, new InfoMessageEventArgs(status, str));
      }
    }   


  }

  /// <summary>
  /// Carries the status and text passed to IDiagnosticsSink.Log.
  /// </summary>
  public class InfoMessageEventArgs : EventArgs
  {
    public InfoMessageEventArgs(int status, string str)
    {
      this.status = status;
      this.message = str;
    }
    private int status;
    private string message;
  }

  /// <summary>
  /// A reader with no rows: MoveNext and HasRows return false, GetValue returns null and the field
  /// count is 0, whatever list it was given.
  /// </summary>
  internal sealed class EmptyDataReader : DataReaderBase
  {
    internal EmptyDataReader() : this(-1) { }

    internal EmptyDataReader(int recordsAffected) : this(recordsAffected, new List<IPropertyMap>())
    {
    }

    internal EmptyDataReader(int recordsAffected, List<IPropertyMap> resultSet)
    {
      this.rows = resultSet;
      this.recordsAffected = recordsAffected;
    }

    /// <summary>
    /// Returns the records-affected value, which is -1 after the parameterless constructor.
    /// </summary>
    public override int GetDepth()
    {
      return this.recordsAffected;
    }

    public override List<IPropertyMap> GetRows()
    {
      return this.rows;
    }

    public override object GetValue(int i)
    {
      return null;
    }

    public override bool MoveNext()
    {
      return false;
    }

    public override bool HasRows()
    {
      return false;
    }

    public override void Reset()
    {
      
    }

    public override bool IsDbNull()
    {
      return false;
    }

    public override DataTable GetTable()
    {
      // Each call returns a new, separate ResultSchema.
      return new ResultSchema();
    }

    public override int GetFieldCount()
    {
      return 0;
    }

    private List<IPropertyMap> rows;
    private int recordsAffected;
  }

  /// <summary>
  /// Derived readers supply row access; GetDepth defaults to -1 and GetTable throws
  /// NotSupportedException unless overridden.
  /// </summary>
  internal abstract class DataReaderBase : IResultSet2 
  {
    internal SourceMapping readerContext;
    public abstract List<IPropertyMap> GetRows();
    public abstract Object GetValue(int i);
    public abstract bool MoveNext();
    public abstract bool HasRows();
    public abstract void Reset();
    public abstract bool IsDbNull();
    public virtual int GetDepth(){
      int toReturn = -1;
      return toReturn;
    }
    public virtual DataTable GetTable()
    {
      throw new NotSupportedException();
    }      

    public abstract int GetFieldCount();
  }

}
