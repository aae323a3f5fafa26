/*
 * Error callback taking code then message, the reverse of IErrorReporter.
 */
namespace QuickBooksRequests
{
  internal interface IErrorSink
  {
    void OnError(int code, string message);
  }
}
