/*
 * Items of the request are exposed as property maps and written back as variables. The "_query"
 * variable is edited by table and column, and SQL INSERT and SELECT text is built from table,
 * column and value lists. `Prepare` starts a query and `Update` adds to it without clearing, so a
 * caller calls `Prepare` first when earlier values must go.
 */
namespace QuickBooksRequests {
    // The request's "language.service": the request's items as property maps (Yg/Fetch: "_query" holds the
    // parsed query, "_connection" the connection settings), and SQL text for a table.
    internal sealed class QueryService : IQueryTarget {
        private RequestContext context;

        public QueryService(RequestContext context) {
            this.context = context;
        }
        /// <summary>
        /// Returns null when the context has no item of that name; `Fetch` is the same lookup.
        /// </summary>
        public IPropertyMap Yg(string name) {
            DataRow2 item = context.TryFindItem(name);
            return item == null ? null : new DataServiceAdapter(item);
        }
        public IPropertyMap Fetch(string key) {
            return Yg(key);
        }
        /// <summary>
        /// The item must be a `DataServiceAdapter`, since the cast throws `InvalidCastException`
        /// for any other `IPropertyMap`. The key is stored under its normalized name.
        /// </summary>
        public void Store(string key, IPropertyMap item) {
            context.GetVariables().Put(NameMapper.NormalizeItemName(key), ((DataServiceAdapter)item).x());
        }
        // starts a new query of the table in the "_query" item; Update sets one of its values
        public void Prepare(string table) {
            DataRow2 query = context.GetOrCreateVariable("_query");
            query.RemoveItem("*");
            query.PutValue("table", table);
        }
        public void Update(string table, string column, string value) {
            DataRow2 query = context.GetOrCreateVariable("_query");
            query.PutValue("table", table);
            query.PutValue(column, value);
        }
        /// <summary>
        /// Columns and values are paired by position, and every non-null value becomes a quoted
        /// string literal with single quotes doubled. Example: table Items, columns {Name, Qty},
        /// values {"O'Hara", null} gives INSERT INTO [Items] ([Name], [Qty]) VALUES ('O''Hara',
        /// NULL).
        /// </summary>
        public string Build(string table, string[] columns, string[] values) {
            string[] literals = new string[values.Length];
            for (int i = 0; i < values.Length; i++) {
                literals[i] = values[i] == null ? "NULL" : "'" + values[i].Replace("'", "''") + "'";
            }
            return "INSERT INTO [" + table + "] (" + Columns(columns) + ") VALUES (" + string.Join(", ", literals) + ")";
        }
        /// <summary>
        /// Reads each column's value from the item in column order, then builds the INSERT with the
        /// overload above.
        /// </summary>
        public string Build(string table, IPropertyMap item, string[] columns) {
            string[] values = new string[columns.Length];
            for (int i = 0; i < columns.Length; i++) {
                values[i] = item.GetValue(columns[i]);
            }
            return Build(table, columns, values);
        }
        /// <summary>
        /// A null or empty column list selects *. The filter text is appended after WHERE as given,
        /// unless `NameMapper.p` returns true for it.
        /// </summary>
        public string Build(string table, string filter, string[] columns) {
            string select = "SELECT " + (columns == null || columns.Length == 0 ? "*" : Columns(columns)) + " FROM [" + table + "]";
            return NameMapper.p(filter) ? select : select + " WHERE " + filter;
        }
        /// <summary>
        /// Example: {"A", "B"} gives "[A], [B]"; an empty array gives "[]".
        /// </summary>
        private static string Columns(string[] columns) {
            return "[" + string.Join("], [", columns) + "]";
        }
    }
}
