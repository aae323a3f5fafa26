/*
 * TLS events: client authentication with certificate details and an accept array, and status
 * messages with a token.
 */
namespace QuickBooksRequests
{
  internal interface ISslEventSink
  {
    void FireSSLClientAuthentication(string EncodedCertificate, byte[] CertificateBlob, string AuthorityName, string Thumbprint, string SignatureAlgorithm, bool[] Accept);

    void FireSSLStatus(string Message, string Token);
  }
}
