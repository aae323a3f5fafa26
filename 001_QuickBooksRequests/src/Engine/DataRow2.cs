/*
 * Holds an engine data item as ordered lists: named attributes, each with an ordered list of
 * values, prefix and URI declarations, and child items. Name comparisons follow ignoreCase
 * (ordinal, case-insensitive by default), including prefixes and child names. Lookups go through
 * Find, which tries the exact name, then, for a name without a colon, any prefixed attribute with
 * that local name, then, when recursive, each child depth-first, so the item's own attributes
 * shadow its children's. Attribute writes in this class land on the item's own list through
 * Obtain, and BaseName turns a "#" suffix into the index that readers and SetIndexedValue use.
 */
using System.Collections.Generic;

namespace QuickBooksRequests {
    // Engine data item: named multi-valued attributes ("prefix:name"), namespace declarations and child items
    // (whose attributes the item shows through when asked recursively, as _output shows its _input).
    // A name ending in "#" appends a value, "name#N" addresses the N-th value (1-based). Unprefixed names that are
    // not found also match a prefixed attribute with the same local name. Lookups may descend into child items.
    internal class DataRow2 {
        /// <summary>
        /// One attribute: its name as first written and its values in order; an attribute with no
        /// values still counts as present for Find.
        /// </summary>
        internal sealed class Attribute {
            internal string Name;
            internal List<string> Values = new List<string>();
            internal Attribute(string name) { Name = name; }
        }

        /// <summary>
        /// The item's name, matched by GetChild and kept by the copies.
        /// </summary>
        internal string akp = "";
        /// <summary>
        /// Chooses OrdinalIgnoreCase or Ordinal for every name comparison and for the pattern
        /// matches of RemoveItem and CollectNames; N copies it, while YC results and GetChild's new
        /// children keep the default.
        /// </summary>
        internal bool ignoreCase = true;
        private readonly List<Attribute> attributes = new List<Attribute>();
        private readonly List<DataRow2> children = new List<DataRow2>();
        /// <summary>
        /// Each entry is a {prefix, uri} pair; SetValue drops earlier pairs of its prefix before
        /// adding, so a prefix declared through it has one pair.
        /// </summary>
        private readonly List<string[]> namespaces = new List<string[]>();

        public DataRow2() {
        }
        public DataRow2(string name) {
            akp = name;
        }
        public string Name {
            get { return akp; }
            set { akp = value; }
        }

