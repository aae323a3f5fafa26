/*
 * Reports an error as a message followed by a numeric code.
 */
namespace QuickBooksRequests
{
  internal interface IErrorReporter
  {
    void ReportError(string message, int code);
  }
}
