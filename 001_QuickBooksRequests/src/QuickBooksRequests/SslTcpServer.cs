/*
 * Builds on the base TCP listener: it wraps each accepted socket in a ClientInfo connection,
 * copies server-level settings into it, stores it in connections under a string id, and runs it on
 * a thread-pool thread. Accept, close, drop, data, error and SSL events go to metaWriter or
 * sslEvents, when the first constructor argument implements IMetaWriter or ISslEventSink.
 * ReadSetting reads a named setting when D() is true and writes it otherwise, passing unknown
 * names to the base. Several methods lock u around the connection tables. CloseAllConnections uses
 * isClosing so that only one close-all runs at a time.
 */
using QuickBooksRequests;
using System;
using System.Collections;
using System.Threading;
using System.Net.Sockets;
using System.Globalization;
#pragma warning disable 1591

#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 1573

namespace QuickBooksRequests {
internal class SslTcpServer : TcpServerBase {
  /// <summary>
  /// HandleAcceptedSocket and CanAcceptConnection compare this limit with connections.Count. It is
  /// read and written under lock u.
  /// </summary>
  protected internal int maxConnections  = 100000;
  /// <summary>
  /// Set under lock u at the start of CloseAllConnections and cleared in its finally, so a second
  /// concurrent or reentrant call returns at once.
  /// </summary>
  private bool isClosing  = false;
  protected internal bool acceptingConnections  = false;
  protected internal ISslEventSink sslEvents  = null;
  protected ConnectionDefaults connectionDefaults  = new ConnectionDefaults();
  /// <summary>
  /// Copied into each new connection's cly field and exposed as the "PreferredDHGroupBits" setting.
  /// </summary>
  private int preferredDHGroupBits  = 1024;
  /// <summary>
  /// Keys are the decimal string of the accepted socket's hash code; values are ConnectionBase
  /// objects.
  /// </summary>
  public Hashtable connections  = new Hashtable();
  /// <summary>
  /// Holds ids that CloseConnection saw with code 0. DropConnection removes them, and
  /// CloseAllConnections waits on this count.
  /// </summary>
  public ConnectionList closedConnections  = new ConnectionList();
  private byte[] sslBuffer = IConnectorConfig.T;
  private bool listening  = false;
  private int lingerTime  = 0;
  /// <summary>
  /// Passed to each new connection through ai(); the "MaxLineLength" and "DefaultMaxLineLength"
  /// settings read and write it.
  /// </summary>
  private int recordLength  = 2048;


  private IMetaWriter metaWriter  = null;

  /// <summary>
  /// With useDefaultHost false and useAnyAddress true, GetLocalHost returns "" when no host was
  /// set, so SetActive binds to the any-address.
  /// </summary>
  public SslTcpServer(Object ag, Object aj) : base(ag, aj) {
    if (ag is IMetaWriter) {
      metaWriter = (IMetaWriter) ag;
    }
    gm(0);
    if (Environment2.v() >= 6) {
      vr(16384);
      va(16384);
    }
    base.useDefaultHost = false;
    base.useAnyAddress = true;
    // Setting cmo makes the base SetActive demand a certificate when z() is 1 and ui() is null.
    if (ag is ISslEventSink) {
      sslEvents = (ISslEventSink) ag;
      ar(false);
      cmo = true;
    }
  }

  // *** Methods.

  public  override void ApplyOperatingMode(bool ag) {
    // When ag is true and the config flag s is false, every connection is closed before the base
    // applies the mode.
    if (ag && !((IConnectorConfig)this).s) { CloseAllConnections(); }
    base.ApplyOperatingMode(ag);
  }

  /// <summary>
  /// GetConnection throws SdkException 126 for an unknown id, so nothing is sent in that case.
  /// </summary>
  public void SendToConnection(Object ag, byte[] aj) {
    GetConnection(ag).am(aj);
  }

  public void Deactivate() {
    CloseAllConnections();
  }

