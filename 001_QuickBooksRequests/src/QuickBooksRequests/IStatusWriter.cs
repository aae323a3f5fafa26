/*
 * Writes coded status messages and signals completion with a code.
 */
namespace QuickBooksRequests
{
  internal interface IStatusWriter
  {
    void WriteStatus(int code, string message);

    void Complete(int code);
  }
}
