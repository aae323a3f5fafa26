namespace QuickBooksRequests
{
	internal partial class MetadataSchemaProvider
	{
		/// <summary>
		/// Which column schema a column lookup returns.
		/// </summary>
		internal enum SearchMode
		{
			Default,
			Exact,
			Extended,
			ResultColumns,
			TableColumns
		}
	}
}
