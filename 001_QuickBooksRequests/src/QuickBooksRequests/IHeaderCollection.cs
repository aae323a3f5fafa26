/*
 * Header names are listed, read and set by name as strings.
 */
namespace QuickBooksRequests
{
  internal interface IHeaderCollection
  {
    string[] GetNames();

    string Get(string name);

    void Set(string name, string value);
  }
}
