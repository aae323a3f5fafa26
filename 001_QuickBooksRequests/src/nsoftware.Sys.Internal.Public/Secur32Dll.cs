/*
 * Sequential SSPI stream sizes: per-message header and trailer byte counts, maximum message size,
 * buffer count and block size.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  [StructLayout(LayoutKind.Sequential)]
  internal struct SecPkgContext_StreamSizes
  {
    public int cbHeader;
    public int cbTrailer;
    public int cbMaximumMessage;
    public int cBuffers;
    public int cbBlockSize;
  }
}
