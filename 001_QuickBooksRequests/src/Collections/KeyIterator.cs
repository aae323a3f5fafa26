/*
 * Copies the collection into an array when constructed, so later changes to the source do not
 * show. One position counter serves both styles: Ph returns the item at that position and then
 * advances, while MoveNext advances and Current reads the item just passed.
 */
using System.Collections;

namespace QuickBooksRequests {
    /// <summary>Iterator over a snapshot of keys or items (java.util.Enumeration/Iterator port), also usable MoveNext()/Current() style.</summary>
    internal class KeyIterator {
        private readonly object[] items;
        private int position;

        public KeyIterator(ICollection items) {
            this.items = new object[items.Count];
            items.CopyTo(this.items, 0);
        }

        public bool Pr() { return this.position < this.items.Length; }
        /// <summary>
        /// Past the end this throws IndexOutOfRangeException, so check Pr first.
        /// </summary>
        public object Ph() { return this.items[this.position++]; }
        public bool HasNext() { return this.Pr(); }
        public object Next() { return this.Ph(); }

        public bool MoveNext() {
            if (!this.Pr()) {
                return false;
            }
            this.position++;
            return true;
        }

        public object Current() { return this.items[this.position - 1]; }
    }
}
