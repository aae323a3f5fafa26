/*
 * Two operations built from element attributes when the script is parsed. The connector section
 * records its name and runs its body as a plain block. The restrict operation, each time it runs,
 * clears every attribute of an item whose name matches none of the given patterns. Both reject
 * unknown attributes in the constructor, so a misspelled attribute fails at compile time, not at
 * run time.
 */
namespace QuickBooksRequests {
    // mirorel:connector: a section of a script naming the connector it belongs to (name); runs its body.
    internal sealed class JV : ScriptBlock {
        internal string name = null;

        public JV(IEntryNotifier element) : base(element) {
            KeyIterator attributes = element.p.W();
            while (attributes.Pr()) {
                AttributeNode node = (AttributeNode)attributes.Ph();
                if (TextHelper.W(node.p(), "name")) {
                    name = node.c();
                } else {
                    throw new ScriptException("mirorel:connector", "Unknown attribute " + node.p() + ".", element);
                }
            }
        }
    }

    // mirorel:restrict: keeps only the attributes of an item (item, default the current output) whose names match
    // one of the patterns in attr (comma-separated, e.g. "rss:*, qb:id").
    internal sealed class UB : IConfigChangeNotifier {
        private IEntryNotifier element;
        private AttributeValue item = null;
        private AttributeValue patterns = null;

        public UB(IEntryNotifier element) {
            this.element = element;
            KeyIterator attributes = element.p.W();
            while (attributes.Pr()) {
                AttributeNode node = (AttributeNode)attributes.Ph();
                if (TextHelper.W(node.p(), "item")) {
                    item = new AttributeValue(node.c(), element);
                } else if (node.p().ToLower().StartsWith("attr")) {
                    patterns = new AttributeValue(node.c(), element);
                } else {
                    throw new ScriptException("mirorel:restrict", "Unknown attribute " + node.p() + ".", element);
                }
            }
            if (patterns == null) {
                throw new ScriptException("mirorel:restrict", "The attribute 'attr' must be specified for mirorel:restrict.", element);
            }
        }
        public void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(element.Q);
            // The item name is evaluated on each run, so the target can differ between executions.
            DataRow2 target = item == null ? context.PeekOutput() : context.TryFindItem(item.a(context));
            if (target == null) {
                throw new ScriptException("mirorel:restrict", "The item " + item.a(context) + " does not exist.", element);
            }
            // Example: "rss:*, qb:id" splits at the comma into two patterns; a key "rss:title" is
            // kept by the first, while "qb:name" matches neither and is cleared.
            LineItemList keep = NameMapper.U(patterns.a(context), ",");
            LineItemList names = target.GetKeys();
            for (int i = 0; i < names.U(); i++) {
                string name = (string)names.J(i);
                bool kept = false;
                for (int j = 0; j < keep.U() && !kept; j++) {
                    // The loop stops at the first pattern that matches.
                    kept = DataRow2.Matches((string)keep.J(j), name, true);
                }
                if (!kept) {
                    // Unmatched names get null values, which is how the restriction takes effect
                    // on the item.
                    target.PutValues(name, null);
                }
            }
        }
    }
}
