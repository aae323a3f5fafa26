using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// The cache database file is locked (SQLite busy/locked). DatabaseClient reports it as
	/// "The database file is locked." when it carries no message of its own.
	/// </summary>
	internal class DatabaseLockedException : Exception
	{
	}
}
