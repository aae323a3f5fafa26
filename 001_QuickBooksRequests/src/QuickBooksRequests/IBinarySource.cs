/*
 * Byte sink written in slices that reports its length and returns its contents as an array.
 */
namespace QuickBooksRequests
{
  internal interface IBinarySource
  {
    void Write(byte[] value, int start, int count);

    byte[] ToArray();

    long GetLength();
  }
}
