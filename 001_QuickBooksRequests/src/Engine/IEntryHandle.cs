using System.Collections.Generic;

namespace QuickBooksRequests {
    // The parsed <mirorel:info> of an operation or script: title (alx), description, inputs (alu) and outputs
    // (alv, the output and attr elements), as ColumnDefinition (k name, C xs:type, e required, s alias).
    // J applies the declared inputs (defaults, required) to the request's parameters.
    internal sealed class IEntryHandle {
        // the namespace of the outputs of the provider's operations (for names written without a prefix)
        internal const string DefaultPrefix = "qb";
        private string name;
        private string text = "";
        private string description = "";
        private string prefix = DefaultPrefix;
        private List<IPropertyMap> inputAttributes = new List<IPropertyMap>();
        private List<IPropertyMap> outputAttributes = new List<IPropertyMap>();
        private List<IPropertyMap> declared = new List<IPropertyMap>();
        public string alx = "";
        public LineItemList alu = new LineItemList();
        public LineItemList alv = new LineItemList();
        public string i = "";
        public string k = "";
        public bool h = false;

        public IEntryHandle(string name) {
            this.name = name;
        }

        public void Load(string info) {
            PP(info);
        }
        /// <summary>
        /// Only attributes of opening tags are read; element text is ignored. A later info tag
        /// changes only the values it carries.
        /// </summary>
        public void PP(string info) {
            text = info ?? "";
            int position = 0;
            while ((position = text.IndexOf('<', position)) >= 0) {
                // Closing tags, "<!" and "<?" constructs, and a '<' at the very end are skipped;
                // the length check keeps the look-ahead inside the text.
                if (position + 1 >= text.Length || text[position + 1] == '/' || text[position + 1] == '!' || text[position + 1] == '?') {
                    position++;
                    continue;
                }
                string tag;
                LineItemList attributes = new LineItemList();
                bool empty;
                // ReadTag returns the position after the tag, so the scan continues from there.
                position = ScriptFileEntry.ReadTag(text, position, out tag, attributes, out empty);
                DataServiceAdapter map = new DataServiceAdapter(new DataRow2(tag));
                for (int a = 0; a < attributes.U(); a++) {
                    AttributeNode attribute = (AttributeNode)attributes.J(a);
                    map.x().PutValue(attribute.p(), attribute.c());
                }
                // This is the part after the first colon, or the whole tag when there is none;
                // lower-casing makes the tag match in any case.
                string local = tag.Substring(tag.IndexOf(':') + 1).ToLower();
                if (local.Equals("info")) {
                    alx = map.GetValue("title") ?? alx;
                    description = map.GetValue("desc") ?? map.GetValue("description") ?? description;
                    i = map.GetValue("methods") ?? i;
                    k = map.GetValue("properties") ?? k;
                    prefix = map.GetValue("ns") ?? prefix;
                } else if (local.Equals("input")) {
                    // alu and inputAttributes grow together, so J can read an input's default at
                    // the same index.
                    alu.Add(Column(map));
                    inputAttributes.Add(map);
                    declared.Add(map);
                } else if (local.Equals("output") || local.Equals("attr")) {
                    alv.Add(Column(map));
                    outputAttributes.Add(map);
                    declared.Add(map);
                }
            }
        }
        private static ColumnDefinition Column(IPropertyMap attributes) {
            ColumnDefinition column = new ColumnDefinition(attributes);
            string name = attributes.GetValue("name") ?? "";
            // A trailing "#" is dropped, so "Lines#" declares "Lines".
            column.k = name.EndsWith("#") ? name.Substring(0, name.Length - 1) : name;
            column.C = attributes.GetValue("xs:type");
            column.s = attributes.GetValue("alias");
            string required = attributes.GetValue("required") ?? attributes.GetValue("req");
            // An input is required only for "true" in any case and with surrounding spaces;
            // "required" wins over "req".
            column.e = required != null && required.Trim().ToLower().Equals("true");
            return column;
        }

