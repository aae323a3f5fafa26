/*
 * Substring forms clamp the end to the text length and return "" whenever begin is at or past that
 * clamped end; the short-named members forward to them. Split cuts on a whole separator string and
 * keeps empty entries. StringUtil2 inherits everything and adds nothing.
 */
namespace QuickBooksRequests
{
	using System;
	using System.Text;

	// Java-style string helpers: substring(begin[, end]) with the end clamped to the length, split on a literal separator.
	internal class TextHelper
	{
		/// <summary>
		/// Protected so subclasses such as StringUtil2 can exist while the static members are used
		/// without an instance.
		/// </summary>
		protected TextHelper() { }

		public static bool EqualsIgnoreCase(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

		public static bool W(string a, string b) { return EqualsIgnoreCase(a, b); }

		public static string Substring(string text, int begin, int end)
		{
			// Example: Substring("hello", 1, 10) clamps end to 5 and returns "ello";
			// Substring("hello", 4, 2) returns "" because begin is past end.
			end = Math.Min(end, text.Length);
			return begin >= end ? "" : text.Substring(begin, end - begin);
		}

		public static string Substring(string text, int begin) { return Substring(text, begin, text.Length); }

		public static string K(string text, int begin, int end) { return Substring(text, begin, end); }

		public static string Slice(string text, int begin, int end) { return Substring(text, begin, end); }

		public static string e(TextBuilder text, int begin, int end) { return Substring(text.ToString(), begin, end); }

		public static string t(string text, int begin) { return Substring(text, begin); }

		public static string p(TextBuilder text, int begin) { return Substring(text.ToString(), begin); }

		/// <summary>
		/// Splits on the whole separator rather than its single characters and keeps empty parts,
		/// so "a,,b" split on "," gives three parts.
		/// </summary>
		public static string[] Split(string text, string separator) { return text.Split(new string[] { separator }, StringSplitOptions.None); }

		public static string[] B(string text, string separator) { return Split(text, separator); }

		public static byte[] M(string text) { return Encoding.UTF8.GetBytes(text); }
	}

	internal sealed class StringUtil2 : TextHelper
	{
	}
}
