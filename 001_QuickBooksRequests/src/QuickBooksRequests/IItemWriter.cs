/*
 * Emits one DataRow2 within a given request context.
 */
namespace QuickBooksRequests
{
  internal interface IItemWriter
  {
    void Emit(RequestContext context, DataRow2 row);
  }
}
