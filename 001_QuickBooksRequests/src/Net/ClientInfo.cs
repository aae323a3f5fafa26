/*
 * Ties one accepted socket to its SslTcpServer. Each event override of ConnectionBase forwards to
 * a server method, with the connectionId so the server can tell connections apart. The connection
 * reads and fires events through ConnectionBase's Open and Receive. The lock returned by e is
 * separate from the component lock passed to the base.
 */
using System.Net.Sockets;

namespace QuickBooksRequests
{
	// A connection accepted by an SslTcpServer: runs on its own thread (SslTcpServer.RunConnectionThread) and fires its
	// events to the server under its connection id.
	internal class ClientInfo : ConnectionBase
	{
		private readonly SslTcpServer server;
		private readonly string connectionId;
		private readonly object connectionLock = new object();

		/// <summary>
		/// The server becomes the base's owner, and lockObj becomes its SyncRoot. Because the
		/// wrapped socket is already connected, ConnectionBase.x(true) runs Open and then Receive
		/// on the calling thread instead of connecting.
		/// </summary>
		public ClientInfo(SslTcpServer server, Socket socket, object lockObj, string connectionId) : base(server, lockObj)
		{
			this.server = server;
			this.connectionId = connectionId;
			this.SetSocket(new ConnectionSocket(socket));
		}

		public void af(ConnectionDefaults defaults)
		{
			this.cks.SetDefaults(defaults);
		}

		// Held while the connection runs.
		public object e()
		{
			return this.connectionLock;
		}

		public override void ReportConnect(SdkException error)
		{
			// With no error, the server gets code 0 and "OK"; otherwise it gets the exception's
			// ErrorCode and ErrorMessage. ReportDisconnect does the same.
			this.server.CloseConnection(this.connectionId, error == null ? 0 : error.ErrorCode(), error == null ? "OK" : error.ErrorMessage());
		}

		public override void ReportDisconnect(SdkException error)
		{
			this.server.DropConnection(this.connectionId, error == null ? 0 : error.ErrorCode(), error == null ? "OK" : error.ErrorMessage());
		}

		public override void OnDataIn(byte[] data, bool endOfLine)
		{
			this.server.SendBytes(this.connectionId, data, endOfLine);
		}

		public override void OnReadyToSend()
		{
			this.server.CloseConnectionById(this.connectionId);
		}

		public override void ReportError(int code, string message)
		{
			this.server.ReportConnectionError(this.connectionId, code, message);
		}

		public override void WriteBlobFile(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			// The accept array is passed on as is, so a change the server's handler makes to
			// accept[0] reaches the TLS validation.
			this.server.NotifySslClientAuthentication(this.connectionId, certificate, subject, issuer, status, accept);
		}

		public override void SetFileName(string message)
		{
			this.server.NotifySslStatus(this.connectionId, message);
		}
	}
}
