/*
 * Adds alias methods to ArrayList for counting, indexed reading, adding, inserting, removing and
 * resizing, each passing straight to the base list. SetSize truncates the list or pads it with
 * nulls, and W wraps the list in a KeyIterator. NodeList adds nothing of its own.
 */
using System.Collections;

namespace QuickBooksRequests {
    /// <summary>The project's untyped list (a java.util.Vector port over ArrayList) for rows, names, arguments and child elements.</summary>
    internal class LineItemList : ArrayList {

        public LineItemList() {
        }

        /// <summary>
        /// ArrayList's collection constructor copies the element references into a new list, so the
        /// two lists share the same items.
        /// </summary>
        public LineItemList(LineItemList items) : base(items) {
        }

        public int U() { return base.Count; }
        public int y() { return base.Count; }
        public int Size() { return base.Count; }
        public int GetSize() { return base.Count; }
        public int GetCount() { return base.Count; }
        /// <summary>
        /// Hides the inherited Count property with a method, so code typed as LineItemList calls
        /// Count() while code typed as ArrayList still reads the property.
        /// </summary>
        public new int Count() { return base.Count; }

        public object t(int index) { return this[index]; }
        public object J(int index) { return this[index]; }
        public object R(int index) { return this[index]; }
        public object Get(int index) { return this[index]; }
        public object GetAt(int index) { return this[index]; }
        public object ItemAt(int index) { return this[index]; }
        public object ElementAt(int index) { return this[index]; }

        public void v(object item) { this.Add(item); }
        /// <summary>
        /// Inserting shifts later items up by one. The one-argument overload removes the item at
        /// the index and shifts later items down.
        /// </summary>
        public void e(int index, object item) { this.Insert(index, item); }
        public void e(int index) { this.RemoveAt(index); }
        public void SetAt(int index, object item) { this[index] = item; }

        public void a(int size) { SetSize(this, size); }

        /// <summary>Truncates the list to the size, or pads it with nulls (Vector.setSize); ConnectionList.a too.</summary>
        internal static void SetSize(ArrayList list, int size) {
            // For example, 5 items with size 3 remove indices 3 and 4, while size 7 appends two
            // nulls. A negative size makes RemoveRange throw.
            if (size < list.Count) {
                list.RemoveRange(size, list.Count - size);
            }
            while (list.Count < size) {
                list.Add(null);
            }
        }

        public KeyIterator W() { return new KeyIterator(this); }
        public KeyIterator GetIterator() { return this.W(); }
    }

    /// <summary>Another name for LineItemList.</summary>
    internal class NodeList : LineItemList {
    }
}
