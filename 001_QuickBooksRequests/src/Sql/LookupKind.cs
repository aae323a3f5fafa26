namespace QuickBooksRequests
{
	/// <summary>
	/// Which schema objects a table lookup returns.
	/// </summary>
	internal enum LookupKind
	{
		Table,
		View,
		Both,
		Tables = Table,
		Views = View
	}
}
