namespace QuickBooksRequests {
    /// <summary>In-memory byte buffer of CacheFileStream (a java.io.ByteArrayOutputStream port).</summary>
    internal class fm : FeedStream {

        public void R(byte[] data) { this.Write(data); }
        public void Q(int value) { this.WriteByte(value); }
        public byte[] y() { return this.ToArray2(); }
    }
}
