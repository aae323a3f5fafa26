/*
 * Size-prefixed wrapper that embeds one holder by value.
 */
namespace QuickBooksRequests
{
  internal struct CryptoBlobWrapper
  {
    public int Size;
    public CryptoBlobHolder Holder;
  }
}