        public LineItemList O() {
            return alv;
        }
        public LineItemList Q() {
            return alu;
        }
        public string t() {
            return text;
        }
        public string F() {
            return prefix;
        }

        // the operation's input item: the declared inputs from the parameters, with their defaults
        public DataRow2 J(DataRow2 parameters, RequestContext context) {
            DataRow2 input = new DataRow2();
            // Parameters that are not declared are never copied into the input item.
            for (int index = 0; index < alu.U(); index++) {
                ColumnDefinition column = (ColumnDefinition)alu.J(index);
                // Names that are "*" or empty declare nothing to bind and are skipped.
                if (column.k.Equals("*") || column.k.Length == 0) {
                    continue;
                }
                // All values of the parameter are taken, searching child items too.
                LineItemList values = parameters.GetValues(column.k, true);
                if (values != null && values.U() > 0) {
                    input.PutValues(column.k, values);
                    continue;
                }
                // When the parameter has no value, the default applies as one value; "default"
                // wins over "def".
                string fallback = inputAttributes[index].GetValue("default") ?? inputAttributes[index].GetValue("def");
                if (fallback != null) {
                    input.PutValue(column.k, fallback);
                } else if (column.e) {
                    // A required input with neither a value nor a default stops the operation.
                    throw new FileReadException("mirorel:required_input", "The input '" + column.k + "' is required by " + name + ".");
                }
            }
            return input;
        }

        // writes the info into the request's meta item (info mode)
        public void PX(RequestContext context) {
            DataRow2 meta = context.PeekMeta();
            meta.PutValue("info:title", alx);
            // Each of these is stored as a single value and replaces the earlier one.
            meta.PutValue("info:description", description);
            Describe(meta, "info:input", inputAttributes);
            Describe(meta, "info:attr", outputAttributes);
        }
        // info mode of a script: first the table's own item (info:type INFO, info:name from the title, info:description,
        // info:methods as declared or else the script's method blocks, info:properties), then one item per declared column
        // in the order declared (a procedure's positional arguments bind by it) for the schema readers (info:name,
        // info:type OUTPUT or INPUT, info:datatype from xs:type, info:iskey, info:isreadonly, info:description,
        // info:<attr>; prefixed attributes such as other:* kept as they are)
        public void Emit(RequestContext context, string methods) {
            DataRow2 row = new DataRow2();
            row.PutValue("info:type", "INFO");
            row.PutValue("info:name", alx);
            row.PutValue("info:description", description);
            // Declared methods win when non-empty; otherwise the script's method blocks are used.
            row.PutValue("info:methods", i.Length > 0 ? i : methods);
            row.PutValue("info:properties", k);
            context.DispatchToCurrent(row);
            foreach (IPropertyMap item in declared) {
                // The cast holds because PP only stores DataServiceAdapter maps in declared.
                DataRow2 attributes = ((DataServiceAdapter)item).x();
                row = new DataRow2();
                row.PutValue("info:type", inputAttributes.Contains(item) ? "INPUT" : "OUTPUT");
                for (int a = 0; a < attributes.GetKeys().U(); a++) {
                    string name = (string)attributes.GetKeys().J(a);
                    string key = name == "xs:type" ? "info:datatype" : name == "key" ? "info:iskey" : name == "readonly" ? "info:isreadonly"
                        : name.StartsWith("desc") ? "info:description" : name.IndexOf(':') > 0 ? name : "info:" + name;
                    row.PutValue(key, attributes.GetText(name, false));
                }
                context.DispatchToCurrent(row);
            }
        }
        private static void Describe(DataRow2 meta, string prefix, List<IPropertyMap> items) {
            foreach (IPropertyMap item in items) {
                foreach (string attribute in new string[] { "name", "desc", "xs:type", "required", "default", "values" }) {
                    // "#" appends one value per item for each of the six attributes, with "" when
                    // one is absent. The N-th value of every attribute therefore belongs to the
                    // N-th item; two inputs give info:input@name two values.
                    meta.SetIndexedValue(prefix + "@" + attribute + "#", item.GetValue(attribute) ?? "");
                }
            }
        }
    }
}
