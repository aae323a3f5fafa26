/*
 * Keeps a List-backed last-in first-out stack whose top is the list's last element, so Get and
 * SetAt index from the bottom: after pushing a and then b, Get(0) is a.
 */
using System.Collections.Generic;

namespace QuickBooksRequests {
    /// <summary>Untyped stack (a java.util.Stack port) of handlers, items and names; Get/SetAt count from the bottom.</summary>
    internal class ValueStack {
        private readonly List<object> items = new List<object>();

        public void Push(object item) { this.items.Add(item); }

        /// <summary>
        /// Peek runs before the removal, so on an empty stack the indexer throws
        /// ArgumentOutOfRangeException and the stack is left unchanged.
        /// </summary>
        public object Pop() {
            object item = this.Peek();
            this.items.RemoveAt(this.items.Count - 1);
            return item;
        }

        public object Peek() { return this.items[this.items.Count - 1]; }
        public object Pn() { return this.Peek(); }
        public int Pq() { return this.items.Count; }
        public void PL(object item) { this.Push(item); }
        public object Pj() { return this.Pop(); }
        public object PC(int index) { return this.Get(index); }

        public object Get(int index) { return this.items[index]; }
        public void SetAt(object item, int index) { this.items[index] = item; }
    }
}
