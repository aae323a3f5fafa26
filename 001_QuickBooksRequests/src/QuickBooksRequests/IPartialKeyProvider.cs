/*
 * Adds GetPartialKey to the secondary, key-handle and raw-bytes provider contracts.
 */
namespace QuickBooksRequests
{
  internal interface IPartialKeyProvider : ISecondaryKeyProvider, IKeyHandleProvider, IRawBytesProvider
  {
    BigNumber GetPartialKey();
  }
}
