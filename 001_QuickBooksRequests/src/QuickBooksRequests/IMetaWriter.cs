/*
 * Server-side events keyed by connection id for connect, disconnect, errors and ready-to-send,
 * plus incoming data with an end-of-line flag and connection requests with an accept array.
 */
using nsoftware.Sys.Internal.Public;

namespace QuickBooksRequests
{
  internal interface IMetaWriter
  {
    void OnConnected(string connectionId, int code, string description);
    void OnConnectionRequest(string address, int port, bool[] accept);
    void OnDataIn(string name, byte[] value, bool endOfLine);
    void OnDisconnected(string connectionId, int code, string description);
    void OnError(string connectionId, int code, string description);
    void OnReadyToSend(string connectionId);
  }
}
