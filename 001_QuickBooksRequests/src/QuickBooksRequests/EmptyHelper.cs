/*
 * Declares an internal class in this namespace that has no members.
 */
namespace QuickBooksRequests
{
	internal class EmptyHelper
	{
	
	}
}
