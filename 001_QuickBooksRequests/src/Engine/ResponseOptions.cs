namespace QuickBooksRequests {
    // The settings of one request's response: format and mode (from the "@" options of the input), the scripts
    // being run (Q), the known operation infos by name (ahh), the bound settings items (ahi), directory, proxy
    // and engine configuration.
    internal sealed class ResponseOptions {
        public string Format = null;
        public string Mode = null;
        public string Callback = null;
        public string Alias = null;
        public string ChunkSize = null;
        public bool CompactTable = false;
        public bool GadgetMode = false;
        public string OperationName = null;
        public string RequestKey = null;
        public string RootPath = null;
        public string Configuration = null;
        public string SerialNumber = null;
        public string LogOperation = null;
        public string ProxyServer = null;
        public string ProxyPort = null;
        public string ProxyUser = null;
        public string ProxyPassword = null;
        public string ProxySsl = null;
        public string ProxySetting = null;
        public string ProxyAuto = null;
        public byte[] FooterBytes = null;
        public IDirectoryEntry Directory = null;
        // the compiled scripts being run, innermost last
        public ValueStack Q = new ValueStack();
        // operation infos (IEntryHandle) by operation name
        public IKeyReference ahh = new IKeyReference();
        // names of the bound settings items (ProviderHost.RegisterBindings), passed on to script runs
        public LineItemList ahi = new LineItemList();
        // format options (comma-separated, e.g. "ex_non_rss")
        public string P = null;
        // the URL fragment of the script run (after '#')
        public string C = null;
        // the location of the alternate scripts
        public string F = null;
        public bool V = false;
        public bool i = false;
        public bool j = false;
        public bool y = false;

        public string w {
            get { return Mode; }
            set { Mode = value; }
        }
        public string t {
            get { return Callback; }
            set { Callback = value; }
        }
        public string O {
            get { return Configuration; }
            set { Configuration = value; }
        }
        public string m {
            get { return RootPath; }
            set { RootPath = value; }
        }
    }

    // A named registration kept by the request (RequestContext.AddRegistration).
    internal sealed class Registration {
        public string Name;
    }

    // The name of the "@<name>" request option that sets the response alias.
    internal static class AliasSettings {
        public static string ParameterName = "alias";
    }
}
