/*
 * Receiver for HTTP response progress: status and version, raw or parsed headers, cookies, session
 * resets with an accept array, body data with certificate details, completion, signals and
 * transferred data with direction and percent.
 */
namespace QuickBooksRequests
{
  internal interface IResponseEventSink
  {
    void SetStatus(int code, string description);
    void OnMessage(string name, int code, string description);
    void OnStatusInfo(int code, string description);
    void OnSignal(int code);
    void OnResponseComplete(int code, string description);
    void OnHeader(string name, string value);
    void OnResetSession(string location, bool[] accept);
    void AddCookie(string name, string value, string attrib, string tag, string firstNodeText, bool isSelfClosing);
    void SetBodyData(byte[] data, string subject, string issuer, string status, bool[] accept);

    void AddRawHeader(string header);

    void OnHttpEvent(int code);

    void SetVersionAndStatus(string version, int code, string description);

    void OnDataReceived(int direction, long bytesTransferred, int percentDone, byte[] data);
  }
}
