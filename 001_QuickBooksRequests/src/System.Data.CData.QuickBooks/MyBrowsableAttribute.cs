/*
 * Property-only, non-inherited attribute holding one settable integer, NamedInt, which stays zero
 * unless set.
 */
using System;

namespace System.Data.CData.QuickBooks {
  [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
  sealed public class MyBrowsableAttribute : Attribute {
    private int namedInt;
    public MyBrowsableAttribute() {}
    public int NamedInt {
      get { return namedInt; }
      set { namedInt = value; }
    }
  }
}
