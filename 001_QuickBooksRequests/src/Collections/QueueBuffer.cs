using System;

namespace QuickBooksRequests {
    /// <summary>Fixed-depth parser stack: Count is the index of the top entry (-1 when empty).</summary>
    internal class QueueBuffer {
        public int Count = -1;
        public QueueItem[] Items = new QueueItem[100];
    }

    /// <summary>An entry of the parser stack.</summary>
    internal class QueueItem {
        public int Start;
        public int Length;
        public CompletionCallback Callback;
    }

    /// <summary>Payload carried by a parser stack entry.</summary>
    internal delegate void CompletionCallback();

    internal partial class EntryQueue {
        /// <summary>Unwinds the whole stack when it is full and reports the overflow.</summary>
        private static void HandleOverflow(QueueBuffer buffer, CompletionCallback callback) {
            buffer.Count--;
            while (buffer.Count >= 0) {
                buffer.Items[buffer.Count--] = null;
            }
            throw new InvalidOperationException("parser stack overflow");
        }
    }
}
