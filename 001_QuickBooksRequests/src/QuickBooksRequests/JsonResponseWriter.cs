/*
 * Builds a response shaped as a function-call wrapper around a JSON object from the rows it is
 * given. Initialize picks a column schema and hands context.responseOptions.t and the opening of a
 * data array to n.PL. Each Emit adds one bracketed array of quoted cell values. WriteFooter closes
 * the data array and adds matching columnnames and columntypes arrays. The column list, the type
 * map and the first-row flag are shared between these calls, so Initialize has to run before any
 * Emit and WriteFooter after the last one. Column names come from the schema's column definitions,
 * but prov:*@type attributes on the first row of Variables can replace them.
 */
namespace QuickBooksRequests {
    internal sealed class JsonResponseWriter : im, IItemManager, IItemWriter {
        /// <summary>
        /// A comma goes before every row except the first, so rows stay separated inside the data
        /// array; isFirst is cleared only once the row's closing bracket is out.
        /// </summary>
        public override void Emit(RequestContext context, DataRow2 item) {
            if (!isFirst) {
                n.PL(",");
            }
            n.PL("[");
            // With a "*" column in the schema, names the row reports are appended to columnNames
            // the first time they are seen. The column set can therefore grow as rows arrive, and
            // a later row can carry more cells than an earlier one.
            if (includeAll) {
                LineItemList names = item.Yn(null, false);
                for (int index = 0; index < names.U(); index++) {
                    if (!columnNames.Contains(names.t(index))) {
                        columnNames.Add(names.t(index));
                    }
                }
            }
            // Every cell is quoted, whatever its recorded type, and looked up by column name. For
            // example, columns [id, name] give ["…","…"] for each row.
            for (int index = 0; index < columnNames.U(); index++) {
                if (index > 0) {
                    n.PL(",");
                }
                n.PL("\"");
                n.PL(O(item.S((string)columnNames.t(index))));
                n.PL("\"");
            }
            n.PL("]");
            isFirst = false;
            this.U(context);
        }
        /// <summary>
        /// Variables falls back to the context's current item only when nothing set it before
        /// Initialize.
        /// </summary>
        public override void Initialize(RequestContext context) {
            if (Variables == null) {
                Variables = context.CurrentItem();
            }
            // When Q.Pq() is positive, the schema comes from the CompiledScript returned by
            // Q.Pn(). Otherwise it is looked up in ahh by the _opname value. If neither gives one,
            // schema stays null and LoadColumns adds no columns.
            if (context.responseOptions.Q.Pq() > 0) {
                CompiledScript script = (CompiledScript)context.responseOptions.Q.Pn();
                if (script != null) {
                    schema = script.I();
                }
            } else {
                string operationName = Variables.Yq("_opname", false);
                if (operationName != null) {
                    schema = (IEntryHandle)context.responseOptions.ahh.a(operationName);
                }
            }
            LoadColumns();
            n.PL(context.responseOptions.t);
            n.PL("({\"data\":[");
        }
        /// <summary>
        /// Both arrays walk the same columnNames list, so columnnames[i] and columntypes[i]
        /// describe the same column.
        /// </summary>
        public override void WriteFooter(RequestContext context) {
            n.PL("],");
            n.PL("\"columnnames\":[");
            for (int index = 0; index < columnNames.U(); index++) {
                if (index > 0) {
                    n.PL(",");
                }
                n.PL("\"");
                n.PL(O(columnNames.t(index).ToString()));
                n.PL("\"");
            }
            n.PL("],\"columntypes\":[");
            for (int index = 0; index < columnNames.U(); index++) {
                if (index > 0) {
                    n.PL(",");
                }
                // A column with no recorded type is reported as "string".
                string type = "string";
                string name = (string)columnNames.t(index);
                if (columnTypes.ContainsKey((object)name)) {
                    type = (string)columnTypes.a(name);
                }
                n.PL("\"");
                n.PL(O(type));
                n.PL("\"");
            }
            n.PL("]})");
            this.U(context);
        }
        /// <summary>
        /// The error output goes between responseOptions.t plus "(" and a closing ")", the same
        /// wrapper normal output gets.
        /// </summary>
        public override void HandleError(RequestContext context, FileReadException error) {
            n.PL(context.responseOptions.t);
            n.PL("(");
            base.HandleError(context, error);
            n.PL(")");
            this.U(context);
        }
        /// <summary>
        /// Names are lower-cased, and a "*" entry only sets includeAll instead of becoming a
        /// column. alv is used when it has entries, with alu as the fallback.
        /// </summary>
        private void LoadColumns() {
            if (schema == null) {
                return;
            }
            LineItemList columns = new LineItemList();
            if (schema.alv != null && schema.alv.U() > 0) {
                columns = schema.alv;
            } else if (schema.alu != null) {
                columns = schema.alu;
            }
            for (int index = 0; index < columns.U(); index++) {
                ColumnDefinition column = (ColumnDefinition)columns.t(index);
                string name = column.k.ToLower();
                if (name.Equals("*")) {
                    includeAll = true;
                } else {
                    columnNames.Add((object)name);
                    if (column.C != null && column.C.Length > 0) {
                        columnTypes.l((object)name, (object)column.C);
                    }
                }
            }
            // If the first entry of Variables.Pw() has any prov:*@type attributes, they replace
            // the schema's column list entirely. Types already taken from the schema still win
            // over the attribute values.
            if (Variables.Pw().U() > 0) {
                DataRow2 first = (DataRow2)Variables.Pw().J(0);
                LineItemList typeAttributes = first.y("prov:*@type");
                if (typeAttributes.U() > 0) {
                    columnNames.Clear();
                    for (int index = 0; index < typeAttributes.U(); index++) {
                        string attribute = (string)typeAttributes.J(index);
                        string name = TextHelper.K(attribute, 5, attribute.Length - 5);
                        columnNames.Add((object)name);
                        if (!columnTypes.ContainsKey((object)name)) {
                            columnTypes.l((object)name, (object)first.S(attribute));
                        }
                    }
                }
            }
        }
        public DataRow2 Variables = null;
        private IEntryHandle schema = null;
        private bool includeAll = false;
        private LineItemList columnNames = new LineItemList();
        private IKeyReference columnTypes = new IKeyReference();
        private bool isFirst = true;
        public JsonResponseWriter() {
        }
    }
}
