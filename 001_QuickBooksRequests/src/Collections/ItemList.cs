using System;
using System.Collections;
using System.Collections.Generic;

namespace QuickBooksRequests {
    /// <summary>The project's generic list (a java.util.ArrayList port over List&lt;T&gt;), with the Java-style names its callers use.</summary>
    internal class ItemList<T> : List<T> {

        public int I() { return this.Count; }
        public int GetCount() { return this.Count; }
        public int Size() { return this.Count; }

        public T W(int index) { return this[index]; }
        public T Get(int index) { return this[index]; }
        public T GetAt(int index) { return this[index]; }
        public T ItemAt(int index) { return this[index]; }

        public void SetAt(int index, T item) { this[index] = item; }
        public void U(int index, T item) { this.Insert(index, item); }
        public void c(ItemList<T> items) { this.AddRange(items); }

        public ItemEnumerator<T> D() { return new ItemEnumerator<T>(this); }
        public ItemEnumerator<T> Enumerate() { return this.D(); }
        public ItemEnumerator<T> GetItemEnumerator() { return this.D(); }

        /// <summary>Copies the items into a new array of the given element type.</summary>
        public T[] e(Type type) {
            Array array = Array.CreateInstance(type, this.Count);
            ((ICollection)this).CopyTo(array, 0);
            return (T[])array;
        }

        public T[] ToArray(Type type) { return this.e(type); }
    }
}
