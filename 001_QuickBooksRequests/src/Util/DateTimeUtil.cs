/*
 * Formatting uses the invariant culture, so the output does not vary with the machine's locale.
 */
using System;
using System.Globalization;

namespace QuickBooksRequests
{
	internal static class DateTimeUtil
	{
		public static string Format(DateTime value, string format)
		{
			return value.ToString(format, CultureInfo.InvariantCulture);
		}
	}
}
