/*
 * Byte channel with slice reads and writes, where writes take flags and a timeout, plus
 * whole-buffer writes, failure, reset, mode and shutdown.
 */
namespace QuickBooksRequests
{
  internal interface IStreamChannel
  {
    int Read(byte[] buffer, int offset, int count);
    void Write(byte[] buffer, int offset, int count, int flags, int timeout);
    void WriteAll(byte[] buffer);
    void Fail(SdkException error);
    void Reset();
    void SetMode(bool enabled);
    void Shutdown();
  }
}
