/*
 * Delegate mapping one object to another object.
 */
namespace QuickBooksRequests
{
  internal delegate object ObjectTransform(object value);
}
