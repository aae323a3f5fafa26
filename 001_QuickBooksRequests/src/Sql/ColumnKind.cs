namespace QuickBooksRequests
{
	/// <summary>
	/// Kind of a select-list term: a column, a function call (D) or a constant value
	/// (Expression, also read as Literal or Constant).
	/// </summary>
	internal enum ColumnKind
	{
		Column,
		Function,
		Expression,
		D = Function,
		Literal = Expression,
		Constant = Expression
	}
}
