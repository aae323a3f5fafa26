/*
 * Event callbacks for an HTTP-style exchange: connect, disconnect, headers, cookies, redirects,
 * status and errors, with transfers framed by start and end calls carrying a direction code.
 */
namespace QuickBooksRequests
{
  internal interface IFieldReader
  {
    void OnConnected(int code, string description);
    void OnConnectionStatus(string value, int size, string name);
    void OnDisconnected(int code, string description);
    void OnEndTransfer(int direction);
    void OnError(int code, string description);
    void OnHeader(string value, string attrib);
    /// <summary>
    /// Writing an element of accept returns the handler's decision, since the array object is
    /// shared with the caller.
    /// </summary>
    void OnRedirect(string location, bool[] accept);
    void OnSetCookie(string value, string tag, string attrib, string tagName, string valueName, bool isSelfClosing);
    void OnStatus(string name, int value, string type);
    void OnStartTransfer(int direction);
    void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
  }
}
