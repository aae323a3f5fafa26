/*
 * Carries the data of one connection-request event. The internal fields are filled inside the
 * assembly, and handlers read Address and Port. Accept is the only value a handler can change, and
 * it defaults to false.
 */
using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
  public class QbconnectorConnectionRequestEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Address = null;
    internal int _Port = 0;
    internal bool _Accept = false;

    public string Address {
      get{
        string __retVal = _Address;
        return __retVal;
      }
    }

    public int Port {
      get{
        int __retVal = _Port;
        return __retVal;
      }
    }

    public bool Accept {
      get{
        bool __retVal = _Accept;
        return __retVal;
      }
      set{
        _Accept = value;
      }
    }
  }
}
