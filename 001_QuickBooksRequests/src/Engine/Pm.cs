/*
 * Parses a feed that arrives in pieces, one chunk per call to E. Each call appends the chunk to a
 * buffer, consumes every complete tag or attribute element, and keeps the unfinished tail for the
 * next call. Attributes fill the open item or, outside an item, the meta item. DeliverMeta sends
 * the meta item at most once: before the first item, or on the closing channel tag or an explicit
 * End call.
 */
using System.Text;

namespace QuickBooksRequests {
    // Reads a saved feed (see FeedIterator) as it arrives in chunks (E): the channel's attributes go into the
    // request's meta item, each <item> is sent to the handler as the output item. Collecting, it keeps the
    // items instead (meta item first).
    internal sealed class Pm {
        private RequestContext context;
        private LineItemList sink;
        /// <summary>
        /// Received text not yet consumed, such as a tag or attribute element cut off at a chunk
        /// boundary.
        /// </summary>
        private StringBuilder pending = new StringBuilder();
        private DataRow2 meta = new DataRow2();
        /// <summary>
        /// Null outside an item; while it is null, attribute values go to meta instead.
        /// </summary>
        private DataRow2 row = null;
        /// <summary>
        /// Set on the first DeliverMeta so that the meta item is never sent twice.
        /// </summary>
        private bool metaDone = false;

        public Pm(RequestContext context) {
            this.context = context;
        }
        internal Pm(LineItemList sink) {
            this.sink = sink;
        }

        public void E(string chunk) {
            pending.Append(chunk);
            string text = pending.ToString();
            int position = 0;
            while (true) {
                int tag = text.IndexOf('<', position);
                // No '<' gives -1, so close is -1 too. An unclosed '<' also stops the scan and is
                // left in pending for the next chunk.
                int close = tag < 0 ? -1 : text.IndexOf('>', tag);
                if (close < 0) {
                    break;
                }
                string markup = text.Substring(tag + 1, close - tag - 1);
                if (markup.StartsWith("mirorel:attr")) {
                    // Example: the chunk ends inside "<mirorel:attr name="x">1</mir"; end is -1,
                    // so the loop breaks with position still at this tag. The whole element is
                    // parsed again once the next chunk completes it.
                    int end = text.IndexOf("</mirorel:attr>", close);
                    if (end < 0) {
                        break;
                    }
                    int quote = markup.IndexOf('"');
                    // The name is the text between the first and last double quote of the tag, so
                    // name="title" gives title.
                    string name = System.Net.WebUtility.HtmlDecode(markup.Substring(quote + 1, markup.LastIndexOf('"') - quote - 1));
                    string value = System.Net.WebUtility.HtmlDecode(text.Substring(close + 1, end - close - 1));
                    (row ?? meta).SetIndexedValue(name + "#", value);
                    // Moves past the closing tag; continue skips the one-tag advance below.
                    position = end + "</mirorel:attr>".Length;
                    continue;
                }
                if (markup.Equals("item")) {
                    row = new DataRow2();
                } else if (markup.Equals("/item") && row != null) {
                    Deliver(row);
                    row = null;
                } else if (markup.Equals("/channel")) {
                    End();
                }
                position = close + 1;
            }
            // Drops only the consumed prefix, so a partial tag or attribute element stays
            // buffered.
            pending.Remove(0, position);
        }
        // sends the meta item if no item did (an empty feed)
        internal void End() {
            DeliverMeta();
        }
        private void DeliverMeta() {
            if (metaDone) {
                return;
            }
            metaDone = true;
            if (sink != null) {
                sink.Add(meta);
            } else {
                context.PeekMeta().Yd(meta, true);
            }
        }
        private void Deliver(DataRow2 item) {
            // Sending meta first keeps the meta item ahead of the first item, both in the sink and
            // at the handler.
            DeliverMeta();
            if (sink != null) {
                sink.Add(item);
                return;
            }
            // The context's output item is reused for every item. It is filled from the item and
            // then dispatched, so each item passes through it in turn.
            DataRow2 output = context.PeekOutput();
            output.YZ("*");
            output.Yd(item, true);
            context.DispatchToHandler(output);
        }
    }
}