  // Closes currently open connections.
  public  virtual void CloseAllConnections() {
  bool bc = false;
  try {
    // The check and set of isClosing happen under u, and SetActive(false) stops the listener
    // before any connection is touched, so no new sockets arrive while closing.
    Monitor.Enter(u, ref bc);
  if (isClosing) {
    // already here
    return;
  }
  isClosing = true;
  try {
    SetActive(false);
  }
  catch (SdkException) {}
  }
  finally {
  if (bc) { Monitor.Exit(u); }
  }

  try {

    while (closedConnections.ig() < ThreadUtil.y(connections)) this.SS();

    // Disconnect all connections.
    Hashtable aj = (Hashtable) connections.Clone();
    {
      IEnumerator ba = ThreadUtil.Q(aj);
      while (ba.MoveNext()) {
        Object bb = ba.Current;
        if (connections.ContainsKey(bb)) {
          GetConnection(bb).x(false, false);
        }
      }
    }

    // Wait for all connections to actually close.
    while (ThreadUtil.y(connections) > 0) this.SS();
    closedConnections.Clear();
  }
  finally {
    isClosing = false;
  }
  }

  public  override void SetAcceptingConnections(bool ag) {
    acceptingConnections = ag;
  }

  public  override bool IsAcceptingConnections() {
    bool ist = acceptingConnections;
    return ist;
  }

  /// <summary>
  /// Returns the value as a string on a read and "" after a write. For example, reading
  /// "MaxConnections" with the default limit returns "100000".
  /// </summary>
  protected  internal override String ReadSetting(QueryRequest2 ag) {
    if (ag.v("MaxConnections")) {
      if (ag.D()) {
        return string.Concat((object)GetMaxConnections());
      }
      SetMaxConnections(ag.R());
    }
    else if (ag.v("MaxLineLength") || ag.v("DefaultMaxLineLength")) {
      if (ag.D()) {
        return "" + GetRecordLength();
      } else {
        this.SetRecordLength(ag.R());
      }
    } 
    else if (ag.v("PreferredDHGroupBits")) {
      if (ag.D()) {
        return "" + preferredDHGroupBits;
      } else {
        preferredDHGroupBits = ag.R();
      }
    } 
    else if (ag.v("SSLProvider")) {
      if (ag.D()) {
        Object ba = uY();
        return string.Concat((object)ba);
      } else {
        oL(ag.W());
      }
    } 
    else if (ag.v("SSLCipherStrength")) {
      if (ag.D()) {
        return string.Concat((object)uP());
      } else {
        this.oT(ag.R());
      }
    } 
    else if (ag.v("SSLEnabledProtocols")) {
      if (ag.D()) {
        return string.Concat((object)uX());
      } else {
        this.oC(ag.R());
      }
    } 
    else if (ag.v("SSLSecurityFlags")) {
      if (ag.D()) {
        return string.Concat((object)uk());
      } else {
        ob(ag.R());
      }
    } 
    else if (ag.v("SSLClientMode")) {
      if (ag.D()) {
        return string.Concat((object)uo());
      } else {
        ar(ag.K());
      }
    } 
    else if (ag.v("KeepAlive")) {
      if (ag.D()) {
        return string.Concat((object)rW());
      } else {
        this.ao(ag.K());
      }
    } 
    else if (ag.v("Linger")) {
      if (ag.D()) {
        return string.Concat((object)rb());
      } else {
        aW(ag.K());
      }
    } 
    else if (ag.v("RecordLength") && !TextCodec.CG(ag.t())) {
      ConnectionBase aj = GetConnection((Object) ag.t());
      if (ag.D()) {
        return aj == null?"":aj.t(ag.c());
      } else {
        aj.t(ag.c() + "=" + ag.W());
      }
    }
    else {
      return base.ReadSetting(ag);
    }

    return "";
  }


  public byte[] GetSslBuffer() {
    byte[] ist = sslBuffer;
    return ist;
  }

  public bool IsListening() {
    bool ist = listening;
    return ist;
  }

  public int GetLingerTime() {
    int ist = lingerTime;
    return ist;
  }

  public virtual void SetLingerTime (int ag) {
    lingerTime = ag;
    cks.SetBlocking((ag > 0));
  }

  
  public int GetRecordLength() {
    int ist = this.recordLength;
    return ist;
  }

  public void SetRecordLength(int ag) {
    this.recordLength = ag;
  }

