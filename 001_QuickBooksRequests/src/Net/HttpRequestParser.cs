namespace QuickBooksRequests
{
	// One piece of a received HTTP request (a header line, or a chunk of the body) as text.
	internal sealed class HttpRequestParser
	{
		private string text = "";

		public void Load(byte[] data)
		{
			this.text = TextCodec.GetString(data);
		}

		public int IndexOf(string value)
		{
			return this.text.IndexOf(value, System.StringComparison.Ordinal);
		}

		public string GetText()
		{
			return this.text;
		}

		public int GetLength()
		{
			return this.text.Length;
		}
	}
}
