/*
 * Key-value strings with lookup, an update that returns a string, and key listing.
 */
namespace QuickBooksRequests
{
  internal interface IStringResolver
  {
    string GetValue(string key);
    string SetValue(string key, string value);
    string[] GetKeys();
    string GetKeyName();
  }
}
