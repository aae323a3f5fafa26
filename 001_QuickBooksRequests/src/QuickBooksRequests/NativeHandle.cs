/*
 * Wraps a single IntPtr so it can be passed as a struct.
 */
using System;

namespace QuickBooksRequests
{
  internal struct NativeHandle
  {
    public IntPtr Value;
  }
}
