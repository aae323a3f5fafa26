/*
 * Receives a message paired with a numeric code.
 */
namespace QuickBooksRequests
{
  internal interface IPacketSink
  {
    void OnMessage(int code, string message);
  }
}
