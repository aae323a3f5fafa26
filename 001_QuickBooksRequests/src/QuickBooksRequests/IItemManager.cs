/*
 * Extends row emission with per-request initialization, footer writing and error handling.
 */
namespace QuickBooksRequests
{
  internal interface IItemManager : IItemWriter
  {
    void WriteFooter(RequestContext context);

    void HandleError(RequestContext context, FileReadException error);

    void Initialize(RequestContext context);
  }
}