  // *** EVENT HANDLERS.

  protected internal override bool CanAcceptConnection() {
    // ListenLoop calls this under lock u before HandleAcceptedSocket.
    bool ist = connections.Count < maxConnections;
    return ist;
  }
  
  protected internal override bool HandleAcceptedSocket(Socket ag) {
    String aj;

    // A one-element array, so the OnAccepting handler can veto the connection by setting ba[0] to
    // false. It starts true only while below maxConnections.
    bool[] ba = new bool[1];
    ba[0] = connections.Count < maxConnections;

    this.OnAccepting(ThreadUtil.I(ag), ThreadUtil.l(ag), (ba));

    if (ba[0]) {
      // This id is the connections key and the first argument of every later event for this
      // client.
      aj = "" + ag.GetHashCode();
      // Each server-level setting is then copied onto the connection, so it starts from the
      // server's current configuration.
      ConnectionBase bb = this.CreateConnection(ag, aj); // virtual
      bb.U(false);
      bb.gm(GetLingerTime());
      bb.ap(GetSslBuffer());
      bb.G(IsListening());
      bb.ai(GetRecordLength());
      bb.aW(rb());
      bb.aH(rN());
      bb.az(rX());
      bb.ac(rQ());
      bb.ao(rW());
      bb.va(rj());
      bb.vr(rv());
      bb.p(O());
      bb.vv(rM());
      ((IConnectorConfig)bb).SetSyncRoot(((IConnectorConfig)this).GetSyncRoot());
      bb.U(this.l());
      bb.c(((ProviderBase)this).K());
      bb.W(((ProviderBase)this).M());
      bb.J(base.N());
      bb.oL(uY());
      bb.oT(uP());
      bb.@as(YM());
      bb.oC(uX());
      bb.ob(uk());
      bb.c(((ConnectionBase)this).p());
      bb.z(this.z());
      bb.oL(uY());
      bb.ar(false);
      bb.oh(ui());
      bb.SetAcceptingConnections(IsAcceptingConnections());
      bb.H(I());
      bb.aa(YH());
      bb.cly = preferredDHGroupBits;

      // Registered before the worker is queued, so code running on the worker can already find it
      // through GetConnection.
      ThreadUtil.R(connections,aj,bb);

      ThreadPool.QueueUserWorkItem(new WaitCallback(RunConnectionThread), (object) bb);
    }
    // When false, ListenLoop shuts down and closes the socket.
    return ba[0];
  }

  /// <summary>
  /// Applies the culture names from M() and K() to the worker thread when they are non-empty,
  /// ignoring invalid names. It then calls x(true, false) while holding the connection's e() lock.
  /// The cast needs CreateConnection to return a ClientInfo.
  /// </summary>
  protected internal virtual void RunConnectionThread(Object ag) {
    try {
      if (!TextCodec.CG(((ProviderBase)this).M())) {
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(((ProviderBase)this).M());
      }
      if (!TextCodec.CG(((ProviderBase)this).K())) {
        Thread.CurrentThread.CurrentCulture = new CultureInfo(((ProviderBase)this).K());
      }
    }
    catch {}
    
    ClientInfo aj = (ClientInfo) ag;
    Object ba = aj.e();

  bool bb = false;
  try {
    Monitor.Enter(ba, ref bb);
    aj.x(true, false);
  }
  finally {
  if (bb) { Monitor.Exit(ba); }
  }
  }

  /// <summary>
  /// Hands the server, socket, shared lock u and id to the new ClientInfo, then applies
  /// connectionDefaults.
  /// </summary>
  protected internal virtual ConnectionBase CreateConnection (Socket ag, String aj) {
    ConnectionBase ist;
    ClientInfo ba;
    ba = new ClientInfo(this, ag, u, aj);
    ba.af(connectionDefaults);
    ist = ba;
    return ist;
  }

  public void SetMaxConnections(int ag) {
    bool aj = false;
    try {
      Monitor.Enter(u, ref aj);
    maxConnections = ag;
    }
    finally {
    if (aj) { Monitor.Exit(u); }
    }
  }
  public int GetMaxConnections() {
    bool ag = false;
    int ist;
    try {
      Monitor.Enter(u, ref ag);
      ist = maxConnections;
    }
    finally {
    if (ag) { Monitor.Exit(u); }
    }
    return ist;
  }

