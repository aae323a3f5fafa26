/*
 * Native record combining a size, flags, a handle, an algorithm identifier, a parameter pointer
 * and a key length.
 */
using System;

namespace QuickBooksRequests
{
  internal struct CryptoAlgorithmRecord
  {
    internal int Size;
    internal int Flags;
    internal IntPtr Handle;
    internal nsoftware.Sys.Internal.Public.CRYPT_ALGORITHM_IDENTIFIER Algorithm;
    internal unsafe void* Parameters;
    internal int KeyLength;
    internal int Reserved;
  }
}
