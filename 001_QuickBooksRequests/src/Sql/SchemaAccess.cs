namespace QuickBooksRequests
{
	/// <summary>
	/// How a table resolves against the schema files (SchemaInfo.ResolveTableKind). The connection names the same
	/// kinds by how it reads the columns: Proc from the table's own script, Table from sys_tablecolumns, FAKE none.
	/// </summary>
	internal enum SchemaAccess
	{
		Data,
		TableSchema,
		TableColumns,
		Table = TableColumns,
		Proc = TableSchema,
		FAKE = Data
	}
}
