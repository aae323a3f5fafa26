/*
 * Receives coded event messages with the same signature as IEventListener.OnEvent.
 */
namespace QuickBooksRequests
{
  internal interface IEventSink
  {
    void OnEvent(int code, string message);
  }
}
