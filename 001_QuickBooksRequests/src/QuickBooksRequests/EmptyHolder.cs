/*
 * An empty internal class with no members or behavior of its own.
 */
namespace QuickBooksRequests
{
	internal class EmptyHolder
	{
	}

}
