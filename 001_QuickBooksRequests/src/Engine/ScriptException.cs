namespace QuickBooksRequests {
    // An error raised by a script element; the detail (J) tells the element's line and script unless set (Q).
    internal class ScriptException : FileReadException {
        private string detail;

        public ScriptException(string code, string message, IEntryNotifier element) : base(code, message) {
            if (element != null) {
                detail = "Line " + element.Q + (element.bex == null || element.bex.bgb == null ? "" : " of " + element.bex.bgb) + ", " + element.a() + ".";
            }
        }
        public new string J() {
            return detail;
        }
        public void Q(string detail) {
            this.detail = detail;
        }
    }

    // Thrown by mirorel:break; ends the enclosing loop, call or script.
    internal sealed class BreakSignal : System.Exception {
        public BreakSignal(IEntryNotifier element) : base("mirorel:break at line " + element.Q + ".") {
        }
    }

    // Thrown by mirorel:continue; ends the current pass of the enclosing loop or call. Passes operation calls untouched.
    internal sealed class yR : System.Exception {
        public yR(IEntryNotifier element) : base("mirorel:continue at line " + element.Q + ".") {
        }
    }

    // An exception that ErrorLogger does not log.
    internal sealed class yl : System.Exception {
    }
}
