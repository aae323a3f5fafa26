namespace QuickBooksRequests
{
	using System.Text;

	// Text <-> bytes in the charset of a component (string/byte[] property pairs); no charset means UTF-8.
	internal static class EncodingHelper
	{
		public static string Decode(byte[] data, string charset)
		{
			return data == null ? null : GetEncoding(charset).GetString(data);
		}

		public static byte[] Encode(string value, string charset)
		{
			return value == null ? null : GetEncoding(charset).GetBytes(value);
		}

		private static Encoding GetEncoding(string charset)
		{
			return string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
		}
	}
}
