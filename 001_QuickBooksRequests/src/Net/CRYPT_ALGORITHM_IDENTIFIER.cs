using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
  // crypt32 CRYPT_ALGORITHM_IDENTIFIER: algorithm object identifier (ANSI string) and its encoded parameters.
  [EditorBrowsable(EditorBrowsableState.Never)]
  [StructLayout(LayoutKind.Sequential)]
  internal struct CRYPT_ALGORITHM_IDENTIFIER
  {
    public IntPtr pszObjId;
    public CRYPT_BLOB Parameters;
  }
}
