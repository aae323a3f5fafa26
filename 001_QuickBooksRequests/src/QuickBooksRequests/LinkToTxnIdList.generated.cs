/*
 * Keeps a list of LinkToTxnID text fields plus a cursor, currentIndex, so callers can read and
 * write either at the cursor or at an explicit index. Entries come from XML fragments through
 * AddEntry or as blanks through EnsureCount, and each new field copies this list's parent,
 * required level, category level and flags. SetValueAt grows the list on demand. BuildXml writes
 * only the entries that have values.
 */
namespace QuickBooksRequests {
    using System;
    internal sealed class LinkToTxnIdList : LineGroup {
        private int currentIndex = 0;
        public LinkToTxnIdList(object parent, string name, string sourceName, string targetName, string elementName, int requiredLevel, int categoryLevel, int flags) : base(parent, name, sourceName, targetName, elementName, requiredLevel, categoryLevel, flags) {
            currentIndex = 0;
            Items = new ConnectionList();
        }
        internal override string BuildXml() {
            if (Items == null) {
                return "";
            }
            string xml = "";
            for (int index = 0; index < Items.ig(); index++) {
                TextField field = (TextField)Items.I(index);
                if (field.HasValue()) {
                    // The list's currentMode is pushed into each field before it is built, so
                    // every entry is serialized in the same mode as its container.
                    field.currentMode = currentMode;
                    xml += field.BuildXml();
                }
            }
            return xml;
        }
        public override void AddEntry(string xml) {
            if (Items == null) Items = new ConnectionList();
            TextField field = new TextField(GetParent(), "", "LinkToTxnID", "LinkToTxnID", GetRequiredLevel(), GetCategoryLevel(), GetFlags());
            string openTag = "<" + field.ResolveElementName() + ">";
            string closeTag = "</" + field.ResolveElementName() + ">";
            // Only the first pair of LinkToTxnID tags in the fragment is used. For
            // "<LinkToTxnID>ABC</LinkToTxnID>", start is 0 + 13 = 13 and end is 16, the bounds of
            // "ABC", and both are passed to TextCodec.B.
            int start = xml.IndexOf(openTag) + openTag.Length;
            int end = xml.IndexOf(closeTag);
            field.SetValue(TextCodec.B(xml, start, end));
            Items.Add(field);
        }
        /// <summary>
        /// Returns the value at the cursor rather than a collection; it is "" when the cursor is at
        /// or past the end.
        /// </summary>
        public string GetItems() {
            return GetValueAt(currentIndex);
        }
        public string GetValueAt(int index) {
            if (index >= Items.ig()) {
                return "";
            }
            return ((TextField)Items.F(index)).GetValue();
        }
        public void SetCurrentValue(string value) {
            SetValueAt(currentIndex, value);
        }
        public void SetValueAt(int index, string value) {
            // Writing past the end first grows the list to index + 1 entries, so Items.F(index)
            // has a field to update; for example, index 4 on a two-entry list adds three blanks.
            if (index >= Items.ig()) {
                EnsureCount(index + 1);
            }
            ((TextField)Items.F(index)).AssignValue(value);
        }
        public void EnsureCount(int count) {
            if (count < Items.ig()) {
                Items.a(count);
            } else {
                // Blank entries are appended while Items.ig() is below count; a smaller count is
                // passed to Items.a(count) instead.
                while (Items.ig() < count) {
                    TextField field = new TextField(GetParent(), "", "LinkToTxnID", "LinkToTxnID", GetRequiredLevel(), GetCategoryLevel(), GetFlags());
                    Items.Add(field);
                }
            }
        }
        /// <summary>
        /// Returns the cursor position despite its name, while IsLocked below returns Items.ig().
        /// </summary>
        public int IsReady() {
            return currentIndex;
        }
        public void SetCurrentIndex(int index) {
            currentIndex = index;
        }
        public int IsLocked() {
            return Items.ig();
        }
    }
}
