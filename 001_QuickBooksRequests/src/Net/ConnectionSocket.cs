using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace QuickBooksRequests
{
	// The wire of one connection (ConnectionBase.cks): a System.Net.Sockets socket, read and written through SslStream
	// once it is made secure, or through the channel given (the code's own TLS record layer).
	internal sealed class ConnectionSocket : IConnectionSocket
	{
		private Socket socket;
		private Stream stream;
		private EndPoint localEndPoint, remoteEndPoint;
		private IStreamChannel channel;
		private IBlobWriter events;
		private NativeCertificate certificate;
		private ConnectionDefaults defaults;
		private object tag;
		private string host = "", localHost = "";
		private int timeout;
		private bool blocking = true, keepAlive, noDelay;

		// How TLS is negotiated when the socket is made secure (set by the owner from its SSL settings).
		internal bool ServerMode, ClientCertificateRequired, CheckRevocation, AutoValidate = true, StrictValidation;
		internal SslProtocols Protocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12;
		internal int MinCipherStrength;

		public ConnectionSocket()
		{
		}

		// An accepted socket.
		public ConnectionSocket(Socket socket)
		{
			this.socket = socket;
			this.localEndPoint = socket.LocalEndPoint;
			this.remoteEndPoint = socket.RemoteEndPoint;
		}

		internal Socket Handle
		{
			get { return this.socket; }
		}

		// Connects to host:port (from LocalHost and localPort when given), within the timeout.
		internal void Connect(string host, int port, int localPort, bool useIPv6, bool reuseAddress)
		{
			AddressFamily family = useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
			Socket s = new Socket(family, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				if (reuseAddress)
				{
					s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				}
				if (this.localHost.Length > 0 || localPort > 0)
				{
					s.Bind(new IPEndPoint(this.localHost.Length > 0 ? Address(this.localHost, family) : (useIPv6 ? IPAddress.IPv6Any : IPAddress.Any), localPort));
				}
				IAsyncResult pending = s.BeginConnect(Address(host, family), port, null, null);
				if (!pending.AsyncWaitHandle.WaitOne(this.timeout > 0 ? this.timeout * 1000 : -1))
				{
					throw new SocketException((int)SocketError.TimedOut);
				}
				s.EndConnect(pending);
			}
			catch
			{
				s.Close();
				throw;
			}
			this.socket = s;
			this.stream = null;
			this.host = host;
			this.localEndPoint = s.LocalEndPoint;
			this.remoteEndPoint = s.RemoteEndPoint;
			this.Apply();
		}

		private static IPAddress Address(string host, AddressFamily family)
		{
			foreach (IPAddress address in Dns.GetHostAddresses(host))
			{
				if (address.AddressFamily == family)
				{
					return address;
				}
			}
			throw new SocketException((int)SocketError.HostNotFound);
		}

		// Whether the peer opens with a TLS handshake record (automatic SSL start).
		internal bool PeekTls()
		{
			byte[] first = new byte[1];
			return this.socket.Receive(first, 0, 1, SocketFlags.Peek) == 1 && first[0] == 0x16;
		}

		// Closes at once, dropping unsent data.
		internal void Abort()
		{
			try
			{
				this.socket.LingerState = new LingerOption(true, 0);
			}
			catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
			{
			}
			this.Disconnect();
		}

		public bool IsConnected()
		{
			return this.socket != null && this.socket.Connected;
		}

		// Bytes read, 0 when the peer has closed.
		public int Receive(byte[] buffer, int offset, int count)
		{
			return this.channel != null ? this.channel.Read(buffer, offset, count) : this.Stream().Read(buffer, offset, count);
		}

		public void Send(byte[] buffer, int offset, int count)
		{
			this.Send(buffer, offset, count, 0);
		}

		// flags are socket flags (1: out of band); only a plain socket sends them.
		public void Send(byte[] buffer, int offset, int count, int flags)
		{
			if (this.channel != null)
			{
				this.channel.Write(buffer, offset, count, flags, this.timeout);
			}
			else if (flags != 0 && !(this.stream is SslStream))
			{
				for (int sent = 0; sent < count; )
				{
					sent += this.socket.Send(buffer, offset + sent, count - sent, (SocketFlags)flags);
				}
			}
			else
			{
				this.Stream().Write(buffer, offset, count);
			}
		}

		public object GetLocalEndPoint()
		{
			return this.localEndPoint;
		}

		public object GetRemoteEndPoint()
		{
			return this.remoteEndPoint;
		}

		public void SetChannel(IStreamChannel channel)
		{
			this.channel = channel;
		}

		// The server name checked against the server certificate in client mode.
		public void SetHost(string host)
		{
			this.host = host ?? "";
		}

		public void SetLocalHost(string host)
		{
			this.localHost = host == null ? "" : host.Trim();
		}

		// true: negotiates TLS on the socket now (as server or client, as set); false: plain reads and writes again.
		public void SetSecure(bool secure)
		{
			this.stream = secure ? (Stream)this.Handshake() : new NetworkStream(this.socket, false);
		}

		public void SetCertificate(NativeCertificate certificate)
		{
			this.certificate = certificate;
		}

		public void SetTag(object state)
		{
			this.tag = state;
		}

		public void SetTimeout(int seconds)
		{
			this.timeout = seconds;
			this.Apply();
		}

		public void SetDefaults(ConnectionDefaults defaults)
		{
			this.defaults = defaults;
		}

		public void SetKeepAlive(bool enabled)
		{
			this.keepAlive = enabled;
			this.Apply();
		}

		public void SetNoDelay(bool enabled)
		{
			this.noDelay = enabled;
			this.Apply();
		}

		// Receiver of the SSL status and certificate authentication events.
		public void SetBlobWriter(IBlobWriter writer)
		{
			this.events = writer;
		}

		// Ends the connection: both directions shut down, then the socket closed (lingering as set).
		public void Disconnect()
		{
			if (this.socket == null)
			{
				return;
			}
			try
			{
				if (this.channel != null)
				{
					this.channel.Shutdown();
				}
				this.socket.Shutdown(SocketShutdown.Both);
			}
			catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is IOException || ex is SdkException)
			{
			}
			this.socket.Close();
		}

		// Blocking sends wait up to the timeout.
		public void SetBlocking(bool enabled)
		{
			this.blocking = enabled;
			this.Apply();
		}

		private void Apply()
		{
			if (this.socket == null)
			{
				return;
			}
			try
			{
				this.socket.SendTimeout = this.blocking && this.timeout > 0 ? this.timeout * 1000 : 0;
				this.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, this.keepAlive);
				this.socket.NoDelay = this.noDelay;
			}
			catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
			{
			}
		}

		private Stream Stream()
		{
			return this.stream ?? (this.stream = new NetworkStream(this.socket, false));
		}

		private SslStream Handshake()
		{
			SslStream ssl = new SslStream(new NetworkStream(this.socket, false), false, this.Validate);
			if (this.ServerMode)
			{
				if (this.certificate == null)
				{
					throw new SdkException(282, "A valid certificate is required for SSL.");
				}
				ssl.AuthenticateAsServer(this.certificate.ToX509(), this.ClientCertificateRequired, this.Protocols, this.CheckRevocation);
			}
			else
			{
				X509CertificateCollection own = new X509CertificateCollection();
				if (this.certificate != null)
				{
					own.Add(this.certificate.ToX509());
				}
				ssl.AuthenticateAsClient(this.host, own, this.Protocols, this.CheckRevocation);
			}
			if (this.MinCipherStrength > 0 && ssl.CipherStrength < this.MinCipherStrength)
			{
				ssl.Close();
				throw new AuthenticationException("The negotiated cipher strength (" + ssl.CipherStrength + " bits) is below " + this.MinCipherStrength + " bits.");
			}
			if (this.events != null)
			{
				this.events.SetFileName("Negotiated " + ssl.SslProtocol + " (" + ssl.CipherStrength + "-bit cipher).");
			}
			return ssl;
		}

		// The peer's certificate: accepted when the platform trusts it (or when not validated automatically), unless
		// the owner's authentication event says otherwise. Without StrictValidation an unknown revocation state is no error.
		private bool Validate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
		{
			if (cert == null)
			{
				return this.ServerMode && !this.ClientCertificateRequired;
			}
			if (!this.StrictValidation && errors == SslPolicyErrors.RemoteCertificateChainErrors && chain != null)
			{
				bool onlyRevocation = true;
				foreach (X509ChainStatus status in chain.ChainStatus)
				{
					onlyRevocation &= (status.Status & ~(X509ChainStatusFlags.RevocationStatusUnknown | X509ChainStatusFlags.OfflineRevocation)) == 0;
				}
				if (onlyRevocation)
				{
					errors = SslPolicyErrors.None;
				}
			}
			bool[] accept = new bool[] { errors == SslPolicyErrors.None || !this.AutoValidate };
			if (this.events != null)
			{
				this.events.WriteBlobFile(NativeCertificate.Encode(cert.GetRawCertData()), cert.Subject, cert.Issuer, errors == SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
			}
			return accept[0];
		}
	}
}
