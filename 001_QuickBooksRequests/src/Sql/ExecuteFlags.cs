namespace QuickBooksRequests
{
	/// <summary>
	/// What a schema script request is run for (MetadataCacheConnection.ExecuteRequest).
	/// </summary>
	internal enum ExecuteFlags
	{
		None,
		GetResults,
		GetMetadata,
		ResultsStructure,
		NoResults,
		Paged,
		Login,
		Procedure,
		MethodStatus
	}
}
