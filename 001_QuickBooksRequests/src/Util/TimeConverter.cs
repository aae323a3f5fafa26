namespace QuickBooksRequests
{
	internal static class TimeConverter
	{
		// .NET ticks to Java epoch milliseconds.
		public static long p(long ticks)
		{
			return (ticks - 621355968000000000L) / 10000L;
		}
	}
}
