/*
 * Answers SELECT statements over a fixed set of virtual metadata tables (sys_tables, sys_views,
 * sys_tablecolumns, sys_viewcolumns, sys_keycolumns, sys_procedures, sys_procedureparameters,
 * sys_connection_props, sys_sqlinfo and DUAL) by building a column schema and a row list and
 * handing both to a TableDataReader. ExecuteMetadataQuery picks the column layout from the query's
 * table prefix, while QueryMetadataRows picks the row source from the same prefix. That row lookup
 * is narrowed by a TableName, TABLE_NAME or ProcedureName value taken from the WHERE clause or
 * from a bound parameter. Row lookups go through the stored MetadataCacheConnection, except the
 * sys_sqlinfo rows, which come from a capability list built once and cached in a static field
 * shared by every instance. FillTable and CreateTable turn a list of column descriptors into a
 * ResultSchema with one DataRow per column.
 */
namespace QuickBooksRequests
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    internal partial class MetadataSchemaProvider
    {
        /// <summary>
        /// Capability rows for sys_sqlinfo, built lazily by BuildCapabilities on first use and then
        /// reused by every instance in the process. Feature checks and configured function lists
        /// are read only during that first build, so later changes to those settings do not show up
        /// in the cached rows.
        /// </summary>
        private static ItemList<IPropertyMap> sqlInfoRows;

        /// <summary>
        /// Source of the catalog and schema names, of the function registry used to evaluate WHERE
        /// clauses, and of every table, view, column, key and procedure lookup made here.
        /// </summary>
        private MetadataCacheConnection connection;

        /// <summary>
        /// Stores the connection as given; nothing is fetched until a query runs.
        /// </summary>
        public MetadataSchemaProvider(MetadataCacheConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Appends one DataRow to table for each descriptor in columns, in list order, copying the
        /// values SchemaInfo derives from the descriptor. The system type is computed once and
        /// written to DataTypeColumn, ProviderTypeColumn and NonVersionedProviderTypeColumn alike,
        /// so the three always agree. Existing rows in table are kept, so filling the same table
        /// twice duplicates every column. An empty list leaves the table unchanged.
        /// </summary>
        internal static void FillTable(ResultSchema table, List<IPropertyMap> columns)
        {
            for (int index = 0; index < columns.Count; index++)
            {
                IPropertyMap column = columns[index];
                DataRow row = table.NewRow();
                Type systemType = SchemaInfo.GetSystemType(column);
                row[ResultSchema.ColumnNameColumn] = SchemaInfo.GetColumnName(column);
                row[ResultSchema.IsKeyColumn] = SchemaInfo.IsKeyColumn(column);
                row[ResultSchema.IsUniqueColumn] = SchemaInfo.IsUniqueColumn(column);
                row[ResultSchema.ColumnOrdinalColumn] = SchemaInfo.GetOrdinal(column);
                row[ResultSchema.DataTypeColumn] = systemType;
                row[ResultSchema.TableNameColumn] = SchemaInfo.GetTableName(column);
                row[ResultSchema.BaseServerNameColumn] = SchemaInfo.GetBaseServerName(column);
                row[ResultSchema.BaseSchemaNameColumn] = SchemaInfo.GetBaseSchemaName(column);
                row[ResultSchema.BaseCatalogNameColumn] = SchemaInfo.GetBaseCatalogName(column);
                row[ResultSchema.BaseTableNameColumn] = SchemaInfo.GetBaseTableName(column);
                row[ResultSchema.BaseColumnNameColumn] = SchemaInfo.GetBaseColumnName(column);
                row[ResultSchema.DescriptionColumn] = SchemaInfo.GetDescription(column);
                row[ResultSchema.ProviderTypeColumn] = systemType;
                row[ResultSchema.NonVersionedProviderTypeColumn] = systemType;
                row[ResultSchema.IsReadOnlyColumn] = SchemaInfo.IsReadOnlyColumn(column);
                row[ResultSchema.IsGeneratedColumn] = SchemaInfo.IsGeneratedColumn(column);
                row[ResultSchema.IsExpressionColumn] = SchemaInfo.IsExpressionColumn(column);
                row[ResultSchema.AllowDBNullColumn] = SchemaInfo.GetIsNullable(column);
                row[ResultSchema.ColumnSizeColumn] = SchemaInfo.GetColumnSize(column);
                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Builds a fresh ResultSchema and fills it, so the result holds exactly one row per entry
        /// of columns.
        /// </summary>
        internal static ResultSchema CreateTable(List<IPropertyMap> columns)
        {
            ResultSchema table = new ResultSchema();
            FillTable(table, columns);
            return table;
        }

        /// <summary>
        /// Runs a SELECT against a metadata table and returns a reader over the matching rows
        /// together with the column schema for the table named by query.Prefix. A statement that is
        /// not a SELECT is rejected with a 400 error. The descriptor is cast to SelectQuery when
        /// the reader is built, so a select descriptor of any other runtime type fails there with
        /// an InvalidCastException.
        /// </summary>
        public DataReaderBase ExecuteMetadataQuery(SqlStatement statement, ItemList<NamedValue> parameters)
        {
            if (statement.GetSelectQuery() == null)
            {
                // The check runs before any metadata access, so a rejected statement triggers no
                // lookups.
                throw ErrorFactory2.CreateExceptionWithDetail(400, MessageFormatter.Format("Only SELECT queries can be executed on metadata tables.", new object[0]));
            }
            QueryDescriptor query = statement.GetSelectQuery();
            ItemList<IPropertyMap> rows = new ItemList<IPropertyMap>();
            // The WHERE clause is evaluated once, up front, with the connection's function
            // registry; when there is no clause, condition stays null.
            object condition = query.WhereCondition == null ? null : query.WhereCondition.Evaluate(connection.functionRegistry);
            // Rows are fetched unless a WHERE clause exists and evaluates to null or false. In
            // that case rows stays the empty list created above, so the reader still exposes the
            // full column schema but returns no data. With no WHERE clause, or one that evaluates
            // to anything else, QueryMetadataRows supplies the rows.
            if (!(query.WhereCondition != null && (condition == null || condition.Equals(false))))
            {
                rows = this.QueryMetadataRows(query, parameters);
            }
            ItemList<IPropertyMap> columns = null;
            // Column schemas for the reader, keyed by the lower-cased table prefix; this method
            // adds exactly one entry.
            KeyedCollection<string, ItemList<IPropertyMap>> schemas = new KeyedCollection<string, ItemList<IPropertyMap>>();
            string catalog = connection.GetCatalogName();
            string schema = connection.GetSchemaName();
            // Running ordinal for the inline column lists; the post-increment hands out 0, 1, 2
            // and so on, in declaration order.
            int ordinal;
            if (StringUtil.EqualsIgnoreCase("sys_procedures", query.Prefix))
            {
                columns = new ItemList<IPropertyMap>();
                ordinal = 0;
                // In each inline list the first flag is true only on the Id column, and every
                // column gets true for the second flag.
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedures", "Id", ordinal++, "string", true, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedures", "ProcedureName", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedures", "SchemaName", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedures", "CatalogName", ordinal++, "string", false, true));
            }
            else if (StringUtil.EqualsIgnoreCase("sys_procedureparameters", query.Prefix))
            {
                columns = new ItemList<IPropertyMap>();
                ordinal = 0;
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedureparameters", "Id", ordinal++, "string", true, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedureparameters", "ProcedureName", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedureparameters", "ParameterName", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedureparameters", "Ordinal", ordinal++, "int", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedureparameters", "DataType", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedureparameters", "SystemDataType", ordinal++, "Type", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedureparameters", "Description", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedureparameters", "Direction", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_procedureparameters", "Scale", ordinal++, "int", false, true));
            }
            else if (StringUtil.EqualsIgnoreCase("sys_tables", query.Prefix))
            {
                columns = GetTablesSchema(catalog, schema);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_views", query.Prefix))
            {
                columns = GetViewsSchema(catalog, schema);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_tablecolumns", query.Prefix) || StringUtil.EqualsIgnoreCase("sys_viewcolumns", query.Prefix))
            {
                // sys_tablecolumns and sys_viewcolumns share one column layout; only their row
                // sources differ in QueryMetadataRows.
                columns = GetTableColumnsSchema(catalog, schema);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_connection_props", query.Prefix))
            {
                ordinal = 0;
                columns = new ItemList<IPropertyMap>();
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_connection_props", "Name", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_connection_props", "ShortDescription", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_connection_props", "Type", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_connection_props", "Values", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_connection_props", "Default", ordinal++, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_connection_props", "Category", ordinal++, "string", false, true));
            }
            else if (StringUtil.EqualsIgnoreCase("sys_keycolumns", query.Prefix))
            {
                columns = GetKeyColumnsSchema(catalog, schema);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_sqlinfo", query.Prefix) || StringUtil.IsNullOrEmpty(query.Prefix))
            {
                // A null or empty prefix is handled like sys_sqlinfo and gets the two-column
                // Name/Value layout that matches the rows built by CreateNameValueRow.
                columns = new ItemList<IPropertyMap>();
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_connection_props", "Name", 0, "string", false, true));
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_connection_props", "Value", 1, "string", false, true));
            }
            else if (StringUtil.EqualsIgnoreCase("DUAL", query.Prefix))
            {
                columns = new ItemList<IPropertyMap>();
                // DUAL has a single DUMMY column, matching the one-row result that
                // QueryMetadataRows builds for it.
                columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "DUAL", "DUMMY", 0, "string", false, true));
            }
            else
            {
                // Any other prefix is treated as a data table. Its column layout comes from a
                // nested sys_tablecolumns query that uses the prefix as a literal TableName value,
                // and QueryMetadataRows returns its empty default for such a prefix. The reader
                // therefore exposes the table's columns with zero rows. Passing null parameters to
                // the nested query is enough because its TableName value is a literal, not a
                // placeholder.
                SqlStatement columnQuery = SqlStatement.Parse("Select * from sys_tablecolumns WHERE TableName=" + query.Prefix);
                columns = this.QueryMetadataRows(columnQuery.GetSelectQuery(), null);
            }
            // A null prefix is stored under the empty key, and lower-casing makes the key
            // independent of how the table name was cased in the SQL.
            schemas.Put((query.Prefix ?? "").ToLowerInvariant(), columns);
            return new TableDataReader(rows, schemas, (SelectQuery)query, connection);
        }

        /// <summary>
        /// Fixed five-column layout of sys_tables with 0-based ordinals; Id is the only column with
        /// the first flag set.
        /// </summary>
        public static ItemList<IPropertyMap> GetTablesSchema(string catalog, string schema)
        {
            ItemList<IPropertyMap> columns = new ItemList<IPropertyMap>();
            int ordinal = 0;
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tables", "Id", ordinal++, "string", true, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tables", "SchemaName", ordinal++, "string", false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tables", "TableName", ordinal++, "string", false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tables", "CatalogName", ordinal++, "string", false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tables", "Type", ordinal++, "string", false, true));
            return columns;
        }

        /// <summary>
        /// Same five columns as GetTablesSchema, so view and table rows share one shape; only the
        /// table name in the descriptors differs.
        /// </summary>
        public static ItemList<IPropertyMap> GetViewsSchema(string catalog, string schema)
        {
            ItemList<IPropertyMap> columns = new ItemList<IPropertyMap>();
            int ordinal = 0;
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_views", "Id", ordinal++, "string", true, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_views", "SchemaName", ordinal++, "string", false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_views", "TableName", ordinal++, "string", false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_views", "CatalogName", ordinal++, "string", false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_views", "Type", ordinal++, "string", false, true));
            return columns;
        }

        /// <summary>
        /// Thirty-column layout for sys_tablecolumns. Unlike the other layouts, its ordinals are
        /// 1-based, because within each call the ordinal + 1 argument is evaluated before
        /// SchemaColumnTypes[ordinal++]. So Id gets ordinal 1 with type SchemaColumnTypes[0],
        /// ColumnName gets 2 with SchemaColumnTypes[1], and ORDINAL_POSITION gets 30 with
        /// SchemaColumnTypes[29]. SchemaColumnTypes must therefore hold at least 30 entries. Types
        /// are paired with names purely by position, so inserting or moving a line here changes the
        /// type of every later column.
        /// </summary>
        public static ItemList<IPropertyMap> GetTableColumnsSchema(string catalog, string schema)
        {
            ItemList<IPropertyMap> columns = new ItemList<IPropertyMap>();
            int ordinal = 0;
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "Id", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), true, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "ColumnName", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "ColumnOrdinal", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "Ordinal", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "TableName", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "BaseServerName", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "BaseSchemaName", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "BaseCatalogName", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "BaseTableName", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "BaseColumnName", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "IsDBGenerated", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "ColumnSize", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "IsLong", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "IsKey", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "IsRowVersion", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "SystemDataType", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "DataType", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "IsNullable", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "IsExpression", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "IsHidden", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "IsReadOnly", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "Description", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "IsAutoIncrement", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "IsUnique", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "NonVersionedProviderType", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "AllowDBNull", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "ProviderType", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "NumericScale", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "NumericPrecision", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_tablecolumns", "ORDINAL_POSITION", ordinal + 1, DataHelper.TypeToSchemaName(SchemaInfo.SchemaColumnTypes[ordinal++]), false, true));
            return columns;
        }

        /// <summary>
        /// Six-column layout for sys_keycolumns with 0-based ordinals. No column has the first flag
        /// set, and IsKey and IsForeignKey are typed boolean.
        /// </summary>
        public static ItemList<IPropertyMap> GetKeyColumnsSchema(string catalog, string schema)
        {
            ItemList<IPropertyMap> columns = new ItemList<IPropertyMap>();
            int ordinal = 0;
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_keycolumns", "TableName", ordinal++, "string", false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_keycolumns", "ColumnName", ordinal++, "string", false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_keycolumns", "IsKey", ordinal++, "boolean", false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_keycolumns", "IsForeignKey", ordinal++, "boolean", false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_keycolumns", "ReferencedTableName", ordinal++, "string", false, true));
            columns.Add(SchemaInfo.CreateColumnRow(catalog, schema, "sys_keycolumns", "ReferencedColumnName", ordinal++, "string", false, true));
            return columns;
        }

        /// <summary>
        /// Returns, in input order, the rows whose columnName value matches value; the input list
        /// is not modified. Rows with no value for that column are skipped. The LIKE keyword is
        /// recognised regardless of case, and its pattern is converted by LikeToWildcard. The "="
        /// operator compares values ignoring case. Any other operator matches nothing and yields an
        /// empty list. Example: Name = count keeps the row whose Name is COUNT.
        /// </summary>
        public static ItemList<IPropertyMap> FilterRows(string columnName, string comparison, string value, ItemList<IPropertyMap> rows)
        {
            ItemList<IPropertyMap> result = new ItemList<IPropertyMap>();
            ItemEnumerator<IPropertyMap> enumerator = rows.GetItemEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    IPropertyMap row = enumerator.Current;
                    string fieldValue = row.GetString(columnName);
                    if (fieldValue == null)
                    {
                        continue;
                    }
                    bool matches = false;
                    if (TextHelper.EqualsIgnoreCase(comparison, "LIKE"))
                    {
                        matches = LikeMatcher.Matches(fieldValue, LikeToWildcard(value));
                    }
                    else if (comparison.Equals("="))
                    {
                        matches = TextHelper.EqualsIgnoreCase(fieldValue, value);
                    }
                    if (matches)
                    {
                        result.Add(row);
                    }
                }
            }
            finally
            {
                // The finally block disposes the enumerator even when GetString or the matcher
                // throws partway through the list.
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Converts a SQL LIKE pattern to the star-and-question-mark form LikeMatcher receives. An
        /// unescaped % becomes *, an unescaped _ becomes ?, and a backslash makes the next
        /// character literal and is itself dropped. Example: a\_b% becomes a_b*. All other
        /// characters pass through unchanged, and a trailing lone backslash is dropped.
        /// </summary>
        private static string LikeToWildcard(string pattern)
        {
            char escapeChar = '\\';
            bool escaped = false;
            TextBuilder builder = new TextBuilder();
            for (int index = 0; index < pattern.Length; index++)
            {
                char current = pattern[index];
                bool wasEscaped = escaped;
                // escaped is true only for a backslash that is not itself escaped, so one
                // backslash never escapes two characters. Trace for \\%: the first backslash sets
                // escaped, the second is appended literally with escaped cleared, and % then
                // becomes *.
                escaped = !escaped && current == escapeChar;
                if (!escaped)
                {
                    // wasEscaped records whether the previous character was an escaping backslash,
                    // which decides whether % or _ keeps its wildcard meaning.
                    if (!wasEscaped && current == '%')
                    {
                        builder.Append("*");
                    }
                    else if (!wasEscaped && current == '_')
                    {
                        builder.Append("?");
                    }
                    else
                    {
                        builder.Append(current);
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the capability rows narrowed by condition when it is a ComparisonExpression with
        /// all three parts, using the left operand text as column name and the right operand text
        /// as value. Any other condition, including null, returns the whole cached list. That is
        /// the same instance held in sqlInfoRows, so any change a caller makes to it persists for
        /// later calls.
        /// </summary>
        public static ItemList<IPropertyMap> FilterByExpression(Binding condition)
        {
            ItemList<IPropertyMap> rows = BuildCapabilities();
            ComparisonExpression comparison = ((object)condition) as ComparisonExpression;
            if (comparison != null && comparison.LeftOperand != null && comparison.Operator != null && comparison.RightOperand != null)
            {
                return FilterRows(comparison.LeftOperand.Text, comparison.Operator, comparison.RightOperand.Text, rows);
            }
            return rows;
        }

        /// <summary>
        /// Looks up a capability row by Name, ignoring case, and returns its Value, or null when no
        /// row matches. Example: "count" returns YES or NO from the COUNT row.
        /// </summary>
        public static string FindSettingValue(string name)
        {
            ItemList<IPropertyMap> rows = BuildCapabilities();
            // Only the first matching row is read; any later row with the same name is ignored.
            rows = FilterRows("Name", "=", name, rows);
            if (rows.GetCount() > 0)
            {
                return rows.GetAt(0).GetString("Value");
            }
            return null;
        }

        /// <summary>
        /// Checks a capability value against value, ignoring case. With isList false the whole
        /// setting must match. With isList true the setting is split on commas and each trimmed
        /// item is compared, so for AGGREGATE_FUNCTIONS "AVG, COUNT, MAX, MIN, SUM, DISTINCT" the
        /// value "sum" matches. An unknown setting name returns false.
        /// </summary>
        public static bool IsValueInList(string name, string value, bool isList)
        {
            string setting = FindSettingValue(name);
            if (setting != null)
            {
                if (!isList)
                {
                    return TextHelper.EqualsIgnoreCase(setting, value);
                }
                foreach (string item in StringUtil.Split(setting, ','))
                {
                    if (TextHelper.EqualsIgnoreCase(item.Trim(), value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the sys_sqlinfo rows on the first call and caches them in sqlInfoRows; every
        /// later call returns the same list without re-reading feature flags or settings. Row order
        /// is fixed: AGGREGATE_FUNCTIONS, COUNT, SUPPORTED_OPERATORS, GROUP_BY, OJ_CAPABILITIES,
        /// OUTER_JOINS, SUBQUERIES, then the string, numeric and time/date function lists.
        /// </summary>
        public static ItemList<IPropertyMap> BuildCapabilities()
        {
            if (sqlInfoRows == null)
            {
                sqlInfoRows = new ItemList<IPropertyMap>();
                // When aggregates are unsupported, AGGREGATE_FUNCTIONS holds an empty string
                // rather than NO.
                string aggregates = "";
                if (IsFeatureSupported("aggs"))
                {
                    aggregates = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
                }
                sqlInfoRows.Add(CreateNameValueRow("AGGREGATE_FUNCTIONS", aggregates));
                sqlInfoRows.Add(CreateNameValueRow("COUNT", IsFeatureSupported("count") ? "YES" : "NO"));
                TextBuilder operators = new TextBuilder();
                // A null operator array yields an empty SUPPORTED_OPERATORS value; otherwise the
                // entries are joined with ", " in array order.
                if (GetSupportedOperators() != null)
                {
                    foreach (string supportedOperator in GetSupportedOperators())
                    {
                        if (operators.GetLength() > 0)
                        {
                            operators.Append(", ");
                        }
                        operators.Append(supportedOperator);
                    }
                }
                sqlInfoRows.Add(CreateNameValueRow("SUPPORTED_OPERATORS", operators.ToString()));
                // GROUP_BY is NO unless groupby is supported. It is then NO_RELATION or
                // EQUALS_SELECT depending on groupbynorelation, with ", SQL_GB_COLLATE" appended
                // when groupbycollate is supported too. Example: groupby and groupbycollate
                // supported and groupbynorelation not gives "EQUALS_SELECT, SQL_GB_COLLATE".
                string groupBy = "NO";
                if (IsFeatureSupported("groupby"))
                {
                    if (IsFeatureSupported("groupbynorelation"))
                    {
                        groupBy = "NO_RELATION";
                    }
                    else
                    {
                        groupBy = "EQUALS_SELECT";
                    }
                    if (IsFeatureSupported("groupbycollate"))
                    {
                        groupBy += ", SQL_GB_COLLATE";
                    }
                }
                sqlInfoRows.Add(CreateNameValueRow("GROUP_BY", groupBy));
                // joins takes precedence over joinsfull, so with both supported OJ_CAPABILITIES
                // lists only LEFT, RIGHT, FULL, INNER. With neither supported it is NO, and
                // OUTER_JOINS uses the same either-flag test.
                string joins = "";
                if (IsFeatureSupported("joins"))
                {
                    joins = "LEFT, RIGHT, FULL, INNER";
                }
                else if (IsFeatureSupported("joinsfull"))
                {
                    joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
                }
                sqlInfoRows.Add(CreateNameValueRow("OJ_CAPABILITIES", IsFeatureSupported("joins") || IsFeatureSupported("joinsfull") ? joins : "NO"));
                sqlInfoRows.Add(CreateNameValueRow("OUTER_JOINS", IsFeatureSupported("joins") || IsFeatureSupported("joinsfull") ? "YES" : "NO"));
                // Subqueries follow the join pattern: subqueries wins over subqueriesfull, and
                // SUBQUERIES is NO when neither is supported.
                string subqueries = "";
                if (IsFeatureSupported("subqueries"))
                {
                    subqueries = "COMPARISON, EXISTS, IN";
                }
                else if (IsFeatureSupported("subqueriesfull"))
                {
                    subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
                }
                sqlInfoRows.Add(CreateNameValueRow("SUBQUERIES", IsFeatureSupported("subqueries") || IsFeatureSupported("subqueriesfull") ? subqueries : "NO"));
                sqlInfoRows.Add(CreateNameValueRow("STRING_FUNCTIONS", GetStringFunctions()));
                sqlInfoRows.Add(CreateNameValueRow("NUMERIC_FUNCTIONS", GetNumericFunctions()));
                sqlInfoRows.Add(CreateNameValueRow("TIMEDATE_FUNCTIONS", GetTimeDateFunctions()));
            }
            return sqlInfoRows;
        }

        /// <summary>
        /// Returns the StringFunctions connection setting normalised to upper-case names joined by
        /// commas without spaces, or a built-in default list when the setting is null or empty.
        /// Example: " concat , left" becomes CONCAT,LEFT.
        /// </summary>
        private static string GetStringFunctions()
        {
            string configured = OperationRegistry.ConnectionSettings.GetValue("StringFunctions");
            if (StringUtil.IsNullOrEmpty(configured))
            {
                return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
            }
            TextBuilder builder = new TextBuilder();
            foreach (string function in StringUtil.Split(configured, ','))
            {
                string trimmed = function.Trim();
                if (builder.GetLength() > 0)
                {
                    builder.Append(",");
                }
                builder.Append(trimmed.ToUpper());
            }
            return builder.ToString();
        }

        /// <summary>
        /// Same normalisation as GetStringFunctions, reading the NumericFunctions setting and
        /// falling back to its own default list.
        /// </summary>
        private static string GetNumericFunctions()
        {
            string configured = OperationRegistry.ConnectionSettings.GetValue("NumericFunctions");
            if (StringUtil.IsNullOrEmpty(configured))
            {
                return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
            }
            TextBuilder builder = new TextBuilder();
            foreach (string function in StringUtil.Split(configured, ','))
            {
                string trimmed = function.Trim();
                if (builder.GetLength() > 0)
                {
                    builder.Append(",");
                }
                builder.Append(trimmed.ToUpper());
            }
            return builder.ToString();
        }

        /// <summary>
        /// Same normalisation as GetStringFunctions, reading the TimeDateFunctions setting and
        /// falling back to its own default list.
        /// </summary>
        private static string GetTimeDateFunctions()
        {
            string configured = OperationRegistry.ConnectionSettings.GetValue("TimeDateFunctions");
            if (StringUtil.IsNullOrEmpty(configured))
            {
                return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
            }
            TextBuilder builder = new TextBuilder();
            foreach (string function in StringUtil.Split(configured, ','))
            {
                string trimmed = function.Trim();
                if (builder.GetLength() > 0)
                {
                    builder.Append(",");
                }
                builder.Append(trimmed.ToUpper());
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds a capability row under the keys Name and Value; FilterRows, FindSettingValue and
        /// the two-column sys_sqlinfo layout all depend on these exact key names.
        /// </summary>
        private static IPropertyMap CreateNameValueRow(string name, string value)
        {
            IPropertyMap row = RowFactory.CreateRow();
            row.SetString("Name", name);
            row.SetString("Value", value);
            return row;
        }

        /// <summary>
        /// A feature counts as supported when SqlKeywords.IsReservedWord returns true for its
        /// keyword.
        /// </summary>
        private static bool IsFeatureSupported(string feature)
        {
            return SqlKeywords.IsReservedWord(feature);
        }

        /// <summary>
        /// Operator names come from SqlKeywords.GetCommandSeparators; BuildCapabilities allows for
        /// a null result.
        /// </summary>
        private static string[] GetSupportedOperators()
        {
            return SqlKeywords.GetCommandSeparators();
        }

        /// <summary>
        /// Fetches the data rows for the metadata table in query.Prefix. A filter value is first
        /// taken from the WHERE clause: ProcedureName for the two procedure tables, otherwise
        /// TableName, with TABLE_NAME as the fallback when TableName is missing or empty.
        /// sys_connection_props and sys_sqlinfo ignore that filter. A prefix matching none of the
        /// listed tables yields an empty list rather than an error.
        /// </summary>
        private ItemList<IPropertyMap> QueryMetadataRows(QueryDescriptor query, ItemList<NamedValue> parameters)
        {
            string filter = null;
            ItemList<IPropertyMap> rows = null;
            bool isProcedureTable = StringUtil.EqualsIgnoreCase(query.Prefix, "sys_procedures") || StringUtil.EqualsIgnoreCase(query.Prefix, "sys_procedureparameters");
            if (isProcedureTable)
            {
                filter = GetFilterValue(query, "ProcedureName", parameters);
                if (!StringUtil.IsNullOrEmpty(filter))
                {
                    // The procedure name is reduced relative to the connection, so Cat.Sch.P and P
                    // filter the same way when Cat and Sch are the connection's catalog and
                    // schema.
                    filter = NormalizeProcedureName(filter);
                }
            }
            else
            {
                filter = GetFilterValue(query, "TableName", parameters);
                if (!(filter != null && filter.Length > 0))
                {
                    filter = GetFilterValue(query, "TABLE_NAME", parameters);
                }
            }
            if (StringUtil.EqualsIgnoreCase("sys_procedures", query.Prefix))
            {
                rows = connection.GetProcedures(filter);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_procedureparameters", query.Prefix))
            {
                rows = GetProcedureParameterRows(filter);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_tables", query.Prefix))
            {
                rows = connection.GetTables(filter);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_views", query.Prefix))
            {
                rows = connection.GetViews(filter);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_tablecolumns", query.Prefix))
            {
                rows = GetTableColumns(filter);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_viewcolumns", query.Prefix))
            {
                rows = GetViewColumns(filter);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_keycolumns", query.Prefix))
            {
                rows = GetKeyColumns(filter);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_connection_props", query.Prefix))
            {
                DataTable properties = MetaDataConnection.LoadConnectionProperties();
                rows = SchemaInfo.ConvertTableToRows(properties);
            }
            else if (StringUtil.EqualsIgnoreCase("sys_sqlinfo", query.Prefix))
            {
                // sys_sqlinfo filters on the whole WHERE condition through FilterByExpression
                // rather than on the extracted name value.
                rows = FilterByExpression(query.WhereCondition);
            }
            else if (StringUtil.EqualsIgnoreCase("DUAL", query.Prefix))
            {
                // TestConnection runs first, so selecting from DUAL doubles as a connectivity
                // check; an exception from it propagates and no row is built. On success exactly
                // one row with DUMMY set to X is returned.
                connection.TestConnection();
                rows = new ItemList<IPropertyMap>();
                IPropertyMap row = RowFactory.CreateRow();
                row.SetString("DUMMY", "X");
                rows.Add(row);
            }
            else
            {
                rows = new ItemList<IPropertyMap>();
            }
            return rows;
        }

        /// <summary>
        /// Finds the value compared against columnName in the WHERE clause. A literal returns its
        /// token text, a placeholder is resolved by name in parameters and its value converted to a
        /// string, and null is returned when the column does not appear. A placeholder with no
        /// matching parameter raises a 400 error that names it.
        /// </summary>
        private string GetFilterValue(QueryDescriptor query, string columnName, ItemList<NamedValue> parameters)
        {
            SqlToken token = DataHelper.FindNodeByParentName(query.WhereCondition, columnName);
            if (token == null)
            {
                return null;
            }
            // A placeholder's token text is the parameter name used for the lookup below.
            if (!token.IsPlaceholder())
            {
                return token.Text;
            }
            NamedValue parameter = DataHelper.FindParameter(parameters, token.Text);
            if (parameter == null)
            {
                throw ErrorFactory2.CreateExceptionWithDetail(400, MessageFormatter.Format("Parameter {0} was not found in the parameter collection.", new object[] { token.Text }));
            }
            return StringUtil.ToStringValue(parameter.Value);
        }

        /// <summary>
        /// Returns column rows for a table. A null name is treated as empty. If StripTableSuffix
        /// leaves a non-empty name, that table's column schema is returned directly. Otherwise
        /// GetTables is called with the unstripped name, and this method recurses on each TableName
        /// it returns, concatenating the results in table order.
        /// </summary>
        private ItemList<IPropertyMap> GetTableColumns(string tableName)
        {
            tableName = tableName != null ? tableName : "";
            string baseName = SchemaInfo.StripTableSuffix(tableName);
            if (baseName != null && !baseName.Equals(""))
            {
                return connection.GetColumnSchema(baseName, SearchMode.Default);
            }
            ItemList<IPropertyMap> tables = connection.GetTables(tableName);
            ItemList<IPropertyMap> result = new ItemList<IPropertyMap>();
            for (int index = 0; index < tables.GetCount(); index++)
            {
                // Each recursive call receives a listed table name, which takes the direct branch
                // whenever it strips to non-empty text.
                string name = tables.GetAt(index).GetString("TableName");
                ItemList<IPropertyMap> columns = GetTableColumns(name);
                AppendAll(columns, result);
            }
            return result;
        }

        /// <summary>
        /// Same shape as GetTableColumns but over views. viewName itself is not replaced by empty,
        /// so GetViews receives null when no filter was given.
        /// </summary>
        private ItemList<IPropertyMap> GetViewColumns(string viewName)
        {
            string baseName = SchemaInfo.StripTableSuffix(viewName == null ? "" : viewName);
            if (!StringUtil.IsNullOrEmpty(baseName))
            {
                return connection.GetColumnSchema(baseName, SearchMode.Default);
            }
            ItemList<IPropertyMap> views = connection.GetViews(viewName);
            ItemList<IPropertyMap> result = new ItemList<IPropertyMap>();
            for (int index = 0; index < views.GetCount(); index++)
            {
                string name = views.GetAt(index).GetString("TableName");
                ItemList<IPropertyMap> columns = GetViewColumns(name);
                AppendAll(columns, result);
            }
            return result;
        }

        /// <summary>
        /// Same shape as GetTableColumns, but it collects rows from GetColumnReferences for each
        /// table instead of column schemas.
        /// </summary>
        private ItemList<IPropertyMap> GetKeyColumns(string tableName)
        {
            tableName = tableName != null ? tableName : "";
            string baseName = SchemaInfo.StripTableSuffix(tableName);
            if (baseName != null && !baseName.Equals(""))
            {
                return connection.GetColumnReferences(baseName, SearchMode.Default);
            }
            ItemList<IPropertyMap> tables = connection.GetTables(tableName);
            ItemList<IPropertyMap> result = new ItemList<IPropertyMap>();
            for (int index = 0; index < tables.GetCount(); index++)
            {
                string name = tables.GetAt(index).GetString("TableName");
                ItemList<IPropertyMap> columns = GetKeyColumns(name);
                AppendAll(columns, result);
            }
            return result;
        }

        /// <summary>
        /// A non-empty procedure name returns that procedure's parameters directly. Otherwise
        /// GetProcedures is called with the same null or empty value, and the parameters of each
        /// returned procedure are concatenated in procedure order. Unlike the column methods, this
        /// does not recurse.
        /// </summary>
        private ItemList<IPropertyMap> GetProcedureParameterRows(string procedureName)
        {
            if (procedureName != null && !procedureName.Equals(""))
            {
                return connection.GetProcedureParameters(procedureName);
            }
            ItemList<IPropertyMap> procedures = connection.GetProcedures(procedureName);
            ItemList<IPropertyMap> result = new ItemList<IPropertyMap>();
            for (int index = 0; index < procedures.GetCount(); index++)
            {
                ItemList<IPropertyMap> parameters = connection.GetProcedureParameters(procedures.GetAt(index).GetString("ProcedureName"));
                AppendAll(parameters, result);
            }
            return result;
        }

        /// <summary>
        /// Removes a leading catalog part and then a leading schema part when they match the
        /// connection's names, ignoring case, and rejoins what remains with dots. Each removal
        /// requires at least two parts, so at least one part always survives. Order matters: with
        /// catalog Cat and schema Sch, Cat.Sch.P becomes P, but Sch.Cat.P becomes Cat.P because the
        /// catalog test runs first and fails.
        /// </summary>
        private string NormalizeProcedureName(string name)
        {
            ItemList<string> parts = this.SplitNameParts(name);
            string catalog = connection.GetCatalogName();
            string schema = connection.GetSchemaName();
            if (parts.GetCount() > 1 && catalog != null && TextHelper.EqualsIgnoreCase(catalog, parts.GetAt(0)))
            {
                parts.Remove(parts.GetAt(0));
            }
            if (parts.GetCount() > 1 && schema != null && TextHelper.EqualsIgnoreCase(schema, parts.GetAt(0)))
            {
                parts.Remove(parts.GetAt(0));
            }
            TextBuilder builder = new TextBuilder();
            ItemEnumerator<string> enumerator = parts.GetItemEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    string part = enumerator.Current;
                    if (builder.GetLength() > 0)
                    {
                        builder.Append(".");
                    }
                    builder.Append(part);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Splits a dotted, possibly quoted name into parts. Quoted tokens are kept whole, so a dot
        /// inside quotes does not split them, and other tokens are split on dots. A token that
        /// throws while being read is skipped, because the exception is swallowed and reading
        /// continues.
        /// </summary>
        private ItemList<string> SplitNameParts(string name)
        {
            SqlTokenizer tokenizer = new SqlTokenizer(name);
            ItemList<SqlToken> tokens = new ItemList<SqlToken>();
            while (!tokenizer.AtEnd())
            {
                try
                {
                    tokens.Add(tokenizer.ReadToken());
                }
                catch (Exception)
                {
                }
            }
            ItemList<string> parts = new ItemList<string>();
            ItemEnumerator<SqlToken> enumerator = tokens.GetItemEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    SqlToken token = enumerator.Current;
                    if (token.IsQuoted)
                    {
                        parts.Add(token.Text);
                    }
                    else if (!token.Equals("."))
                    {
                        foreach (string part in StringUtil.SplitByString(token.Text, "."))
                        {
                            parts.Add(part);
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return parts;
        }

        /// <summary>
        /// Appends every entry of source to target in order; source must not be null.
        /// </summary>
        private void AppendAll(ItemList<IPropertyMap> source, ItemList<IPropertyMap> target)
        {
            for (int index = 0; index < source.GetCount(); index++)
            {
                target.Add(source.GetAt(index));
            }
        }
    }
}
