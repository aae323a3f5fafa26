/*
 * Carries the data of one disconnection event. Code in this assembly fills the internal fields,
 * and handlers see the connection id, status code and description only through read-only
 * properties.
 */
using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
  public class QbconnectorDisconnectedEventArgs : EventArgs {
    internal string Charset = null;
    internal string _ConnectionId = null;
    internal int _StatusCode = 0;
    internal string _Description = null;

    public string ConnectionId {
      get{
        string __retVal = _ConnectionId;
        return __retVal;
      }
    }

    public int StatusCode {
      get{
        int __retVal = _StatusCode;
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
