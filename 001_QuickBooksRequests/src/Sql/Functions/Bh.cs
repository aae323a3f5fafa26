namespace QuickBooksRequests
{
	/// <summary>
	/// The EXPR function under the name FunctionRegistry registers it with.
	/// </summary>
	internal sealed class Bh : ExprFunction
	{
	}
}
