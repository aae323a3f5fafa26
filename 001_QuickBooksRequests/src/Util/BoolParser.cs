using System.Collections.Generic;
using System.Globalization;

namespace QuickBooksRequests
{
	// Parsers of setting values, and Y: the string literals the obfuscator encrypted in the first commit.
	internal static class BoolParser
	{
		// The literal behind each key; callers pick one of two keys by BillableStatusConverter.Uu, both give the
		// same text.
		private static readonly Dictionary<int, string> Literals = new Dictionary<int, string>
		{
			{ 176444749, "qbxmlversion" }, { 176444744, "qbxmlversion" },
			{ 176445117, "qbxmlversion" }, { 39122338, "qbxmlversion" },
			// ApplyQueryFilters hands it to the query's QBXMLVersion setter, as ConfigureQuerySession does.
			{ 176440096, "qbxmlversion" }, { 39192969, "qbxmlversion" },
			{ 176440435, "yyyy-MM-dd'T'HH:mm:ss" }, { 233105434, "yyyy-MM-dd'T'HH:mm:ss" },
			{ 176438619, "" }, { 176438659, "" },
		};

		public static string Y(int key)
		{
			return Literals[key];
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
