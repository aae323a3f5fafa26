namespace QuickBooksRequests
{
	/// <summary>
	/// Kind of an entry of the PseudoColumns connection option.
	/// </summary>
	internal enum PseudoColumnKind
	{
		All,
		Include,
		Exclude
	}
}
