/*
 * Holds one shared static char array, which stays null until something assigns it.
 */
namespace QuickBooksRequests
{
	internal class InvalidCharHolder
	{
		internal static char[] InvalidChars;
	}
}
