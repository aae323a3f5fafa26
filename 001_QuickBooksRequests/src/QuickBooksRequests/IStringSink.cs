/*
 * Receives bytes, text, coded errors, status and trace messages.
 */
namespace QuickBooksRequests
{
  internal interface IStringSink
  {
    void OnData(byte[] results);
    void OnText(string text);
    void OnError(int code, string description);
    void OnStatus(string message);
    void OnTrace(string message);
  }
}
