/*
 * Adds GetWideKey to the key-handle, raw-bytes and primary-key provider contracts.
 */
namespace QuickBooksRequests
{
  internal interface IWideKeyProvider : IKeyHandleProvider, IRawBytesProvider, IPrimaryKeyProvider
  {
    BigNumber GetWideKey();
  }
}
