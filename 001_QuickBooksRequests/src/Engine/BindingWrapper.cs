/*
 * Shows an IStringResolver as a data item named by its key name, each setting holding at most one
 * value: reads ask the source, and writes hand the name and value to its SetValue.
 */
namespace QuickBooksRequests {
    // A settings source (IStringResolver: query, where clause, update fields, connection settings) seen by the
    // scripts as an item named by its key name: reads and writes go to the source.
    internal sealed class BindingWrapper : DataRow2 {
        private IStringResolver source;

        public BindingWrapper(IStringResolver source) : base(source.GetKeyName()) {
            this.source = source;
        }
        public override string GetText(string name, bool recursive) {
            return source.GetValue(name);
        }
        public override string GetTextAt(string name, bool recursive, int index) {
            // Only position 1 exists; any other index gives null.
            return index == 1 ? source.GetValue(name) : null;
        }
        public override int GetCount(string name, bool recursive) {
            // A setting counts as present when the source gives a non-null value.
            return source.GetValue(name) == null ? 0 : 1;
        }
        public override LineItemList GetValues(string name, bool recursive) {
            string value = source.GetValue(name);
            return value == null ? null : ToList(new string[] { value });
        }
        public override LineItemList GetList(string pattern, bool recursive) {
            LineItemList names = new LineItemList();
            foreach (string name in source.GetKeys()) {
                // Filters the source's keys with a case-insensitive pattern; a null pattern or "*"
                // keeps all of them.
                if (Matches(pattern, name, true)) {
                    names.Add(name);
                }
            }
            return names;
        }
        public override void PutValue(string name, string value) {
            source.SetValue(name, value);
        }
        /// <summary>
        /// The name goes to the source unchanged, so a "#" suffix is not read as an index here.
        /// </summary>
        public override void SetIndexedValue(string name, string value) {
            source.SetValue(name, value);
        }
    }
}
