namespace QuickBooksRequests
{
	/// <summary>
	/// Marks a function that takes one optional value argument before the inputs its
	/// description lists.
	/// </summary>
	internal interface oV : ITextBuilder
	{
	}
}
