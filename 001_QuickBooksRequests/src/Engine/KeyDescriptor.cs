namespace QuickBooksRequests {
    // A parsed attribute key "prefix:name" (NameMapper.wp): a is the namespace prefix (null when there is none), s the full name.
    internal sealed class KeyDescriptor {
        public string a;
        public string s;
    }
}
