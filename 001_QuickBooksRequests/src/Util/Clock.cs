using System;

namespace QuickBooksRequests
{
	// Port of the java.lang.System helpers: epoch milliseconds and array copy.
	internal static class Clock
	{
		private const long EpochTicks = 621355968000000000L;

		public static long CurrentMillis()
		{
			return (DateTime.UtcNow.Ticks - EpochTicks) / TimeSpan.TicksPerMillisecond;
		}

		public static long c()
		{
			return CurrentMillis();
		}

		public static void Copy(Array source, int sourceIndex, Array target, int targetIndex, int length)
		{
			Array.Copy(source, sourceIndex, target, targetIndex, length);
		}

		public static void y(Array source, int sourceIndex, Array target, int targetIndex, int length)
		{
			Copy(source, sourceIndex, target, targetIndex, length);
		}
	}
}
