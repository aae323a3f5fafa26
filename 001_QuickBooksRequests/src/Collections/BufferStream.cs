namespace QuickBooksRequests {
    /// <summary>In-memory FeedStream that captures script output.</summary>
    internal class BufferStream : FeedStream {

        public byte[] R() { return this.ToArray2(); }
    }
}
