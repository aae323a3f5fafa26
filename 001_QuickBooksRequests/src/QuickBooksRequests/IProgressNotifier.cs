/*
 * Reports progress as a numeric code with a message.
 */
namespace QuickBooksRequests
{
  internal interface IProgressNotifier
  {
    void Notify(int code, string message);
  }
}
