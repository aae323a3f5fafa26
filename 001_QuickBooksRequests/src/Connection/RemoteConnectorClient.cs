using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace QuickBooksRequests
{
	// The HTTP client of QbSyncSession's connector path: posts the qbXML to a Remote Connector (or, as
	// LocalConnectorClient, to a local QuickBooks POS connector) and hands back the response body. The settings
	// live in the project's HttpRequestBase, the wire work is System.Net's HttpWebRequest. The short names are
	// the session's. A status of 300 or more, or a failed exchange, throws an SdkException ("517 Server Error: ...").
	internal class RemoteConnectorClient : HttpRequestBase
	{
		private readonly IBlobWriter owner;
		private readonly ConnectorFirewall firewall = new ConnectorFirewall();
		private readonly ConnectorProxy proxy = new ConnectorProxy();
		private string otherHeaders = "", recordToFile = "", localHost = "", query = "", statusText = "";
		private int localPort, statusCode;
		private WebHeaderCollection responseHeaders = new WebHeaderCollection();

		// owner takes the server certificate event (IBlobWriter.WriteBlobFile); the client keeps no lock of its
		// own, so sync is not held.
		public RemoteConnectorClient(object owner, object sync)
		{
			this.owner = owner as IBlobWriter;
			this.Payload = new byte[0];
		}

		#region Settings

		// The SSL provider: System.Net's TLS is the only one here, so the choice leaves it in place.
		public void oL(string provider)
		{
		}

		// The user and password sent as Basic authorization.
		public void AW(string user)
		{
			this.Username = user;
		}

		public void Au(string password)
		{
			this.SetPassword(password);
		}

		// The timeout in seconds (0: none).
		public void gm(int seconds)
		{
			this.SetTimeoutSeconds(seconds);
		}

		public void Af(string userAgent)
		{
			this.UserAgent = userAgent;
		}

		// Further request headers, "Name: value" lines separated by CRLF.
		public void JA(string headers)
		{
			this.otherHeaders = headers ?? "";
		}

		// The client's configuration settings: RecordToFile, the file that each exchange is appended to.
		public string t(string setting)
		{
			QueryRequest2 request = new QueryRequest2(setting);
			if (!request.NameIs("RecordToFile"))
			{
				return "";
			}
			if (request.IsGet())
			{
				return this.recordToFile;
			}
			this.recordToFile = request.GetValue().Trim('"');
			return "";
		}

		public ConnectorFirewall YO()
		{
			return this.firewall;
		}

		public ConnectorProxy Hp()
		{
			return this.proxy;
		}

		// The local address and port to connect from ("" and 0: any).
		public void or(string host)
		{
			this.localHost = host ?? "";
		}

		public void oj(int port)
		{
			this.localPort = port;
		}

		public void AN(byte[] postData)
		{
			this.Data = postData;
		}

		// Redirects: 0 never followed, otherwise followed.
		public void JC(int mode)
		{
			this.SetFollowRedirects(mode != 0);
		}

		#endregion

		// Posts the data to url.
		public void uf(string url)
		{
			this.PostTo(url);
		}

		// The response body (empty before a response).
		public byte[] Hm()
		{
			return this.ReadResponseBytes();
		}

		public override void AddQueryParameter(string name, string value)
		{
			this.query += (this.query.Length > 0 ? "&" : "") + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? "");
		}

		protected internal override void Send()
		{
			this.Payload = new byte[0];
			this.statusCode = 0;
			this.statusText = "";
			this.responseHeaders = new WebHeaderCollection();
			string url = this.RequestUrl + (this.query.Length == 0 ? "" : (this.RequestUrl.IndexOf('?') < 0 ? "?" : "&") + this.query);
			byte[] body = this.Data ?? new byte[0];
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Method = this.Verb.ToUpperInvariant();
				request.Timeout = request.ReadWriteTimeout = this.TimeoutSeconds > 0 ? this.TimeoutSeconds * 1000 : System.Threading.Timeout.Infinite;
				request.AllowAutoRedirect = this.FollowRedirects;
				request.KeepAlive = false;
				request.ServicePoint.Expect100Continue = false;
				request.Proxy = this.proxy.Create() ?? this.firewall.Create();
				request.ServerCertificateValidationCallback = this.CheckServerCertificate;
				if (!string.IsNullOrEmpty(this.UserAgent))
				{
					request.UserAgent = this.UserAgent;
				}
				if (!string.IsNullOrEmpty(this.ContentType))
				{
					request.ContentType = this.ContentType;
				}
				if (!string.IsNullOrEmpty(this.Username))
				{
					request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(TextCodec.GetBytes(this.Username + ":" + this.Password));
				}
				foreach (string line in this.otherHeaders.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
				{
					int colon = line.IndexOf(':');
					if (colon > 0)
					{
						request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
					}
				}
				if (this.localHost.Length > 0 || this.localPort > 0)
				{
					IPAddress address;
					if (!IPAddress.TryParse(this.localHost, out address))
					{
						address = this.localHost.Length > 0 ? Dns.GetHostAddresses(this.localHost)[0] : IPAddress.Any;
					}
					IPEndPoint local = new IPEndPoint(address, this.localPort);
					request.ServicePoint.BindIPEndPointDelegate = delegate { return local; };
				}
				if (request.Method != "GET" && request.Method != "HEAD")
				{
					request.ContentLength = body.Length;
					using (Stream stream = request.GetRequestStream())
					{
						stream.Write(body, 0, body.Length);
					}
				}
				try
				{
					using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
					{
						this.ReadResponse(response);
					}
				}
				catch (WebException e)
				{
					if (e.Response == null)
					{
						throw;
					}
					using (HttpWebResponse response = (HttpWebResponse)e.Response)
					{
						this.ReadResponse(response);
					}
				}
				if (this.recordToFile.Length > 0)
				{
					File.AppendAllText(this.recordToFile, request.Method + " " + url + "\r\n" + TextCodec.N(body) + "\r\n" + this.statusCode + " " + this.statusText + "\r\n" + TextCodec.N(this.Payload) + "\r\n\r\n");
				}
			}
			catch (SdkException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new SdkException(e);
			}
			if (this.statusCode >= 300)
			{
				throw new SdkException(this.statusCode, this.statusCode + " " + this.statusText);
			}
		}

		private void ReadResponse(HttpWebResponse response)
		{
			this.statusCode = (int)response.StatusCode;
			this.statusText = response.StatusDescription;
			this.responseHeaders = response.Headers;
			using (Stream stream = response.GetResponseStream())
			using (MemoryStream buffer = new MemoryStream())
			{
				stream.CopyTo(buffer);
				this.Payload = buffer.ToArray();
			}
		}

		// Accepts a valid server certificate; the owner's certificate event may accept another or refuse it.
		private bool CheckServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			bool[] accept = new bool[] { errors == SslPolicyErrors.None };
			if (this.owner != null)
			{
				this.owner.WriteBlobFile(NativeCertificate.Encode(certificate.GetRawCertData()), certificate.Subject, certificate.Issuer, errors == SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
			}
			return accept[0];
		}

		#region Response

		public override string GetResponseHeaders()
		{
			return this.responseHeaders.ToString();
		}

		public override string GetRedirectUrl()
		{
			return this.responseHeaders[HttpResponseHeader.Location] ?? "";
		}

		public override int GetStatusCode()
		{
			return this.statusCode;
		}

		public override string GetResponseEncoding()
		{
			return this.responseHeaders[HttpResponseHeader.ContentType];
		}

		public override string ReadResponseString()
		{
			return TextCodec.N(this.Payload);
		}

		public override byte[] ReadResponseBytes()
		{
			return this.Payload;
		}

		public override Stream ReadResponseStream()
		{
			return new MemoryStream(this.Payload);
		}

		#endregion
	}

	// The firewall settings of a connector client: a tunnel (HTTP CONNECT) firewall is used as the proxy; System.Net
	// has no SOCKS client, so SOCKS firewalls are refused.
	internal sealed class ConnectorFirewall
	{
		private string host = "", user = "", password = "";
		private int port, type;

		public void uT(string value) { this.host = value ?? ""; }

		public void uC(string value) { this.password = value ?? ""; }

		public void ub(int value) { this.port = value; }

		// 0 none, 1 tunnel, 2 SOCKS4, 3 SOCKS5.
		public void ud(int value) { this.type = value; }

		public void uh(string value) { this.user = value ?? ""; }

		internal IWebProxy Create()
		{
			if (this.host.Length == 0 || this.type == 0)
			{
				return null;
			}
			if (this.type != 1)
			{
				throw new SdkException("SOCKS firewalls are not supported; use a tunnel firewall or a proxy.");
			}
			WebProxy webProxy = new WebProxy(this.host, this.port > 0 ? this.port : 80);
			if (this.user.Length > 0)
			{
				webProxy.Credentials = new NetworkCredential(this.user, this.password);
			}
			return webProxy;
		}
	}

	// The proxy settings of a connector client. System.Net picks the authentication of the proxy itself (Basic,
	// Digest, NTLM) and tunnels https through it, plain http goes to it as is.
	internal sealed class ConnectorProxy
	{
		private string server = "", user = "", password = "";
		private int port, authScheme;

		// 0 Basic, 1 Digest, 2 proprietary, 3 none, 4 NTLM: with 3 no credentials are given.
		public void B(int value) { this.authScheme = value; }

		public void y(string value) { this.password = value ?? ""; }

		public void c(int value) { this.port = value; }

		// The SSL mode with the proxy: System.Net always works as in mode 0 (automatic).
		public void I(int value) { }

		public void x(string value) { this.server = value ?? ""; }

		public void e(string value) { this.user = value ?? ""; }

		// The proxy to use, null to connect directly.
		internal IWebProxy Create()
		{
			if (this.server.Length == 0)
			{
				return null;
			}
			WebProxy webProxy = new WebProxy(this.server, this.port > 0 ? this.port : 80);
			if (this.authScheme != 3 && this.user.Length > 0)
			{
				webProxy.Credentials = new NetworkCredential(this.user, this.password);
			}
			return webProxy;
		}
	}
}
