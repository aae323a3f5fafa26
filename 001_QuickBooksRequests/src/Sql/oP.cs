namespace QuickBooksRequests
{
	/// <summary>
	/// Marks a function that takes one required value argument before the inputs its
	/// description lists.
	/// </summary>
	internal interface oP : ITextBuilder
	{
	}
}
