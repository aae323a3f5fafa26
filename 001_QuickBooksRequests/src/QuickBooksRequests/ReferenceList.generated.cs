/*
 * A list of ListReferenceField entries whose ID and full name can each be read or set by position.
 * The list is created in the constructor, and the base receives name while this class stores label
 * in fieldName. Entries added from raw values use TargetName as their element name, while blank
 * slots from EnsureCount use SourceName. BuildXml writes only entries that have a value, in the
 * list's current mode.
 */
namespace QuickBooksRequests {
    internal sealed class ReferenceList : LineGroup {
        public ReferenceList(object parent, string label, string name, string sourceName, string targetName, string elementName, int requiredLevel, int categoryLevel, int flags) : base(parent, name, sourceName, targetName, elementName, requiredLevel, categoryLevel, flags) {
            fieldName = label;
            Items = new ConnectionList();
        }
        internal override string BuildXml() {
            if (Items == null) {
                return "";
            }
            string xml = "";
            for (int index = 0; index < Items.ig(); index++) {
                ListReferenceField field = (ListReferenceField)Items.I(index);
                if (field.HasValue()) {
                    // Copying currentMode into each field keeps entries serialized consistently
                    // with the container.
                    field.currentMode = currentMode;
                    xml += field.BuildXml();
                }
            }
            return xml;
        }
        public override void AddEntry(string value) {
            // The raw value is parsed by the field's SetValue, unlike the setters below, which set
            // the ID or the full name individually.
            ListReferenceField field = new ListReferenceField(GetParent(), "", TargetName, TargetName, GetRequiredLevel(), GetCategoryLevel(), GetFlags());
            field.SetValue(value);
            Items.Add(field);
        }
        public string GetValueAt(int index) {
            if (index >= Items.ig()) {
                return "";
            }
            return ((ListReferenceField)Items.F(index)).GetListId();
        }
        public string GetNameAt(int index) {
            if (index >= Items.ig()) {
                return "";
            }
            return ((ListReferenceField)Items.F(index)).GetFullName();
        }
        public void SetValueAt(int index, string value) {
            // Grows the list to index + 1 before setting the list ID; SetXmlAt grows it the same
            // way but sets the full name.
            if (index >= Items.ig()) {
                EnsureCount(index + 1);
            }
            ((ListReferenceField)Items.F(index)).SetListId(value);
        }
        public void SetXmlAt(int index, string value) {
            if (index >= Items.ig()) {
                EnsureCount(index + 1);
            }
            ((ListReferenceField)Items.F(index)).SetFullName(value);
        }
        public void EnsureCount(int count) {
            if (count < Items.ig()) {
                Items.a(count);
            } else {
                // Padding entries are built with SourceName, so slots created here use a different
                // element name from entries added through AddEntry.
                while (Items.ig() < count) {
                    ListReferenceField field = new ListReferenceField(GetParent(), "", SourceName, SourceName, GetRequiredLevel(), GetCategoryLevel(), GetFlags());
                    Items.Add(field);
                }
            }
        }
        public int GetItems() {
            return Items.ig();
        }
    }
}
