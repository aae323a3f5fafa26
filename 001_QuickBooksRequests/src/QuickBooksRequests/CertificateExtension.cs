/*
 * Native record pairing a size, type and length with a UTF-16 text pointer.
 */
using System;

namespace QuickBooksRequests
{
  internal struct CertificateExtension
  {
    public int Size;
    public uint Type;
    public uint Length;
    public unsafe char* Text;
  }
}
