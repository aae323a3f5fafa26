using System;

namespace QuickBooksRequests
{
	internal static class Environment2
	{
		// Major version of the operating system (6 = Vista and later).
		public static int v()
		{
			return Environment.OSVersion.Version.Major;
		}
	}
}
