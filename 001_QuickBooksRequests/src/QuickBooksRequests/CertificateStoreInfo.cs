/*
 * Native parameter record pointing at certificate contexts, StoreCount store handles and
 * PropertyCount uint values, with a start and end index, a selection, options and a version.
 */
using nsoftware.Sys.Internal.Public;
using System;

namespace QuickBooksRequests
{
  internal struct CertificateStoreInfo
  {
    public uint Size;
    public uint Flags;
    public unsafe CERT_CONTEXT** Certificates;
    public unsafe void* Context;
    public uint StoreCount;
    public unsafe void** Stores;
    public uint PropertyCount;
    public unsafe uint* Properties;
    public int StartIndex;
    public int EndIndex;
    public int Selection;
    public uint Options;
    public uint Reserved;
    public uint Version;
  }
}
