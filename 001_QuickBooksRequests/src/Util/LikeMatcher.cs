/*
 * A recursive walk over pattern and value does the matching; Matches with two arguments and K both
 * default to ignoring case.
 */
namespace QuickBooksRequests
{
	// Wildcard matching: '*' matches any run of characters, '?' one character; case is ignored unless asked otherwise.
	internal static class LikeMatcher
	{
		public static bool Matches(string value, string pattern)
		{
			return Matches(value, pattern, true);
		}

		public static bool Matches(string value, string pattern, bool ignoreCase)
		{
			return Match(value, 0, pattern, 0, ignoreCase);
		}

		public static bool K(string value, string pattern) { return Matches(value, pattern); }

		private static bool Match(string value, int v, string pattern, int p, bool ignoreCase)
		{
			for (; p < pattern.Length; p++, v++)
			{
				char c = pattern[p];
				if (c == '*')
				{
					// Tries every split point, including an empty run and the end of the value.
					// "ab" against "*b" fails at i=0 and succeeds at i=1.
					for (int i = v; i <= value.Length; i++)
					{
						if (Match(value, i, pattern, p + 1, ignoreCase)) return true;
					}
					return false;
				}
				if (v >= value.Length) return false;
				if (c != '?' && (ignoreCase ? char.ToUpperInvariant(c) != char.ToUpperInvariant(value[v]) : c != value[v])) return false;
			}
			// The whole pattern is used up, so the value must be too: "abc" against "ab" is false.
			return v == value.Length;
		}
	}
}
