/*
 * Runs the error handler of a try block. The constructor reads the optional code pattern. The
 * owner then calls SetException with the caught error before Execute. Execute decides whether the
 * pattern matches the error's code and, if it does, runs the body with a row of error values
 * pushed as the current input. IsHandled reports that decision afterwards. Finally blocks only run
 * their body and accept no attributes.
 */
namespace QuickBooksRequests {
    // mirorel:catch, kept by mirorel:try (or render): handles an error whose code matches its code pattern
    // (all errors without one); its body sees the error as _code, _description and _details.
    internal sealed class CatchHandler : IConfigChangeNotifier {
        private IEntryNotifier element;
        private AttributeValue code = null;
        /// <summary>
        /// Set for each error by SetException; while it is null, Execute only records the status
        /// and returns.
        /// </summary>
        private FileReadException error = null;
        private bool handled = false;

        public CatchHandler(IEntryNotifier element) {
            this.element = element;
            OperationFactory.Create(element.W());
            KeyIterator attributes = element.p.W();
            while (attributes.Pr()) {
                AttributeNode attribute = (AttributeNode)attributes.Ph();
                if (TextHelper.W(attribute.p(), "code")) {
                    code = new AttributeValue(attribute.c(), element);
                } else {
                    throw new ScriptException("mirorel:catch", "Unknown attribute " + attribute.p() + ".", element);
                }
            }
        }
        public void SetException(FileReadException error) {
            this.error = error;
            // Reset so that a match for an earlier error does not carry over to the new one.
            handled = false;
        }
        public bool IsHandled() {
            return handled;
        }
        public void Execute(RequestContext context) {
            context.Flush();
            context.SetStatus(element.Q);
            if (error == null) {
                return;
            }
            // The pattern is evaluated at run time against the context; without a code attribute,
            // "*" is used so that any code matches.
            string pattern = code == null ? "*" : code.a(context);
            // A null error code is compared as "", so the default "*" still matches an error that
            // has no code.
            handled = DataRow2.Matches(pattern, error.v() ?? "", true);
            if (!handled) {
                return;
            }
            DataRow2 caught = new DataRow2();
            caught.PutValue("_code", error.v());
            caught.PutValue("_description", error.B());
            caught.PutValue("_details", error is ScriptException ? ((ScriptException)error).J() : error.J());
            // The previous input stays reachable as a child of the error row, so the body can
            // still read it.
            caught.AddChild(context.PeekInput());
            context.PushInput(caught);
            try {
                element.RunChildren(context);
            } finally {
                context.PopInput();
            }
        }
    }

    // mirorel:finally, kept by mirorel:try (or render) and run after its body in any case.
    internal sealed class FinallyAction : ScriptBlock {
        public FinallyAction(IEntryNotifier element) : base(element) {
            OperationFactory.Create(element.W());
            if (element.p.U() > 0) {
                throw new ScriptException("mirorel:finally", "mirorel:finally should not have any attributes.", element);
            }
        }
    }
}
