using System.Collections;

namespace QuickBooksRequests {
    /// <summary>Untyped list (a java.util.Vector port over ArrayList) of lines, nodes and names, with the Java-style names its callers use.</summary>
    internal class ConnectionList : ArrayList {

        public int ig() { return this.Count; }
        public int Size() { return this.Count; }
        public int GetCount() { return this.Count; }

        public object F(int index) { return this[index]; }
        public object I(int index) { return this[index]; }
        public object At(int index) { return this[index]; }
        public object Get(int index) { return this[index]; }
        public object GetAt(int index) { return this[index]; }
        public object ItemAt(int index) { return this[index]; }
        public object ElementAt(int index) { return this[index]; }

        /// <summary>The last item (Vector.lastElement).</summary>
        public object io() { return this[this.Count - 1]; }

        public void x(object item) { this.Add(item); }
        public void Append(object item) { this.Add(item); }
        public void AddItem(object item) { this.Add(item); }

        public void Set(object item, int index) { this[index] = item; }
        public void SetAt(object item, int index) { this[index] = item; }

        public void Q(object item) { this.Remove(item); }

        /// <summary>Removes the item at the index (Vector.remove(int)).</summary>
        public void Remove(int index) { this.RemoveAt(index); }

        /// <summary>Truncates the list to the size, or pads it with nulls (Vector.setSize).</summary>
        public void a(int size) { LineItemList.SetSize(this, size); }
    }
}
