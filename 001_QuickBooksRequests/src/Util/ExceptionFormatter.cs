using System;

namespace QuickBooksRequests
{
	// The text of an exception, as script errors and error responses show it.
	internal static class ExceptionFormatter
	{
		public static string B(Exception error)
		{
			return error.Message;
		}

		public static string Format(Exception error)
		{
			return B(error);
		}
	}
}
