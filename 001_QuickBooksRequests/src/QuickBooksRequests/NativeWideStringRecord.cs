/*
 * Native record whose string fields marshal as pointers to UTF-16 strings, interleaved with flags,
 * a GUID and a kind code; field order fixes the native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace QuickBooksRequests
{
  internal struct NativeWideStringRecord
  {
    [MarshalAs(UnmanagedType.LPWStr)] public string Name;
    [MarshalAs(UnmanagedType.LPWStr)] public string DisplayName;
    public uint Flags;
    public Guid Id;
    [MarshalAs(UnmanagedType.LPWStr)] public string Path;
    [MarshalAs(UnmanagedType.LPWStr)] public string Version;
    public uint Kind;
    [MarshalAs(UnmanagedType.LPWStr)] public string Publisher;
    [MarshalAs(UnmanagedType.LPWStr)] public string Location;
  }
}
