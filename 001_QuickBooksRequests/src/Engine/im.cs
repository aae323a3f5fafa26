namespace QuickBooksRequests {
    // Base of the JSON response writers: text collected in n is written to the response by U; O escapes a JSON
    // string; an error is written as {"error":{"code":...,"message":...}}.
    internal abstract class im : IItemManager, IItemWriter {
        protected TextBuilder n = new TextBuilder();

        public virtual void Initialize(RequestContext context) {
        }
        public virtual void Emit(RequestContext context, DataRow2 item) {
        }
        public virtual void WriteFooter(RequestContext context) {
            U(context);
        }
        public virtual void HandleError(RequestContext context, FileReadException error) {
            n.PL("{\"error\":{\"code\":\"").PL(O(error.v())).PL("\",\"message\":\"").PL(O(error.B())).PL("\"}}");
        }
        protected string O(string text) {
            return JsonHelper.EscapeJson(text ?? "");
        }
        protected void U(RequestContext context) {
            try {
                if (context.outputStream != null) {
                    context.outputStream.Write(ByteConverter.D(n.ToString()));
                    context.outputStream.Flush();
                }
                n = new TextBuilder();
            } catch (System.Exception error) {
                throw new FileReadException("mirorel:json_response", "Unable to write JSON to the response. The write failed because of the following error." + ExceptionFormatter.B(error));
            }
        }
    }
}
