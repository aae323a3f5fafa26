/*
 * Size, flags, and Count untyped pointers reached through Items.
 */
using System;

namespace QuickBooksRequests
{
  internal struct CryptoKeyInfo
  {
    internal int Size;
    internal int Flags;
    internal int Count;
    internal unsafe void** Items;
  }
}
