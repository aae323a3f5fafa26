/*
 * Adds two factors, two exponents, a coefficient and a private value to the hash-key provider
 * chain.
 */
namespace QuickBooksRequests
{
  internal interface IFullKeyProvider : IHashKeyProvider, ISecretKeyProvider, IRawBytesProvider, IPrimaryKeyProvider
  {
    BigNumber GetFirstFactor();
    BigNumber GetSecondFactor();

    BigNumber GetFirstExponent();

    BigNumber GetSecondExponent();

    BigNumber GetCoefficient();

    BigNumber GetPrivateValue();
  }
}
