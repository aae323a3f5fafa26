namespace QuickBooksRequests {
    // The operation of a mirorel:script element (the root of every script file): runs the script body and
    // gives the script's info (mirorel:info), path and cache (mirorel:cache).
    internal sealed class CompiledScript : ScriptBlock {
        internal string aka;

        public CompiledScript(IEntryNotifier element) : base(element) {
            string path = element.bex == null ? null : element.bex.bgb;
            aka = path == null ? "" : System.IO.Path.GetFileNameWithoutExtension(path);
        }
        private IConfigChangeNotifier FindChild(System.Type type) {
            LineItemList children = element.K();
            for (int i = 0; i < children.U(); i++) {
                IConfigChangeNotifier operation = ((IEntryNotifier)children.J(i)).bew;
                if (operation != null && type.IsInstanceOfType(operation)) {
                    return operation;
                }
            }
            return null;
        }
        public IEntryHandle I() {
            InfoBuilder info = (InfoBuilder)FindChild(typeof(InfoBuilder));
            return info == null ? null : info.GetResult();
        }
        // the request methods of the script's method blocks ("GET, POST"): the script's methods in its info
        private string Methods() {
            string methods = "";
            LineItemList children = element.K();
            for (int i = 0; i < children.U(); i++) {
                CompiledScript block = ((IEntryNotifier)children.J(i)).bew as CompiledScript;
                if (block == null) {
                    continue;
                }
                foreach (object attribute in block.element.p) {
                    if (((AttributeNode)attribute).p().ToLower().Equals("method")) {
                        methods += (methods.Length > 0 ? ", " : "") + ((AttributeNode)attribute).c().ToUpper();
                    }
                }
            }
            return methods;
        }
        public string B() {
            return element.bex == null ? null : element.bex.bgb;
        }
        public CacheHandler U() {
            return (CacheHandler)FindChild(typeof(CacheHandler));
        }
        public void Yw(RequestContext context) {
            Execute(context);
        }
        // a script with a method attribute runs only for those request methods (GET, POST, MERGE, DELETE...);
        // the root script in info mode gives its info instead of running
        public override void Execute(RequestContext context) {
            AttributeNode method = null;
            foreach (object attribute in element.p) {
                if (((AttributeNode)attribute).p().ToLower().Equals("method")) {
                    method = (AttributeNode)attribute;
                }
            }
            string current = context.PeekMeta().S("data:httpmethod") ?? "get";
            if (method != null && System.Array.IndexOf(method.c().ToLower().Replace(" ", "").Split(','), current.ToLower()) < 0) {
                return;
            }
            if (element.W() == null && "info".Equals(context.responseOptions.Mode) && I() != null) {
                I().Emit(context, Methods());
                return;
            }
            base.Execute(context);
        }
    }
}
