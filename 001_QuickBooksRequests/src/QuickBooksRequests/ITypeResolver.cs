/*
 * Maps a string key to a runtime Type.
 */
using System;

namespace QuickBooksRequests
{
  internal interface ITypeResolver
  {
    Type ResolveType(string key);
  }
}
