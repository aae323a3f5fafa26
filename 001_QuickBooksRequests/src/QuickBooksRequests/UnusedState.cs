namespace QuickBooksRequests
{
	/// <summary>
	/// Contains only a private, sealed nested class with no members.
	/// </summary>
	internal class UnusedHolder
	{
        private sealed class UnusedState
		{
		}
	}
}
