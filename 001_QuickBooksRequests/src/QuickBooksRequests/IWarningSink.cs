/*
 * Blob writer extended with coded progress, coded errors and plain warnings.
 */
using nsoftware.Sys.Internal.Public;

namespace QuickBooksRequests
{
  internal interface IWarningSink : IBlobWriter
  {
    void OnProgress(int code, string message);

    void ReportError(int code, string message);

    void OnWarning(string message);
  }
}
