/*
 * Exposes a session id and attaches a document model.
 */
namespace QuickBooksRequests
{
  internal interface ISessionContext
  {
    string GetSessionId();

    void Attach(IDocumentModel model);
  }
}
