/*
 * Carries one header name and value for a connection. They are set through internal fields inside
 * the assembly and exposed to handlers read-only; no member here uses Charset.
 */
using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
  public class QbconnectorHeaderEventArgs : EventArgs {
    internal string Charset = null;
    internal string _ConnectionId = null;
    internal string _Header = null;
    internal string _Value = null;

    public string ConnectionId {
      get{
        string __retVal = _ConnectionId;
        return __retVal;
      }
    }

    public string Header {
      get{
        string __retVal = _Header;
        return __retVal;
      }
    }

    public string Value {
      get{
        string __retVal = _Value;
        return __retVal;
      }
    }
  }
}
