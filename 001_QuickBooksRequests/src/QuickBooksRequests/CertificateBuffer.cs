/*
 * Native record of a fixed 512 bytes holding two UTF-16 string pointers, three counts, a data
 * pointer and options.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace QuickBooksRequests
{
  [StructLayout(LayoutKind.Sequential, Size = 512)]
  internal struct CertificateBuffer
  {
    public unsafe char* Name;
    public unsafe char* Value;
    public uint Type;
    public uint Flags;
    public uint Length;
    public unsafe void* Data;
    public uint Options;
  }
}
