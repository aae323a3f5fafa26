namespace QuickBooksRequests
{
	/// <summary>
	/// How a table resolves against the schema files (SchemaInfo.ResolveTableKind).
	/// </summary>
	internal enum SchemaAccess
	{
		Data,
		TableSchema,
		TableColumns,
		Table,
		Proc,
		FAKE
	}
}
