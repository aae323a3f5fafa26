/*
 * Handles one IDocumentModel through a single void method.
 */
namespace QuickBooksRequests
{
  internal interface IRequestHandler
  {
    void Handle(IDocumentModel model);
  }
}