  public Hashtable GetConnections() {
    Hashtable ist = connections;
    return ist;
  }

  /// <summary>
  /// Looks the id up under lock u and throws SdkException 126 when the id is absent.
  /// </summary>
  protected internal ConnectionBase GetConnection(object ag) {
    Object aj = null;
    bool ba = false;
    try {
      Monitor.Enter(u, ref ba);
    aj = ThreadUtil.D(connections,ag);
    }
    finally {
    if (ba) { Monitor.Exit(u); }
    }
    if (aj == null) {
      throw new SdkException(126, "Invalid connectionID.");
    }
    ConnectionBase bb = (ConnectionBase) aj;

    return bb;
  }


  // *** Events and Event Handlers

  protected internal virtual void OnAccepting (String ag, int aj, bool[] ba) {
    if (metaWriter != null) {
      metaWriter.OnConnectionRequest(ag,aj,ba);
    }
  }

  /// <summary>
  /// Code 0 records the id in closedConnections and leaves it in connections until DropConnection.
  /// Any other code removes the id right after the event.
  /// </summary>
  public void CloseConnection(Object ag, int aj, String ba) {
    if (connections.ContainsKey(ag)) {
      if (aj == 0) { closedConnections.Add(ag); }
      OnConnectionClosed((String) ag,aj,ba);
      if (aj != 0 && connections.ContainsKey(ag)) {
        connections.Remove(ag);
      }
    }
  }

  protected internal virtual void OnConnectionClosed (String ag, int aj, String ba) {
    if (metaWriter != null) {
      metaWriter.OnConnected(ag,aj,ba);
    }
  }

  public void SendBytes(Object ag, byte[] aj, bool ba) {
    OnDataSent((String) ag,aj,ba);
  }

  protected internal virtual void OnDataSent (String ag, byte[] aj, bool ba) {
    if (metaWriter != null) {
      metaWriter.OnDataIn(ag,aj,ba);
    }
  }

  // ** OnDisconnected

  public void DropConnection(Object ag, int aj, String ba) {
    if (connections.ContainsKey(ag)) {
    OnConnectionDropped((String) ag,aj,ba);
    bool bb = false;
    try {
      Monitor.Enter(u, ref bb);
    if (closedConnections.Contains(ag)) {
      closedConnections.Q(ag);
    }
    connections.Remove(ag);
    }
    finally {
    if (bb) { Monitor.Exit(u); }
    }
    }
  }

  protected internal virtual void OnConnectionDropped (String ag, int aj, String ba) {
    if (metaWriter != null) {
      metaWriter.OnDisconnected(ag,aj,ba);
    }
  }

  public void CloseConnectionById(Object ag) {
    this.NotifyConnectionEnded((String) ag);
  }

  public virtual void NotifyConnectionEnded (String ag) {
    if (metaWriter != null) {
      metaWriter.OnReadyToSend(ag);
    }
  }

  
  // ** OnError

  public void ReportConnectionError(Object ag, int aj, String ba) {
    this.OnConnectionError((String) ag,aj,ba);
  }

  protected internal virtual void OnConnectionError (String ag, int aj, String ba) {
    if (metaWriter != null) {
      // The message is prefixed with the id; for example, id "123" and "timeout" become "123:
      // timeout".
      metaWriter.OnError(ag, aj, ag + ": " + ba);
    }
  }

  public override void ReportError (int ag, String aj) {
    // Server-level errors use the id "0".
    this.OnConnectionError("0",ag,aj);
  }

  // ** OnSSLStatus

  public virtual void NotifySslStatus (Object ag, String aj) {
    if (sslEvents != null) {
      sslEvents.FireSSLStatus((String) ag,aj);
    }
  }

  // ** OnSSLClientAuthentication

  public virtual void NotifySslClientAuthentication (Object ag, byte[] aj, String ba, String bb, String bc, bool[] bd) {
    if (sslEvents != null) {
      sslEvents.FireSSLClientAuthentication((String) ag,aj,ba,bb,bc,bd);
    }
  }
}

}
