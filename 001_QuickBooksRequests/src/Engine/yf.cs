/*
 * Builds a list of passes, each a pair of attribute name and value, from exactly one source chosen
 * in Execute. It then runs the element's body once per pass through CallOperation.RunPass, with a
 * shared input row on top of the context's input stack. The constructor only reads and checks the
 * element's attributes. Their values are read from the context in Execute, so they can differ from
 * one run to the next.
 */
namespace QuickBooksRequests {
    // mirorel:enum: runs its body once per value: of a multi-valued attribute (attr, "item.attr" or of the current
    // input), of the attributes of an item (item; the attribute name is _attr), of a list (list, split at
    // separator, default ","), or of a range (range "from..to"). Each pass sees _value, _index (from 1) and _attr
    // on the current input; mirorel:first runs for the first pass only, mirorel:last after the last one.
    internal sealed class yf : IConfigChangeNotifier {
        private IEntryNotifier element;
        private AttributeValue attribute = null;
        private AttributeValue item = null;
        private AttributeValue list = null;
        private AttributeValue separator = null;
        private AttributeValue range = null;

        public yf(IEntryNotifier element) {
            this.element = element;
            KeyIterator attributes = element.p.W();
            while (attributes.Pr()) {
                AttributeNode node = (AttributeNode)attributes.Ph();
                // Lower-casing makes attribute names case-insensitive. Any name starting with
                // "attr" (such as "attr" or "attribute") sets the attribute source. A repeated
                // attribute replaces the earlier value.
                string name = node.p().ToLower();
                AttributeValue value = new AttributeValue(node.c(), element);
                if (name.StartsWith("attr")) {
                    attribute = value;
                } else if (name.Equals("item")) {
                    item = value;
                } else if (name.Equals("list") || name.Equals("values")) {
                    list = value;
                } else if (name.Equals("separator")) {
                    separator = value;
                } else if (name.Equals("range")) {
                    range = value;
                } else {
                    throw new ScriptException("mirorel:enum", "Unknown attribute " + node.p() + ".", element);
                }
            }
            // separator on its own is not enough; it only matters together with list.
            if (attribute == null && item == null && list == null && range == null) {
                throw new ScriptException("mirorel:enum", "One of the attributes 'attr', 'item', 'list' or 'range' must be specified for mirorel:enum.", element);
            }
        }

        public void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(element.Q);
            System.Collections.Generic.List<string[]> passes = new System.Collections.Generic.List<string[]>();
            // Only one source is used, in the order range, then list, then attr/item, even when
            // several are given.
            if (range != null) {
                string[] bounds = range.a(context).Split(new string[] { ".." }, System.StringSplitOptions.None);
                int from, to;
                if (bounds.Length != 2 || !int.TryParse(bounds[0].Trim(), out from) || !int.TryParse(bounds[1].Trim(), out to)) {
                    throw new ScriptException("mirorel:enum", "The range must be given as 'from..to'.", element);
                }
                // The step follows the direction of the range. "1..3" gives the passes 1, 2, 3;
                // "3..1" gives 3, 2, 1; "5..5" gives one pass. Each range pass has a null _attr.
                for (int i = from; from <= to ? i <= to : i >= to; i += from <= to ? 1 : -1) {
                    passes.Add(new string[] { null, i.ToString() });
                }
            } else if (list != null) {
                LineItemList values = NameMapper.U(list.a(context), separator == null ? "," : separator.a(context));
                for (int i = 0; i < values.U(); i++) {
                    passes.Add(new string[] { null, (string)values.J(i) });
                }
            } else {
                string name = attribute == null ? null : attribute.a(context);
                DataRow2 source = item != null ? context.TryFindItem(item.a(context)) : context.PeekInput();
                int dot = name == null ? -1 : name.IndexOf('.');
                // "order.lines" enumerates "lines" of the item "order", and this replaces any item
                // attribute. A leading dot (dot == 0) is not split.
                if (dot > 0) {
                    source = context.TryFindItem(name.Substring(0, dot));
                    name = name.Substring(dot + 1);
                }
                if (source == null) {
                    throw new ScriptException("mirorel:enum", "The item to enumerate does not exist.", element);
                }
                LineItemList names = name == null ? source.GetKeys() : source.GetList(name, true);
                for (int i = 0; i < names.U(); i++) {
                    LineItemList values = source.GetValues((string)names.J(i), true);
                    for (int j = 0; values != null && j < values.U(); j++) {
                        passes.Add(new string[] { (string)names.J(i), (string)values.J(j) });
                    }
                }
            }
            // One row is reused for every pass, and its values are overwritten each time. It has
            // the current input as its child and is pushed as the new input. The finally block
            // pops it even when a pass throws, which keeps the input stack balanced.
            DataRow2 pass = new DataRow2();
            pass.AddChild(context.PeekInput());
            context.PushInput(pass);
            try {
                for (int i = 0; i < passes.Count; i++) {
                    pass.PutValue("_attr", passes[i][0]);
                    pass.PutValue("_value", passes[i][1]);
                    pass.PutValue("_index", (i + 1).ToString());
                    // A yR thrown from a pass ends only that pass. A BreakSignal ends all passes
                    // and skips RunLast. RunLast runs only when there was at least one pass.
                    try {
                        CallOperation.RunPass(element, context, i == 0);
                    } catch (yR) {
                    }
                }
                if (passes.Count > 0) {
                    CallOperation.RunLast(element, context);
                }
            } catch (BreakSignal) {
            } finally {
                context.PopInput();
            }
        }
    }
}
