/*
 * Size field, data length and an untyped pointer to that data.
 */
namespace QuickBooksRequests
{
  internal struct CryptoHashState
  {
    public int Size;
    public int Length;
    public unsafe void* Data;
  }
}
