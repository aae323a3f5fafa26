namespace QuickBooksRequests
{
	// Splits a "Name: value" header line (or a decoded Basic credential "user:password") at its first colon.
	internal static class HttpHeaders
	{
		// The part before the colon; the whole text when it has none.
		public static string GetName(string line)
		{
			int colon = line.IndexOf(':');
			return colon < 0 ? line : line.Substring(0, colon);
		}

		// The part after the colon, as sent; "" when there is none.
		public static string GetValue(string line)
		{
			int colon = line.IndexOf(':');
			return colon < 0 ? "" : line.Substring(colon + 1);
		}
	}
}
