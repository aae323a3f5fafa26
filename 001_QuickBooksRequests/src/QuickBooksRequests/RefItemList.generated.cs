/*
 * Collects entries by wrapping each raw value passed to AddEntry in a new LinkedTxn, creating the
 * Items list on first use.
 */
namespace QuickBooksRequests {
    internal sealed class RefItemList : LineGroup {
        internal RefItemList(object parent, string name, string sourceName, string targetName, string elementName, int requiredLevel, int categoryLevel, int flags) : base(parent, name, sourceName, targetName, elementName, requiredLevel, categoryLevel, flags) {
        }
        public override void AddEntry(string value) {
            if (Items == null) {
                Items = new ConnectionList();
            }
            Items.Add(new LinkedTxn(value));
        }
    }
}
