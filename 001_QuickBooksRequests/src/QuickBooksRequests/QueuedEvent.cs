namespace QuickBooksRequests
{
    /// <summary> A simple container class to store the contents of an event</summary>
    internal sealed class QueuedEvent
    {
        public string eventName; // File name of the event script
        public DataRow2 payload; // Parameters to be passed to the script
        public IRequestSender callback; // A reference to the waiting process (if any)
        public string eventKind = "";

        /// <summary>
        /// Argument order differs from field order: b is the event kind and c the payload.
        /// </summary>
        public QueuedEvent(string a, string b, DataRow2 c, IRequestSender d)
        {
            eventName = a;
            payload = c;
            eventKind = b;
            this.callback = d;
        }
    }
}
