/*
 * Carries the data of one authorization event. Code in this assembly fills the internal fields,
 * and handlers read them through getter-only properties. Accept is the only value a handler can
 * set, and it starts false.
 */
using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
  public class QbconnectorAuthorizationEventArgs : EventArgs {
    /// <summary>
    /// Kept for code inside the assembly; no member of this class reads it.
    /// </summary>
    internal string Charset = null;
    internal string _ConnectionId = null;
    internal int _UserIndex = 0;
    internal string _User = null;
    internal string _Password = null;
    internal bool _Accept = false;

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

    public string User {
      get{
        string __retVal = _User;
        return __retVal;
      }
    }

    public string Password {
      get{
        string __retVal = _Password;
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
