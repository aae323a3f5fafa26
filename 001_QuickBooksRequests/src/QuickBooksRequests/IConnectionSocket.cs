/*
 * Socket abstraction with byte-slice Receive and Send, the latter optionally with flags, local and
 * remote endpoint queries, setters for channel, host, TLS, certificate, timeout, keep-alive,
 * no-delay, blocking and blob writer, and a Disconnect call.
 */
namespace QuickBooksRequests
{
  internal interface IConnectionSocket
  {
    bool IsConnected();
    int Receive(byte[] buffer, int offset, int count);
    void Send(byte[] buffer, int offset, int count);
    void Send(byte[] buffer, int offset, int count, int flags);
    object GetLocalEndPoint();
    object GetRemoteEndPoint();
    void SetChannel(IStreamChannel channel);
    void SetHost(string host);
    void SetLocalHost(string host);
    void SetSecure(bool secure);
    void SetCertificate(NativeCertificate certificate);
    void SetTag(object state);
    void SetTimeout(int seconds);
    void SetDefaults(ConnectionDefaults defaults);
    void SetKeepAlive(bool enabled);
    void SetNoDelay(bool enabled);
    void SetBlobWriter(IBlobWriter writer);
    void Disconnect();
    void SetBlocking(bool enabled);
  }
}
