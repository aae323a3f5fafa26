using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// An internal error of the cache database engine. DatabaseClient reports it as "Internal execution
	/// error occurred. Please check your log file." when it carries no message of its own.
	/// </summary>
	internal class InternalExecutionException : Exception
	{
	}
}
