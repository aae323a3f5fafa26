namespace QuickBooksRequests {
    /// <summary>Growable in-memory byte buffer that captures the raw XML of a response block.</summary>
    internal class ByteBuffer : FeedStream {

        public void Append(byte[] data) { this.Write(data); }
        public void AppendByte(byte value) { this.WriteByte(value); }

        public string GetString() { return TextCodec.GetString(this.ToArray2()); }
    }
}
