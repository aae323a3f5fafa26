/*
 * Carries the data of one error event. Code in this assembly fills the internal fields, and
 * handlers see the connection id, error code and description only through read-only properties.
 */
using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
  public class QbconnectorErrorEventArgs : EventArgs {
    internal string Charset = null;
    internal string _ConnectionId = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;

    public string ConnectionId {
      get{
        string __retVal = _ConnectionId;
        return __retVal;
      }
    }

    public int ErrorCode {
      get{
        int __retVal = _ErrorCode;
        return __retVal;
      }
    }

    public string Description {
      get{
        string __retVal = _Description;
        return __retVal;
      }
    }
  }
}
