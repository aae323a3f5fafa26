using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Resolves a formatter name missing from the FormatterTypes table as a type name.
	/// </summary>
	internal static class FallbackFormatter
	{
		/// <summary>The type with the given full name (ignoring case), or null.</summary>
		public static Type a(string name)
		{
			return Type.GetType(name, false, true);
		}
	}
}
