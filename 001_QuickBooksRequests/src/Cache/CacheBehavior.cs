namespace QuickBooksRequests
{
	/// <summary>
	/// Kind of cache database, and so its SQL dialect (the "CacheDbType" connection property; the default
	/// cache is the managed SQLite driver). DbProviderBase.CreateProvider picks the dialect from it.
	/// </summary>
	internal enum CacheBehavior
	{
		Generic,
		MySql,
		SqlServer,
		Oracle,
		PostgreSql,
		JDBC,
		Community_CsharpSqlite_SQLiteClient_SqliteConnection
	}
}
