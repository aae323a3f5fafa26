namespace QuickBooksRequests
{
	// Text <-> bytes in the charset of a component (string/byte[] property pairs); no charset means UTF-8.
	internal static class EncodingHelper
	{
		public static string Decode(byte[] data, string charset)
		{
			return data == null ? null : StringUtil.GetString(data, charset);
		}

		public static byte[] Encode(string value, string charset)
		{
			return value == null ? null : StringUtil.GetBytes(value, charset);
		}
	}
}
