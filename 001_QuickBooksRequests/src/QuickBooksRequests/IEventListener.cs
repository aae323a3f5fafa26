/*
 * Receives coded events plus transfer progress as byte count and percent.
 */
namespace QuickBooksRequests
{
  internal interface IEventListener
  {
    void OnEvent(int code, string message);
    void OnTransfer(long bytes, int percent);
  }
}
