/*
 * Native chain record holding a size, the overall trust status, and a pointer to ElementCount
 * pointers to chain elements.
 */
using nsoftware.Sys.Internal.Public;

namespace QuickBooksRequests
{
  internal struct CertificateChainInfo
  {
    public int Size;
    public CERT_TRUST_STATUS TrustStatus;
    public int ElementCount;
    public unsafe CertificateChainElement** Elements;
    public unsafe void* TrustListInfo;
  }
}
