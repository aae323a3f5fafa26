/*
 * Carries one response string with its connection id and user index. Code in this assembly fills
 * the internal fields, and handlers read them through getter-only properties.
 */
using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
  public class QbconnectorResponseEventArgs : EventArgs {
    internal string Charset = null;
    internal string _ConnectionId = null;
    internal int _UserIndex = 0;
    internal string _Response = null;

    public string ConnectionId {
      get{
        string __retVal = _ConnectionId;
        return __retVal;
      }
    }

    public int UserIndex {
      get{
        int __retVal = _UserIndex;
        return __retVal;
      }
    }

    public string Response {
      get{
        string __retVal = _Response;
        return __retVal;
      }
    }
  }
}
