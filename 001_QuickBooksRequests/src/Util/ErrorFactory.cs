using System;

namespace QuickBooksRequests
{
	// Errors of the ADO.NET classes by number (the messages are in ErrorFactory2) and of the SQL functions.
	internal static class ErrorFactory
	{
		public static FileReadException i(string code, string format, params object[] args)
		{
			return MessageFormatter.i(code, format, args);
		}

		public static Exception CreateException(int number)
		{
			return ErrorFactory2.CreateException(number);
		}

		public static Exception CreateException(int number, string detail)
		{
			return ErrorFactory2.CreateExceptionWithDetail(number, detail);
		}

		public static Exception Create(int number)
		{
			return CreateException(number);
		}

		public static Exception WrapException(Exception error)
		{
			return ErrorFactory2.Wrap(error);
		}
	}
}
