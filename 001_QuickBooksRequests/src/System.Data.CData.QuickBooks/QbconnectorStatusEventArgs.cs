/*
 * Carries one status message for a connection, filled through internal fields and exposed to
 * handlers read-only.
 */
using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
  public class QbconnectorStatusEventArgs : EventArgs {
    internal string Charset = null;
    internal string _ConnectionId = null;
    internal string _Message = null;

    public string ConnectionId {
      get{
        string __retVal = _ConnectionId;
        return __retVal;
      }
    }

    public string Message {
      get{
        string __retVal = _Message;
        return __retVal;
      }
    }
  }
}
