/*
 * Adds GetHashKey to the secret, raw-bytes and primary-key provider contracts.
 */
namespace QuickBooksRequests
{
  internal interface IHashKeyProvider : ISecretKeyProvider, IRawBytesProvider, IPrimaryKeyProvider
  {
    BigNumber GetHashKey();
  }
}
