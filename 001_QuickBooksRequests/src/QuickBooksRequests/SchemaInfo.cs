/*
 * Builds and reads the property-map rows that describe tables, procedures and columns, and decides
 * where table metadata comes from. The column row helpers all delegate to BuildColumnRow, and the
 * internal getters read the same keys back. Pseudo column settings flow from ParsePseudoColumns
 * into GetPseudoColumnsFor, and HasMatchingPseudoColumn then tests that list against a row.
 * ReadRows and ConvertTableToRows turn a data reader or DataTable into case-ignoring rows of text
 * values. The static constructor fills the parallel name and type arrays once, and several methods
 * read live options from OperationRegistry.ConnectionSettings.
 */
namespace QuickBooksRequests
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    internal class SchemaInfo
    {
        /// <summary>
        /// Column names of the schema table layout; the entry at each index pairs with the type at
        /// the same index in SchemaColumnTypes, e.g. ColumnSize with Int32.
        /// </summary>
        public static string[] SchemaColumnNames = null;
        public static Type[] SchemaColumnTypes = null;
        /// <summary>
        /// Split character for the pseudo column option, which separates 'table=columns' entries
        /// with ';'.
        /// </summary>
        public static char[] Separators = new char[]{';'};
        /// <summary>
        /// Runs once before the class is first used, so both arrays are set before anything reads
        /// them; the two lists hold 31 entries each and must stay in the same order.
        /// </summary>
        static SchemaInfo()
        {
            string[] texts = new string[]{
"Id",
"ColumnName",
"ColumnOrdinal",
"Ordinal",
"TableName",
"BaseServerName",
"BaseSchemaName",
"BaseCatalogName",
"BaseTableName",
"BaseColumnName",
"IsDBGenerated",
"ColumnSize",
"IsLong",
"IsKey",
"IsRowVersion",
"SystemDataType",
"DataType",
"IsNullable",
"IsExpression",
"IsHidden",
"IsReadOnly",
"Description",
"IsAutoIncrement",
"IsUnique",
"NonVersionedProviderType",
"AllowDBNull",
"ProviderType",
"NumericScale",
"NumericPrecision",
"ORDINAL_POSITION",
"OriginalDataType"};
            SchemaColumnNames = texts;
            Type[] types = new Type[]{
typeof(string),
typeof(string),
typeof(Int32),
typeof(Int32),
typeof(string),
typeof(string),
typeof(string),
typeof(string),
typeof(string),
typeof(string),
typeof(bool),
typeof(Int32),
typeof(bool),
typeof(bool),
typeof(bool),
typeof(Type),
typeof(Type),
typeof(bool),
typeof(bool),
typeof(bool),
typeof(bool),
typeof(string),
typeof(bool),
typeof(bool),
typeof(Int32),
typeof(bool),
typeof(Int32),
typeof(Int32),
typeof(Int32),
typeof(Int32),
typeof(string)};
            SchemaColumnTypes = types;
        }
        /// <summary>
        /// Builds a catalog row for a table, view or procedure; the table name doubles as the row
        /// Id, and properties is stored unchanged.
        /// </summary>
        public static IPropertyMap CreateTableRow(string catalog, string schema, string tableName, LookupKind kind, string properties)
        {
            IPropertyMap row = RowFactory.CreateRow();
            row.SetValue("Id", tableName);
            row.SetValue("TableName", tableName);
            row.SetValue("CatalogName", catalog);
            row.SetValue("SchemaName", schema);
            // Only Table and View get their own type text; any other LookupKind value is recorded
            // as STORED_PROCEDURE.
            if (kind == LookupKind.Table)
            {
                row.SetValue("Type", "TABLE");
            }
            else if (kind == LookupKind.View)
            {
                row.SetValue("Type", "VIEW");
            }
            else
            {
                row.SetValue("Type", "STORED_PROCEDURE");
            }

            row.SetValue("Properties", properties);
            return row;
        }
        /// <summary>
        /// Procedure rows carry only identity fields, with the procedure name used as the Id.
        /// </summary>
        public static IPropertyMap CreateProcedureRow(string catalog, string schema, string procedureName)
        {
            IPropertyMap row = RowFactory.CreateRow();
            row.SetValue("Id", procedureName);
            row.SetValue("ProcedureName", procedureName);
            row.SetValue("CatalogName", catalog);
            row.SetValue("SchemaName", schema);
            return row;
        }
        /// <summary>
        /// Passes size text "2000", no nullability hint and empty description, properties and
        /// scale, so BuildColumnRow derives nullability from isKey and isReadOnly and uses its
        /// default scale of 6.
        /// </summary>
        public static IPropertyMap CreateColumnRow(string catalog, string schema, string tableName, string columnName, int ordinal, string dataType, bool isKey, bool isReadOnly)
        {
            return SchemaInfo.BuildColumnRow(catalog, schema, tableName, columnName, "2000", ordinal, dataType, isKey, isReadOnly, null, "", "", "", false, null, false);
        }
        /// <summary>
        /// Same defaults as CreateColumnRow, but keeps the given description.
        /// </summary>
        public static IPropertyMap CreateDescribedColumnRow(string catalog, string schema, string tableName, string columnName, int ordinal, string dataType, bool isKey, bool isReadOnly, string description)
        {
            return SchemaInfo.BuildColumnRow(catalog, schema, tableName, columnName, "2000", ordinal, dataType, isKey, isReadOnly, null, description, "", "", false, null, false);
        }
        /// <summary>
        /// Passes the caller's precision, nullability, properties and scale through; isGenerated
        /// stays false, IsOwnedByDB is left unset and the column is not hidden.
        /// </summary>
        public static IPropertyMap CreateSizedColumnRow(string catalog, string schema, string tableName, string columnName, string precision, int ordinal, string dataType, bool isKey, bool isReadOnly, string nullable, string description, string properties, string scale)
        {
            return SchemaInfo.BuildColumnRow(catalog, schema, tableName, columnName, precision, ordinal, dataType, isKey, isReadOnly, nullable, description, properties, scale, false, null, false);
        }
        /// <summary>
        /// Fills one column schema row with string values, deriving size, precision, scale and
        /// nullability from the inputs. Numeric DbTypes get fixed byte sizes plus the clamped
        /// precision and scale; every other type keeps columnSize and reports 255 for both
        /// precision and scale. The row wraps a new DataRow2 and ignores key case, so the getters
        /// below can read it back by name.
        /// </summary>
        public static IPropertyMap BuildColumnRow(string cat, string sch, string tableName, string colName, string precision, int ordinal, string sysDataType, bool isKey, bool isReadOnly, string nullable, string description, string properties, string scale, bool isGenerated, string isOwnedByDB, bool ishidden)
        {
            DataRow2 document = new DataRow2();
            DataServiceAdapter adapter = new DataServiceAdapter(document);
            adapter.SetIgnoreCase(true);
            IPropertyMap cacheToDotNet = adapter;
            // Null or empty precision means the default size 2000.
            if((precision == null) || (precision.Length == 0))
            {
                precision = "2000";
            }
            int columnSize;
            int numericPrecision;
            // Text that fails to parse also falls back to 2000, so one bad size does not stop the
            // whole row from being built.
            try
            {
                columnSize = DataHelper.ParseInt(precision);
            }
            catch(Exception)
            {
                columnSize = DataHelper.ParseInt("2000");
            }
            // Precision is kept within 1..38: size 2000 gives 38, size 10 gives 10, and size 0
            // gives 1.
            numericPrecision = Math.Max(1, Math.Min(columnSize, 38));
            // Scale defaults to 6, and any non-empty scale text replaces that default.
            int ccNumScaleAdjust = 6;
            if((scale != null) && (scale.Length > 0))
            {
                ccNumScaleAdjust = DataHelper.ParseInt(scale);
            }
            // Scale never exceeds precision: precision 3 with the default scale 6 yields scale 3.
            ccNumScaleAdjust = Math.Min(numericPrecision, ccNumScaleAdjust);
            // String key columns are capped: a positive MaxPrimaryKeyColumnSize setting sets the
            // cap, otherwise the cap is 0xff, so the default size 2000 becomes 255.
            if(isKey && StringUtil.EqualsIgnoreCase("string", sysDataType))
            {
                int maxKeySize = OperationRegistry.ConnectionSettings.GetInt("MaxPrimaryKeyColumnSize");
                if(maxKeySize > 0)
                {
                    columnSize = Math.Min(maxKeySize, columnSize);
                }
                else
                {
                    columnSize = Math.Min(0xff, columnSize);
                }
            }
            // An explicit nullable text is parsed; without it, a column is nullable only when it
            // is neither a key nor read-only.
            bool isNullable = (nullable != null) ? BoolParser.Parse(nullable) : (!isKey && !isReadOnly);
            cacheToDotNet.SetValue("IsKey", StringUtil.FromBool(isKey));
            cacheToDotNet.SetValue("IsReadOnly", StringUtil.FromBool(isReadOnly));
            cacheToDotNet.SetValue("IsHidden", StringUtil.FromBool(ishidden));
            if(isOwnedByDB != null)
            {
                cacheToDotNet.SetValue("IsOwnedByDB", isOwnedByDB);
            }
            // Resolved here to choose the size branch below; the provider type values further down
            // resolve the same name again.
            DbType dataType = DataHelper.ToDbType(DataHelper.GetTypeByName(sysDataType));
            string sNullable = isNullable ? "true" : "false";
            // The Id combines table and column: table Invoice and column Memo give
            // "[Invoice][Memo]".
            cacheToDotNet.SetValue("Id", string.Format("[{0}][{1}]", tableName, colName));
            cacheToDotNet.SetValue("ColumnName", colName);
            // Ordinal and ColumnOrdinal are zero-based; ORDINAL_POSITION below adds one.
            cacheToDotNet.SetValue("ColumnOrdinal", ordinal + "");
            cacheToDotNet.SetValue("Ordinal", ordinal + "");
            cacheToDotNet.SetValue("TableName", tableName);
            cacheToDotNet.SetValue("BaseServerName", "");
            cacheToDotNet.SetValue("BaseSchemaName", sch);
            cacheToDotNet.SetValue("BaseCatalogName", cat);
            cacheToDotNet.SetValue("BaseTableName", tableName);
            cacheToDotNet.SetValue("BaseColumnName", colName);
            cacheToDotNet.SetValue("IsLong", "false");
            cacheToDotNet.SetValue("IsRowVersion", "false");
            cacheToDotNet.SetValue("SystemDataType", sysDataType);
            cacheToDotNet.SetValue("DataType", sysDataType);
            cacheToDotNet.SetValue("IsNullable", sNullable);
            // Concatenating a bool gives "True" or "False", unlike the lower-case "true"/"false"
            // text used for IsNullable.
            cacheToDotNet.SetValue("IsDBGenerated", "" + isGenerated);
            cacheToDotNet.SetValue("IsExpression", "false");
            cacheToDotNet.SetValue("Description", description);
            cacheToDotNet.SetValue("IsAutoIncrement", "false");
            // Key columns are always reported as unique.
            cacheToDotNet.SetValue("IsUnique", StringUtil.FromBool(isKey));
            cacheToDotNet.SetValue("NonVersionedProviderType", "" + ((int)DataHelper.ToDbType(DataHelper.GetTypeByName(sysDataType))));
            cacheToDotNet.SetValue("AllowDBNull", sNullable);
            cacheToDotNet.SetValue("ProviderType", "" + ((int)DataHelper.ToDbType(DataHelper.GetTypeByName(sysDataType))));
            cacheToDotNet.SetValue("Properties", properties);
            // One-based position: ordinal 0 is stored as "1".
            cacheToDotNet.SetValue("ORDINAL_POSITION", "" + (ordinal + 1));
            // Int32 reports 4 bytes, Int64 and Double 8, and Decimal 17; each of these returns
            // early with the clamped precision and scale.
            switch(dataType)
            {
                case DbType.Int32:
                    cacheToDotNet.SetValue("ColumnSize", "4");
                    cacheToDotNet.SetValue("NumericPrecision", "" + numericPrecision);
                    cacheToDotNet.SetValue("NumericScale", "" + ccNumScaleAdjust);
                    return cacheToDotNet;

                case DbType.Int64:
                case DbType.Double:
                    cacheToDotNet.SetValue("ColumnSize", "8");
                    cacheToDotNet.SetValue("NumericPrecision", "" + numericPrecision);
                    cacheToDotNet.SetValue("NumericScale", "" + ccNumScaleAdjust);
                    return cacheToDotNet;

                case DbType.Decimal:
                    cacheToDotNet.SetValue("ColumnSize", "17");
                    cacheToDotNet.SetValue("NumericPrecision", "" + numericPrecision);
                    cacheToDotNet.SetValue("NumericScale", "" + ccNumScaleAdjust);
                    return cacheToDotNet;
            }
            // Non-numeric types keep the possibly capped column size and mark both precision and
            // scale as 255.
            cacheToDotNet.SetValue("ColumnSize", "" + columnSize);
            cacheToDotNet.SetValue("NumericPrecision", "255");
            cacheToDotNet.SetValue("NumericScale", "255");
            return cacheToDotNet;
        }
        /// <summary>
        /// The suffix test ignores case, so "Invoice#CACHE" matches; tableName must not be null
        /// because ToLower is called on it.
        /// </summary>
        public static bool IsCacheTable(string tableName) 
        {
            bool ret = tableName.ToLower().EndsWith("#Cache".ToLower());
            return ret;
        }
        public static bool IsTempTable(string tableName) 
        {
            bool ret = tableName.ToLower().EndsWith("#Temp".ToLower());
            return ret;
        }
        public static bool IsDeletedTable(string tableName)
        {
            bool ret = tableName.ToLower().EndsWith("#Deleted".ToLower());
            return ret;
        }
        /// <summary>
        /// Removes one special suffix, so "Invoice#Cache" becomes "Invoice"; otherwise it cuts the
        /// name at the configured delimiter.
        /// </summary>
        public static string StripTableSuffix(string tableName)
        {
            string delimiter;
            string result;
            // Suffix tests run before the delimiter check, so a suffixed name is never cut at the
            // delimiter; cutting by the literal suffix length works because the match differs only
            // in case.
            if (IsCacheTable(tableName))
            {
                result = tableName.Substring(0, tableName.Length - "#Cache".Length);
            }
            else if (IsDeletedTable(tableName))
            {
                result = tableName.Substring(0, tableName.Length - "#Deleted".Length);
            }
            else if (IsTempTable(tableName))
            {
                result = tableName.Substring(0, tableName.Length - "#Temp".Length);
            }
            else
            {
                // With TableNameDelimiter "_", "Invoice_Line" yields "Invoice", the text before
                // the first delimiter; an empty setting or no match returns the name unchanged.
                delimiter = OperationRegistry.ConnectionSettings.GetString("TableNameDelimiter", "");
                if (!delimiter.Equals(""))
                {
                    int length = tableName.IndexOf(delimiter);
                    if (length > -1)
                    {
                        return tableName.Substring(0, length);
                    }
                }
                result = tableName;
            }
            return result;
        }

        /// <summary>
        /// Parses the option text and keeps the entries whose table name equals tableName ignoring
        /// case, or is the wildcard "*".
        /// </summary>
        public static ItemList<PseudoColumn> GetPseudoColumnsFor(string pseudoColumns, string tableName) {
            ItemList<PseudoColumn> colNameIncludeFilters = ParsePseudoColumns(pseudoColumns);
            ItemList<PseudoColumn> result = new ItemList<PseudoColumn>();
            ItemEnumerator<PseudoColumn> enumerator = colNameIncludeFilters.GetItemEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    PseudoColumn column = enumerator.Current;
                    if (StringUtil.EqualsIgnoreCase(tableName, column.TableName) || column.TableName.Equals("*")) {
                        result.Add(column);
                    }
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            return result;
        }
        public static ItemList<PseudoColumn> ParsePseudoColumns(string value) {
            // Null or empty option text gives an empty list, so no pseudo columns apply.
            if (StringUtil.IsNullOrEmpty(value))
            {
                return new ItemList<PseudoColumn>();
            }
            string[] filterValues = StringUtil.SplitString(value, true, new string(Separators));
            ItemList<PseudoColumn> result = new ItemList<PseudoColumn>();
            foreach (string entry in filterValues)
            {
                string[] pair = TextHelper.Split(entry, "=");
                // Each entry must split into exactly two parts around '='; otherwise the error
                // reports the whole option text.
                if (pair.Length != 2)
                {
                    object[] formatArgs = new object[] { value };
                    throw MessageFormatter.CreateException("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", formatArgs);
                }
                // A "*" table name ends parsing at once: entries parsed earlier stay, the single
                // all-tables wildcard is added, and later entries are not read.
                if (pair[0].Equals("*"))
                {
                    PseudoColumn item = new PseudoColumn();
                    item.Name = "*";
                    item.Kind = PseudoColumnKind.All;
                    item.TableName = "*";
                    result.Add(item);
                    return result;
                }
                // A comma-separated value yields one entry per column, all with the same table
                // name.
                string[] columnNames = StringUtil.SplitList(pair[1], ',');
                foreach (string columnName in columnNames)
                {
                    PseudoColumnKind kind;
                    // "*" means every column of the table; a '-' anywhere in the name marks an
                    // exclusion.
                    if (columnName.Equals("*"))
                    {
                        kind = PseudoColumnKind.All;
                    }
                    else if (columnName.Contains("-"))
                    {
                        kind = PseudoColumnKind.Exclude;
                    }
                    else
                    {
                        kind = PseudoColumnKind.Include;
                    }
                    PseudoColumn item2 = new PseudoColumn();
                    // All dashes are removed from the stored name, so "-Terms" is stored as
                    // "Terms".
                    item2.Name = (columnName.IndexOf('-') > -1) ? columnName.Replace("-", "") : columnName;
                    item2.Kind = kind;
                    item2.TableName = pair[0];
                    result.Add(item2);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns true when the table has no index; otherwise it puts the index column names into
        /// names and compares that size with the number of key columns.
        /// </summary>
        public static bool IsKeyIndexComplete(IDataTable table) {
            if (!table.HasIndex) {
                return true;
            }
            IKeyReference names = new IKeyReference();
            ItemEnumerator<ColumnDefinition> enumerator = table.IndexColumns.GetItemEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    ColumnDefinition column = enumerator.Current;
                    names.Put(column.GetName(), 0);
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            return (names.Size() == table.GetKeyColumns().Size());
        }
        /// <summary>
        /// Returns true when the selected columns are exactly "*", false when no "*" appears, and
        /// throws a 400 error when "*" is mixed with other columns.
        /// </summary>
        public static bool ValidateStarColumn(QueryDescriptor query) {
            ItemEnumerator<ColumnRef> enumerator = query.Columns.GetItemEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    ColumnRef column = enumerator.Current;
                    if (column.Name.Equals("*"))
                    {
                        if (query.Columns.Size() > 1) {
                            throw ErrorFactory2.CreateExceptionWithDetail(400, "'*' must be the only column in the query when used.");
                        }
                        return true;
                    }
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// Derives column rows from the names in the first row only, using query.Prefix as the
        /// table name; every column is typed string, non-key and read-only, with ordinals 0, 1, 2
        /// and so on. An empty row list yields no columns.
        /// </summary>
        public static ItemList<IPropertyMap> CreateColumnsFromFirstRow(string catalog, string schema, ItemList<IPropertyMap> rows, SelectQuery query) {
            ItemList<IPropertyMap> columns = new ItemList<IPropertyMap>();
            if (rows.Size() < 1) {
                return columns;
            }
            string[] names = rows.ItemAt(0).GetNames();
            int ordinal = 0;
            foreach (string name in names) {
                columns.Add(CreateColumnRow(catalog, schema, query.Prefix, name, ordinal++, "string", false, true));
            }
            return columns;
        }
        /// <summary>
        /// Chooses where table metadata comes from, checking in this order: a #Deleted table, a
        /// per-table .rsd file, the shared columns file, the system data file, and finally
        /// TableSchema as the fallback.
        /// </summary>
        public static SchemaAccess ResolveTableKind(string location, LookupIndex index, string tableName) {
            // Deleted-row tables always read from data, before any file is looked up.
            if ((tableName != null) && (tableName.Length > 0) && IsDeletedTable(tableName))
            {
                return SchemaAccess.Data;
            }
            string name = "sys_tablecolumns.rsd";
            string columnsFile = StringUtil.CombinePath(location, name);
            if ((tableName != null) && (tableName.Length > 0))
            {
                string tableFileName = tableName + ".rsd";
                string tableFile = "";
                try
                {
                    tableFile = StringUtil.CombinePath(location, tableFileName);
                }
                catch (Exception)
                {
                }
                // For table Invoice this looks for "Invoice.rsd" on disk under location or in the
                // index; if building the path throws, tableFile stays empty and only the index is
                // checked.
                if (((tableFile.Length > 0) && StringUtil.FileExists(tableFile)) || index.Contains(tableFileName))
                {
                    return SchemaAccess.TableSchema;
                }
            }
            // With a location, files on disk and the index both count; without one, only the index
            // is checked for the columns file.
            if (!StringUtil.IsNullOrEmpty(location))
            {
                if (StringUtil.FileExists(columnsFile) || index.Contains(name))
                {
                    return SchemaAccess.TableColumns;
                }
                if (HasSystemDataFile(location, index))
                {
                    return SchemaAccess.Data;
                }
                return SchemaAccess.TableSchema;
            }
            if (index.Contains(name))
            {
                return SchemaAccess.TableColumns;
            }
            if (HasSystemDataFile(location, index))
            {
                return SchemaAccess.Data;
            }
            return SchemaAccess.TableSchema;
        }
        /// <summary>
        /// Checks the disk only when location is non-empty; otherwise, or when the file is absent,
        /// the result comes from the index entry.
        /// </summary>
        public static bool HasSystemDataFile(string location, LookupIndex index) {
            string name = "sys_data.rsd";
            string filename = StringUtil.CombinePath(location, name);
            return (((location!=null) && !StringUtil.IsNullOrEmpty(location)) && StringUtil.FileExists(filename))?true:index.Contains(name);
        }

        /// <summary>
        /// Prefers SystemDataType over DataType; a value that is not a Type, a missing column or
        /// any exception all give string.
        /// </summary>
        public static Type GetColumnSystemType(DataRow row) {
            Type type=null;
            try
            {
                if (row.Table.Columns.Contains("SystemDataType"))
                {
                    // 'as' yields null for a value that is not a Type, such as a type name string,
                    // which then ends in the string default below.
                    type=row["SystemDataType"] as Type;
                }
                else if (row.Table.Columns.Contains("DataType"))
                {
                    type=row["DataType"] as Type;
                }
            }
            catch (Exception)
            {
                type=typeof(string);
            }
            if (type != null)
            {
                return type;
            }
            return typeof(string);
        }
        internal static string GetTableName(IPropertyMap row) 
        {
            return row.GetValue("TableName");
        }
        internal static string GetRowId(IPropertyMap row) 
        {
            return row.GetValue("Id");
        }
        /// <summary>
        /// Prefers COLUMN_NAME and falls back to ColumnName, so rows using either naming style
        /// work.
        /// </summary>
        internal static string GetColumnName(IPropertyMap row) {
            string name = row.GetValue("COLUMN_NAME");
            if (name == null)
            {
                name = row.GetValue("ColumnName");
            }
            return name;
        }
        /// <summary>
        /// Reads the zero-based ordinal that BuildColumnRow writes, not the one-based
        /// ORDINAL_POSITION.
        /// </summary>
        internal static int GetOrdinal(IPropertyMap row) 
        {
            return StringUtil.ToInt(row.GetValue("Ordinal"));
        }
        /// <summary>
        /// Converts the stored IsNullable value to bool and then to text before parsing it, with
        /// false as the fallback passed to ToBool.
        /// </summary>
        internal static bool GetIsNullable(IPropertyMap row) 
        {
            return StringUtil.ToBool(StringUtil.ToText(DataHelper.ConvertValueWithCulture(row.GetValue("IsNullable"), typeof(bool), "")), false);
        }
        internal static int GetColumnSize(IPropertyMap row) 
        {
            return StringUtil.ToInt(row.GetValue("ColumnSize"));
        }
        internal static string GetSystemDataTypeName(IPropertyMap row) 
        {
            return row.GetValue("SystemDataType");
        }
        internal static Type GetSystemType(IPropertyMap row) 
        {
            return (Type)DataHelper.ConvertValueWithCulture(row.GetValue("SystemDataType"), typeof(Type), "");
        }
        internal static bool IsGeneratedColumn(IPropertyMap row) 
        {
            return StringUtil.ToBool(StringUtil.ToText(DataHelper.ConvertValueWithCulture(row.GetValue("IS_GENERATEDCOLUMN"), typeof(bool), "")), false);
        }
        internal static bool IsKeyColumn(IPropertyMap row) 
        {
            return StringUtil.ToBool(row.GetValue("IsKey"), false);
        }
        /// <summary>
        /// Uses the explicit IsOwnedByDB value when present; a row without it counts as owned only
        /// when it is both a key and read-only.
        /// </summary>
        internal static bool IsOwnedByDb(IPropertyMap row) 
        {
            if (row.GetValue("IsOwnedByDB") == null)
            {
                return (IsKeyColumn(row) && IsReadOnlyColumn(row));
            }
            return StringUtil.ToBool(row.GetValue("IsOwnedByDB"), false);
        }
        internal static string GetBaseServerName(IPropertyMap row) 
        {
            return row.GetValue("BaseServerName");
        }
        internal static string GetBaseSchemaName(IPropertyMap row) 
        {
            return row.GetValue("BaseSchemaName");
        }
        internal static string GetBaseCatalogName(IPropertyMap row) 
        {
            return row.GetValue("BaseCatalogName");
        }
        internal static string GetBaseTableName(IPropertyMap row) 
        {
            return row.GetValue("BaseTableName");
        }
        internal static string GetBaseColumnName(IPropertyMap row) 
        {
            return row.GetValue("BaseColumnName");
        }
        internal static string GetDescription(IPropertyMap row) 
        {
            return row.GetValue("Description");
        }
        internal static bool IsExpressionColumn(IPropertyMap row) 
        {
            return StringUtil.ToBool(StringUtil.ToText(DataHelper.ConvertValueWithCulture(row.GetValue("IsExpression"), typeof(bool), "")), false);
        }
        internal static bool IsReadOnlyColumn(IPropertyMap row) 
        {
            return StringUtil.ToBool(StringUtil.ToText(DataHelper.ConvertValueWithCulture(row.GetValue("IsReadOnly"), typeof(bool), "")), false);
        }
        internal static bool IsUniqueColumn(IPropertyMap row) 
        {
            return StringUtil.ToBool(StringUtil.ToText(DataHelper.ConvertValueWithCulture(row.GetValue("IsUnique"), typeof(bool), "")), false);
        }
        /// <summary>
        /// Matches the row's info:name against the entries: an All entry matches every row, and an
        /// Include entry matches its own name ignoring case. Exclude entries never produce a match,
        /// but they also do not cancel a matching Include.
        /// </summary>
        public static bool HasMatchingPseudoColumn(ItemList<PseudoColumn> pseudoColumns, IPropertyMap row) 
        {
            string name = row.GetValue("info:name");
            ItemEnumerator<PseudoColumn> enumerator = pseudoColumns.GetItemEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    PseudoColumn column = enumerator.Current;
                    if (column.Kind == PseudoColumnKind.All || (StringUtil.EqualsIgnoreCase(column.Name, name) && column.Kind != PseudoColumnKind.Exclude)) {
                        return true;
                    }
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            return false;
        }
 
        /// <summary>
        /// Returns scale 6 for the exact, case-sensitive type names "decimal" and "double", and 0
        /// otherwise; SystemDataType must be set.
        /// </summary>
        internal static int GetDefaultScale(IPropertyMap row) 
        {
            if (GetSystemDataTypeName(row).Equals("decimal") || GetSystemDataTypeName(row).Equals("double"))
            {
                return 6;
            }
            return 0;
        }
 
        /// <summary>
        /// Copies each row into a new adapter over a copied document; every row must be a
        /// DataServiceAdapter or the cast throws.
        /// </summary>
        internal static ItemList<IPropertyMap> CloneRows(System.Collections.Generic.ICollection<IPropertyMap> rows) 
        {
            ItemList<IPropertyMap> ks = new ItemList<IPropertyMap>();
            using (System.Collections.Generic.IEnumerator<IPropertyMap> iter = rows.GetEnumerator())
            {
                while (iter.MoveNext())
                {
                    IPropertyMap p = iter.Current;
                    IPropertyMap copy = new DataServiceAdapter(DataRow2.Copy(((DataServiceAdapter)p).GetDocument(), false), true);
                    ks.Add(copy);
                }
            }
            return ks;
        }

        /// <summary>
        /// Reads every remaining record of reader into case-ignoring rows of text values and closes
        /// the reader even when reading fails. Column names come from the reader, may be replaced
        /// by internal names, and are normalized into keys.
        /// </summary>
        public static ItemList<IPropertyMap> ReadRows(IDataReader reader, MetadataCacheConnection connection) {
            ItemList<IPropertyMap> rows = new ItemList<IPropertyMap>();
            try {
                DataTable schemaTable = reader.GetSchemaTable();
                string[] names = new string[reader.FieldCount];
                for (int index = 0; index < names.Length; index++) {
                    names[index] = reader.GetName(index);
                }
                // With UseInternalName on, each column name is swapped for the InternalColumnName
                // of the matching column in its base table; this expects one schema table row per
                // reader field.
                if (OperationRegistry.ConnectionSettings.IsEnabled("UseInternalName")) {
                    KeyedCollection<string, KeyedCollection<string, string>> internalNames=new KeyedCollection<string, KeyedCollection<string, string>>();
                    for (int index = 0; index < names.Length; index++) {
                        string baseTable = schemaTable.Rows[index]["BaseTableName"] as string;
                        if (!StringUtil.IsNullOrEmpty(baseTable) && !StringUtil.IsNullOrEmpty(names[index])) {
                            baseTable = baseTable.ToLower();
                            // Base table names are lower-cased, and each table's column schema is
                            // fetched only once per call and kept in internalNames for later
                            // fields.
                            if(!internalNames.ContainsKey(baseTable))
                            {
                                ItemList<IPropertyMap> columns = connection.GetColumnSchema(baseTable, MetadataSchemaProvider.SearchMode.Exact);
                                KeyedCollection<string, string> map = new KeyedCollection<string, string>();
                                ItemEnumerator<IPropertyMap> enumerator = columns.GetItemEnumerator();
                                try {
                                    while (enumerator.MoveNext()) {
                                        IPropertyMap column = enumerator.Current;
                                        string columnName = GetColumnName(column);
                                        string internalName = column.GetValue("InternalColumnName");
                                        if (!StringUtil.IsNullOrEmpty(columnName) && !StringUtil.IsNullOrEmpty(internalName)) {
                                            map.Put(columnName, internalName);
                                        }
                                    }
                                } finally {
                                    if (enumerator != null) {
                                        enumerator.Dispose();
                                    }
                                }
                                internalNames.Put(baseTable, map);
                            }
                            // Names with no internal mapping keep the reader's name.
                            if(internalNames.ContainsKey(baseTable) && internalNames.Get(baseTable).ContainsKey(names[index]))
                            {
                                names[index]=internalNames.Get(baseTable).Get(names[index]);
                            }
                        }
                    }
                }
                while (reader.Read()) {
                    DataRow2 document = new DataRow2();
                    DataServiceAdapter row = new DataServiceAdapter(document);
                    row.SetIgnoreCase(true);
                    for (int index = 0; index < names.Length; index++) {
                        string name = names[index];
                        object value = reader.GetValue(index);
                        // Null and DBNull values are stored as empty text.
                        if ((value == null) || value == DBNull.Value) {
                            value = "";
                        }
                        string key = StringUtil.NormalizeKey(name);
                        string text = StringUtil.ToText(value);
                        // With ReportsGMTTime on, DateTime values are reformatted as "yyyy-MM-dd
                        // HH:mm:ss"; otherwise the default text conversion is kept.
                        if (value is DateTime) {
                            DateTime time = (DateTime)value;
                            if (OperationRegistry.ConnectionSettings.GetBool("ReportsGMTTime", false)) {
                                text = new DateFormatHelper(time).Format("yyyy-MM-dd HH:mm:ss", true);
                            }
                        }
                        row.SetValue(key, text);
                    }
                    rows.Add(row);
                }
                return rows;
            } finally {
                // Close failures are swallowed so they do not replace the returned rows or an
                // exception already thrown.
                try {
                    reader.Close();
                } catch (Exception) {
                }
            }
        }
        /// <summary>
        /// Applies the same conversion as the record loop in ReadRows, but without internal names
        /// or date formatting: one case-ignoring row per DataRow, with null and DBNull stored as
        /// empty text.
        /// </summary>
        public static ItemList<IPropertyMap> ConvertTableToRows(DataTable table) {
            ItemList<IPropertyMap> p = new ItemList<IPropertyMap>();
            foreach (DataRow row in table.Rows) {
                DataRow2 document=new DataRow2();
                DataServiceAdapter cacheToDotNet = new DataServiceAdapter(document);
                cacheToDotNet.SetIgnoreCase(true);
                for (int j = 0; j < table.Columns.Count; j++) {
                    string name = table.Columns[j].ColumnName;
                    object value = row[j];
                    if ((value == null) || value == DBNull.Value) {
                        value = "";
                    }
                    string key = StringUtil.NormalizeKey(name);
                    string text = StringUtil.ToText(value);
                    cacheToDotNet.SetValue(key, text);
                }
                p.Add(cacheToDotNet);
            }
            return p;
        }

        /// <summary>
        /// Accepts an empty column, a known column name, or a name matched by allowedColumns;
        /// otherwise it throws QueryException naming the column and the table.
        /// </summary>
        public static void ValidateQueryColumns(string column, ItemList<IPropertyMap> columns, ItemList<IPropertyMap> allowedColumns, string tableName) 
        {
            if ((column == null) || (column.Length <= 0))
            {
                return;
            }
            // Qualifiers are stripped before matching, so "Invoice.Memo" is compared as "Memo".
            column = StripColumnQualifier(column);
            ItemEnumerator<IPropertyMap> enumerator = columns.GetItemEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    IPropertyMap row = enumerator.Current;
                    if (StringUtil.EqualsIgnoreCase(column, GetColumnName(row))) {
                        return;
                    }
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            // Allowed entries accept a column through the wildcard "*", a trailing-star prefix or
            // an exact name, all ignoring case.
            enumerator = allowedColumns.GetItemEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    IPropertyMap row = enumerator.Current;
                    string name = GetColumnName(row);
                    if (name != null) {
                        if ("*".Equals(name)) {
                            return;
                        }
                        // "Custom*" accepts "CustomField1" because the prefix "custom" is compared
                        // in lower case.
                        if (name.EndsWith("*")) {
                            string s = name.ToLower().Substring(0, name.Length - 1);
                            if(column.ToLower().StartsWith(s)) {
                                return;
                            }
                        }
                        if (StringUtil.EqualsIgnoreCase(column, name)) {
                            return;
                        }
                    }
                }
            } finally {
                if (enumerator != null) {
                    enumerator.Dispose();
                }
            }
            throw MessageFormatter.CreateException("QueryException", "Unrecognized column [{0}] in query for table [{1}].", new object[] { column, tableName });
        }
        /// <summary>
        /// A '#' takes precedence over '.': "Memo#Display" gives "Memo", the text before the last
        /// '#', while "Invoice.Memo" gives "Memo", the text after the last '.'.
        /// </summary>
        private static string StripColumnQualifier(string name) {
            int index = name.LastIndexOf('#');
            string result;
            if (index > -1) {
                result = name.Substring(0, index);
            } else {
                index = name.LastIndexOf('.');
                if (index > -1) {
                    result = name.Substring(index + 1);
                } else {
                    result = name;
                }
            }
            return result;
        }
    }
}
