namespace QuickBooksRequests {
    // One parsed element of a script: a mirorel:* keyword tag (or a text run, kept as mirorel:print) with its
    // attributes (p, AttributeNode), child elements, the operation built for it (bew) and the script file (bex).
    internal sealed class IEntryNotifier {
        private string name;
        private IEntryNotifier parent;
        private LineItemList children = new LineItemList();
        internal string innerText = "";
        public LineItemList p = new LineItemList();
        public IConfigChangeNotifier bew;
        public ScriptFileEntry bex;
        public int Q;
        public string m = "";

        public IEntryNotifier(string name, ScriptFileEntry script, int line) {
            this.name = name;
            this.bex = script;
            this.Q = line;
        }

        // the qualified name ("mirorel:set") and the keyword ("set")
        public string a() {
            return name;
        }
        public string D() {
            int colon = name.IndexOf(':');
            return colon < 0 ? name : name.Substring(colon + 1);
        }
        public IEntryNotifier W() {
            return parent;
        }
        public void l(IEntryNotifier parent) {
            this.parent = parent;
        }
        public LineItemList K() {
            return children;
        }
        // adds a child element
        public void N(IEntryNotifier child) {
            children.Add(child);
            child.parent = this;
        }
        // detaches a child element (an else, catch or finally branch kept by the parent's operation)
        public void J(IEntryNotifier child) {
            children.Remove(child);
        }
        // the source text between the start and the end tag
        public string R() {
            return innerText;
        }
        // runs the operations of the child elements
        internal void RunChildren(RequestContext context) {
            object[] snapshot = children.ToArray();
            foreach (object child in snapshot) {
                IConfigChangeNotifier operation = ((IEntryNotifier)child).bew;
                if (operation != null) {
                    operation.Execute(context);
                }
            }
        }

        // readable names
        public IEntryNotifier GetRoot() {
            return parent;
        }
        public LineItemList Attributes {
            get { return p; }
        }
        public LineItemList GetChildren() {
            return children;
        }
        public IConfigChangeNotifier Command {
            get { return bew; }
        }
        public int Status {
            get { return Q; }
        }
        public ScriptFileEntry Script {
            get { return bex; }
        }
    }

    // One attribute of a script element: p() the name, c() the raw value.
    internal sealed class AttributeNode {
        private string name;
        private string value;

        public AttributeNode(string name, string value) {
            this.name = name;
            this.value = value;
        }
        public string p() {
            return name;
        }
        public string c() {
            return value;
        }
        public string GetName() {
            return name;
        }
        public string GetValue() {
            return value;
        }
    }

    // The operation of a keyword whose work is to run its body (mirorel:finally, first, case, default, connector...).
    internal abstract class ScriptBlock : IConfigChangeNotifier {
        protected IEntryNotifier element;

        protected ScriptBlock(IEntryNotifier element) {
            this.element = element;
        }
        public virtual void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(element.Q);
            element.RunChildren(context);
        }
    }
}
