/*
 * Implements a TCP listener. SetActive creates, configures and binds a server socket, then starts
 * ListenLoop on its own thread. That thread accepts sockets and, under lock u, passes each to the
 * subclass's CanAcceptConnection and HandleAcceptedSocket. Stop closes the socket and clears
 * isListening so the loop ends, and can wait for the thread to finish. The local host and port
 * can't change while listening, and while listening their getters report values from the server
 * socket. A non-empty portList of ports and ranges lets binding move on to the next listed port
 * when one fails.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;
using System.Net;
using System.Net.Sockets;
#pragma warning disable 1591

#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 1573

namespace QuickBooksRequests {
internal abstract class TcpServerBase : ConnectionBase {
  /// <summary>
  /// Set in SetActive and cleared as the last step of ListenLoop. Stop(true) waits until it is
  /// null.
  /// </summary>
  public Thread listenerThread  = null;
  private Socket serverSocket  = null;

  /// <summary>
  /// True sets ExclusiveAddressUse to 1 and ReuseAddress to 0; false does the opposite.
  /// </summary>
  protected internal bool bindExclusively  = true;
  /// <summary>
  /// Zero means Listen(50).
  /// </summary>
  protected internal int backlog  = 0;
  protected internal bool isListening  = false;
  protected internal bool useDefaultHost  = false;
  protected internal bool useAnyAddress  = false;
  /// <summary>
  /// Ports such as "8000,8005" or ranges such as "8000-8002". When it is non-empty it overrides the
  /// local port.
  /// </summary>
  private String portList  = "";
  /// <summary>
  /// Stays -1 until a listed port is first chosen. Later activations with a port list start again
  /// from this port.
  /// </summary>
  private int boundPort  = -1;
  private bool useBackgroundThread  = false;

  // *** Constructor.
  internal TcpServerBase(Object ag, Object aj) : base(ag, aj) {}

  // *** Methods.

  protected  internal override String ReadSetting(QueryRequest2 ag) {
    if (ag.v("BindExclusively")) {
      if (ag.D()) {
        return "" + (GetBindExclusively());
      } else {
        this.SetBindExclusively(ag.K());
      }
    } else if (ag.v("ServerSocketHandle")) {
      if (ag.D()) {
        return (serverSocket != null && serverSocket.Handle != IntPtr.Zero)?serverSocket.Handle.ToString():"";
      }
    } else if (ag.v("UseBackgroundThread")) {
      if (ag.D()) {
        return ""+(this.useBackgroundThread);
      } else {
        this.useBackgroundThread = ag.K();
      }
    } else {
      return base.ReadSetting(ag);
    }

    return "";
  }

  /// <summary>
  /// Throws SdkException 106 while listening.
  /// </summary>
  public  override void SetLocalPort(int ag) {
  bool aj = false;
  try {
    Monitor.Enter(u, ref aj);
  if (this.isListening) {
    throw new SdkException(106, "Cannot change LocalPort when Listening is true.");
  }
  base.SetLocalPort(ag);
  }
  finally {
  if (aj) { Monitor.Exit(u); }
  }
  }

  public  override void SetLocalHost(String ag) {
  bool aj = false;
  try {
    Monitor.Enter(u, ref aj);
  if (this.isListening) {
    throw new SdkException(107, "Cannot change LocalHost when Listening is true.");
  }
  ckq = ag;
  cks.SetLocalHost(ag);
  }
  finally {
  if (aj) { Monitor.Exit(u); }
  }
  }

  /// <summary>
  /// While listening, the port comes from the server socket through ThreadUtil.J, not from the
  /// stored setting.
  /// </summary>
  public  override int GetLocalPort() {
  bool ag = false;
  try {
    Monitor.Enter(u, ref ag);
  return (this.isListening?ThreadUtil.J(serverSocket):base.GetLocalPort());
  }
  finally {
  if (ag) { Monitor.Exit(u); }
  }
  }

  /// <summary>
  /// Order of sources: the listening socket, then an explicit host, then GetDefaultHost when
  /// useDefaultHost is set, otherwise "".
  /// </summary>
  public  override String GetLocalHost() {
  bool ag = false;
  try {
    Monitor.Enter(u, ref ag);
  if (this.isListening) {
    return ThreadUtil.S(serverSocket);
  }
  if (ckq != null && ckq.Length > 0) {
    return ckq;
  }
  if (this.useDefaultHost) {
    return (GetDefaultHost());
  }
  return "";
  }
  finally {
  if (ag) { Monitor.Exit(u); }
  }
  }

  protected  internal virtual String GetDefaultHost() {
    String ist = ThreadUtil.G();
    return ist;
  }

  public  void SetBindExclusively(bool ag) {
    this.bindExclusively = ag;
  }

  public  bool GetBindExclusively() {
    bool ist = this.bindExclusively;
    return ist;
  }

  public  bool IsListening() {
    bool ist = this.isListening;
    return ist;
  }

  public virtual void SetActive(bool ag) {
    if (ag) {
      // A listener that is already active is stopped first, so SetActive(true) restarts it.
      if (this.isListening) {
        Deactivate();
      }
      us();
      // Fails with code 282 when cmo is set, z() is 1 and no certificate (ui()) is present.
      if (cmo && z() == 1 && ui() == null) {
        String aj = "A valid certificate is required before the server can be activated.";
        throw new SdkException(282, aj);
      }
      IPAddress ba = null;
      String bb = GetLocalHost();
      int bc = GetLocalPort();
      System.Exception bd = null;
      try {
        // Uses the IPv6 or IPv4 any-address by v(), and maps "localhost" to loopback. Other names
        // go through DNS, and the loop stops at the first address of the wanted family. If none
        // matches, the last address listed is used.
        ba = v()?IPAddress.IPv6Any:IPAddress.Any;
        if (bb.Length > 0) {
          if (!TextCodec.sX(bb, "localhost")) {
            IPHostEntry be = Dns.GetHostByName(bb);
            if (be.AddressList.Length > 0) {
              for (int bf = 0; bf < be.AddressList.Length; bf++) {
                ba = be.AddressList[bf];
                if (be.AddressList[bf].AddressFamily == (v()?AddressFamily.InterNetworkV6:AddressFamily.InterNetwork)) {
                  break;
                }
              }
            }
          } else {
            ba = v()?IPAddress.IPv6Loopback:IPAddress.Loopback;
          }
        }
        serverSocket = new Socket(ba.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
      }
      catch (System.Exception bw) {
        System.Exception bg = bw;
        serverSocket = null;
        bd = bg;
      }
      try {
        // Fallback for a failed creation with no host given: with useAnyAddress set, it tries the
        // address from AddressProvider.R().
        if (serverSocket == null && (bb == null || bb.Length == 0) && useAnyAddress) {
          ba = AddressProvider.R();
          serverSocket = new Socket(ba.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        }
      }
      catch (System.Exception by) {
        System.Exception bg = by;
        serverSocket = null;
        bd = bg;
      }

      if (serverSocket == null) {
        String aj = "Could not create server socket";
        if (bd != null) {
          aj = aj + ": " + SdkException.MessageOf(bd);
        }
        else {
          aj +=".";
        }
        // The error code is the SocketException's ErrorCode, or 0 for other failures.
        throw new SdkException((bd is SocketException)?((SocketException) bd).ErrorCode:0,aj);
      }

      try {
        // ExclusiveAddressUse is skipped under the Mono runtime. ReuseAddress is written only when
        // it differs from the opposite of bindExclusively.
        if (Type.GetType("Mono.Runtime", false) == null) {
          serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, (this.bindExclusively?1:0));
        }
        bool bi = ((int) serverSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress) == 1);
        if (bi != this.bindExclusively) {
          serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, (this.bindExclusively?0:1));
        }
      }
      catch (System.Exception cj) {
        System.Exception bg = cj;
        serverSocket = null;
        String aj = "Could not configure server socket: " + SdkException.MessageOf(bg);
        throw new SdkException((bg is SocketException)?((SocketException) bg).ErrorCode:0,aj);
      }

      // On the first activation, FindNextPort(list, -1) returns the first listed port, for example
      // 8000 from "8000-8002".
      if (portList != null && portList.Length > 0) {
        if (boundPort == -1) {
          boundPort = FindNextPort(portList,boundPort);
        }
        bc = boundPort;
      }

      // Without a port list, a bind or listen failure throws. With a list, the error goes to
      // ReportError and the next port is tried. For example, if 8000 fails with "8000-8002", it
      // retries on 8001, and it throws once FindNextPort returns -1.
      while (true) {
        try {
          serverSocket.Bind(new IPEndPoint(ba, bc));
          serverSocket.Listen((backlog == 0?50:backlog));
          boundPort = bc;
          break;
        }
        catch (System.Exception cp) {
          System.Exception bg = cp;
          int bj = SdkException.CodeOf(bg);
          String aj = "Could not bind server socket: " + SdkException.MessageOf(bg);

          if (portList == null || portList.Length == 0 || (boundPort = FindNextPort(portList,boundPort)) == -1) {
            serverSocket = null;
            throw new SdkException(bj,aj);
          }
          
          bc = boundPort;
          ReportError(bj,aj);
        }
      }

      // Open the thread.
      try {
        // Waits until ListenLoop sets isListening. If an SdkException occurs, the listener is
        // stopped and the exception is rethrown.
        listenerThread = new Thread(new ThreadStart(ListenLoop));
        listenerThread.IsBackground = this.useBackgroundThread;
        listenerThread.Start();
        while (!this.isListening) this.SS();
      }
      catch (SdkException caw) {
        Deactivate();
        throw caw;
      }

    }
    else {
      if (this.isListening) {
        Deactivate();
      }
    }

  }

  // Given a list of ports a,b,c or ranges c-d and a port number,
  // find the next listed port after that number, or -1 if there is none.
  private static int FindNextPort (string ag, int aj) {
    // Entries that are empty or fail to parse are skipped. For example, "80,90" after 80 gives 90,
    // after 90 gives -1, and "8000-8002" after 8000 gives 8001.
    string[] ba = TextCodec.l(ag,",",true);
    for (int bb = 0; bb < ba.Length; bb++) {
      if (ba[bb].Length == 0) { continue; }
      string[] bc = TextCodec.l(ba[bb],"-",true);
      int bd = 0;
      int be = 0;
      try {
        if (bc.Length > 0) {
          bd = Int32.Parse(bc[0]);
          if (bd > aj) {
            return bd;
          }
        }
        if (bc.Length > 1) {
          be = Int32.Parse(bc[1]);
          if (aj < be) {
            return aj + 1;
          }
        }
      }
      catch (System.Exception) {}
    }
    return -1;
  }

  protected internal void Deactivate() {
    Stop(true);
  }

  /// <summary>
  /// Returns at once when it is neither listening nor has a thread. Otherwise it clears isListening
  /// under u and closes the socket, so a blocked Accept fails and ListenLoop exits. With ag true it
  /// then waits until listenerThread is null.
  /// </summary>
  protected internal virtual void Stop(bool ag) {
  bool bc = false;
  try {
    Monitor.Enter(u, ref bc);
  if (!this.isListening && listenerThread == null) {
    return;
  }
  this.isListening = false;
  if (serverSocket != null) {
    try {
      serverSocket.Shutdown(SocketShutdown.Receive);
    }
    catch (System.Exception) {}
    try {
      serverSocket.Close();
    }
    catch (System.IO.IOException) {}
  }
  ThreadUtil.v(u);
  if (ag) {
    while (listenerThread != null) this.SS();
  }
  }
  finally {
  if (bc) { Monitor.Exit(u); }
  }
  }

  // Listen method, called in a new thread.
  protected internal virtual void ListenLoop() {
  // Accept blocks outside the lock, but each accepted socket is handled under u. The continue
  // below still releases u through the finally. A refused socket or one whose handler throws is
  // shut down and closed. The exception is reported and passed to J.
  this.isListening = true;
  while (true) {
  bool bf = false;
  try {
    Monitor.Enter(u, ref bf);
  if (!this.isListening) { break; }
  }
  finally {
  if (bf) { Monitor.Exit(u); }
  }
    try {
      Socket ag = serverSocket.Accept();

      bool bc = false;
      try {
        Monitor.Enter(u, ref bc);

        if (!CanAcceptConnection()) {
          ReportError(0,"Out of connection slots.");
          try {
            ag.Shutdown(SocketShutdown.Both);
          }
          catch (System.Exception) {}
          try {
            ag.Close();
          }
          catch (System.Exception) {}
          continue;
        }

        try {
          if (!HandleAcceptedSocket(ag)) {
            try {
              ag.Shutdown(SocketShutdown.Both);
            }
            catch (System.Exception) {}
            try {
              ag.Close();
            }
            catch (System.Exception) {}
          }
        }
        catch (System.Exception bs) {
          System.Exception ba = bs;
          try {
            ag.Shutdown(SocketShutdown.Both);
          }
          catch (System.Exception) {}
          try {
            ag.Close();
          }
          catch (System.Exception) {}
          String bb = "Listening error: " + SdkException.MessageOf(ba);
          ReportError(0,bb);
          this.J(ba);
        }
      }
      finally {
      if (bc) { Monitor.Exit(u); }
      }
    }
    catch (SocketException) {
      // likely occurs when the listening is stopped.
    }
    catch (IOException) {
      // likely occurs when the listening is stopped.
    }
    catch (System.Exception ca) {
      System.Exception ba = ca;
      // Any other failure is reported, and the loop keeps accepting.
      ReportError(0,SdkException.MessageOf(ba));
    }
  }

  bool bg = false;
  try {
    Monitor.Enter(u, ref bg);
  // The socket is cleared under u. listenerThread is cleared last, because Stop(true) waits on
  // that field.
  serverSocket = null;
  ThreadUtil.v(u);
  }
  finally {
  if (bg) { Monitor.Exit(u); }
  }
  listenerThread = null;
  }


  protected internal abstract bool CanAcceptConnection();

  protected internal abstract bool HandleAcceptedSocket(Socket socket);

}

}
