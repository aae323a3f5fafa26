/*
 * Looks up a localized string by key, falling back to a default.
 */
namespace QuickBooksRequests
{
  internal interface INameResolver
  {
    string Localize(string key, string defaultValue);
  }
}
