/*
 * Drives one TCP connection from its settings fields. x(true) calls Open, which connects if
 * needed, applies socket options, may start TLS, and fires ReportConnect and OnReadyToSend.
 * Receive then reads until the peer closes, uses Frame to cut the bytes into OnDataIn calls, and
 * finally fires ReportDisconnect. Most setters only store a field read at the next Open. Timeout,
 * blocking, keep-alive, no-delay and local host also go to cks at once. Errors reach the polling
 * thread through pendingError, which DoEvents throws. connected is volatile because Receive may
 * run on its own thread while another thread clears it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;

namespace QuickBooksRequests
{
	// IPWorks-style socket component: the settings, SSL, line framing and events of one TCP connection over a
	// ConnectionSocket. Accepted connections (ClientInfo) run on it; the TCP servers (TcpServerBase) derive from it for
	// the settings they hand on to each connection. The servers call the short names; each sits next to its readable twin
	// (IPropertyBag).
	internal abstract class ConnectionBase : IConnectorConfig, IPropertyBag, IBlobWriter, INativeHandle
	{
		protected internal object owner;
		/// <summary>
		/// This is replaced through SetSocket when the connection was accepted by a server rather
		/// than opened here.
		/// </summary>
		protected internal ConnectionSocket cks = new ConnectionSocket();
		// LocalHost as set.
		protected internal string ckq = "";
		// Whether the component does SSL (the servers whose owner takes the SSL events).
		protected internal bool cmo;
		// Preferred Diffie-Hellman group size of the code's own TLS.
		protected internal int cly = 1024;

		private string remoteHost = "", charset = "UTF-8";
		private int remotePort, localPort, timeout, lingerTime, ttl, sendBufferSize, receiveBufferSize, maxFragmentSize;
		private long maxLineLength = 2048;
		private byte[] eol = new byte[0];
		/// <summary>
		/// linger starts true while lingerTime starts 0. ApplySocketOptions enables lingering only
		/// when both are set, so by default the close does not wait.
		/// </summary>
		private bool keepAlive, linger = true, noDelay, reuseAddress, acceptData = true, useIPv6, blocking = true, singleLineMode, allowPartialReads, useProxy, firewallAutoDetect;
		private object certificateStore;

		// SSL: start mode 0 automatic, 1 implicit, 2 explicit (StartTls), 3 none; enabled protocols as SslProtocols bits.
		private int startMode = 3, cipherStrength, sslProtocols = 0xFC0, securityFlags;
		private string sslProvider = "";
		private NativeCertificate certificate;
		private bool clientMode = true, authenticateClients, checkRevocation, strictValidation, autoValidate = true, sendCertificateChain = true;

		private volatile bool connected;
		private SdkException pendingError;
		/// <summary>
		/// Bytes read but not yet handed to OnDataIn. received.Length is the capacity, and
		/// receivedCount is the part in use, always at the front.
		/// </summary>
		private byte[] received = new byte[0];
		private int receivedCount;

		protected ConnectionBase(object owner, object syncRoot)
		{
			this.owner = owner;
			// A null syncRoot leaves SyncRoot as it is.
			if (syncRoot != null)
			{
				this.SyncRoot = syncRoot;
			}
		}

		// The lock of the component (its SyncRoot).
		protected internal object u
		{
			get { return this.SyncRoot; }
		}

		protected internal override string GetContextValue(QueryRequest2 request)
		{
			return this.ReadSetting(request);
		}

		// Config settings of a connection.
		protected internal virtual string ReadSetting(QueryRequest2 ag)
		{
			// When ag.D() is true, the current value is returned as text. Otherwise ag's value is
			// stored and "" is returned. RecordLength and MaxLineLength are one setting. An
			// unknown name returns "" and changes nothing.
			if (ag.v("RecordLength") || ag.v("MaxLineLength"))
			{
				if (ag.D())
				{
					return "" + this.maxLineLength;
				}
				this.SetMaxLineLength(ag.R());
			}
			else if (ag.v("LingerTime"))
			{
				if (ag.D())
				{
					return "" + this.lingerTime;
				}
				this.aH(ag.R());
			}
			else if (ag.v("TcpNoDelay"))
			{
				if (ag.D())
				{
					return "" + this.noDelay;
				}
				this.SetNoDelay(ag.K());
			}
			else if (ag.v("UseIPv6"))
			{
				if (ag.D())
				{
					return "" + this.useIPv6;
				}
				this.useIPv6 = ag.K();
			}
			else if (ag.v("CodePage"))
			{
				if (ag.D())
				{
					return "" + Encoding.GetEncoding(this.charset).CodePage;
				}
				// A code page number is stored as its encoding's web name. For example, 65001 is
				// stored as "utf-8", and reading CodePage turns it back into 65001.
				this.charset = Encoding.GetEncoding(ag.R()).WebName;
			}
			return "";
		}

		// Waits a moment with the lock released, so that the threads of the component get on (wait loops).
		protected internal void SS()
		{
			lock (this.u)
			{
				// Monitor.Wait releases the lock for up to 10 ms, or less if the lock is pulsed,
				// and takes it again before returning.
				Monitor.Wait(this.u, 10);
			}
		}

		// Lets the connection threads fire their events; throws an error handed back from an event handler or a listener.
		public void DoEvents()
		{
			this.SS();
			// The error is cleared before it is thrown, so it is thrown once. Only one error is
			// held: a second ReportError before DoEvents replaces the first.
			SdkException error = this.pendingError;
			if (error != null)
			{
				this.pendingError = null;
				throw error;
			}
		}

		// Hands an error back to the application (after the Error event has told of it); DoEvents throws it.
		public void ReportError(SdkException error)
		{
			this.pendingError = error;
		}

		protected internal void J(Exception error)
		{
			this.ReportError(error as SdkException ?? new SdkException(error));
		}

		public void Dispose()
		{
			this.ApplyOperatingMode(true);
		}

		// Called with true when the component is disposed: ends the connection.
		public virtual void ApplyOperatingMode(bool ag)
		{
			if (ag)
			{
				// This is a normal disconnect, not an abort, so Dispose lets the socket close in
				// an orderly way.
				this.x(false, false);
			}
		}

		// ** Events (the servers' connections override them).

		public virtual void ReportConnect(SdkException error)
		{
		}

		public virtual void ReportDisconnect(SdkException error)
		{
		}

		public virtual void OnDataIn(byte[] data, bool endOfLine)
		{
		}

		public virtual void OnReadyToSend()
		{
		}

		public virtual void ReportError(int code, string message)
		{
			IWarningSink sink = this.owner as IWarningSink;
			// The sink != this check keeps a component that is its own owner from calling itself
			// without end. WriteBlobFile and SetFileName check the same way.
			if (sink != null && sink != this)
			{
				sink.ReportError(code, message);
			}
		}

		// SSL authentication of the peer's certificate (base64 text): accept[0] may be changed.
		public virtual void WriteBlobFile(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			IBlobWriter sink = this.owner as IBlobWriter;
			if (sink != null && sink != this)
			{
				sink.WriteBlobFile(certificate, subject, issuer, status, accept);
			}
		}

		// SSL status message.
		public virtual void SetFileName(string message)
		{
			IBlobWriter sink = this.owner as IBlobWriter;
			if (sink != null && sink != this)
			{
				sink.SetFileName(message);
			}
		}

		// ** Connection.

		// active: runs an accepted connection (on the calling thread, until it ends) or connects to RemoteHost:RemotePort
		// (reading on a new thread); otherwise ends the connection, at once when abort.
		public virtual void x(bool active, bool abort)
		{
			if (!active)
			{
				// connected is cleared before the socket closes. Receive then sees a requested
				// close, and the exception from the closed socket is not reported as an error.
				this.connected = false;
				if (abort)
				{
					this.cks.Abort();
				}
				else
				{
					this.cks.Disconnect();
				}
			}
			else if (this.cks.IsConnected())
			{
				// Accepted connection: an Open error is not thrown here, only reported through
				// ReportConnect. Receive then blocks this thread until the connection ends.
				if (this.Open() == null)
				{
					this.Receive();
				}
			}
			else
			{
				SdkException error = this.Open();
				if (error != null)
				{
					throw error;
				}
				// The reader is a background thread, so an open connection does not keep the
				// process alive.
				Thread reader = new Thread(this.Receive);
				reader.IsBackground = true;
				reader.Start();
			}
		}

		public void SetConnected(bool value)
		{
			// Setting the current value again does nothing, so a second connect does not open a
			// second reader.
			if (value != this.connected)
			{
				this.x(value, false);
			}
		}

		public bool IsConnected()
		{
			return this.connected;
		}

		void IPropertyBag.SetActive(bool value)
		{
			this.SetConnected(value);
		}

		public void Disconnect()
		{
			this.x(false, false);
		}

		public void Interrupt()
		{
			this.x(false, true);
		}

		public void Shutdown(bool send, bool receive)
		{
			// Both flags false leave the socket untouched.
			if (send || receive)
			{
				this.cks.Handle.Shutdown(send && receive ? SocketShutdown.Both : send ? SocketShutdown.Send : SocketShutdown.Receive);
			}
		}

		public void StartTls()
		{
			// All SSL settings are copied to the socket before SetSecure(true), because the
			// handshake uses them. SetBlobWriter(this) routes certificate checks and status
			// messages back to WriteBlobFile and SetFileName.
			ConnectionSocket socket = this.cks;
			socket.SetCertificate(this.certificate);
			socket.SetHost(this.remoteHost);
			socket.SetBlobWriter(this);
			socket.ServerMode = !this.clientMode;
			socket.ClientCertificateRequired = this.authenticateClients;
			socket.CheckRevocation = this.checkRevocation;
			socket.AutoValidate = this.autoValidate;
			socket.StrictValidation = this.strictValidation;
			socket.Protocols = (SslProtocols)this.sslProtocols;
			socket.MinCipherStrength = this.cipherStrength;
			socket.SetSecure(true);
		}

		// Prepares the connection (connects, socket options, TLS) and fires Connected; the error, if it failed.
		private SdkException Open()
		{
			try
			{
				if (!this.cks.IsConnected())
				{
					this.cks.SetLocalHost(this.ckq);
					this.cks.Connect(this.remoteHost, this.remotePort, this.localPort, this.useIPv6, this.reuseAddress);
				}
				this.ApplySocketOptions();
				// Mode 1 always starts TLS. Mode 0 starts TLS only as a server (clientMode false)
				// when cks.PeekTls() is true. Modes 2 and 3 start no TLS here; mode 2 waits for a
				// call to StartTls.
				if (this.startMode == 1 || this.startMode == 0 && !this.clientMode && this.cks.PeekTls())
				{
					this.StartTls();
				}
			}
			catch (Exception ex)
			{
				SdkException error = ex as SdkException ?? new SdkException(ex);
				// On failure the socket is closed and connected stays false, so Send refuses data.
				// The error is both reported and returned to x.
				this.cks.Disconnect();
				this.ReportConnect(error);
				return error;
			}
			// connected is set before the events fire, so a ReportConnect or OnReadyToSend handler
			// can already call Send without the NotConnected error.
			this.connected = true;
			this.ReportConnect(null);
			this.OnReadyToSend();
			return null;
		}

		private void ApplySocketOptions()
		{
			this.cks.SetTimeout(this.timeout);
			this.cks.SetBlocking(this.blocking);
			this.cks.SetKeepAlive(this.keepAlive);
			this.cks.SetNoDelay(this.noDelay);
			Socket socket = this.cks.Handle;
			try
			{
				// LingerOption takes the enabled flag and a time in seconds. linger true with
				// lingerTime 0 gives a disabled option. Zero TTL and buffer sizes leave the system
				// defaults.
				socket.LingerState = new LingerOption(this.linger && this.lingerTime > 0, this.lingerTime);
				if (this.ttl > 0)
				{
					socket.Ttl = (short)this.ttl;
				}
				if (this.sendBufferSize > 0)
				{
					socket.SendBufferSize = this.sendBufferSize;
				}
				if (this.receiveBufferSize > 0)
				{
					socket.ReceiveBufferSize = this.receiveBufferSize;
				}
			}
			catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
			{
			}
		}

		// Reads until the connection ends, firing DataIn per EOL-ended line (or as received when there is no EOL), then
		// Disconnected.
		private void Receive()
		{
			SdkException error = null;
			// Reads use ReceiveBufferSize when it is set, otherwise 16384 bytes.
			byte[] buffer = new byte[this.receiveBufferSize > 0 ? this.receiveBufferSize : 16384];
			try
			{
				while (this.connected)
				{
					// While AcceptData is false, nothing is read and the data waits in the socket.
					// The check repeats every 10 ms until data is accepted again or the connection
					// ends.
					while (!this.acceptData && this.connected)
					{
						Thread.Sleep(10);
					}
					int count = this.cks.Receive(buffer, 0, buffer.Length);
					if (count <= 0)
					{
						break;
					}
					this.Frame(buffer, count);
				}
				// A last line without its EOL is still delivered, with endOfLine false, unless the
				// connection was closed on request.
				if (this.connected && this.receivedCount > 0)
				{
					this.OnDataIn(this.Take(this.receivedCount, 0), false);
				}
			}
			catch (Exception ex)
			{
				// After a requested close, read errors are dropped, and ReportDisconnect gets
				// null.
				if (this.connected)
				{
					error = ex as SdkException ?? new SdkException(ex);
				}
			}
			this.connected = false;
			this.cks.Disconnect();
			this.ReportDisconnect(error);
		}

		private void Frame(byte[] data, int count)
		{
			if (this.received.Length < this.receivedCount + count)
			{
				// The buffer at least doubles. For example, with 4096 bytes of capacity, 4000 in
				// use and 200 arriving, it grows to Max(8192, 4200) = 8192.
				Array.Resize(ref this.received, Math.Max(this.received.Length * 2, this.receivedCount + count));
			}
			Array.Copy(data, 0, this.received, this.receivedCount, count);
			this.receivedCount += count;
			// Each pass delivers at most one piece and repeats while bytes remain. With EOL "\r\n"
			// and "ab\r\ncd" buffered, "ab" goes out with endOfLine true and "cd" stays. On the
			// next pass no EOL is found and 2 < MaxLineLength, so the method returns and waits for
			// more bytes. A handler that disconnects stops the loop.
			while (this.connected && this.receivedCount > 0)
			{
				byte[] end = this.eol;
				int at = end.Length == 0 ? -1 : IndexOf(this.received, this.receivedCount, end);
				// An empty EOL turns framing off, and every read is delivered whole.
				if (end.Length == 0)
				{
					this.OnDataIn(this.Take(this.receivedCount, 0), false);
				}
				else if (at >= 0 && (this.maxLineLength <= 0 || at <= this.maxLineLength))
				{
					this.OnDataIn(this.Take(at, end.Length), true);
				}
				else if (this.maxLineLength > 0 && this.receivedCount >= this.maxLineLength)
				{
					this.OnDataIn(this.Take((int)this.maxLineLength, 0), false);
				}
				else
				{
					return;
				}
			}
		}

		// The first count bytes received, dropping skip bytes after them.
		private byte[] Take(int count, int skip)
		{
			byte[] part = new byte[count];
			Array.Copy(this.received, part, count);
			// The remainder moves to the front. With 6 bytes buffered, Take(2, 2) returns bytes 0
			// and 1, drops the EOL at 2 and 3, and leaves bytes 4 and 5 at 0 and 1.
			this.receivedCount -= count + skip;
			Array.Copy(this.received, count + skip, this.received, 0, this.receivedCount);
			return part;
		}

		private static int IndexOf(byte[] data, int length, byte[] value)
		{
			// This is a plain byte search within the first length bytes, returning -1 when value
			// does not occur.
			for (int i = 0; i + value.Length <= length; i++)
			{
				int j = 0;
				while (j < value.Length && data[i + j] == value[j])
				{
					j++;
				}
				if (j == value.Length)
				{
					return i;
				}
			}
			return -1;
		}

		public void Send(byte[] data)
		{
			this.Send(data, 0, data.Length, 0);
		}

		public void am(byte[] data)
		{
			this.Send(data);
		}

		public void Send(byte[] data, int offset, int count)
		{
			this.Send(data, offset, count, 0);
		}

		// Sends all of the bytes (in pieces of MaxFragmentSize when set); flags are socket flags.
		public void Send(byte[] buffer, int offset, int count, int flags)
		{
			if (!this.connected)
			{
				throw new SdkException(new SocketException((int)SocketError.NotConnected));
			}
			try
			{
				// Without MaxFragmentSize, the data goes out in one call. With 10000 bytes and a
				// MaxFragmentSize of 4096, it goes out as 4096, 4096 and 1808.
				int piece = this.maxFragmentSize > 0 ? this.maxFragmentSize : Math.Max(count, 1);
				for (int sent = 0; sent < count; sent += piece)
				{
					this.cks.Send(buffer, offset + sent, Math.Min(piece, count - sent), flags);
				}
			}
			catch (Exception ex) when (!(ex is SdkException))
			{
				throw new SdkException(ex);
			}
		}

		public void SendControl(int type, byte[] data)
		{
			// type is passed as the socket flags of the send.
			this.Send(data, 0, data.Length, type);
		}

		// Sends complete before they return, so nothing waits to be sent.
		public int GetPendingBytes()
		{
			return 0;
		}

		public void SetSocket(IConnectionSocket socket)
		{
			// Any other IConnectionSocket fails this cast with InvalidCastException.
			this.cks = (ConnectionSocket)socket;
		}

		public IConnectionSocket GetSocket()
		{
			return this.cks;
		}

		// ** End points.

		public string GetRemoteHost()
		{
			IPEndPoint end = this.cks.GetRemoteEndPoint() as IPEndPoint;
			// The peer's real address is preferred, with an IPv4-mapped IPv6 address shown in IPv4
			// form. Before the peer is known, the configured RemoteHost is returned.
			return end == null ? this.remoteHost : (end.Address.IsIPv4MappedToIPv6 ? end.Address.MapToIPv4() : end.Address).ToString();
		}

		public void SetRemoteHost(string value)
		{
			this.remoteHost = value ?? "";
		}

		public int GetRemotePort()
		{
			IPEndPoint end = this.cks.GetRemoteEndPoint() as IPEndPoint;
			return end == null ? this.remotePort : end.Port;
		}

		public void SetRemotePort(int value)
		{
			this.remotePort = value;
		}

		public virtual string GetLocalHost()
		{
			IPEndPoint end = this.cks.GetLocalEndPoint() as IPEndPoint;
			// The bound address counts only while connected; otherwise the set LocalHost is
			// returned.
			return this.connected && end != null ? end.Address.ToString() : this.ckq;
		}

		public virtual void SetLocalHost(string value)
		{
			this.ckq = value ?? "";
			this.cks.SetLocalHost(this.ckq);
		}

		public virtual int GetLocalPort()
		{
			IPEndPoint end = this.cks.GetLocalEndPoint() as IPEndPoint;
			return this.connected && end != null ? end.Port : this.localPort;
		}

		public virtual void SetLocalPort(int value)
		{
			this.localPort = value;
		}

		public bool GetUseIPv6()
		{
			return this.useIPv6;
		}

		public bool v()
		{
			return this.GetUseIPv6();
		}

		public void SetUseIPv6(bool value)
		{
			this.useIPv6 = value;
		}

		// ** Line framing.

		public byte[] GetEolBytes()
		{
			return this.eol;
		}

		public void SetEolBytes(byte[] value)
		{
			// null becomes an empty EOL, which turns line framing off in Frame.
			this.eol = value ?? new byte[0];
		}

		public void ap(byte[] value)
		{
			this.SetEolBytes(value);
		}

		public void SetEol(byte[] data, int offset, int length)
		{
			byte[] value = new byte[length];
			// The bytes are copied, so later changes to data do not affect the EOL.
			Array.Copy(data, offset, value, 0, length);
			this.eol = value;
		}

		public long GetMaxLineLength()
		{
			return this.maxLineLength;
		}

		public void SetMaxLineLength(long value)
		{
			this.maxLineLength = value;
		}

		public void ai(int value)
		{
			this.SetMaxLineLength(value);
		}

		public bool GetSingleLineMode()
		{
			return this.singleLineMode;
		}

		public void SetSingleLineMode(bool value)
		{
			this.singleLineMode = value;
		}

		public void G(bool value)
		{
			this.SetSingleLineMode(value);
		}

		public void SetAllowPartialReads(bool value)
		{
			this.allowPartialReads = value;
		}

		// Whether DataIn fires; reading pauses while false.
		public bool GetAcceptData()
		{
			return this.acceptData;
		}

		public bool l()
		{
			return this.GetAcceptData();
		}

		public void SetAcceptData(bool value)
		{
			this.acceptData = value;
		}

		public void U(bool value)
		{
			this.SetAcceptData(value);
		}

		// ** Socket options.

		public int GetTimeout()
		{
			return this.timeout;
		}

		// Seconds that connecting and blocking sends wait (0: no limit).
		public void gm(int value)
		{
			this.timeout = value;
			this.cks.SetTimeout(value);
		}

		void IPropertyBag.SetTimeout(int value)
		{
			this.gm(value);
		}

		public bool GetBlocking()
		{
			return this.blocking;
		}

		public void SetBlocking(bool value)
		{
			this.blocking = value;
			this.cks.SetBlocking(value);
		}

		public bool GetKeepAlive()
		{
			return this.keepAlive;
		}

		public bool rW()
		{
			return this.GetKeepAlive();
		}

		public void SetKeepAlive(bool value)
		{
			this.keepAlive = value;
			this.cks.SetKeepAlive(value);
		}

		public void ao(bool value)
		{
			this.SetKeepAlive(value);
		}

		public bool GetNoDelay()
		{
			return this.noDelay;
		}

		public bool rX()
		{
			return this.GetNoDelay();
		}

		public void SetNoDelay(bool value)
		{
			this.noDelay = value;
			this.cks.SetNoDelay(value);
		}

		public void az(bool value)
		{
			this.SetNoDelay(value);
		}

		public bool GetReuseAddress()
		{
			return this.reuseAddress;
		}

		public bool rQ()
		{
			return this.GetReuseAddress();
		}

		public void SetReuseAddress(bool value)
		{
			this.reuseAddress = value;
		}

		public void ac(bool value)
		{
			this.SetReuseAddress(value);
		}

		// Linger: closing waits up to LingerTime seconds for unsent data (otherwise the system sends it after the close).
		public bool GetLinger()
		{
			return this.linger;
		}

		public bool rb()
		{
			return this.GetLinger();
		}

		public void SetLinger(bool value)
		{
			this.linger = value;
		}

		public void aW(bool value)
		{
			this.SetLinger(value);
		}

		int IPropertyBag.GetLingerTime()
		{
			return this.rN();
		}

		public int rN()
		{
			return this.lingerTime;
		}

		void IPropertyBag.SetLingerTime(int value)
		{
			this.aH(value);
		}

		public void aH(int value)
		{
			this.lingerTime = value;
		}

		public int GetTtl()
		{
			return this.ttl;
		}

		public int O()
		{
			return this.GetTtl();
		}

		public void SetTtl(int value)
		{
			this.ttl = value;
		}

		public void p(int value)
		{
			this.SetTtl(value);
		}

		public int GetSendBufferSize()
		{
			return this.sendBufferSize;
		}

		public int rj()
		{
			return this.GetSendBufferSize();
		}

		public void SetSendBufferSize(int value)
		{
			this.sendBufferSize = value;
		}

		public void va(int value)
		{
			this.SetSendBufferSize(value);
		}

		public int GetReceiveBufferSize()
		{
			return this.receiveBufferSize;
		}

		public int rv()
		{
			return this.GetReceiveBufferSize();
		}

		public void SetReceiveBufferSize(int value)
		{
			this.receiveBufferSize = value;
		}

		public void vr(int value)
		{
			this.SetReceiveBufferSize(value);
		}

		public int GetMaxFragmentSize()
		{
			return this.maxFragmentSize;
		}

		public int rM()
		{
			return this.GetMaxFragmentSize();
		}

		public void SetMaxFragmentSize(int value)
		{
			this.maxFragmentSize = value;
		}

		public void vv(int value)
		{
			this.SetMaxFragmentSize(value);
		}

		public bool GetUseProxy()
		{
			return this.useProxy;
		}

		public void SetUseProxy(bool value)
		{
			this.useProxy = value;
		}

		public bool GetFirewallAutoDetect()
		{
			return this.firewallAutoDetect;
		}

		public void SetFirewallAutoDetect(bool value)
		{
			this.firewallAutoDetect = value;
		}

		public string GetCharset()
		{
			return this.charset;
		}

		public string N()
		{
			return this.GetCharset();
		}

		public void J(string value)
		{
			this.charset = value;
		}

		// ** SSL.

		public int GetServerMode()
		{
			return this.startMode;
		}

		public int z()
		{
			return this.GetServerMode();
		}

		public void SetServerMode(int value)
		{
			this.startMode = value;
		}

		public void z(int value)
		{
			this.SetServerMode(value);
		}

		public bool GetUseSsl()
		{
			return this.startMode != 3;
		}

		public void SetUseSsl(bool value)
		{
			// true selects mode 1 (implicit) and false selects mode 3. GetUseSsl is true for modes
			// 0, 1 and 2.
			this.startMode = value ? 1 : 3;
		}

		public NativeCertificate GetSSLCert()
		{
			return this.certificate;
		}

		public NativeCertificate ui()
		{
			return this.GetSSLCert();
		}

		public void SetSSLCert(NativeCertificate value)
		{
			this.certificate = value;
		}

		public void oh(NativeCertificate value)
		{
			this.SetSSLCert(value);
		}

		public void SetCertificateData(byte[] data)
		{
			this.SetSSLCert(new NativeCertificate(data));
		}

		// Reads the SSL certificate before a server starts, so that one that cannot be loaded stops the activation.
		protected internal void us()
		{
			// This applies only to an SSL server (cmo) whose start mode is not 3 and that has a
			// certificate. The ToX509 result is discarded; only the exception it may throw
			// matters.
			if (this.cmo && this.startMode != 3 && this.certificate != null)
			{
				this.certificate.ToX509();
			}
		}

		// SSLAuthenticateClients: a server side connection asks the client for its certificate.
		public virtual bool IsAcceptingConnections()
		{
			return this.authenticateClients;
		}

		public virtual void SetAcceptingConnections(bool value)
		{
			this.authenticateClients = value;
		}

		// SSLClientMode: TLS is negotiated as the client.
		public bool uo()
		{
			return this.clientMode;
		}

		public void ar(bool value)
		{
			this.clientMode = value;
		}

		public string uY()
		{
			return this.sslProvider;
		}

		public void oL(string value)
		{
			this.sslProvider = value ?? "";
		}

		// Least cipher strength (bits) accepted.
		public int uP()
		{
			return this.cipherStrength;
		}

		public void oT(int value)
		{
			this.cipherStrength = value;
		}

		public int GetSslProtocols()
		{
			return this.sslProtocols;
		}

		public int uX()
		{
			return this.GetSslProtocols();
		}

		public void SetSslProtocols(int value)
		{
			this.sslProtocols = value;
		}

		public void oC(int value)
		{
			this.SetSslProtocols(value);
		}

		public int uk()
		{
			return this.securityFlags;
		}

		public void ob(int value)
		{
			this.securityFlags = value;
		}

		public bool GetCheckRevocation()
		{
			return this.checkRevocation;
		}

		public bool p()
		{
			return this.GetCheckRevocation();
		}

		public void SetCheckRevocation(bool value)
		{
			this.checkRevocation = value;
		}

		public void c(bool value)
		{
			this.SetCheckRevocation(value);
		}

		public bool GetAutoValidate()
		{
			return this.autoValidate;
		}

		public bool I()
		{
			return this.GetAutoValidate();
		}

		public void SetAutoValidate(bool value)
		{
			this.autoValidate = value;
		}

		public void H(bool value)
		{
			this.SetAutoValidate(value);
		}

		public bool GetStrictValidation()
		{
			return this.strictValidation;
		}

		public bool YH()
		{
			return this.GetStrictValidation();
		}

		public void SetStrictValidation(bool value)
		{
			this.strictValidation = value;
		}

		public void aa(bool value)
		{
			this.SetStrictValidation(value);
		}

		public bool GetSendCertificateChain()
		{
			return this.sendCertificateChain;
		}

		public bool YM()
		{
			return this.GetSendCertificateChain();
		}

		public void SetSendCertificateChain(bool value)
		{
			this.sendCertificateChain = value;
		}

		public void @as(bool value)
		{
			this.SetSendCertificateChain(value);
		}

		public object GetCertificateStore()
		{
			return this.certificateStore;
		}

		public void SetCertificateStore(object value)
		{
			this.certificateStore = value;
		}
	}
}
