/*
 * Pairs a type code with a usage identifier list held by value.
 */
namespace QuickBooksRequests
{
  internal struct CryptoBlobHolder
  {
    public uint Type;
    public CryptoCertList Usage;
  }
}
