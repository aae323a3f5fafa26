/*
 * Connection callbacks like IFieldReader's, but carrying whole data buffers, TLS status, status
 * messages and trace text instead of transfer progress.
 */
using nsoftware.Sys.Internal.Public;

namespace QuickBooksRequests
{
  internal interface IFieldWriter
  {
    void OnConnected(int code, string description);
    /// <summary>
    /// Unlike IFieldReader.OnConnectionStatus, this takes a name, an int value and a type.
    /// </summary>
    void OnConnectionStatus(string name, int value, string type);
    void OnDisconnected(int code, string description);
    void OnError(int code, string description);
    void OnHeader(string value, string attrib);
    void OnRedirect(string location, bool[] accept);
    void OnSetCookie(string value, string tag, string attrib, string tagName, string valueName, bool isSelfClosing);
    void OnStatus(string name, int value, string type);
    void OnData(byte[] results);
    void OnSslStatus(string message);
    void OnStatusMessage(string message);
    void OnTrace(string message);
  }
}
