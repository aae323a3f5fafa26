/*
 * `VR` is built from the select element, requires a value attribute and allows no other. At run
 * time it evaluates that value once and offers it to each child's operation in order. `Um` cases
 * test it with their match mode, and `UZ` marks the fallback. Both child types build the parent's
 * operation in their constructors, so the check that they sit inside a select works even though
 * children compile first.
 */
namespace QuickBooksRequests {
    // mirorel:select / mirorel:switch: runs the first mirorel:case whose value matches the value, else mirorel:default.
    internal sealed class VR : IConfigChangeNotifier {
        private IEntryNotifier element;
        private AttributeValue value = null;

        public VR(IEntryNotifier element) {
            this.element = element;
            KeyIterator attributes = element.p.W();
            while (attributes.Pr()) {
                AttributeNode node = (AttributeNode)attributes.Ph();
                if (TextHelper.W(node.p(), "value")) {
                    value = new AttributeValue(node.c(), element);
                } else {
                    throw new ScriptException("mirorel:select", "Unknown attribute " + node.p() + ".", element);
                }
            }
            if (value == null) {
                throw new ScriptException("mirorel:select", "The attribute 'value' must be specified for mirorel:select.", element);
            }
        }
        /// <summary>
        /// Sets the status to the element's line before evaluating the value, which is evaluated
        /// once for all cases.
        /// </summary>
        public void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(element.Q);
            string text = value.a(context);
            IConfigChangeNotifier fallback = null;
            LineItemList children = element.K();
            // The first matching case runs, and the method returns so later cases are skipped.
            // Children that are neither case nor default, such as print text between cases, never
            // run here.
            for (int i = 0; i < children.U(); i++) {
                IConfigChangeNotifier operation = ((IEntryNotifier)children.J(i)).bew;
                if (operation is Um && ((Um)operation).Matches(context, text)) {
                    operation.Execute(context);
                    return;
                }
                // The first default in document order is kept, even one placed before the cases,
                // and runs only when no case matched; later defaults are ignored.
                if (operation is UZ && fallback == null) {
                    fallback = operation;
                }
            }
            if (fallback != null) {
                fallback.Execute(context);
            }
        }
    }

    // mirorel:case: a branch of mirorel:select, taken when its value matches (match: exact, glob or regex).
    internal sealed class Um : ScriptBlock {
        private AttributeValue value = null;
        private string match = "exact";

        /// <summary>
        /// The parent's operation is built first, because the children-first compile has not
        /// reached the select yet and the check below reads it.
        /// </summary>
        public Um(IEntryNotifier element) : base(element) {
            OperationFactory.Create(element.W());
            if (!(element.W().bew is VR)) {
                throw new ScriptException("mirorel:case", "mirorel:case can only be within mirorel:select.", element);
            }
            KeyIterator attributes = element.p.W();
            while (attributes.Pr()) {
                AttributeNode node = (AttributeNode)attributes.Ph();
                if (TextHelper.W(node.p(), "value")) {
                    value = new AttributeValue(node.c(), element);
                } else if (TextHelper.W(node.p(), "match")) {
                    match = node.c().ToLower();
                } else {
                    throw new ScriptException("mirorel:case", "Unknown attribute " + node.p() + ".", element);
                }
            }
            if (value == null) {
                throw new ScriptException("mirorel:case", "The attribute 'value' must be specified for mirorel:case.", element);
            }
        }
        /// <summary>
        /// The pattern is evaluated on each call. Regex matching is unanchored, so pattern "ab"
        /// matches "xaby". Any match mode other than glob or regex falls back to exact,
        /// case-sensitive comparison.
        /// </summary>
        internal bool Matches(RequestContext context, string text) {
            string pattern = value.a(context);
            if (match.Equals("glob")) {
                return DataRow2.Matches(pattern, text, false);
            }
            if (match.Equals("regex")) {
                return System.Text.RegularExpressions.Regex.IsMatch(text, pattern);
            }
            return pattern.Equals(text);
        }
    }

    // mirorel:default: the branch of mirorel:select taken when no mirorel:case matches.
    internal sealed class UZ : ScriptBlock {
        /// <summary>
        /// Like a case, the default requires its parent to be a select; it takes no attributes of
        /// its own here.
        /// </summary>
        public UZ(IEntryNotifier element) : base(element) {
            OperationFactory.Create(element.W());
            if (!(element.W().bew is VR)) {
                throw new ScriptException("mirorel:default", "mirorel:default can only be within mirorel:select.", element);
            }
        }
    }
}
