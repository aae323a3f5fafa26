namespace QuickBooksRequests {
    // The schema files (.rsd table scripts, .mirorel procedure scripts) built into the provider for a schema name, from
    // the assembly's resources named "...<schema>.<file>": J/Contains tell whether a file is there, B gives its text, l
    // all file names, in upper case (CUSTOMERS.RSD), as the connection's listings test them.
    internal partial class LookupIndex {
        public static LookupIndex v(string schema) {
            lock (typeof(LookupIndex)) {
                if (sharedMaps == null) {
                    sharedMaps = new KeyedCollection<string, KeyedCollection<string, string>>();
                }
                string key = schema.ToLowerInvariant();
                LookupIndex index = new LookupIndex();
                if (sharedMaps.c(key) == null) {
                    System.Reflection.Assembly assembly = typeof(LookupIndex).Assembly;
                    string marker = "." + key + ".";
                    foreach (string resource in assembly.GetManifestResourceNames()) {
                        int at = resource.ToLowerInvariant().LastIndexOf(marker);
                        if (at >= 0 && (resource.EndsWith(".rsd", System.StringComparison.OrdinalIgnoreCase) || resource.EndsWith(".mirorel", System.StringComparison.OrdinalIgnoreCase))) {
                            using (System.IO.StreamReader reader = new System.IO.StreamReader(assembly.GetManifestResourceStream(resource))) {
                                index.entries.e(resource.Substring(at + marker.Length).ToUpperInvariant(), reader.ReadToEnd());
                            }
                        }
                    }
                    sharedMaps.e(key, index.entries);
                }
                index.entries = sharedMaps.c(key);
                return index;
            }
        }
        public bool J(string file) {
            return file != null && entries.ContainsKey(System.IO.Path.GetFileName(file).ToUpperInvariant());
        }
        public bool Contains(string file) {
            return J(file);
        }
        public string B(string file) {
            return J(file) ? entries.c(System.IO.Path.GetFileName(file).ToUpperInvariant()) : null;
        }
        public string[] l() {
            return entries.H();
        }
    }
}
