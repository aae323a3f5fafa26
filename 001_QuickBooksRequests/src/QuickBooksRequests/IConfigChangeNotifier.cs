/*
 * One operation, Execute, run against a given RequestContext.
 */
namespace QuickBooksRequests
{
  internal interface IConfigChangeNotifier
  {
    void Execute(RequestContext context);
  }
}
