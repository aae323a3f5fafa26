/*
 * Callbacks for certificate requests and received certificates with subject, issuer and status,
 * plus error, status and trace reports; the same five members as ISecureSink in another order.
 */
namespace QuickBooksRequests
{
  internal interface IChunkWriter
  {
    void OnCertificateRequest(byte[] certificate, string subject, string issuer, string status, int code, int flags);
    void OnCertificateReceived(byte[] certificate, string subject, string issuer, string status, bool accepted);
    void OnError(int code, string description);
    void OnStatus(string message, int code, string description, int level);
    void OnTrace(string message);
  }
}
