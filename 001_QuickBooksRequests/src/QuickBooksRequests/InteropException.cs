/*
 * Builds exceptions that carry an integer error code from an SdkException while dropping
 * SdkException links from the inner-exception chain, and saves that code under the key "code"
 * during serialization. The subclass in the second namespace only forwards to these constructors
 * and to the base GetObjectData.
 */
using System;
using System.Runtime.Serialization;

namespace QuickBooksRequests {
  public class  InteropException : SystemException {
    /// <summary>
    /// Stays -1 unless a constructor receives an SdkException as its inner exception.
    /// </summary>
    private int code = -1;
    protected InteropException(SerializationInfo info, StreamingContext context) : base(info, context) {
      // Reads the same "code" key that GetObjectData writes, so the two names must stay in step.
      code = (int) info.GetValue("code", typeof(int));
    }

    [System.Security.SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
      info.AddValue("code", code);
    }

    /// <summary>
    /// Follows InnerException past consecutive SdkException links, so the chain SdkException,
    /// SdkException, IOException yields the IOException, and a chain made only of SdkException
    /// links yields null.
    /// </summary>
    private static Exception SkipSdkExceptions(Exception inner){
      while (inner != null && inner is SdkException) inner = inner.InnerException;
      return inner;
    }
    public InteropException() {  }
    public InteropException(string message) : this(message, null) {  }
    internal InteropException(SdkException ex) : this(ex.ErrorMessage(), ex) {  }
    public InteropException(string message, Exception innerException) : base(message, SkipSdkExceptions(innerException)) {
      // Checks the original argument rather than the skipped one, so the code still comes from the
      // SdkException that SkipSdkExceptions removed from InnerException.
      if ((innerException != null) && (innerException is SdkException)) code = ((SdkException) innerException).ErrorCode();
    }
  }
}
namespace System.Data.CData.QuickBooks {
  [System.Serializable()]
  public class InQBQbconnectorException : QuickBooksRequests.InteropException {
    public InQBQbconnectorException() : base() {  }
    public InQBQbconnectorException(string msg) : base(msg) {  }
    public InQBQbconnectorException(string msg, Exception e) : base(msg,e) {  }
    protected InQBQbconnectorException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {  }

    [System.Security.SecurityCritical]
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
    }
    internal InQBQbconnectorException(QuickBooksRequests.SdkException e) : base(e) {  }
  }
}
