/*
 * Static helpers that forward substring, split and case-insensitive comparison to TextHelper and
 * convert between strings and bytes. The general methods use UTF-8, while Cu and G decode with
 * ISO-8859-1. z compares two byte arrays element by element, DecodeBase64 reads the bytes as ASCII
 * Base64 text, and ConvertEncoding decodes, transforms through StringUtil.wO and re-encodes as
 * UTF-8 in mode 9.
 */
namespace QuickBooksRequests
{
	using System;
	using System.Text;

	// String and byte helpers of the qbXML layer. QuickBooks data is UTF-8, QuickBooks POS data ISO-8859-1.
	internal static class TextCodec
	{
		/// <summary>
		/// ISO-8859-1 maps each byte to the character with the same code, 0 to 255, so any byte
		/// sequence decodes.
		/// </summary>
		private static readonly Encoding PosEncoding = Encoding.GetEncoding("ISO-8859-1");

		public static string B(string text, int begin, int end) { return TextHelper.Substring(text, begin, end); }

		public static string SubstringRange(string text, int begin, int end) { return B(text, begin, end); }

		public static string sy(string text, int begin) { return TextHelper.Substring(text, begin); }

		public static string SubstringFrom(string text, int begin) { return sy(text, begin); }

		public static bool CG(string text) { return string.IsNullOrEmpty(text); }

		public static bool sX(string a, string b) { return TextHelper.W(a, b); }

		public static bool EqualsIgnoreCase(string a, string b) { return sX(a, b); }

		public static string[] l(string text, string separator, bool trim)
		{
			string[] parts = TextHelper.Split(text, separator);
			// The trim flag sits in the loop condition, so when it is false the loop ends at once
			// and the parts stay exactly as split.
			for (int i = 0; trim && i < parts.Length; i++) parts[i] = parts[i].Trim();
			return parts;
		}

		public static string[] Split(string text, string separator) { return l(text, separator, false); }

		public static byte[] GetBytes(string text) { return Encoding.UTF8.GetBytes(text); }

		public static byte[] CC(string text) { return GetBytes(text); }

		public static byte[] EncodeUtf8(string text) { return GetBytes(text); }

		public static string GetString(byte[] data) { return Encoding.UTF8.GetString(data); }

		public static string N(byte[] data) { return GetString(data); }

		public static string ToDigestString(byte[] data) { return GetString(data); }

		public static string D(byte[] data, int offset, int count) { return Encoding.UTF8.GetString(data, offset, count); }

		public static string Cu(byte[] data) { return PosEncoding.GetString(data); }

		public static string G(byte[] data, int offset, int count) { return PosEncoding.GetString(data, offset, count); }

		/// <summary>
		/// Arrays of different lengths are unequal at once; otherwise the first differing byte
		/// decides, and two empty arrays are equal.
		/// </summary>
		public static bool z(byte[] a, byte[] b)
		{
			if (a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
			return true;
		}

		public static byte[] DecodeBase64(byte[] data) { return Convert.FromBase64String(Encoding.ASCII.GetString(data)); }

		// Mode 9 (the only one callers use): decode the XML entities of raw element text.
		public static byte[] ConvertEncoding(int mode, byte[] data)
		{
			// Any mode other than 9 returns the same array that was passed in; mode 9 decodes the
			// bytes as UTF-8 text, transforms it, and encodes the result back to UTF-8.
			return mode == 9 ? GetBytes(StringUtil.wO(GetString(data))) : data;
		}
	}
}
