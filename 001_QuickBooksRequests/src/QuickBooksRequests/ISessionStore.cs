/*
 * Sets a URL suffix, executes per request, and returns entry info.
 */
namespace QuickBooksRequests
{
  internal interface ISessionStore
  {
    void SetUrlSuffix(string suffix);

    void Execute(RequestContext context, bool flag);

    IEntryHandle GetInfo(RequestContext context);
  }
}
