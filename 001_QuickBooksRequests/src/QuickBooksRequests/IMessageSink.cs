/*
 * Connection callbacks: errors, connect with host and port, data with an end-of-message flag,
 * disconnect, leveled logging and ready-to-send.
 */
using Microsoft.Win32.SafeHandles;
using nsoftware.Sys.Internal.Public;

namespace QuickBooksRequests
{
  internal interface IMessageSink
  {
    void OnError(int code, string description);
    void OnConnect(string host, int port, string description);
    void OnData(byte[] buffer, bool endOfMessage);
    void OnDisconnect(int code, string description);
    void OnLog(int level, string message);
    void OnReadyToSend();
  }
}
