/*
 * Wraps a QuickBooksRequests.QuickBooksConnectorServer in a designer-friendly Component that
 * listens for clients and exposes the server's settings, methods and callbacks. The constructor
 * creates the server with default settings and then runs one of several license checks; members
 * guarded by rtk_pass repeat a key check once if the constructor did not already pass one.
 * Properties and methods forward to the server and turn its SdkException into
 * InQBQbconnectorException, except AuthorizedUsers, which uses InteropException. The server calls
 * back through the Fire* methods, which build event args and raise the matching event, either
 * directly or marshaled through the InvokeThrough control while syncObj is held. A handler
 * exception is wrapped, raised again as OnError where possible, and handed to the server's
 * ReportError; in/out flags travel as one-element bool arrays.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Drawing.Design;
using System.Windows.Forms;

namespace System.Data.CData.QuickBooks{
    /// <summary>
    /// The QBConnector component accepts client connections and forwards their requests to QuickBooks.
    /// </summary>
    [DefaultEvent("OnStatus")]
    [ToolboxItem(false)]
    [LicenseProvider(typeof(QbconnectorExtraValues))]
    public class Qbconnector : Component, 
        QuickBooksRequests.IProtocolEventSink, QuickBooksRequests.ISslEventSink
    {
        /// <summary>
        /// The server every property and method forwards to. It is created in the constructor; if
        /// that throws SdkException, the exception is swallowed and this field may stay null, which
        /// MyDispose checks for.
        /// </summary>
        QuickBooksRequests.QuickBooksConnectorServer obj;
        /// <summary>
        /// Lock shared with the server, which receives it in its constructor. Each Fire* method
        /// holds it while a marshaled handler runs, and ThreadUtil.Wait waits on it between
        /// completion checks.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime key from the constructor or from RuntimeLicense; every lazy check passes it to
        /// LicenseKeys.Validate, even when it is null.
        /// </summary>
        private string rtk;
        /// <summary>
        /// License returned by LicenseManager.Validate on the constructor's last path only;
        /// MyDispose disposes it.
        /// </summary>
        private License lob;
        /// <summary>
        /// Static token for LicenseManager.LockContext and UnlockContext; both calls must pass this
        /// same object, or UnlockContext throws.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        #region GetHttpContext

        /// <summary>
        /// Returns null as written; GetHttpContext is the only caller.
        /// </summary>
        static object GetHttpContextBase() {
          Object context = null;
          return context;
        }

        /// <summary>
        /// Any exception from the lookup yields null, so the constructor treats a failure the same
        /// as having no context.
        /// </summary>
        static object GetHttpContext() {
          try {
            return GetHttpContextBase();
          }
          catch {
            return null;
          }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// The three shorter constructors all forward to the two-argument one, passing null for the
        /// container or key they omit; a null key sends licensing to the LicenseManager paths.
        /// </summary>
        public Qbconnector() : this(null, null) {}

        public Qbconnector(string rtk) : this(null, rtk) {}

        public Qbconnector(IContainer container) : this(container, null) {}

        /// <summary>
        /// True once a license check is satisfied. Each guarded member calls LicenseKeys.Validate
        /// only while this is false and then sets it, so the key check runs at most once per
        /// instance after it succeeds.
        /// </summary>
        private bool rtk_pass = false;

        /// <summary>
        /// Order matters: the server is created and configured before licensing, so the
        /// SkipLicenseCheck early return still leaves a usable server. The values 2080, false and
        /// 30 match the DefaultValue attributes on LocalPort, SSLAuthenticateClients and Timeout,
        /// so the designer treats a fresh instance as unchanged; keep them in step.
        /// </summary>
        public Qbconnector(IContainer container, string rtk) {
            // Adding to the container makes it dispose this component, and so the server, when the
            // container is disposed.
            if (container != null) container.Add(this);

            // An SdkException anywhere in this block is swallowed, so setup can stop after the
            // server exists but before all three defaults are applied.
            try {
                syncObj = new object();
                // The server gets this component as its event sink, which is how the Fire* methods
                // are reached, and the shared lock.
                obj = new QuickBooksRequests.QuickBooksConnectorServer(this, syncObj);
                                obj.SetLocalPort( 2080 );
                                obj.SetAcceptingConnections( false );
                                obj.SetTimeout( 30 );
            }
            catch (QuickBooksRequests.SdkException ) { }
            // When the configuration skips licensing, the flag is set and the constructor returns,
            // so no key or LicenseManager check runs and lob stays null.
            if ( QuickBooksRequests.IConnectorConfig.SkipLicenseCheck() ) {
                 rtk_pass = true;
                return;
            }

            // An explicit key is checked immediately. There is no catch here, so an exception from
            // Validate leaves the constructor and rtk_pass is set only if Validate returns.
            if (rtk != null) {
                this.rtk = rtk;
                // Passed by ref to Validate; its value afterward is not read.
                int cnt = 0;
                QuickBooksRequests.LicenseKeys.Validate(14, typeof(Qbconnector), rtk, ref cnt);
                rtk_pass = true;
            }
            else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                // LicenseManager.CurrentContext is process-wide, so swapping it is serialized on
                // the LicenseManager type to keep concurrent constructors from restoring each
                // other's context.
                lock (typeof(System.ComponentModel.LicenseManager)) {
                    // Saved so the finally block can put the caller's context back whatever
                    // happens.
                    System.ComponentModel.LicenseContext old = System.ComponentModel.LicenseManager.CurrentContext;
                    try {
                        // The resource-based context is used only for this one Validate call.
                        System.ComponentModel.LicenseManager.CurrentContext = new QuickBooksRequests.ResourceLicenseContext();
                        // While locked, no other code can replace CurrentContext, so the
                        // validation below sees the resource context throughout.
                        System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                        // Any exception here is swallowed, and the returned License is neither
                        // stored nor disposed; rtk_pass stays false, so the guarded members still
                        // run the key check later.
                        System.ComponentModel.LicenseManager.Validate(typeof(Qbconnector), this);
                    } catch (Exception) {
                    } finally {
                        // Unlocking must come before restoring, because setting CurrentContext
                        // while the context is locked throws InvalidOperationException.
                        System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.CurrentContext = old;
                    }
                }
            }
            else {
                // Default path: LicenseManager.Validate throws LicenseException when no valid
                // license is found, so construction fails. The license is kept for disposal, and
                // rtk_pass stays false.
                lob = System.ComponentModel.LicenseManager.Validate(typeof(Qbconnector), this);
            }
        }

        /// <summary>
        /// Releases the license and then the server. lob is cleared so a second call skips it; obj
        /// is left set.
        /// </summary>
        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if(obj != null){
                obj.Dispose();
            }
        }

        /// <summary>
        /// Content serialization lets the designer write the key into generated code, where the
        /// setter receives it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        [Category("QBConnector")]        
        [Browsable(false)]
        [Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense {
            get {
                // A non-empty stored key is returned unchanged and no new key is derived.
                if (rtk != null && (rtk.Length > 0))
                {
                    return rtk;
                }
                else {
                   int cnt = 0;
                   try {
                     // Otherwise a runtime key is derived and cached in rtk, so later reads return
                     // it directly; a failure is swallowed and leaves rtk as it was.
                     rtk = QuickBooksRequests.LicenseKeys.GetRuntimeKey(14, typeof(Qbconnector), ref cnt);
                   } 
                   catch (Exception) {}
                   // Callers never get null: with no key the result is an empty string.
                   return rtk == null ? "" : rtk;
                }
            }
            set {
                // Null and empty values are ignored, so they cannot clear the key.
                if ((value != null) && (value.Length > 0))
                    rtk = value;
                // "-" is the way to clear the key. It first passes the length check and is stored,
                // then is replaced by null. Example: set "-" gives rtk null, and the next get
                // derives a fresh key.
                if (value == "-") rtk = null;
            }
        }

        /// <summary>
        /// The finally block makes sure base.Dispose runs, which removes the component from its
        /// container and raises Disposed, even if MyDispose throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }

        [DefaultValue("QuickBooks Integrator V6 - www.nsoftware.com")]
        [ParenthesizePropertyName(true)]
        [Editor(typeof(AboutQbconnectorTypeEditor), typeof(UITypeEditor))]
        [Description("Information about the component. Click to visit the product web page.")]
        public string About {
            // Returns a fixed string, whatever the About value is set to.
            get {
                return "CData ADO.NET Provider for QuickBooks 2015 [Build 5998]";
            }
            // Values written by the designer or by code are discarded.
            set {
            }
        }

        #endregion

        #region Events
        
        /// <summary>
        /// Fires when the client presents its credentials to the server.
        /// </summary>
        [Description("Fired when the client presents its credentials to the server.")]
        public event OnAuthorizationHandler OnAuthorization;
        /// <summary>
        /// Each event has its own delegate type; the Fire* methods always pass this component as
        /// sender.
        /// </summary>
        public delegate void OnAuthorizationHandler(object sender, QbconnectorAuthorizationEventArgs e);
        
        /// <summary>
        /// Fires when a connection to a client is established or when a connection attempt fails.
        /// </summary>
        [Description("Fired immediately after a connection completes (or fails).")]
        public event OnConnectedHandler OnConnected;
        public delegate void OnConnectedHandler(object sender, QbconnectorConnectedEventArgs e);

        /// <summary>
        /// Fires when a remote host requests a connection.
        /// </summary>
        [Description("Fired when a request for connection comes from a remote host.")]
        public event OnConnectionRequestHandler OnConnectionRequest;
        public delegate void OnConnectionRequestHandler(object sender, QbconnectorConnectionRequestEventArgs e);
        
        /// <summary>
        /// Fires when a connection is closed.
        /// </summary>
        [Description("Fired when a connection is closed.")]
        public event OnDisconnectedHandler OnDisconnected;
        public delegate void OnDisconnectedHandler(object sender, QbconnectorDisconnectedEventArgs e);
        
        /// <summary>
        /// Fires when an error occurs during data delivery.
        /// </summary>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        public delegate void OnErrorHandler(object sender, QbconnectorErrorEventArgs e);
        
        /// <summary>
        /// Fires for each header of the incoming request as soon as they are received.
        /// </summary>
        [Description("HTTP headers sent by the client.")]
        public event OnHeaderHandler OnHeader;
        public delegate void OnHeaderHandler(object sender, QbconnectorHeaderEventArgs e);
        
        /// <summary>
        /// Fires when a client sends a request to be processed by QuickBooks.
        /// </summary>
        [Description("Fired when a client sends a request to the component.")]
        public event OnRequestHandler OnRequest;
        public delegate void OnRequestHandler(object sender, QbconnectorRequestEventArgs e);
        
        /// <summary>
        /// Fires when a response is sent to the client.
        /// </summary>
        [Description("Fired when the component sends a response to the client.")]
        public event OnResponseHandler OnResponse;
        public delegate void OnResponseHandler(object sender, QbconnectorResponseEventArgs e);
        
        /// <summary>
        /// Fires when the client presents its credentials to the server.
        /// </summary>
        [Description("Fired when the client presents its credentials to the server.")]
        public event OnSSLClientAuthenticationHandler OnSSLClientAuthentication;
        public delegate void OnSSLClientAuthenticationHandler(object sender, QbconnectorSSLClientAuthenticationEventArgs e);
        
        /// <summary>
        /// Shows the progress of the secure connection.
        /// </summary>
        [Description("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus;
        public delegate void OnSSLStatusHandler(object sender, QbconnectorSSLStatusEventArgs e);
        
        /// <summary>
        /// Shows the status of the server as clients connect and transactions are made.
        /// </summary>
        [Description("Shows the status of the server as clients connect and transactions are made.")]
        public event OnStatusHandler OnStatus;
        public delegate void OnStatusHandler(object sender, QbconnectorStatusEventArgs e);
        
        #endregion

        /// <summary>
        /// All events will be synchronized through this control.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(true)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public Control InvokeThrough {
            // Returns the control last assigned, or null.
            get {
                return invoker;
            }
            set {
                // Read again on every Fire* call, so changing it affects later events immediately.
                invoker = value;
            }
        }
         /// <summary>
         /// When non-null and its InvokeRequired is true, handlers run on the control's thread;
         /// otherwise they run on the calling thread.
         /// </summary>
         Control invoker;

        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Object SyncRoot { get { return (Object) ((QuickBooksRequests.IConnectorConfig) obj).GetSyncRoot(); } set { obj.SetSyncRoot(value); } } 


		/// <summary>
		/// Server callback for a client's credentials. accept is a one-element array used as an
		/// in/out flag: accept[0] seeds e._Accept, and the handler's final value is copied back.
		/// Example: the server passes {true}, the handler sets the flag false, and accept[0]
		/// becomes false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireAuthorization(string connectionId, int userIndex, string user, string password, bool[] accept)
		{
            // With no subscriber nothing is built and accept[0] keeps the server's value.
            if (OnAuthorization != null)
			{
			    QbconnectorAuthorizationEventArgs e = new QbconnectorAuthorizationEventArgs();
			    // The server's charset is copied onto each new args object.
			    e.Charset = obj.GetCharset();
                e._ConnectionId = connectionId;
                e._UserIndex = userIndex;
                e._User = user;
                e._Password = password;
                e._Accept = accept[0];
                try {
                    // Marshaling happens only when a control is set and the caller is off its
                    // thread; otherwise the handler runs inline.
                    if (invoker != null && invoker.InvokeRequired) // Only use synchronization code if InvokeThrough specified and required
                    { 
                        // syncObj stays held for the whole marshaled call, so only one marshaled
                        // handler runs at a time through this component.
                        lock (syncObj) 
                        {
                            // BeginInvoke is followed by polling: IsCompleted is checked, with
                            // ThreadUtil.Wait(syncObj, 10) between checks, rather than blocking on
                            // the result's wait handle.
                            IAsyncResult ar = invoker.BeginInvoke(OnAuthorization, new object[] {this, e});
                            while (!ar.IsCompleted) QuickBooksRequests.ThreadUtil.Wait(syncObj, 10);
                            // EndInvoke completes the asynchronous call once IsCompleted is true.
                            invoker.EndInvoke(ar);
                        }
                    } else 
                        OnAuthorization(this, e);
                } catch (Exception ex) {
                    // The handler's exception is wrapped with error code -1 and a description that
                    // starts with "External application error: " followed by the original message.
                    QuickBooksRequests.SdkException ex2 = new QuickBooksRequests.SdkException(ex, -1, "External application error: " + ex.Message);
                    // OnError is called directly on the current thread, not through invoker, and
                    // an exception from it is not caught here.
                    if (OnError != null) 
                    {
                        QbconnectorErrorEventArgs ex3 = new QbconnectorErrorEventArgs();
                        ex3._ErrorCode = ex2.ErrorCode();
                        ex3._Description = ex2.ErrorMessage();
                        OnError(this, ex3);
                    }
                    // The server is also told about the failure, whether or not OnError has a
                    // subscriber.
                    obj.ReportError(ex2);
                }
                // Written back after the try/catch, so it runs even when the handler threw and
                // returns whatever flag e held at that moment.
                accept[0] = e._Accept;
			}
		}


		/// <summary>
		/// Same raise, marshal and error pattern as FireAuthorization, with no value returned to
		/// the server.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnected(string connectionId, int statusCode, string description)
		{
            if (OnConnected != null)
			{
			    QbconnectorConnectedEventArgs e = new QbconnectorConnectedEventArgs();
			    e.Charset = obj.GetCharset();
                e._ConnectionId = connectionId;
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) // Only use synchronization code if InvokeThrough specified and required
                    { 
                        lock (syncObj) 
                        {
                            IAsyncResult ar = invoker.BeginInvoke(OnConnected, new object[] {this, e});
                            while (!ar.IsCompleted) QuickBooksRequests.ThreadUtil.Wait(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else 
                        OnConnected(this, e);
                } catch (Exception ex) {
                    QuickBooksRequests.SdkException ex2 = new QuickBooksRequests.SdkException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) 
                    {
                        QbconnectorErrorEventArgs ex3 = new QbconnectorErrorEventArgs();
                        ex3._ErrorCode = ex2.ErrorCode();
                        ex3._Description = ex2.ErrorMessage();
                        OnError(this, ex3);
                    }
                    obj.ReportError(ex2);
                }
			}
		}


		/// <summary>
		/// Server callback for an incoming connection. accept[0] seeds e._Accept and receives the
		/// handler's final value afterward, as in FireAuthorization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnectionRequest(string address, int port, bool[] accept)
		{
            if (OnConnectionRequest != null)
			{
			    QbconnectorConnectionRequestEventArgs e = new QbconnectorConnectionRequestEventArgs();
			    e.Charset = obj.GetCharset();
                e._Address = address;
                e._Port = port;
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) // Only use synchronization code if InvokeThrough specified and required
                    { 
                        lock (syncObj) 
                        {
                            IAsyncResult ar = invoker.BeginInvoke(OnConnectionRequest, new object[] {this, e});
                            while (!ar.IsCompleted) QuickBooksRequests.ThreadUtil.Wait(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else 
                        OnConnectionRequest(this, e);
                } catch (Exception ex) {
                    QuickBooksRequests.SdkException ex2 = new QuickBooksRequests.SdkException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) 
                    {
                        QbconnectorErrorEventArgs ex3 = new QbconnectorErrorEventArgs();
                        ex3._ErrorCode = ex2.ErrorCode();
                        ex3._Description = ex2.ErrorMessage();
                        OnError(this, ex3);
                    }
                    obj.ReportError(ex2);
                }
                // Copied back even if the handler threw, with whatever flag e held when it
                // stopped.
                accept[0] = e._Accept;
				}
			}


		/// <summary>
		/// Same pattern as FireConnected, for a closed connection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnected(string connectionId, int statusCode, string description)
		{
            if (OnDisconnected != null)
			{
			    QbconnectorDisconnectedEventArgs e = new QbconnectorDisconnectedEventArgs();
			    e.Charset = obj.GetCharset();
                e._ConnectionId = connectionId;
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) // Only use synchronization code if InvokeThrough specified and required
                    { 
                        lock (syncObj) 
                        {
                            IAsyncResult ar = invoker.BeginInvoke(OnDisconnected, new object[] {this, e});
                            while (!ar.IsCompleted) QuickBooksRequests.ThreadUtil.Wait(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else 
                        OnDisconnected(this, e);
                } catch (Exception ex) {
                    QuickBooksRequests.SdkException ex2 = new QuickBooksRequests.SdkException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) 
                    {
                        QbconnectorErrorEventArgs ex3 = new QbconnectorErrorEventArgs();
                        ex3._ErrorCode = ex2.ErrorCode();
                        ex3._Description = ex2.ErrorMessage();
                        OnError(this, ex3);
                    }
                    obj.ReportError(ex2);
                }
			}
		}


		/// <summary>
		/// Unlike the other Fire* methods, an exception from an OnError handler is only passed to
		/// ReportError and is not raised as OnError again, which would call the failing handler
		/// recursively.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(string connectionId, int errorCode, string description)
		{
            if (OnError != null)
			{
			    QbconnectorErrorEventArgs e = new QbconnectorErrorEventArgs();
			    e.Charset = obj.GetCharset();
                e._ConnectionId = connectionId;
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) // Only use synchronization code if InvokeThrough specified and required
                    { 
                        lock (syncObj) 
                        {
                            IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this, e});
                            while (!ar.IsCompleted) QuickBooksRequests.ThreadUtil.Wait(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else 
                        OnError(this, e);
                } catch (Exception ex) {
                    QuickBooksRequests.SdkException ex2 = new QuickBooksRequests.SdkException(ex, -1, "External application error: " + ex.Message);
                    obj.ReportError(ex2);
                }
			}
		}


		/// <summary>
		/// Raised once per header received; same marshal and error pattern as FireConnected.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireHeader(string connectionId, string header, string value)
		{
            if (OnHeader != null)
			{
			    QbconnectorHeaderEventArgs e = new QbconnectorHeaderEventArgs();
			    e.Charset = obj.GetCharset();
                e._ConnectionId = connectionId;
                e._Header = header;
                e._Value = value;
                try {
                    if (invoker != null && invoker.InvokeRequired) // Only use synchronization code if InvokeThrough specified and required
                    { 
                        lock (syncObj) 
                        {
                            IAsyncResult ar = invoker.BeginInvoke(OnHeader, new object[] {this, e});
                            while (!ar.IsCompleted) QuickBooksRequests.ThreadUtil.Wait(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else 
                        OnHeader(this, e);
                } catch (Exception ex) {
                    QuickBooksRequests.SdkException ex2 = new QuickBooksRequests.SdkException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) 
                    {
                        QbconnectorErrorEventArgs ex3 = new QbconnectorErrorEventArgs();
                        ex3._ErrorCode = ex2.ErrorCode();
                        ex3._Description = ex2.ErrorMessage();
                        OnError(this, ex3);
                    }
                    obj.ReportError(ex2);
                }
			}
		}


		/// <summary>
		/// Carries the client's request text and user index to the handler; same pattern as
		/// FireConnected.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireRequest(string connectionId, int userIndex, string request)
		{
            if (OnRequest != null)
			{
			    QbconnectorRequestEventArgs e = new QbconnectorRequestEventArgs();
			    e.Charset = obj.GetCharset();
                e._ConnectionId = connectionId;
                e._UserIndex = userIndex;
                e._Request = request;
                try {
                    if (invoker != null && invoker.InvokeRequired) // Only use synchronization code if InvokeThrough specified and required
                    { 
                        lock (syncObj) 
                        {
                            IAsyncResult ar = invoker.BeginInvoke(OnRequest, new object[] {this, e});
                            while (!ar.IsCompleted) QuickBooksRequests.ThreadUtil.Wait(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else 
                        OnRequest(this, e);
                } catch (Exception ex) {
                    QuickBooksRequests.SdkException ex2 = new QuickBooksRequests.SdkException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) 
                    {
                        QbconnectorErrorEventArgs ex3 = new QbconnectorErrorEventArgs();
                        ex3._ErrorCode = ex2.ErrorCode();
                        ex3._Description = ex2.ErrorMessage();
                        OnError(this, ex3);
                    }
                    obj.ReportError(ex2);
                }
			}
		}


		/// <summary>
		/// Carries the response text sent to the client; same pattern as FireConnected.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResponse(string connectionId, int userIndex, string response)
		{
            if (OnResponse != null)
			{
			    QbconnectorResponseEventArgs e = new QbconnectorResponseEventArgs();
			    e.Charset = obj.GetCharset();
                e._ConnectionId = connectionId;
                e._UserIndex = userIndex;
                e._Response = response;
                try {
                    if (invoker != null && invoker.InvokeRequired) // Only use synchronization code if InvokeThrough specified and required
                    { 
                        lock (syncObj) 
                        {
                            IAsyncResult ar = invoker.BeginInvoke(OnResponse, new object[] {this, e});
                            while (!ar.IsCompleted) QuickBooksRequests.ThreadUtil.Wait(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else 
                        OnResponse(this, e);
                } catch (Exception ex) {
                    QuickBooksRequests.SdkException ex2 = new QuickBooksRequests.SdkException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) 
                    {
                        QbconnectorErrorEventArgs ex3 = new QbconnectorErrorEventArgs();
                        ex3._ErrorCode = ex2.ErrorCode();
                        ex3._Description = ex2.ErrorMessage();
                        OnError(this, ex3);
                    }
                    obj.ReportError(ex2);
                }
			}
		}


		/// <summary>
		/// Like FireAuthorization, with the certificate's encoded bytes, subject, issuer and
		/// status. accept[0] carries the handler's decision back to the server.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
            if (OnSSLClientAuthentication != null)
			{
			    QbconnectorSSLClientAuthenticationEventArgs e = new QbconnectorSSLClientAuthenticationEventArgs();
			    e.Charset = obj.GetCharset();
                e._ConnectionId = connectionId;
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) // Only use synchronization code if InvokeThrough specified and required
                    { 
                        lock (syncObj) 
                        {
                            IAsyncResult ar = invoker.BeginInvoke(OnSSLClientAuthentication, new object[] {this, e});
                            while (!ar.IsCompleted) QuickBooksRequests.ThreadUtil.Wait(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else 
                        OnSSLClientAuthentication(this, e);
                } catch (Exception ex) {
                    QuickBooksRequests.SdkException ex2 = new QuickBooksRequests.SdkException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) 
                    {
                        QbconnectorErrorEventArgs ex3 = new QbconnectorErrorEventArgs();
                        ex3._ErrorCode = ex2.ErrorCode();
                        ex3._Description = ex2.ErrorMessage();
                        OnError(this, ex3);
                    }
                    obj.ReportError(ex2);
                }
                // Copied back even if the handler threw.
                accept[0] = e._Accept;
				}
			}


		/// <summary>
		/// Same pattern as FireStatus, for secure-connection progress messages.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string connectionId, string message)
		{
            if (OnSSLStatus != null)
			{
			    QbconnectorSSLStatusEventArgs e = new QbconnectorSSLStatusEventArgs();
			    e.Charset = obj.GetCharset();
                e._ConnectionId = connectionId;
                e._Message = message;
                try {
                    if (invoker != null && invoker.InvokeRequired) // Only use synchronization code if InvokeThrough specified and required
                    { 
                        lock (syncObj) 
                        {
                            IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] {this, e});
                            while (!ar.IsCompleted) QuickBooksRequests.ThreadUtil.Wait(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else 
                        OnSSLStatus(this, e);
                } catch (Exception ex) {
                    QuickBooksRequests.SdkException ex2 = new QuickBooksRequests.SdkException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) 
                    {
                        QbconnectorErrorEventArgs ex3 = new QbconnectorErrorEventArgs();
                        ex3._ErrorCode = ex2.ErrorCode();
                        ex3._Description = ex2.ErrorMessage();
                        OnError(this, ex3);
                    }
                    obj.ReportError(ex2);
                }
			}
		}


		/// <summary>
		/// Status messages about connections and transactions; same marshal and error pattern as
		/// FireConnected.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStatus(string connectionId, string message)
		{
            if (OnStatus != null)
			{
			    QbconnectorStatusEventArgs e = new QbconnectorStatusEventArgs();
			    e.Charset = obj.GetCharset();
                e._ConnectionId = connectionId;
                e._Message = message;
                try {
                    if (invoker != null && invoker.InvokeRequired) // Only use synchronization code if InvokeThrough specified and required
                    { 
                        lock (syncObj) 
                        {
                            IAsyncResult ar = invoker.BeginInvoke(OnStatus, new object[] {this, e});
                            while (!ar.IsCompleted) QuickBooksRequests.ThreadUtil.Wait(syncObj, 10);
                            invoker.EndInvoke(ar);
                        }
                    } else 
                        OnStatus(this, e);
                } catch (Exception ex) {
                    QuickBooksRequests.SdkException ex2 = new QuickBooksRequests.SdkException(ex, -1, "External application error: " + ex.Message);
                    if (OnError != null) 
                    {
                        QbconnectorErrorEventArgs ex3 = new QbconnectorErrorEventArgs();
                        ex3._ErrorCode = ex2.ErrorCode();
                        ex3._Description = ex2.ErrorMessage();
                        OnError(this, ex3);
                    }
                    obj.ReportError(ex2);
                }
			}
		}

        #region Properties

		/// <summary>
		/// A list of clients allowed to connect to the server.
		/// </summary>
        [Category("QBConnector")]
        [Browsable(true)]
        [Description("A list of clients allowed to connect to the server.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AuthorizedUserList AuthorizedUsers {
			// Every read builds a new AuthorizedUserList from the server; there is no setter, and
			// content serialization works through the returned list.
			get {
				try {
					return new AuthorizedUserList(obj.GetLingerTime(), false);
				} catch (QuickBooksRequests.SdkException ex1) {
					// This member maps SdkException to InteropException, unlike every other member
					// here.
					throw new QuickBooksRequests.InteropException(ex1);
				}
			}
		}



		/// <summary>
		/// Gets or sets the certificate to be used during SSL negotiation.
		/// </summary>
        [Category("QBConnector")]
        [Browsable(true)]
        [Description("The certificate to be used during SSL negotiation.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLCert {
			// Every read wraps the server's native certificate in a new Certificate object; a null
			// native certificate gives null.
			get {
				try {
					QuickBooksRequests.NativeCertificate value1 = obj.GetSSLCert();
					return (value1 == null) ? null : new Certificate(value1);
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
			set {
				try {
					// Null clears the certificate; otherwise the wrapped native certificate is
					// handed to the server.
					obj.SetSSLCert(value == null ? null : value.Unwrap());
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
		}

		/// <summary>
		/// Tells the designer whether the certificate is serialized.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert()
		{
			// Designer hook found by name: the certificate is written to generated code only when
			// one is set. It reads the SSLCert getter, so it can throw InQBQbconnectorException.
			return (SSLCert != null);
		}



		/// <summary>
		/// Whether a persistent connection to QuickBooks is open.
		/// </summary>
        [Category("QBConnector")]
        [Browsable(false)]
        [ReadOnly(true)]
        [DefaultValue(false)]
        [Description("Opens or closes a persistent connection to QuickBooks.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ConnectedToQB {
			get {
				try {
					// Read-only: there is no setter, so this value changes only through the server
					// itself.
					return obj.GetBindExclusively();
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
		}



		/// <summary>
		/// Gets or sets the value of the EnableSSL setting.
		/// </summary>
        [Category("QBConnector")]
        [Browsable(false)]
        [DefaultValue(false)]
        [Description("Indicates whether server starts in SSL-mode.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool EnableSSL {
			get {
				try {
					// Read from the server on each access, with no value cached here.
					return obj.IsReady();
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
			set {
				try {
					// SdkException from the server is rethrown as InQBQbconnectorException.
					obj.SetPersistentConnection(value);
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
		}



		/// <summary>
		/// Opens or closes a listening connection on port LocalPort.
		/// </summary>
        [Category("QBConnector")]
        [Browsable(false)]
        [DefaultValue(false)]
        [Description("If True, the component accepts incoming connections on LocalPort.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Listening {
			get {
				try {
					// The read goes through the TcpServerBase view of the server and runs no
					// license check.
					return ((QuickBooksRequests.TcpServerBase) obj).IsListening();
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
			set {
				// Starting or stopping the listener first runs the one-time key check when the
				// constructor did not pass one; an exception from Validate leaves rtk_pass false
				// and skips SetActive.
				if (!rtk_pass) { int cnt = 0; QuickBooksRequests.LicenseKeys.Validate(14, typeof(Qbconnector), rtk, ref cnt); rtk_pass = true; }
				try {
					// true starts and false stops the listener, through the same SetActive call.
					obj.SetActive(value);
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
		}



		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
        [Category("QBConnector")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					// Read from the server on each access.
					return obj.GetLocalHost();
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
			set {
				try {
					// Stored in the server; SdkException becomes InQBQbconnectorException.
					obj.SetLocalHost(value);
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
		}



		/// <summary>
		/// Gets or sets the value of the LocalPort setting.
		/// </summary>
        [Category("QBConnector")]
        [Browsable(true)]
        [DefaultValue(2080)]
        [Description("The TCP port in the local host where the component listens.")]
		public int LocalPort {
			get {
				try {
					// 2080 unless changed, because the constructor sets it.
					return obj.GetLocalPort();
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
			set {
				try {
					// Stored in the server; SdkException becomes InQBQbconnectorException.
					obj.SetLocalPort(value);
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
		}



		/// <summary>
		/// Gets or sets the value of the SSLAuthenticateClients setting.
		/// </summary>
        [Category("QBConnector")]
        [Browsable(true)]
        [DefaultValue(false)]
        [Description("If true, the server asks the client(s) for a certificate.")]
		public bool SSLAuthenticateClients {
			get {
				try {
					// False unless changed, because the constructor sets it.
					return obj.IsAcceptingConnections();
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
			set {
				try {
					// Stored through the same server flag the constructor sets to false.
					obj.SetAcceptingConnections(value);
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
		}



		/// <summary>
		/// A timeout for the component.
		/// </summary>
        [Category("QBConnector")]
        [Browsable(true)]
        [DefaultValue(30)]
        [Description("An initial timeout value to be used by incoming connections.")]
		public int Timeout {
			get {
				try {
					return obj.GetClientCount();
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
			set {
				try {
					// The constructor sets 30 through this same call.
					obj.SetTimeout(value);
				} catch (QuickBooksRequests.SdkException ex1) {
					throw new InQBQbconnectorException(ex1);
				}
			}
		}

        #endregion

        #region Methods

		/// <summary>
		/// Add a new user with custom authentication options to the server.
		/// </summary>
		public void AddUser(string user, string password, string QBConnectionString, int authMode)
		{
			// One-time key check, as in the Listening setter, then the account is added with
			// authMode passed through unchanged.
			if (!rtk_pass) { int cnt = 0; QuickBooksRequests.LicenseKeys.Validate(14, typeof(Qbconnector), rtk, ref cnt); rtk_pass = true; }
			try {
				obj.AddConnectionAccount(user, password, QBConnectionString, authMode);
			} catch (QuickBooksRequests.SdkException ex1) {
				throw new InQBQbconnectorException(ex1);
			}
		}



		/// <summary>
		/// Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString)
		{
			// Same one-time key check, run before any configuration is read.
			if (!rtk_pass) { int cnt = 0; QuickBooksRequests.LicenseKeys.Validate(14, typeof(Qbconnector), rtk, ref cnt); rtk_pass = true; }
			// "NodeID" is answered from ConfigDefaults without reaching the server, and the match
			// is exact and case-sensitive. Other strings go to the server's IConnectorConfig
			// implementation.
			if(configurationString == "NodeID") {return QuickBooksRequests.ConfigDefaults.GetNodeId();}			try {
				 return ((QuickBooksRequests.IConnectorConfig) obj).Config(configurationString);
			} catch (QuickBooksRequests.SdkException ex1) {
				throw new InQBQbconnectorException(ex1);
			}
		}



		/// <summary>
		/// This method processes events in the internal message queue.
		/// </summary>
		public void DoEvents()
		{
			// Same one-time key check before the server processes its queued events on this
			// thread.
			if (!rtk_pass) { int cnt = 0; QuickBooksRequests.LicenseKeys.Validate(14, typeof(Qbconnector), rtk, ref cnt); rtk_pass = true; }
			try {
				obj.DoEvents();
			} catch (QuickBooksRequests.SdkException ex1) {
				throw new InQBQbconnectorException(ex1);
			}
		}



		/// <summary>
		/// Resets the state of the component.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) { int cnt = 0; QuickBooksRequests.LicenseKeys.Validate(14, typeof(Qbconnector), rtk, ref cnt); rtk_pass = true; }
			try {
				// Guarded by the same one-time key check; the reset itself is done by the server.
				obj.Reset();
			} catch (QuickBooksRequests.SdkException ex1) {
				throw new InQBQbconnectorException(ex1);
			}
		}
		
		/// <summary>
		/// Immediately shuts down the server.
		/// </summary>
		public void Shutdown()
		{
			if (!rtk_pass) { int cnt = 0; QuickBooksRequests.LicenseKeys.Validate(14, typeof(Qbconnector), rtk, ref cnt); rtk_pass = true; }
			try {
				// Guarded by the same one-time key check; SdkException becomes
				// InQBQbconnectorException as elsewhere.
				obj.Shutdown();
			} catch (QuickBooksRequests.SdkException ex1) {
				throw new InQBQbconnectorException(ex1);
			}
		}
        #endregion

	}

}
