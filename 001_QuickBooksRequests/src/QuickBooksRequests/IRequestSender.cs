/*
 * Sends a LineItemList; a second member takes the same list type.
 */
namespace QuickBooksRequests
{
  internal interface IRequestSender
  {
    void Send(LineItemList items);

    void n(LineItemList items);
  }
}
