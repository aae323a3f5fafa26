/*
 * TLS certificate callbacks for requested and received certificates with subject, issuer and
 * status, plus status, error and trace reports; members match IChunkWriter.
 */
namespace QuickBooksRequests
{
  internal interface ISecureSink
  {
    void OnCertificateRequest(byte[] certificate, string subject, string issuer, string status, int code, int flags);
    void OnCertificateReceived(byte[] certificate, string subject, string issuer, string status, bool accepted);
    void OnStatus(string message, int code, string description, int level);
    void OnError(int code, string description);
    void OnTrace(string message);
  }
}
