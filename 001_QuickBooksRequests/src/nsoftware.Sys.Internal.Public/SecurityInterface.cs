/*
 * Sequential SSPI connection info: protocol, then cipher, hash and key-exchange algorithm ids,
 * each followed by its strength in bits.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  [StructLayout(LayoutKind.Sequential)]
  internal struct SecPkgContext_ConnectionInfo
  {
    public uint dwProtocol;
    public ushort aiCipher;
    public uint dwCipherStrength;
    public ushort aiHash;
    public uint dwHashStrength;
    public ushort aiExch;
    public uint dwExchStrength;
  }
}
