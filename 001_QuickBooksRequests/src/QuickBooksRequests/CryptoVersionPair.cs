/*
 * Major and minor version numbers stored as two ints.
 */
namespace QuickBooksRequests
{
  internal struct CryptoVersionPair
  {
    internal int Major;
    internal int Minor;
  }
}
