/*
 * Sequential echo-reply record: replying address, status, round-trip time, data size, a pointer to
 * echoed data and embedded IP options.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  [StructLayout(LayoutKind.Sequential)]
  internal struct icmp_echo_reply
  {
    public int Address;
    public int Status;
    public int RoundTripTime;
    public short DataSize;
    public short Reserved;
    public IntPtr Data;
    public ip_option_information Options;
  }
}
