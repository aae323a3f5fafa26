/*
 * Native chain-element record: a size, a pointer to one certificate context, its trust status,
 * revocation data, two usage lists and error text.
 */
using nsoftware.Sys.Internal.Public;
using System;

namespace QuickBooksRequests
{
  internal struct CertificateChainElement
  {
    public int Size;
    public unsafe CERT_CONTEXT* Certificate;
    public CERT_TRUST_STATUS TrustStatus;
    public IntPtr RevocationInfo;
    public unsafe CryptoCertList* IssuanceUsage;
    public unsafe CryptoCertList* ApplicationUsage;
    public unsafe char* ExtendedErrorInfo;
  }
}
