/*
 * Gives scripts a log target that writes through the request's response formatter. Each entry is
 * tagged with the script name taken from the context's active names, or "" when there is none. The
 * event service only holds its context.
 */
namespace QuickBooksRequests {
    // The request's "log.service": writes to the engine's log.
    internal sealed class LogService : ILogTarget {
        private RequestContext context;

        public LogService(RequestContext context) {
            this.context = context;
        }
        private string Script {
            get { return (string)context.activeNames.Pn() ?? ""; }
        }
        public void Log(System.Exception ex) {
            context.responseFormatter.LogError(Script, null, ex);
        }
        public void Log(string message) {
            // A message given without a category is logged under "info".
            Log("info", message);
        }
        public void Log(string category, string message) {
            context.responseFormatter.WriteEntry(Script, category, message);
        }
    }

    // The request's "event.service".
    internal sealed class EventService {
        private RequestContext context;

        public EventService(RequestContext context) {
            this.context = context;
        }
    }
}
