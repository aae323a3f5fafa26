/*
 * Accepts a log message together with an integer level.
 */
namespace QuickBooksRequests
{
  internal interface IDiagnosticsSink
  {
    void Log(string message, int level);
  }
}
