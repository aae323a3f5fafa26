using System.Collections;

namespace QuickBooksRequests {
    /// <summary>The project's typed hashtable (a java.util.Hashtable port over Hashtable, so it enumerates DictionaryEntry):
    /// a lookup of a missing key gives the default value (null), a put replaces.</summary>
    internal class KeyedCollection<K, V> : Hashtable {

        public V c(K key) {
            object value = this[key];
            return value == null ? default(V) : (V)value;
        }

        public V Get(K key) { return this.c(key); }

        public void e(K key, V value) { this[key] = value; }
        public void Put(K key, V value) { this[key] = value; }
        public void Set(K key, V value) { this[key] = value; }

        public int y() { return this.Count; }

        public KeyIterator W() { return new KeyIterator(base.Keys); }

        /// <summary>Removes the key, giving the value it had (null if none).</summary>
        public V W(K key) {
            V value = this.c(key);
            this.Remove(key);
            return value;
        }
        public new KeyIterator Keys() { return this.W(); }

        /// <summary>A copy of the keys, safe to walk while the table changes.</summary>
        public K[] H() {
            K[] keys = new K[this.Count];
            base.Keys.CopyTo(keys, 0);
            return keys;
        }
    }
}
