/*
 * Presents a DataRow2 as an IPropertyMap: reads and counts go straight to the row, and writes
 * first pass CheckWritable and, except SetAttribute and Remove, have their name run through
 * Qualify. Value indexes are shifted by one on the way in. Positional reads (GetValue(int, int),
 * GetName, GetCount(int)) use the entries list when one is set, otherwise the order of GetNames.
 * The many short members at the end only forward to the main ones, so a change belongs in the main
 * member.
 */
using System.Collections;

namespace QuickBooksRequests {
    // The IPropertyMap view of an engine item (DataRow2). Indexes are 0-based here, 1-based on DataRow2.
    // A default prefix (p) qualifies the unprefixed names written through the map; an item may also be
    // array backed (SetEntries/SetAttributes: values by position, positions by lower-case name).
    internal class DataServiceAdapter : IPropertyMap {
        private DataRow2 row;
        private string prefix = null;
        private bool readOnly = false;
        private ArrayList entries = null;
        private Hashtable positions = null;

        public DataServiceAdapter(DataRow2 row) {
            // A null row is replaced by an empty DataRow2, so every member can use row without a
            // null check.
            this.row = row ?? new DataRow2();
        }
        public DataServiceAdapter(DataRow2 row, bool ignoreCase) : this(row) {
            // Runs after the chained constructor has set row, so SetIgnoreCase never sees a null
            // row.
            SetIgnoreCase(ignoreCase);
        }

        public DataRow2 x() {
            return row;
        }
        public DataRow2 GetDocument() {
            return row;
        }
        public DataRow2 ToItem() {
            return row;
        }
        public void SetIgnoreCase(bool ignoreCase) {
            row.ignoreCase = ignoreCase;
        }
        public void t(bool ignoreCase) {
            SetIgnoreCase(ignoreCase);
        }
        public void p(string prefix) {
            this.prefix = prefix;
        }
        public void B(bool readOnly) {
            SetReadOnly(readOnly);
        }

        private string Qualify(string name) {
            // Empty names and names starting with '_' or '@' are never prefixed, nor is anything
            // while no prefix is set.
            if (string.IsNullOrEmpty(prefix) || name.Length == 0 || name[0] == '_' || name[0] == '@') {
                return name;
            }
            int colon = name.IndexOf(':');
            int at = name.IndexOf('@');
            // A colon before any '@' means the name already has a prefix. With prefix "qb": "Name"
            // becomes "qb:Name", "x:Name" is kept, and "a@b:c" becomes "qb:a@b:c" because its
            // colon comes after the '@'.
            return colon >= 0 && (at < 0 || colon < at) ? name : prefix + ":" + name;
        }
        private void CheckWritable() {
            // Guards every writer except Remove's read side; GetAttribute and the other readers
            // work on a read-only item.
            if (readOnly) {
                throw new FileReadException("mirorel:readonly", "The item is read-only.");
            }
        }

