/*
 * Condition elements are built from their tag attributes and decide at run time which branch runs.
 * The constructor reads the attributes and picks a comparison. `Execute` marks the element's line
 * as the status and calls `Evaluate`. `Evaluate` uses `Test` to choose between the body, a break
 * or continue signal, and the else branch that `Attach` stored in `u`. `ScriptSection` reuses the
 * base but overrides `Evaluate` so its body runs with no test.
 */
namespace QuickBooksRequests {
    // mirorel:if, and the base of the conditions mirorel:check/equals/notequals/null/notnull: tests an attribute
    // (W, of the item P or of the current input; "item.attr" also names the item) with the comparison J against
    // the value H, or the expression c; runs the body when the test holds, else the mirorel:else branch (u).
    // With action "break" or "continue" a failed test breaks or continues the enclosing loop instead.
    internal class ScriptElement : IConfigChangeNotifier, IErrorNotifier {
        protected internal IEntryNotifier g;
        protected internal ScriptElement u;
        protected internal AttributeValue W;
        protected internal AttributeValue P;
        protected internal AttributeValue H;
        protected internal AttributeValue c;
        protected internal string B;
        protected internal string J;

        public ScriptElement() {
        }
        /// <summary>
        /// Any attribute outside the listed names stops compilation. At least one of attr, item or
        /// exp is required.
        /// </summary>
        public ScriptElement(IEntryNotifier element) {
            g = element;
            string comparison = null;
            KeyIterator attributes = g.p.W();
            while (attributes.Pr()) {
                AttributeNode attribute = (AttributeNode)attributes.Ph();
                string name = attribute.p();
                string text = attribute.c();
                if (TextHelper.W(name, "attr")) {
                    W = new AttributeValue(text, g);
                } else if (TextHelper.W(name, "item")) {
                    P = new AttributeValue(text, g);
                } else if (TextHelper.W(name, "value")) {
                    H = new AttributeValue(text, g);
                } else if (TextHelper.W(name, "exp") || TextHelper.W(name, "expression")) {
                    c = new AttributeValue(text, g);
                } else if (TextHelper.W(name, "action")) {
                    B = text;
                } else if (TextHelper.W(name, "operator") || TextHelper.W(name, "op")) {
                    comparison = text.ToLower();
                } else {
                    throw new ScriptException("mirorel:if", "Unknown attribute " + name + ".", g);
                }
            }
            if (W == null && c == null && P == null) {
                throw new ScriptException("mirorel:if", "Attribute 'attr', 'item' or 'exp' must be specified for mirorel:if.", g);
            }
            // An explicit operator wins, lowercased. Otherwise the default is "equals" when value
            // is given, then "hasvalue" when attr is given, else "notnull". Example: attr="x"
            // value="1" gives "equals"; item="order" alone gives "notnull". An unknown operator is
            // only rejected when `Test` runs.
            J = comparison ?? (H != null ? "equals" : (W != null ? "hasvalue" : "notnull"));
        }

        /// <summary>
        /// Flushes the context and sets the status to the element's line (the same `Q` that
        /// `ScriptException` reports) before testing.
        /// </summary>
        public virtual void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(g.Q);
            Evaluate(context);
        }
        /// <summary>
        /// The action is consulted only when the test fails. A failing element with action break or
        /// continue therefore throws and never reaches its else branch.
        /// </summary>
        public virtual void Evaluate(RequestContext context) {
            if (Test(context)) {
                g.RunChildren(context);
            } else if (TextHelper.W(B, "break")) {
                throw new BreakSignal(g);
            } else if (TextHelper.W(B, "continue")) {
                throw new yR(g);
            } else if (u != null) {
                u.Evaluate(context);
            }
        }
        /// <summary>
        /// Only a `ScriptSection` child is kept as the else branch. A later one replaces an earlier
        /// one in `u`.
        /// </summary>
        public void Attach(IEntryNotifier child) {
            if (child.bew is ScriptSection) {
                g.J(child);
                u = (ScriptElement)child.bew;
            }
        }

        /// <summary>
        /// An expression overrides attr, item and value. Its trimmed result counts as false when
        /// empty, equal to "false" as `TextHelper.W` decides, or exactly "0". Example: " 0 " is
        /// false and "no" is true.
        /// </summary>
        private bool Test(RequestContext context) {
            if (c != null) {
                string result = c.a(context).Trim();
                return result.Length > 0 && !TextHelper.W(result, "false") && !result.Equals("0");
            }
            string attribute = W == null ? null : W.a(context);
            DataRow2 item;
            // Text like "order.total" splits into item "order" and attribute "total", and the item
            // attribute is then ignored. A leading dot (index 0) is not split.
            int dot = attribute == null ? -1 : attribute.IndexOf('.');
            if (dot > 0) {
                item = context.TryFindItem(attribute.Substring(0, dot));
                attribute = attribute.Substring(dot + 1);
            } else {
                item = P != null ? context.TryFindItem(P.a(context)) : context.PeekInput();
            }
            // The value is read only when the item and attribute exist. So "notequals" is true for
            // a missing attribute, "equals" is false, and "equals" compares case-sensitively.
            bool exists = item != null && (attribute == null || item.e(attribute) > 0);
            string value = exists && attribute != null ? item.S(attribute) : null;
            string expected = H == null ? null : H.a(context);
            switch (J) {
            case "null":
                return !exists;
            case "notnull":
                return exists;
            case "hasvalue":
                return !NameMapper.p(value);
            case "notequals":
                return value == null || !value.Equals(expected);
            case "equalsignorecase":
                return value != null && value.Equals(expected, System.StringComparison.OrdinalIgnoreCase);
            case "equals":
                return value != null && value.Equals(expected);
            default:
                throw new ScriptException(g.a(), "Unknown comparison '" + J + "'.", g);
            }
        }
    }

    // mirorel:else: the branch a condition (or mirorel:match) keeps and runs when its test fails.
    internal sealed class ScriptSection : ScriptElement {
        /// <summary>
        /// Builds the parent's operation first, following the children-first compile order, and
        /// refuses any attribute.
        /// </summary>
        public ScriptSection(IEntryNotifier element) {
            g = element;
            OperationFactory.Create(element.W());
            if (element.p.U() > 0) {
                throw new ScriptException("mirorel:else", "mirorel:else should not have any attributes.", element);
            }
        }
        /// <summary>
        /// Runs its body unconditionally; the owning condition decides whether it is reached.
        /// </summary>
        public override void Evaluate(RequestContext context) {
            context.Flush();
            context.SetStatus(g.Q);
            g.RunChildren(context);
        }
    }
}
