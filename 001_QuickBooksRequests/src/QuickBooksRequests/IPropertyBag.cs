/*
 * Settings and control surface for a socket connection: host and port on both ends, TLS and
 * certificate options, socket options such as keep-alive, linger, no-delay and buffer sizes, line
 * framing, proxy and firewall flags, and actions to send, shut down, disconnect and start TLS.
 * Event entry points report connect, disconnect, errors, incoming data and readiness to send.
 */
using nsoftware.Sys.Internal.Public;
using System.Security.Cryptography.X509Certificates;

namespace QuickBooksRequests
{
  internal interface IPropertyBag
  {
    object GetCertificateStore();

    void SetCertificateStore(object value);

    string GetRemoteHost();

    void SetRemoteHost(string value);

    int GetRemotePort();

    void SetRemotePort(int value);

    string GetLocalHost();

    void SetLocalHost(string value);

    int GetLocalPort();

    void SetLocalPort(int value);

    bool IsConnected();

    bool GetUseSsl();

    void SetUseSsl(bool value);

    bool GetKeepAlive();

    void SetKeepAlive(bool value);

    /// <summary>
    /// Max line length is a long, wider than the int buffer and fragment sizes below.
    /// </summary>
    long GetMaxLineLength();

    void SetMaxLineLength(long value);

    bool GetLinger();

    void SetLinger(bool value);

    bool GetNoDelay();

    void SetNoDelay(bool value);

    bool GetReuseAddress();

    void SetReuseAddress(bool value);

    bool GetAcceptData();

    void SetAcceptData(bool value);

    int GetTimeout();

    void SetTimeout(int value);

    bool GetUseIPv6();

    void SetUseIPv6(bool value);

    bool GetBlocking();

    void SetBlocking(bool value);

    int GetLingerTime();

    void SetLingerTime(int value);

    bool GetSingleLineMode();

    void SetSingleLineMode(bool value);

    bool GetCheckRevocation();

    void SetCheckRevocation(bool value);

    bool GetStrictValidation();

    void SetStrictValidation(bool value);

    int GetSslProtocols();

    void SetSslProtocols(int value);

    int GetSendBufferSize();

    void SetSendBufferSize(int value);

    int GetReceiveBufferSize();

    void SetReceiveBufferSize(int value);

    int GetMaxFragmentSize();

    void SetMaxFragmentSize(int value);

    /// <summary>
    /// The end-of-line marker is held as raw bytes, so a terminator of several bytes fits.
    /// </summary>
    byte[] GetEolBytes();

    void SetEolBytes(byte[] value);

    int GetTtl();

    void SetTtl(int value);

    bool GetAutoValidate();

    void SetAutoValidate(bool value);

    void SetAllowPartialReads(bool value);

    bool GetUseProxy();

    void SetUseProxy(bool value);

    bool GetFirewallAutoDetect();

    void SetFirewallAutoDetect(bool value);

    bool GetSendCertificateChain();

    void SetSendCertificateChain(bool value);

    void Interrupt();

    void SetActive(bool value);

    /// <summary>
    /// Shutdown takes separate send and receive flags for the two directions.
    /// </summary>
    void Shutdown(bool send, bool receive);

    /// <summary>
    /// Send has three overloads: whole array, slice, and slice with flags.
    /// </summary>
    void Send(byte[] data);

    void Send(byte[] data, int offset, int count);

    void Send(byte[] buffer, int offset, int count, int flags);

    int GetPendingBytes();

    void SetCertificateData(byte[] data);

    void Disconnect();

    void SetSocket(IConnectionSocket socket);

    IConnectionSocket GetSocket();

    void StartTls();

    /// <summary>
    /// Connect, disconnect and error reports carry an SdkException rather than a code and text
    /// pair.
    /// </summary>
    void ReportConnect(SdkException error);

    void ReportDisconnect(SdkException error);

    void OnDataIn(byte[] data, bool endOfLine);

    void ReportError(SdkException error);

    void OnReadyToSend();

    void SendControl(int type, byte[] data);
  }
}
