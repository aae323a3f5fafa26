/*
 * Native record with a size, a combined trust status, and a pointer to ChainCount pointers to
 * chain records.
 */
using nsoftware.Sys.Internal.Public;

namespace QuickBooksRequests
{
  internal struct CertificateTrustList
  {
    public int Size;
    public CERT_TRUST_STATUS TrustStatus;
    public int ChainCount;
    public unsafe CertificateChainInfo** Chains;
  }
}
