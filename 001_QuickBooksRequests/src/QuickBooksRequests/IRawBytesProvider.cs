/*
 * Single getter returning the value as a raw byte array.
 */
namespace QuickBooksRequests
{
  internal interface IRawBytesProvider
  {
    byte[] GetRawBytes();
  }
}
