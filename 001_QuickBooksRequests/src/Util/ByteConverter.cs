/*
 * Static conversion helpers, split by encoding: D, F and a use UTF-8, while M and H use
 * Encoding.Default. The three name-comparison members all end in TextHelper.W.
 */
namespace QuickBooksRequests
{
	using System.Text;

	// Text <-> bytes for script output (UTF-8; M/H use the system code page) and case-insensitive name comparison.
	internal class ByteConverter
	{
		/// <summary>
		/// Protected, so instances come only through a subclass such as TextEncoder.
		/// </summary>
		protected ByteConverter() { }

		public static byte[] D(string text) { return Encoding.UTF8.GetBytes(text); }

		public static byte[] ToBytes(string text) { return D(text); }

		public static byte[] M(string text) { return Encoding.Default.GetBytes(text); }

		public static string F(byte[] data) { return Encoding.UTF8.GetString(data); }

		public static string H(byte[] data) { return Encoding.Default.GetString(data); }

		/// <summary>
		/// Decodes count bytes starting at offset; q makes the same call.
		/// </summary>
		public static string a(byte[] data, int offset, int count) { return Encoding.UTF8.GetString(data, offset, count); }

		public static string q(byte[] data, int offset, int count) { return a(data, offset, count); }

		public static bool EqualsIgnoreCase(string a, string b) { return TextHelper.W(a, b); }

		public static bool NamesEqual(string a, string b) { return EqualsIgnoreCase(a, b); }

		public static bool Q(string a, string b) { return EqualsIgnoreCase(a, b); }
	}

	/// <summary>
	/// Adds no members; it only derives from ByteConverter.
	/// </summary>
	internal sealed class TextEncoder : ByteConverter
	{
	}
}
