/*
 * Holds a growable list of additional-contact entries and writes them out as consecutive XML
 * elements. Each entry is an AdditionalContactRef created with version strings "12.0", either from
 * raw text passed to AddEntry or as a blank slot from SetCount. Entries are reached by position
 * through GetContactAt, which the name and value accessors share. BuildXml skips entries without a
 * value and joins the XML of the rest. Items is created lazily by AddEntry, so AddEntry should run
 * before SetCount or the positional accessors.
 */
namespace QuickBooksRequests {
    internal sealed class AdditionalContactList : LineGroup {
        internal AdditionalContactList(object parent, string name, string sourceName, string targetName, string elementName, int requiredLevel, int categoryLevel, int flags) : base(parent, name, sourceName, targetName, elementName, requiredLevel, categoryLevel, flags) {
        }
        /// <summary>
        /// The raw value goes into the entry's cached value rather than into its name or value
        /// fields, so BuildXml later emits that text verbatim unless the entry is marked skipped.
        /// </summary>
        public override void AddEntry(string value) {
            if (Items == null) {
                Items = new ConnectionList();
            }
            AdditionalContactRef contact = new AdditionalContactRef();
            contact.SetMinVersion("12.0");
            contact.SetAltVersion("12.0");
            contact.SetCachedValue(value);
            Items.Add(contact);
        }
        internal override string BuildXml() {
            if (Items == null) {
                return "";
            }
            string xml = "";
            // Entries are written in list order and simply concatenated, with no wrapping element
            // around the group; an empty or all-blank list yields "".
            for (int index = 0; index < Items.ig(); index++) {
                AdditionalContactRef contact = (AdditionalContactRef)Items.I(index);
                if (contact.HasValue()) {
                    xml += contact.IsFlagged();
                }
            }
            return xml;
        }
        public int GetItems() {
            return Items.ig();
        }
        public void SetCount(int count) {
            // A negative difference means the list is longer than requested and is passed to
            // Items.a(count); otherwise blank entries are appended, e.g. count 3 with 1 existing
            // entry adds 2 new refs carrying version "12.0" but no cached value.
            int missing = count - GetItems();
            if (missing < 0) {
                Items.a(count);
            } else {
                while (missing > 0) {
                    AdditionalContactRef contact = new AdditionalContactRef();
                    contact.SetMinVersion("12.0");
                    contact.SetAltVersion("12.0");
                    Items.Add(contact);
                    missing--;
                }
            }
        }
        public AdditionalContactRef GetContactAt(int index) {
            // Out-of-range indexes, including negatives, give null here, which makes the getters
            // below return "" and the setters do nothing instead of throwing.
            if (index < 0 || index >= GetItems()) {
                return null;
            }
            return (AdditionalContactRef)Items.I(index);
        }
        public string GetContactNameAt(int index) {
            AdditionalContactRef contact = GetContactAt(index);
            if (contact == null) {
                return "";
            }
            return contact.GetRequirement();
        }
        public string GetContactValueAt(int index) {
            AdditionalContactRef contact = GetContactAt(index);
            if (contact == null) {
                return "";
            }
            return contact.GetContactValue();
        }
        public void SetContactNameAt(int index, string value) {
            AdditionalContactRef contact = GetContactAt(index);
            if (contact != null) {
                contact.SetContactName(value);
            }
        }
        public void SetContactValueAt(int index, string value) {
            AdditionalContactRef contact = GetContactAt(index);
            if (contact != null) {
                contact.SetContactValue(value);
            }
        }
    }
}
