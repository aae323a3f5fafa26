/*
 * Adds GetKeyValue to the secondary, secret-key and raw-bytes provider contracts.
 */
namespace QuickBooksRequests
{
  internal interface IKeyAccessor : ISecondaryKeyProvider, ISecretKeyProvider, IRawBytesProvider
  {
    BigNumber GetKeyValue();
  }
}
