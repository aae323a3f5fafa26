/*
 * Sequential-layout mirror of a native service entry: name and protocol marshaled as ANSI string
 * pointers, an unmarshaled aliases pointer, and a short port.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  [StructLayout(LayoutKind.Sequential)]
  internal struct servent
  {
    [MarshalAs(UnmanagedType.LPStr)] public string name;
    public System.IntPtr aliases;
    public short port;
    [MarshalAs(UnmanagedType.LPStr)] public string protocol;
  }
}