        /// <summary>
        /// "Qty" gives 0, "Qty#" gives -1 (append), "Qty#3" gives 3, and "Qty#x" gives 0 because
        /// TryParse fails; the part before the first "#" is returned.
        /// </summary>
        private static string BaseName(string name, out int index) {
            index = 0;
            int hash = name.IndexOf('#');
            if (hash < 0) {
                return name;
            }
            string position = name.Substring(hash + 1);
            index = position.Length == 0 ? -1 : (int.TryParse(position, out index) ? index : 0);
            return name.Substring(0, hash);
        }
        private static string LocalName(string name) {
            int colon = name.IndexOf(':');
            int at = name.IndexOf('@');
            return colon < 0 || (at >= 0 && at < colon) ? null : name.Substring(colon + 1);
        }
        private bool SameName(string a, string b) {
            return string.Equals(a, b, ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal);
        }
        internal static bool Matches(string pattern, string name, bool ignoreCase) {
            return pattern == null || pattern == "*" || LikeMatcher.Matches(name, pattern, ignoreCase);
        }
        internal Attribute Find(string name, bool recursive) {
            if (name == null) {
                return null;
            }
            foreach (Attribute attribute in attributes) {
                if (SameName(attribute.Name, name)) {
                    return attribute;
                }
            }
            // The local-name step runs only for names without a colon: asking "id" finds "ns:id"
            // when no attribute is named "id" exactly, the first such in insertion order winning,
            // while "ns:id" never finds "x:id".
            if (LocalName(name) == null && name.IndexOf(':') < 0) {
                foreach (Attribute attribute in attributes) {
                    string local = LocalName(attribute.Name);
                    if (local != null && SameName(local, name)) {
                        return attribute;
                    }
                }
            }
            // Children are searched only after all own attributes, each to full depth before the
            // next, so the first match in that order wins.
            if (recursive) {
                foreach (DataRow2 child in children) {
                    Attribute found = child.Find(name, true);
                    if (found != null) {
                        return found;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Exact name only, with no local-name fallback; a missing attribute is appended empty for
        /// the caller to fill.
        /// </summary>
        private Attribute Obtain(string name) {
            foreach (Attribute attribute in attributes) {
                if (SameName(attribute.Name, name)) {
                    return attribute;
                }
            }
            Attribute created = new Attribute(name);
            attributes.Add(created);
            return created;
        }
        internal static LineItemList ToList(IEnumerable<string> values) {
            LineItemList list = new LineItemList();
            foreach (string value in values) {
                list.Add(value);
            }
            return list;
        }

        // readable members (overridden by ForwardingItem and BindingWrapper)
        public virtual void SetValue(string prefix, string uri) {
            SetPair(prefix, null);
            namespaces.Add(new string[] { prefix, uri });
        }
        public virtual void SetPair(string prefix, string uri) {
            // A null uri drops every pair of the prefix; otherwise only pairs with exactly that
            // uri go.
            namespaces.RemoveAll(ns => SameName(ns[0], prefix) && (uri == null || ns[1] == uri));
        }
        public virtual IKeyReference GetAllEntries() {
            IKeyReference result = new IKeyReference();
            foreach (string[] ns in namespaces) {
                result.l(ns[0], ns[1]);
            }
            return result;
        }
        public virtual void AddChild(DataRow2 child) {
            // Null, the item itself and a child already in the list are ignored; the child is
            // stored as is, not copied.
            if (child != null && child != this && !children.Contains(child)) {
                children.Add(child);
            }
        }
        public virtual DataRow2 GetChild(string name, bool create) {
            foreach (DataRow2 child in children) {
                if (SameName(child.akp, name)) {
                    return child;
                }
            }
            if (!create) {
                return null;
            }
            // With create, a new empty child is appended, so repeated calls with the same name
            // return that one child.
            DataRow2 created = new DataRow2(name);
            children.Add(created);
            return created;
        }
        public virtual void SetAttribute(string name, string value) {
            // Sets only when the item itself has no attribute of that base name, checked without
            // children but with the local-name step, so "id" is left alone when "ns:id" exists.
            if (Find(BaseName(name, out int index), false) == null) {
                SetIndexedValue(name, value);
            }
        }
        public virtual void RemoveItem(string pattern) {
            // A null pattern or "*" removes every attribute; children and namespaces stay.
            attributes.RemoveAll(a => Matches(pattern, a.Name, ignoreCase));
        }
        public virtual void Clear() {
            attributes.Clear();
            children.Clear();
            namespaces.Clear();
        }
        // copies the attributes seen through the source (its own, then its children's) and its namespaces
        public virtual void MergeFrom(DataRow2 source, bool overwrite) {
            if (source == null || source == this) {
                return;
            }
            // Names come from the source and its children; without overwrite, each name this item
            // already holds is skipped, and the values copied are those GetValues finds first, the
            // source's own before its children's.
            LineItemList names = source.GetList(null, true);
            for (int i = 0; i < names.U(); i++) {
                string name = (string)names.J(i);
                if (overwrite || Find(name, false) == null) {
                    PutValues(name, source.GetValues(name, true));
                }
            }
            IKeyReference declared = source.GetAllEntries();
            KeyIterator prefixes = declared.G();
            while (prefixes.Pr()) {
                string prefix = (string)prefixes.Ph();
                // Prefixes follow the same rule: without overwrite, a prefix this item already
                // declares keeps its uri.
                if (overwrite || PY(prefix) == null) {
                    SetValue(prefix, (string)declared.a(prefix));
                }
            }
        }
        public virtual string GetText(string name, bool recursive) {
            // "Qty#2" reads the second value, while "Qty" and "Qty#" both read the first.
            string baseName = BaseName(name, out int index);
            return GetTextAt(baseName, recursive, index > 0 ? index : 1);
        }
        public virtual string GetTextAt(string name, bool recursive, int index) {
            Attribute attribute = Find(name, recursive);
            // Positions are 1-based; an out-of-range position or a missing attribute gives null.
            return attribute == null || index < 1 || index > attribute.Values.Count ? null : attribute.Values[index - 1];
        }
        public virtual int GetCount(string name, bool recursive) {
            // Any "#" suffix is dropped, so "Qty#2" counts all values of Qty.
            Attribute attribute = Find(BaseName(name, out int index), recursive);
            return attribute == null ? 0 : attribute.Values.Count;
        }
        public virtual LineItemList GetValues(string name, bool recursive) {
            Attribute attribute = Find(BaseName(name, out int index), recursive);
            return attribute == null ? null : ToList(attribute.Values);
        }
        public virtual string GetFirstValue(string name, bool recursive) {
            return GetText(name, recursive);
        }
        public virtual string GetValue(string name) {
            // Always searches children too, unlike GetKeys.
            return GetText(name, true);
        }
        public virtual LineItemList GetKeys() {
            return GetList(null, false);
        }
        public virtual LineItemList GetList(string pattern, bool recursive) {
            List<string> names = new List<string>();
            CollectNames(pattern, recursive, names);
            return ToList(names);
        }
        private void CollectNames(string pattern, bool recursive, List<string> names) {
            foreach (Attribute attribute in attributes) {
                // Duplicates are dropped by name comparison, so a child attribute named like an
                // own one appears once, at the own attribute's place.
                if (Matches(pattern, attribute.Name, ignoreCase) && !names.Exists(n => SameName(n, attribute.Name))) {
                    names.Add(attribute.Name);
                }
            }
            if (recursive) {
                foreach (DataRow2 child in children) {
                    child.CollectNames(pattern, true, names);
                }
            }
        }
        public virtual bool ContainsValue(string name, string value) {
            // The name lookup follows ignoreCase, but the value must match exactly.
            Attribute attribute = Find(BaseName(name, out int index), true);
            return attribute != null && attribute.Values.Contains(value);
        }
        // sets a value; "name#" appends, "name#N" sets the N-th value
        public virtual void SetIndexedValue(string name, string value) {
            // "Qty#" appends; with values ["a"], setting "Qty#3" to "c" pads to ["a", "", "c"]; a
            // plain name or an unparsable suffix replaces all values of the base name with one.
            string baseName = BaseName(name, out int index);
            if (index == 0) {
                PutValue(baseName, value);
                return;
            }
            List<string> values = Obtain(baseName).Values;
            if (index < 0) {
                values.Add(value);
                return;
            }
            while (values.Count < index) {
                values.Add("");
            }
            values[index - 1] = value;
        }
        public virtual void PutValue(string name, string value) {
            // A null value removes the attribute instead of storing null.
            if (value == null) {
                PutValues(name, null);
                return;
            }
            List<string> values = Obtain(name).Values;
            values.Clear();
            values.Add(value);
        }
        public virtual void PutValues(string name, LineItemList values) {
            if (values == null) {
                // Removes every attribute of that name; an empty list instead keeps the attribute
                // with no values.
                attributes.RemoveAll(a => SameName(a.Name, name));
                return;
            }
            List<string> target = Obtain(name).Values;
            target.Clear();
            for (int i = 0; i < values.U(); i++) {
                target.Add((string)values.J(i));
            }
        }
        public virtual void PutAllValues(LineItemList entries) {
            // Entries must be Attribute objects, such as F returns; existing attributes are
            // dropped first, and entries sharing a name have their values joined.
            attributes.Clear();
            for (int i = 0; entries != null && i < entries.U(); i++) {
                Attribute entry = (Attribute)entries.J(i);
                Obtain(entry.Name).Values.AddRange(entry.Values);
            }
        }

        // short names used by the engine and the operations
        public string S(string name) {
            return GetValue(name);
        }
        public void YZ(string name, string value) {
            SetIndexedValue(name, value);
        }
        public void YZ(string pattern) {
            RemoveItem(pattern);
        }
        public void PV(string name, string value) {
            PutValue(name, value);
        }
        public void PV(string name, LineItemList values) {
            PutValues(name, values);
        }
        public LineItemList Yj(string name, bool recursive) {
            return GetValues(name, recursive);
        }
        public string Yq(string name, bool recursive) {
            return GetFirstValue(name, recursive);
        }
        // a column key; the reader asks a table's column as "table.column", which a row of that table names "column";
        // a row pushed per line carries the lines so far (JournalEntryBase.WriteLineOutput appends name#): its last value
        public string Yh(KeyDescriptor key, bool recursive) {
            if (key == null) {
                return null;
            }
            int dot = key.s.IndexOf('.');
            // For the key "Invoice.Amount" with no attribute of that name, "Amount" is read
            // instead.
            string name = dot > 0 && Find(key.s, recursive) == null ? key.s.Substring(dot + 1) : key.s;
            // Without "#" the last value is read: values ["10", "20"] give "20", and no values
            // give null through position 0.
            return name.IndexOf('#') < 0 ? GetTextAt(name, recursive, GetCount(name, recursive)) : GetText(name, recursive);
        }
        public LineItemList Yn(string pattern, bool recursive) {
            return GetList(pattern, recursive);
        }
        public LineItemList y(string pattern) {
            return GetList(pattern, false);
        }
        public LineItemList GetKeys(string pattern) {
            return GetList(pattern, false);
        }
        public string l(string name, int index) {
            return GetTextAt(name, true, index);
        }
        public int e(string name) {
            return GetCount(name, true);
        }
        public void YE(DataRow2 source) {
            MergeFrom(source, false);
        }
        public void YE(string name, string value) {
            SetAttribute(name, value);
        }
        public void Yd(DataRow2 source, bool overwrite) {
            MergeFrom(source, overwrite);
        }
        public void PY(string prefix, string uri) {
            SetValue(prefix, uri);
        }
        public string PY(string prefix) {
            return (string)GetAllEntries().a(prefix);
        }
        public void PP(string prefix, string uri) {
            SetPair(prefix, uri);
        }
        public IKeyReference Pf() {
            return GetAllEntries();
        }
        public LineItemList M() {
            // Prefixes in declaration order.
            return ToList(namespaces.ConvertAll(ns => ns[0]));
        }
        public LineItemList Pw() {
            LineItemList list = new LineItemList();
            // The list holds the child items themselves, not copies.
            foreach (DataRow2 child in children) {
                list.Add(child);
            }
            return list;
        }
        public LineItemList F() {
            LineItemList list = new LineItemList();
            foreach (Attribute attribute in attributes) {
                // Each attribute is copied with its own value list, so changing the result leaves
                // this item intact; the result can be handed back to U.
                Attribute copy = new Attribute(attribute.Name);
                copy.Values.AddRange(attribute.Values);
                list.Add(copy);
            }
            return list;
        }
        public void U(LineItemList entries) {
            PutAllValues(entries);
        }
        // a flat item holding the attributes matching the pattern
        public DataRow2 YC(string pattern, bool recursive) {
            // The result keeps the name but no children, namespaces or ignoreCase setting; a name
            // found in several places takes the values GetValues finds first.
            DataRow2 result = new DataRow2(akp);
            LineItemList names = GetList(pattern, recursive);
            for (int i = 0; i < names.U(); i++) {
                string name = (string)names.J(i);
                result.PutValues(name, GetValues(name, recursive));
            }
            return result;
        }
        public static DataRow2 N(DataRow2 item, bool deep) {
            if (item == null) {
                return null;
            }
            DataRow2 copy = new DataRow2(item.akp);
            // Values are copied into new lists, while namespace pairs are shared arrays; without
            // deep, the copy has no children at all.
            copy.ignoreCase = item.ignoreCase;
            LineItemList names = item.GetKeys();
            for (int i = 0; i < names.U(); i++) {
                copy.PutValues((string)names.J(i), item.GetValues((string)names.J(i), false));
            }
            foreach (string[] ns in item.namespaces) {
                copy.namespaces.Add(ns);
            }
            if (deep) {
                foreach (DataRow2 child in item.children) {
                    copy.children.Add(N(child, true));
                }
            }
            return copy;
        }
        public static DataRow2 Copy(DataRow2 item, bool deep) {
            // Copy and R give the same result as N.
            return N(item, deep);
        }
        public static DataRow2 R(DataRow2 item, bool deep) {
            return N(item, deep);
        }
    }
}
