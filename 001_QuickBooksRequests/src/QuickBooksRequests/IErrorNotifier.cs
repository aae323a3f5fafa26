/*
 * Registers an IEntryNotifier through its single Attach method.
 */
namespace QuickBooksRequests
{
  internal interface IErrorNotifier
  {
    void Attach(IEntryNotifier notifier);
  }
}
