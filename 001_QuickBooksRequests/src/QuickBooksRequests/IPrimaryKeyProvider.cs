/*
 * Single getter returning the primary BigNumber key.
 */
namespace QuickBooksRequests
{
  internal interface IPrimaryKeyProvider
  {
    BigNumber GetPrimaryKey();
  }
}
