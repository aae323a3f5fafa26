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
    void SetVisible([In] bool visible);

    [DispId(4)]
    IComNode GetNode([In, MarshalAs(UnmanagedType.BStr)] string name);

    [DispId(5)]
    void SetNode([In] IComNode node);

    [DispId(6)]
    IComList GetList([In, MarshalAs(UnmanagedType.BStr)] string name);

    [DispId(7)]
    void SetList([In] IComList list);

    [DispId(8)]
    void SetMode(int mode);
  }
}
