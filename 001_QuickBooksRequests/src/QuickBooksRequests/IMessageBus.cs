/*
 * Connection callbacks for data buffers, connect and disconnect, TLS status, errors, headers,
 * status messages, redirects, cookies, trace and status; the same twelve members as IFieldWriter
 * in a different order.
 */
namespace QuickBooksRequests
{
  internal interface IMessageBus
  {
    void OnData(byte[] buffer);
    void OnConnected(int code, string description);
    void OnConnectionStatus(string name, int value, string type);
    void OnDisconnected(int code, string description);
    void OnSslStatus(string value);
    void OnError(int code, string description);
    void OnHeader(string value, string attrib);
    void OnStatusMessage(string message);
    void OnRedirect(string location, bool[] accept);
    void OnSetCookie(string value, string tag, string attrib, string tagName, string valueName, bool isSelfClosing);
    void OnTrace(string message);
    void OnStatus(string name, int value, string type);
  }
}
