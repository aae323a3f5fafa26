/*
 * Carries certificate details, with subject, issuer and status, for a handler to inspect. The
 * fields are filled inside the assembly, and Accept is the only settable value; it starts false.
 */
using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
  public class QbconnectorSSLClientAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    internal string _ConnectionId = null;
    internal byte[] _CertEncodedB = null;
    internal string _CertSubject = null;
    internal string _CertIssuer = null;
    internal string _Status = null;
    internal bool _Accept = false;

    public string ConnectionId {
      get{
        string __retVal = _ConnectionId;
        return __retVal;
      }
    }

    /// <summary>
    /// Returns the stored array itself, so any change a handler makes to it is seen by every later
    /// read, including CertEncoded.
    /// </summary>
    public byte[] CertEncodedB {
      get{
        byte[] __retVal = _CertEncodedB;
        return __retVal;
      }
    }

    public string CertEncoded {
      get{
        // Decodes the same bytes to text using Charset, a field that only code inside the assembly
        // can set.
        string __retVal = EncodingHelper.Decode(CertEncodedB, Charset);
        return __retVal;
      }
    }

    public string CertSubject {
      get{
        string __retVal = _CertSubject;
        return __retVal;
      }
    }

    public string CertIssuer {
      get{
        string __retVal = _CertIssuer;
        return __retVal;
      }
    }

    public string Status {
      get{
        string __retVal = _Status;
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
