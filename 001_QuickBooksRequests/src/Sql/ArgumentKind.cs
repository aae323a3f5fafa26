namespace QuickBooksRequests
{
	/// <summary>
	/// Kind of a token of a parsed SQL statement. The one-letter names are the obfuscated
	/// aliases some callers still use.
	/// </summary>
	internal enum ArgumentKind
	{
		Identifier,
		Number,
		Operator,
		Boolean,
		Null,
		Literal,
		String,
		Label,
		Expression,
		Column,
		Collection,
		Parameter,
		Keyword,
		Comment,
		A = Number,
		B = Boolean,
		H = Identifier,
		J = Literal,
		K = Expression,
		M = Null,
		N = Operator
	}
}
