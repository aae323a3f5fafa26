/*
 * A count followed by a pointer to that many byte-string pointers.
 */
using nsoftware.Sys.Internal.Public;

namespace QuickBooksRequests
{
  internal struct CryptoCertList
  {
    public uint Count;
    public unsafe sbyte** Identifiers;
  }
}
