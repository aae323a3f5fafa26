using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
  // crypt32 CERT_TRUST_STATUS: error and info flags of a certificate chain (element).
  [EditorBrowsable(EditorBrowsableState.Never)]
  [StructLayout(LayoutKind.Sequential)]
  internal struct CERT_TRUST_STATUS
  {
    public uint dwErrorStatus;
    public uint dwInfoStatus;
  }
}
