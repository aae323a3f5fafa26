using System.Globalization;

namespace QuickBooksRequests
{
	// Y is a stand-in for the routine that returned the strings the obfuscator hid: it returns a fixed
	// placeholder, the empty string, for every key. The other members parse setting values.
	internal static class BoolParser
	{
		public static string Y(int key)
		{
			return "";
		}

		// True for "true", "yes", "y" and "1" (any case), as DataHelper.ParseBoolean.
		public static bool I(string text)
		{
			return DataHelper.ParseBoolean(text);
		}

		public static bool Parse(string text)
		{
			return I(text);
		}

		public static bool equalsBooleanString(string text)
		{
			return I(text);
		}

		// An integer; throws on text that is not one.
		public static long Q(string text)
		{
			return long.Parse(text, CultureInfo.InvariantCulture);
		}

		public static long ParseNumber(string text)
		{
			return Q(text);
		}

		public static long ToNumber(string text)
		{
			return Q(text);
		}

		public static int R(string text)
		{
			return DataHelper.ParseInt(text);
		}
	}
}
