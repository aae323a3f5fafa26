/*
 * Native record with a size, a byte-string object identifier, a UTF-16 name, type, flags and an
 * embedded blob.
 */
using nsoftware.Sys.Internal.Public;
using System;

namespace QuickBooksRequests
{
  internal struct CryptoProviderInfo
  {
    public int Size;
    public unsafe sbyte* ObjectId;
    public unsafe char* Name;
    public int Type;
    public int Flags;
    public CRYPT_BLOB Blob;
  }
}
