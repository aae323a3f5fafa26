/*
 * Returns a key bundle of three BigNumber values.
 */
namespace QuickBooksRequests
{
  internal interface ISecondaryKeyProvider
  {
    IKeyBundle GetKeyBundle();
  }
}
