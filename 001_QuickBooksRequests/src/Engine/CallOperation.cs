/*
 * Runs a named operation with an input item and receives each item it outputs through Emit, which
 * runs the element's body once per item. RunPass runs the body, running mirorel:first children
 * only on the first pass and leaving out mirorel:last children. After the operation returns,
 * RunLast runs only the mirorel:last children with the last item as input. The fields outer, last
 * and count are reset on each Execute and read by Emit. Ja ends one pass by throwing yR, which
 * Emit catches.
 */
namespace QuickBooksRequests {
    // mirorel:call: runs an operation or script (op) with the input items (in, default the current input) and,
    // for each item it outputs, runs the body with that item as the current input and output (what mirorel:push pushes) (mirorel:first only for the
    // first item, mirorel:last after the last one). With suppressed output (mirorel:push op=...) the items go
    // to the current handler instead. out names an item that receives each output item.
    internal class CallOperation : IConfigChangeNotifier, IItemWriter {
        protected IEntryNotifier element;
        private AttributeValue operation = null;
        private AttributeValue inputs = null;
        private AttributeValue outputName = null;
        private bool suppressOutput = false;
        /// <summary>
        /// The handler that was current when Execute began. Emit forwards items to it when output
        /// is suppressed.
        /// </summary>
        private IItemWriter outer = null;
        private DataRow2 last = null;
        /// <summary>
        /// The number of items emitted in this Execute. Only the item emitted when count is 0 gets
        /// the mirorel:first pass.
        /// </summary>
        private int count = 0;

        protected CallOperation() {
        }
        public CallOperation(IEntryNotifier element) {
            this.element = element;
            KeyIterator attributes = element.p.W();
            while (attributes.Pr()) {
                AttributeNode attribute = (AttributeNode)attributes.Ph();
                string name = attribute.p().ToLower();
                // Names are matched by lowercase prefix, so "input" counts as in and "OpName" as
                // op. A later matching attribute replaces an earlier one.
                if (name.StartsWith("op")) {
                    operation = new AttributeValue(attribute.c(), element);
                } else if (name.StartsWith("in")) {
                    inputs = new AttributeValue(attribute.c(), element);
                } else if (name.StartsWith("out")) {
                    outputName = new AttributeValue(attribute.c(), element);
                } else {
                    throw new ScriptException("mirorel:" + element.D(), "Unknown attribute " + attribute.p() + ".", element);
                }
            }
            // Only op is required; without in the current input is used, and without out a
            // throwaway item receives the output.
            if (operation == null) {
                throw new ScriptException("mirorel:" + element.D(), "The attribute 'op' must be specified.", element);
            }
        }
        public void SetSuppressOutput(bool suppress) {
            suppressOutput = suppress;
        }

        public virtual void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(element.Q);
            DataRow2 input = context.PeekInput();
            if (inputs != null) {
                input = new DataRow2();
                // For in="a,b", items a and b are merged in that order into a fresh item. A name
                // with no item throws before the operation runs.
                LineItemList names = NameMapper.U(inputs.a(context), ",");
                for (int i = 0; i < names.U(); i++) {
                    DataRow2 item = context.TryFindItem((string)names.J(i));
                    if (item == null) {
                        throw new ScriptException("mirorel:call", "The input item " + names.J(i) + " does not exist.", element);
                    }
                    input.MergeFrom(item, false);
                }
            }
            DataRow2 output = outputName == null ? new DataRow2() : context.GetOrCreateItem(outputName.a(context));
            // Captured before the operation runs, so suppressed items reach the handler that was
            // current when the call started.
            outer = context.PeekHandler();
            // Reset because the same instance runs again each time its element executes.
            last = null;
            count = 0;
            try {
                // Passing this as the writer routes every item the operation outputs back through
                // Emit.
                context.RunHandler(operation.a(context), input, this, output, null);
                // The mirorel:last pass runs only if at least one item came back unsuppressed, and
                // it pushes the last item as input only, not as output.
                if (last != null && !suppressOutput) {
                    context.PushInput(last);
                    try {
                        RunLast(element, context);
                    } finally {
                        context.PopInput();
                    }
                }
            } catch (BreakSignal) {
            }
        }
        public void Emit(RequestContext context, DataRow2 item) {
            if (suppressOutput) {
                outer.Emit(context, item);
                return;
            }
            // The pass input and output are both DataRow2.N of the item, and the item is kept in
            // last for RunLast.
            last = DataRow2.N(item, false);
            context.PushInput(last);
            context.PushOutput(last);
            try {
                RunPass(element, context, count++ == 0);
            } catch (yR) {
            } finally {
                context.PopOutput();
                context.PopInput();
            }
        }
        // runs the body for one item: mirorel:first only for the first item, mirorel:last not (see RunLast)
        internal static void RunPass(IEntryNotifier element, RequestContext context, bool first) {
            // Iterates over a ToArray snapshot of the children, skipping children without an
            // operation. With three items, a mirorel:first child runs once and the other children
            // run three times.
            foreach (object child in element.K().ToArray()) {
                IConfigChangeNotifier op = ((IEntryNotifier)child).bew;
                if (op != null && !(op is LastOperation) && (first || !(op is TemplateBlock))) {
                    op.Execute(context);
                }
            }
        }
        internal static void RunLast(IEntryNotifier element, RequestContext context) {
            foreach (object child in element.K().ToArray()) {
                IConfigChangeNotifier op = ((IEntryNotifier)child).bew;
                if (op is LastOperation) {
                    op.Execute(context);
                }
            }
        }
    }

    // mirorel:first: the part of a mirorel:call or mirorel:enum body run only for the first item.
    internal sealed class TemplateBlock : ScriptBlock {
        public TemplateBlock(IEntryNotifier element) : base(element) {
            OperationFactory.Create(element.W());
            // A mirorel:first element is accepted only directly under an element whose operation
            // is a CallOperation or a yf, and only without attributes.
            if (!(element.W().bew is CallOperation || element.W().bew is yf)) {
                throw new ScriptException("mirorel:first", "mirorel:first can only be within mirorel:call or mirorel:enum.", element);
            }
            if (element.p.U() > 0) {
                throw new ScriptException("mirorel:first", "mirorel:first should not have any attributes.", element);
            }
        }
    }

    // mirorel:continue: ends the current pass of the enclosing mirorel:call or mirorel:enum.
    internal sealed class Ja : IConfigChangeNotifier {
        private IEntryNotifier element;

        public Ja(IEntryNotifier element) {
            this.element = element;
            if (element.p.U() > 0) {
                throw new ScriptException("mirorel:continue", "mirorel:continue should not have any attributes.", element);
            }
        }
        public void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(element.Q);
            // Throwing skips the remaining children of the current pass, and CallOperation.Emit
            // catches it so the next item's pass still runs.
            throw new yR(element);
        }
    }
}
