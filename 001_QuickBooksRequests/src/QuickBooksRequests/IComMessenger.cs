/*
 * COM interface imported by GUID; its members must keep their declaration order because the
 * runtime binds them to COM vtable slots by position, while DispId 1 to 8 serve late-bound calls,
 * and string arguments cross as BSTRs.
 */
using System.Runtime.InteropServices;

namespace QuickBooksRequests
{
  [ComImport]
  [Guid("F810CC1A-151E-48A8-84C9-3F6978FB699C")]
  internal interface IComMessenger
  {
    [DispId(1)]
    bool Connect([In, MarshalAs(UnmanagedType.BStr)] string name);

    [DispId(2)]
    bool Exists([In, MarshalAs(UnmanagedType.BStr)] string name);

    [DispId(3)]
    void u([In] bool readOnly);

    [DispId(4)]
    UnattendedMode GetNode([In, MarshalAs(UnmanagedType.BStr)] string name);

    [DispId(5)]
    void V([In] UnattendedMode mode);

    [DispId(6)]
    PersonalDataPref GetList([In, MarshalAs(UnmanagedType.BStr)] string name);

    [DispId(7)]
    void t([In] PersonalDataPref pref);

    [DispId(8)]
    void D(int authFlags);
  }
}
