/*
 * Accepts a slice of a byte array given by offset and count.
 */
namespace QuickBooksRequests
{
  internal interface IByteSink
  {
    void Write(byte[] buffer, int offset, int count);
  }
}
