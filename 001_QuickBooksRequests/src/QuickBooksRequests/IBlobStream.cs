/*
 * Same three members as IBinarySource: slice writes, array export and a long length.
 */
namespace QuickBooksRequests
{
  internal interface IBlobStream
  {
    void Write(byte[] buffer, int offset, int count);

    byte[] ToArray();

    long GetLength();
  }
}
