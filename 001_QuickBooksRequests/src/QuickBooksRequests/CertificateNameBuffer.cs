/*
 * Three UTF-16 string pointers, each followed by its own length, plus flags, in native layout.
 */
using System;

namespace QuickBooksRequests
{
  internal struct CertificateNameBuffer
  {
    public unsafe char* Name;
    public int NameLength;
    public unsafe char* Value;
    public int ValueLength;
    public unsafe char* Extra;
    public int ExtraLength;
    public int Flags;
  }
}
