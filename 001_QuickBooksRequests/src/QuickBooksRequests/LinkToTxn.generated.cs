/*
 * Pairs a transaction ID and a transaction line ID as two text children that serialize inside a
 * fixed <LinkToTxn> element. The composite counts as having a value when either ID is set.
 */
namespace QuickBooksRequests {
    internal sealed class LinkToTxn : CompositeField {
        private TextField txnId;
        private TextField txnLineId;
        public LinkToTxn(object parent, string name, string elementName, int requiredLevel, int categoryLevel, int flags) : base(parent, name, elementName, requiredLevel, categoryLevel, flags) {
            txnId = new TextField(parent, "", "TxnId", "TxnID", 0, 2, 1);
            txnLineId = new TextField(parent, "", "TxnLineId", "TxnLineID", 0, 2, 1);
            ChildCount = 2;
            Children = new FieldBase[2];
            Children[0] = txnId;
            Children[1] = txnLineId;
        }
        internal override bool HasValue() {
            // Either ID alone is enough, so a link with only a line ID is still written out.
            return txnId.HasValue() || txnLineId.HasValue();
        }
        public override string OpenTag() {
            return "<LinkToTxn>";
        }
        public override string CloseTag() {
            return "</LinkToTxn>";
        }
        /// <summary>
        /// Despite its name, it returns the TxnID text; ParentHasUpdate below likewise returns the
        /// TxnLineID text.
        /// </summary>
        public string IsFlagged() {
            return txnId.GetValue();
        }
        public string ParentHasUpdate() {
            return txnLineId.GetValue();
        }
        public void SetTxnId(string value) {
            txnId.AssignValue(value);
        }
        public void SetTxnLineId(string value) {
            txnLineId.AssignValue(value);
        }
    }
}
