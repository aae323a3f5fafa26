namespace QuickBooksRequests
{
	/// <summary>
	/// Kind of a token of a parsed SQL statement. The one-letter names are the obfuscated
	/// aliases some callers still use; Column and Parameter are further names of Identifier
	/// (column operands and @parameters are identifiers to the tokenizer and IsPlaceholder).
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
		Collection,
		Keyword,
		Comment,
		A = Number,
		B = Boolean,
		H = Identifier,
		J = Literal,
		K = Expression,
		M = Null,
		N = Operator,
		Column = Identifier,
		Parameter = Identifier
	}
}