        /// <summary>
        /// Attribute names are passed unqualified, unlike the value writers.
        /// </summary>
        public string GetAttribute(string name) {
            return row.PY(name);
        }
        public void SetAttribute(string name, string value) {
            CheckWritable();
            row.PY(name, value);
        }
        public string GetValue(string name) {
            // When a position table is set, a name found in it (looked up in lower case) is read
            // by position with value index 0; any other name falls back to the row.
            if (positions != null && positions.ContainsKey(name.ToLowerInvariant())) {
                return GetValue((int)positions[name.ToLowerInvariant()], 0);
            }
            return row.GetValue(name);
        }
        public string GetValue(string name, int index) {
            // Converts the 0-based value index to the row's 1-based one, so index 0 asks the row
            // for position 1.
            return row.GetTextAt(name, true, index + 1);
        }
        public int GetCount(string name) {
            return row.GetCount(name, true);
        }
        public string[] GetNames() {
            return Pg("*");
        }
        public string[] GetValues(string name) {
            LineItemList values = row.GetValues(name, true);
            // A null list from the row gives an empty array, never null.
            string[] result = new string[values == null ? 0 : values.U()];
            for (int i = 0; i < result.Length; i++) {
                result[i] = (string)values.J(i);
            }
            return result;
        }
        public void AddValue(string name, string value) {
            CheckWritable();
            // Differs from SetValue only by the trailing "#" on the qualified name.
            row.SetIndexedValue(Qualify(name) + "#", value);
        }
        public void AppendValue(string name, string value) {
            AddValue(name, value);
        }
        public void SetValue(string name, string value) {
            CheckWritable();
            row.SetIndexedValue(Qualify(name), value);
        }
        public void SetValue(string name, string value, int index) {
            CheckWritable();
            // With prefix "qb", SetValue("Name", v, 0) writes "qb:Name#1".
            row.SetIndexedValue(Qualify(name) + "#" + (index + 1), value);
        }
        public void SetValues(string name, ArrayList values) {
            CheckWritable();
            LineItemList list = null;
            if (values != null) {
                list = new LineItemList();
                foreach (object value in values) {
                    // Null items stay null; others are stored as their ToString text.
                    list.Add(value == null ? null : value.ToString());
                }
            }
            row.PutValues(Qualify(name), list);
        }
        public void Remove(string name) {
            CheckWritable();
            // The name is not qualified here, so with a prefix set, "Name" does not reach a value
            // written as "qb:Name".
            row.RemoveItem(name);
        }
        public void CopyFrom(IPropertyMap other) {
            CheckWritable();
            if (other is DataServiceAdapter) {
                // Another adapter is merged row to row; any other map is copied name by name
                // below, with names unqualified.
                row.MergeFrom(((DataServiceAdapter)other).row, true);
                return;
            }
            foreach (string name in other.GetNames()) {
                row.PutValues(name, DataRow2.ToList(other.GetValues(name)));
            }
        }
        public void SetReadOnly(bool readOnly) {
            this.readOnly = readOnly;
        }
        public bool IsReadOnly() {
            return readOnly;
        }
        public Hashtable GetAttributes() {
            return positions;
        }
        public void SetAttributes(Hashtable attributes) {
            positions = attributes;
        }
        public int IndexOf(string name) {
            string[] names = GetNames();
            for (int i = 0; i < names.Length; i++) {
                // Compared without case; returns -1 when no name matches.
                if (string.Equals(names[i], name, System.StringComparison.OrdinalIgnoreCase)) {
                    return i;
                }
            }
            return -1;
        }
        public ArrayList GetEntries() {
            return entries;
        }
        public void SetEntries(ArrayList entries) {
            this.entries = entries;
        }
        public string GetName(int index) {
            string[] names = GetNames();
            // An out-of-range index gives null rather than throwing.
            return index >= 0 && index < names.Length ? names[index] : null;
        }
        public string GetValue(int index, int valueIndex) {
            if (entries != null) {
                // With entries set, only value index 0 is answered, and only when the entry is a
                // string; other entries and indexes give null.
                object entry = index >= 0 && index < entries.Count ? entries[index] : null;
                return valueIndex == 0 ? entry as string : null;
            }
            string name = GetName(index);
            // Without entries, the index picks a name in GetNames order and valueIndex is 0-based
            // as in GetValue(name, index).
            return name == null ? null : GetValue(name, valueIndex);
        }
        public int GetCount(int index) {
            string name = GetName(index);
            // An index with no name counts as 0 values.
            return name == null ? 0 : GetCount(name);
        }

        // the names callers use
        public string PX(string name) { return GetValue(name); }
        public string GetProperty(string name) { return GetValue(name); }
        public string GetString(string name) { return GetValue(name); }
        public void Po(string name, string value) { SetValue(name, value); }
        public void SetString(string name, string value) { SetValue(name, value); }
        public int Pk(string name) { return GetCount(name); }
        public int GetIndexCount(string name) { return GetCount(name); }
        public int CountKEY(string name) { return GetCount(name); }
        public int GetValueCount(string name) { return GetCount(name); }
        public int getCount(string name) { return GetCount(name); }
        /// <summary>
        /// GetNames passes "*" here. The false flag differs from the true that GetValues and
        /// GetCount pass.
        /// </summary>
        public string[] Pg(string pattern) {
            LineItemList names = row.GetList(pattern, false);
            string[] result = new string[names.U()];
            for (int i = 0; i < result.Length; i++) {
                result[i] = (string)names.J(i);
            }
            return result;
        }
        public string[] FindNames(string pattern) { return Pg(pattern); }
        public string[] FindKeys(string pattern) { return Pg(pattern); }
        public string[] ListKEY(string pattern) { return Pg(pattern); }
        public string[] getNames(string pattern) { return Pg(pattern); }
        /// <summary>
        /// Unlike Pg(string), this overload reads the value at a 0-based index of one name.
        /// </summary>
        public string Pg(string name, int index) { return GetValue(name, index); }
        public string[] PA() { return GetNames(); }
        public void Pu(IPropertyMap other) { CopyFrom(other); }
        public void T(string name, string value, int index) { SetValue(name, value, index); }
        /// <summary>
        /// True only while an entries list is set.
        /// </summary>
        public bool PL() { return entries != null; }
        public Hashtable PT() { return GetAttributes(); }
        public ArrayList PC() { return GetEntries(); }
    }
}
