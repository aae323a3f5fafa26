/*
 * Static helpers that give the current time as a millisecond count and copy array ranges, each
 * with a one-letter alias.
 */
using System;

namespace QuickBooksRequests
{
	// Port of the java.lang.System helpers: epoch milliseconds and array copy.
	internal static class Clock
	{
		public static long CurrentMillis()
		{
			// UTC ticks are passed, so the local time zone does not shift the result.
			return TimeConverter.p(DateTime.UtcNow.Ticks);
		}

		public static long c()
		{
			return CurrentMillis();
		}

		public static void Copy(Array source, int sourceIndex, Array target, int targetIndex, int length)
		{
			// Array.Copy handles overlapping ranges within one array as if through a temporary
			// copy.
			Array.Copy(source, sourceIndex, target, targetIndex, length);
		}

		public static void y(Array source, int sourceIndex, Array target, int targetIndex, int length)
		{
			Copy(source, sourceIndex, target, targetIndex, length);
		}
	}
}
