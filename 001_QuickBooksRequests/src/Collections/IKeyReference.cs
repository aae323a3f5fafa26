using System.Collections;

namespace QuickBooksRequests {
    /// <summary>The project's untyped hashtable (a java.util.Hashtable port over Hashtable): a lookup of a missing key gives null, a put replaces.
    /// Created with new despite its name.</summary>
    internal class IKeyReference : Hashtable {

        public void l(object key, object value) { this[key] = value; }
        public void Put(object key, object value) { this[key] = value; }
        public void Set(object key, object value) { this[key] = value; }

        public object a(object key) { return this[key]; }
        public object Get(object key) { return this[key]; }

        public void t(object key) { this.Remove(key); }

        public int l() { return base.Count; }
        public int Size() { return base.Count; }
        public new int Count() { return base.Count; }

        public KeyIterator G() { return new KeyIterator(base.Keys); }
        public new KeyIterator Keys() { return this.G(); }
    }

    /// <summary>Another name for IKeyReference.</summary>
    internal class LookupTable : IKeyReference {
    }
}
