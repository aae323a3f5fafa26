/*
 * Takes the given sequence's enumerator once, when constructed, and forwards every IEnumerator
 * member to it. The typed and untyped Current both return the same inner element.
 */
using System.Collections;
using System.Collections.Generic;

namespace QuickBooksRequests {
    /// <summary>Typed enumerator over an ItemList, returned by its D()/Enumerate()/GetItemEnumerator().</summary>
    internal class ItemEnumerator<T> : IEnumerator<T> {
        private readonly IEnumerator<T> inner;

        public ItemEnumerator(IEnumerable<T> items) {
            this.inner = items.GetEnumerator();
        }

        public T Current { get { return this.inner.Current; } }
        object IEnumerator.Current { get { return this.inner.Current; } }
        public bool MoveNext() { return this.inner.MoveNext(); }
        public void Reset() { this.inner.Reset(); }
        public void Dispose() { this.inner.Dispose(); }
    }
}
