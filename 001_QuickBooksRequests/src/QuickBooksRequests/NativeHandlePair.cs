/*
 * Two IntPtr handles laid out in order as first and second.
 */
using System;

namespace QuickBooksRequests
{
  internal struct NativeHandlePair
  {
    public IntPtr First;
    public IntPtr Second;
  }
}
