/*
 * Single-method callback that answers a request given its RequestContext.
 */
namespace QuickBooksRequests
{
  internal interface IAsyncResponder
  {
    void Respond(RequestContext context);
  }
}
