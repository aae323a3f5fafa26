namespace QuickBooksRequests
{
	/// <summary>
	/// Logical operators of a WHERE clause, in ascending binding strength
	/// (SelectQuery.ParseConditionExpression compares them).
	/// </summary>
	internal enum BinaryOperator
	{
		None,
		OpenParen,
		CloseParen,
		Or,
		And,
		Not
	}
}
