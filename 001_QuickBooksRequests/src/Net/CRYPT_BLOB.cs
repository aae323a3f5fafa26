using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
  // crypt32 CRYPTOAPI_BLOB (CRYPT_DATA_BLOB, CRYPT_OBJID_BLOB): a length and a pointer to the bytes.
  [EditorBrowsable(EditorBrowsableState.Never)]
  [StructLayout(LayoutKind.Sequential)]
  internal struct CRYPT_BLOB
  {
    public uint cbData;
    public IntPtr pbData;
  }
}
