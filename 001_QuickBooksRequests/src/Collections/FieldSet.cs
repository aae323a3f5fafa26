using System.Collections;
using System.Collections.Generic;

namespace QuickBooksRequests {
    /// <summary>Generic java.util.ArrayList-style list (field names, depths, pending bindings) over List&lt;T&gt;.</summary>
    internal class FieldSet<T> : List<T> {

        public int Size() { return this.Count; }
        public int B() { return this.Count; }
        public int GetCount() { return this.Count; }

        public T W(int index) { return this[index]; }
        public T t(int index) { return this[index]; }
        public T GetAt(int index) { return this[index]; }

        /// <summary>Removes the item at the index and returns it.</summary>
        public T e(int index) {
            T item = this[index];
            this.RemoveAt(index);
            return item;
        }

        public void p(FieldSet<T> items) { this.AddRange(items); }

        /// <summary>Whether an equal item is in the list; false for an item of another type (List.contains(Object)).</summary>
        public bool Contains(object item) { return ((IList)this).Contains(item); }
    }
}
