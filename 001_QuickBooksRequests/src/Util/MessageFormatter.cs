namespace QuickBooksRequests
{
	// The provider's messages, localized through its message catalog, and the engine errors that carry them.
	internal static class MessageFormatter
	{
		public static string n(string format, params object[] args)
		{
			return MessageCatalog.FormatMessage(format, args);
		}

		public static string Format(string format, params object[] args)
		{
			return n(format, args);
		}

		// An error with the code and the formatted message.
		public static FileReadException i(string code, string format, params object[] args)
		{
			return LocaleSettings.Q(MessageCatalog.Factory, code, format, args);
		}

		// The SQL functions pass themselves (their name) as the error's source.
		public static FileReadException i(object source, string format, params object[] args)
		{
			return i(System.Convert.ToString(source), format, args);
		}

		public static FileReadException CreateException(string code, string format, params object[] args)
		{
			return i(code, format, args);
		}
	}
}
