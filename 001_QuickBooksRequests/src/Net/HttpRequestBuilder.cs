/*
 * Sends HTTP requests through HttpWebRequest and keeps the last exchange for the caller to read.
 * The Set methods and Config only store values in fields. Get, Post, Put and Head all go through
 * Send, which makes one request per hop with Create, gets the response through Response, and reads
 * its status and headers with ReadHead. It loops while a redirect is followed, and otherwise reads
 * the body with ReadBody. The status line, headers, body and sent headers stay in fields until the
 * next Send, and every event goes to the sink given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace QuickBooksRequests
{
	// IPWorks-style HTTP client on HttpWebRequest: the request settings, Get/Post/Put/Head, the response, and the events
	// (status, headers, cookies, redirects, transfer, SSL server authentication) fired to an IResponseEventSink.
	// A response status of 400 or more is an error (151) after the response has been read.
	internal sealed class HttpRequestBuilder : IDisposable
	{
		/// <summary>
		/// Send, ReadHead, ReadBody and CheckServer call this sink without a null check, so a sink
		/// is required.
		/// </summary>
		private readonly IResponseEventSink events;
		/// <summary>
		/// Name/value pairs from AddHeader, applied in order to every hop after the Cookie setting
		/// and before OtherHeaders; a later header of the same name replaces an earlier one.
		/// </summary>
		private readonly List<string[]> headers = new List<string[]>();
		/// <summary>
		/// user and password are set only from the user info of a URL, so a later URL without user
		/// info keeps the previous ones.
		/// </summary>
		private string url = "", user = "", password = "", httpMethod = "", contentType = "", mediaType = "", accept = "", otherHeaders = "", cookies = "", uploadName = "";
		private string userAgent = "", authorization = "", proxyAuthorization = "", httpVersion = "1.1", recordToFile = "", kerberosSpn = "";
		private string proxyServer = "", proxyUser = "", proxyPassword = "", firewallHost = "", firewallUser = "", firewallPassword = "";
		/// <summary>
		/// timeout is in seconds, and 0 or less means no timeout; inBufferSize of 0 or less falls
		/// back to 16384 bytes.
		/// </summary>
		private int authScheme, followRedirects, timeout = 60, inBufferSize = 16384, proxyPort, proxyAuthScheme, proxySsl, firewallPort, firewallType;
		private long dataLimit;
		private bool allowCompression, useSystemProxy;
		/// <summary>
		/// postData is never null; sentBody is null after a GET or HEAD; responseBytes is emptied
		/// at the start of each Send.
		/// </summary>
		private byte[] postData = new byte[0], sentBody, responseBytes = new byte[0];
		private X509Certificate2 clientCertificate;
		private string statusLine = "", responseHeaders = "", sentHeaders = "";

		public HttpRequestBuilder(IResponseEventSink events)
		{
			this.events = events;
		}

		// "Name=Value" sets a setting, "Name" reads one (SentHeaders: the request line and headers last sent). The
		// buffer and event settings of the IPWorks engine (OutBufferSize, SynchronizeEvents, UsePlatformHTTPClient, ...)
		// have no counterpart here and are accepted as they are.
		public string Config(string setting)
		{
			QueryRequest2 request = new QueryRequest2(setting);
			if (request.D())
			{
				return request.v("SentHeaders") ? this.sentHeaders : "";
			}
			// The value is trimmed and one pair of enclosing quotes is removed, so "\"My Agent\""
			// becomes My Agent; the Length > 1 check keeps a lone quote as it is.
			string value = request.W().Trim();
			if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"')
			{
				value = value.Substring(1, value.Length - 2);
			}
			// Unknown names are ignored. InBufferSize also takes hex: "0x4000" gives 16384.
			if (request.v("UserAgent")) this.userAgent = value;
			else if (request.v("Authorization")) this.authorization = value;
			else if (request.v("ProxyAuthorization")) this.proxyAuthorization = value;
			else if (request.v("HTTPVersion")) this.httpVersion = value;
			else if (request.v("RecordToFile")) this.recordToFile = value;
			else if (request.v("KerberosSPN")) this.kerberosSpn = value;
			else if (request.v("InBufferSize")) this.inBufferSize = value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt32(value.Substring(2), 16) : int.Parse(value);
			return "";
		}

		// The URL; user and password in it are used for authentication.
		public void SetUrl(string value)
		{
			this.url = value ?? "";
			Uri uri;
			if (Uri.TryCreate(this.url, UriKind.Absolute, out uri) && uri.UserInfo.Length > 0)
			{
				string[] info = uri.UserInfo.Split(new char[] { ':' }, 2);
				this.user = Uri.UnescapeDataString(info[0]);
				this.password = info.Length > 1 ? Uri.UnescapeDataString(info[1]) : "";
			}
		}

		public string GetUrl()
		{
			return this.url;
		}

		public string GetUser()
		{
			return this.user;
		}

		public string GetPassword()
		{
			return this.password;
		}

		// 0 Basic, 1 Digest, 2 proprietary (the Authorization setting), 3 none, 4 NTLM, 5 Negotiate.
		public void SetAuthScheme(int value)
		{
			this.authScheme = value;
		}

		public int GetAuthScheme()
		{
			return this.authScheme;
		}

		public void SetAllowCompression(bool value)
		{
			this.allowCompression = value;
		}

		// Client certificate (PFX without password, or DER).
		public void SetCertificateStream(Stream stream)
		{
			MemoryStream data = new MemoryStream();
			// The stream is read to its end but not closed here.
			stream.CopyTo(data);
			this.clientCertificate = new X509Certificate2(data.ToArray());
		}

		// 0 never, 1 always, 2 only to the same scheme (otherwise the redirect event decides).
		public void SetFollowRedirects(int value)
		{
			this.followRedirects = value;
		}

		public void AddHeader(string name, string value)
		{
			this.headers.Add(new string[] { name, value });
		}

		// "Name: value" lines.
		public void SetOtherHeaders(string value)
		{
			this.otherHeaders = value ?? "";
		}

		// "name=value; name=value".
		public void SetCookies(string value)
		{
			this.cookies = value ?? "";
		}

		public void SetTimeout(int seconds)
		{
			this.timeout = seconds;
		}

		// File whose content is sent when there is no post data.
		public void SetUploadName(string value)
		{
			this.uploadName = value ?? "";
		}

		// Content type used when none is set for the post data.
		public void SetMediaType(string value)
		{
			this.mediaType = value ?? "";
		}

		public void SetAccept(string value)
		{
			this.accept = value ?? "";
		}

		public void SetUseSystemProxy(bool value)
		{
			this.useSystemProxy = value;
		}

		public void SetProxy(string server, int port)
		{
			this.proxyServer = server ?? "";
			this.proxyPort = port;
		}

		public void SetProxyAuthScheme(int value)
		{
			this.proxyAuthScheme = value;
		}

		public void SetProxyUser(string value)
		{
			this.proxyUser = value ?? "";
		}

		public void SetProxyPassword(string value)
		{
			this.proxyPassword = value ?? "";
		}

		// 0 automatic, 1 always, 2 never, 3 tunnel: the platform tunnels HTTPS through the proxy itself.
		public void SetProxySsl(int value)
		{
			this.proxySsl = value;
		}

		public void ResetFirewall()
		{
			this.firewallHost = this.firewallUser = this.firewallPassword = "";
			this.firewallPort = this.firewallType = 0;
		}

		public void SetFirewallHost(string value)
		{
			this.firewallHost = value ?? "";
		}

		public void SetFirewallPort(int value)
		{
			this.firewallPort = value;
		}

		public void SetFirewallUser(string value)
		{
			this.firewallUser = value ?? "";
		}

		public void SetFirewallPassword(string value)
		{
			this.firewallPassword = value ?? "";
		}

		// 0 none, 1 tunnel (HTTP CONNECT), 2 SOCKS4, 3 SOCKS5.
		public void SetFirewallType(int value)
		{
			this.firewallType = value;
		}

		// Method used instead of the one of Get/Post/Put/Head.
		public void SetHttpMethod(string value)
		{
			this.httpMethod = value ?? "";
		}

		public void SetContentType(string value)
		{
			this.contentType = value ?? "";
		}

		public string GetContentType()
		{
			return this.contentType;
		}

		public void SetPostData(byte[] value)
		{
			this.postData = value ?? new byte[0];
		}

		// Most bytes of the response body read (0: all).
		public void SetTransferredDataLimit(long value)
		{
			this.dataLimit = value;
		}

		public void Get(string target)
		{
			this.Send("GET", target);
		}

		public void Head(string target)
		{
			this.Send("HEAD", target);
		}

		public void Put(string target)
		{
			this.Send("PUT", target);
		}

		public void Post(string target)
		{
			this.Send("POST", target);
		}

		public byte[] GetResponseBytes()
		{
			return this.responseBytes;
		}

		// "Name: value" lines of the response.
		public string GetResponseHeaderText()
		{
			return this.responseHeaders;
		}

		public string GetStatusLine()
		{
			return this.statusLine;
		}

		public byte[] GetSentBody()
		{
			return this.sentBody;
		}

		public void Dispose()
		{
			if (this.clientCertificate != null)
			{
				// Reset releases the resources held by the certificate.
				this.clientCertificate.Reset();
			}
		}

		private void Send(string verb, string target)
		{
			// The target becomes the URL, so any credentials it carries replace the stored ones.
			this.SetUrl(target);
			string method = this.httpMethod.Length > 0 ? this.httpMethod.ToUpperInvariant() : verb;
			// The body follows the final method: none for GET and HEAD; otherwise the post data,
			// or the UploadName file when the post data is empty. For example, HttpMethod "delete"
			// becomes DELETE and sends the post data.
			byte[] body = method == "GET" || method == "HEAD" ? null : this.postData.Length == 0 && this.uploadName.Length > 0 ? File.ReadAllBytes(this.uploadName) : this.postData;
			string location = this.url;
			this.responseBytes = new byte[0];
			int status;
			// Each pass is one hop. After 20 followed redirects, the 3xx response is read as the
			// result, and it raises no error.
			for (int redirects = 0; ; redirects++)
			{
				HttpWebRequest request = this.Create(method, location);
				if (body != null)
				{
					// ContentLength is set before the request stream is opened, and an empty body
					// sends a length of 0.
					request.ContentLength = body.Length;
					using (Stream output = request.GetRequestStream())
					{
						output.Write(body, 0, body.Length);
					}
				}
				// This is rebuilt on every hop, so after redirects it shows the last request sent.
				this.sentHeaders = method + " " + request.RequestUri.PathAndQuery + " HTTP/" + this.httpVersion + "\r\n" + request.Headers;
				this.sentBody = body;
				HttpWebResponse response = Response(request);
				try
				{
					status = this.ReadHead(response);
					string next = response.Headers["Location"];
					if (status >= 300 && status < 400 && next != null && this.followRedirects != 0 && redirects < 20)
					{
						Uri nextUri = new Uri(request.RequestUri, next);
						// The sink may change follow[0]. Mode 1 always starts as true; mode 2
						// starts as true only for the same scheme, so http to https starts as
						// false.
						bool[] follow = new bool[] { this.followRedirects == 1 || nextUri.Scheme == request.RequestUri.Scheme };
						this.events.OnResetSession(nextUri.ToString(), follow);
						if (follow[0])
						{
							location = nextUri.ToString();
							// 307 and 308 keep the method and body; any other redirect status
							// turns the request into a GET without a body.
							if (status != 307 && status != 308)
							{
								method = "GET";
								body = null;
							}
							// The finally block still closes this response before the next hop
							// starts.
							continue;
						}
					}
					this.ReadBody(response);
				}
				finally
				{
					response.Close();
				}
				break;
			}
			if (this.recordToFile.Length > 0)
			{
				// One transcript is appended per call, with the bodies decoded as text by
				// TextCodec.
				File.AppendAllText(this.recordToFile, this.sentHeaders + "\r\n" + (this.sentBody == null ? "" : TextCodec.GetString(this.sentBody)) + "\r\n" + this.statusLine + "\r\n" + this.responseHeaders + "\r\n" + TextCodec.GetString(this.responseBytes) + "\r\n");
			}
			// This error is raised only after the body is read and recorded, so the caller
			// catching error 151 can still read the status line, headers and body.
			if (status >= 400)
			{
				throw new SdkException(151, "HTTP protocol error. " + this.statusLine);
			}
		}

		private HttpWebRequest Create(string method, string location)
		{
			Uri uri = new Uri(location);
			// The user info is removed from the request URI, so credentials go only through the
			// Authorization handling below.
			if (uri.UserInfo.Length > 0)
			{
				UriBuilder plain = new UriBuilder(uri);
				plain.UserName = plain.Password = "";
				uri = plain.Uri;
			}
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
			request.Method = method;
			// Automatic redirects are off, so the loop in Send handles them and fires the redirect
			// event.
			request.AllowAutoRedirect = false;
			request.ServicePoint.Expect100Continue = false;
			// All requests share one connection group, which lets ConnectionManager.close drop the
			// pooled connections.
			request.ConnectionGroupName = ConnectionManager.GroupName;
			request.ProtocolVersion = this.httpVersion == "1.0" ? HttpVersion.Version10 : HttpVersion.Version11;
			// Seconds become milliseconds: the default 60 gives 60000.
			request.Timeout = request.ReadWriteTimeout = this.timeout > 0 ? this.timeout * 1000 : Timeout.Infinite;
			if (this.allowCompression)
			{
				request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			}
			if (this.userAgent.Length > 0)
			{
				request.UserAgent = this.userAgent;
			}
			if (this.accept.Length > 0)
			{
				request.Accept = this.accept;
			}
			string type = this.contentType.Length > 0 ? this.contentType : this.mediaType;
			if (type.Length > 0)
			{
				request.ContentType = type;
			}
			// A new container on each hop means earlier cookies are not sent again automatically.
			// It also lets SetHeader add the Cookie setting and fills response.Cookies for
			// ReadHead.
			request.CookieContainer = new CookieContainer();
			SetHeader(request, "Cookie", this.cookies);
			foreach (string[] header in this.headers)
			{
				SetHeader(request, header[0], header[1]);
			}
			foreach (string line in this.otherHeaders.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				// Lines with no name before the colon are skipped.
				int colon = line.IndexOf(':');
				if (colon > 0)
				{
					SetHeader(request, line.Substring(0, colon), line.Substring(colon + 1).Trim());
				}
			}
			// An explicit Authorization setting wins. Basic is sent up front only while the hop
			// has the same host and port as the original URL, so a redirect from a:443 to b:443
			// carries no Basic header.
			if (this.authorization.Length > 0)
			{
				request.Headers[HttpRequestHeader.Authorization] = this.authorization;
			}
			else if (this.authScheme == 0 && this.user.Length > 0 && string.Equals(uri.Authority, new Uri(this.url).Authority, StringComparison.OrdinalIgnoreCase))
			{
				request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(this.user + ":" + this.password));
			}
			else if (this.authScheme == 1 || this.authScheme == 4 || this.authScheme == 5)
			{
				CredentialCache credentials = new CredentialCache();
				// The credentials are bound to this hop's URI. Without a user, the process's
				// default network credentials are used.
				credentials.Add(uri, this.authScheme == 1 ? "Digest" : this.authScheme == 4 ? "NTLM" : "Negotiate", this.user.Length > 0 ? new NetworkCredential(this.user, this.password) : CredentialCache.DefaultNetworkCredentials);
				request.Credentials = credentials;
			}
			if (this.kerberosSpn.Length > 0)
			{
				// This mapping is process-wide and applies to any request to this authority.
				AuthenticationManager.CustomTargetNameDictionary[uri.GetLeftPart(UriPartial.Authority)] = this.kerberosSpn;
			}
			if (this.proxyAuthorization.Length > 0)
			{
				request.Headers[HttpRequestHeader.ProxyAuthorization] = this.proxyAuthorization;
			}
			request.Proxy = this.Proxy();
			if (this.clientCertificate != null)
			{
				request.ClientCertificates.Add(this.clientCertificate);
			}
			request.ServerCertificateValidationCallback = this.CheckServer;
			return request;
		}

		// Headers that HttpWebRequest keeps as properties go there; cookies into the request's cookie container.
		private static void SetHeader(HttpWebRequest request, string name, string value)
		{
			// Names are matched after trimming and lower-casing, so " Accept" and "ACCEPT" both
			// set the Accept property.
			switch (name.Trim().ToLowerInvariant())
			{
				case "cookie":
					foreach (string pair in value.Split(';'))
					{
						int equals = pair.IndexOf('=');
						if (equals > 0)
						{
							request.CookieContainer.Add(request.RequestUri, new Cookie(pair.Substring(0, equals).Trim(), pair.Substring(equals + 1).Trim()));
						}
					}
					break;
				case "accept": request.Accept = value; break;
				case "content-type": request.ContentType = value; break;
				case "user-agent": request.UserAgent = value; break;
				case "referer": request.Referer = value; break;
				case "host": request.Host = value; break;
				// Only "close" turns keep-alive off; any other value leaves it on.
				case "connection": request.KeepAlive = !value.Trim().Equals("close", StringComparison.OrdinalIgnoreCase); break;
				case "if-modified-since": request.IfModifiedSince = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
				// These headers are dropped: HttpWebRequest sets them itself and rejects them
				// through its Headers collection.
				case "content-length": case "transfer-encoding": case "expect": case "date": case "range": break;
				default: request.Headers[name.Trim()] = value; break;
			}
		}

		private IWebProxy Proxy()
		{
			// A firewall takes precedence over a proxy. A tunnel firewall becomes a WebProxy,
			// whose port defaults to 80.
			if (this.firewallHost.Length > 0 && this.firewallType != 0)
			{
				if (this.firewallType != 1)
				{
					throw new SdkException(700, "SOCKS firewalls are not supported by the HTTP client; use a tunnel firewall.");
				}
				WebProxy tunnel = new WebProxy(this.firewallHost, this.firewallPort > 0 ? this.firewallPort : 80);
				if (this.firewallUser.Length > 0)
				{
					tunnel.Credentials = new NetworkCredential(this.firewallUser, this.firewallPassword);
				}
				return tunnel;
			}
			if (this.proxyServer.Length > 0)
			{
				WebProxy proxy = new WebProxy(this.proxyServer, this.proxyPort > 0 ? this.proxyPort : 80);
				// Proxy auth scheme 3 sends no credentials even when a user is set. Schemes 4 and
				// 5 without a user use the default credentials.
				if (this.proxyAuthScheme != 3 && this.proxyUser.Length > 0)
				{
					proxy.Credentials = new NetworkCredential(this.proxyUser, this.proxyPassword);
				}
				else if (this.proxyAuthScheme == 4 || this.proxyAuthScheme == 5)
				{
					proxy.UseDefaultCredentials = true;
				}
				return proxy;
			}
			// With neither a firewall nor a proxy, the system proxy is used if asked for;
			// otherwise null connects directly.
			return this.useSystemProxy ? WebRequest.GetSystemWebProxy() : null;
		}

		private static HttpWebResponse Response(HttpWebRequest request)
		{
			try
			{
				return (HttpWebResponse)request.GetResponse();
			}
			catch (WebException ex)
			{
				// HTTP error statuses come back as normal responses, so ReadHead and the redirect
				// check see them. Failures without a response become SdkException.
				if (ex.Response is HttpWebResponse)
				{
					return (HttpWebResponse)ex.Response;
				}
				throw new SdkException(ex);
			}
		}

		// Status line and headers (Status, Header and SetCookie events); the status code.
		private int ReadHead(HttpWebResponse response)
		{
			int status = (int)response.StatusCode;
			// ToString(2) gives the version as "1.1" or "1.0".
			string version = response.ProtocolVersion.ToString(2);
			this.statusLine = "HTTP/" + version + " " + status + " " + response.StatusDescription;
			this.events.SetVersionAndStatus(version, status, response.StatusDescription);
			StringBuilder text = new StringBuilder();
			foreach (string name in response.Headers.AllKeys)
			{
				// Set-Cookie is skipped here and added again from the parsed response cookies
				// below, with one line and one event per cookie.
				if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				string value = response.Headers[name];
				text.Append(text.Length > 0 ? "\r\n" : "").Append(name).Append(": ").Append(value);
				this.events.OnHeader(name, value);
			}
			foreach (Cookie cookie in response.Cookies)
			{
				// A cookie with no expiry gets an empty string; otherwise the expiry is written as
				// an RFC 1123 time in UTC.
				string expires = cookie.Expires == DateTime.MinValue ? "" : cookie.Expires.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture);
				text.Append(text.Length > 0 ? "\r\n" : "").Append("Set-Cookie: ").Append(cookie.Name).Append('=').Append(cookie.Value);
				this.events.AddCookie(cookie.Name, cookie.Value, expires, cookie.Domain, cookie.Path, cookie.Secure);
			}
			this.responseHeaders = text.ToString();
			return status;
		}

		// The response body (Transfer events, direction 1), up to the transferred data limit.
		private void ReadBody(HttpWebResponse response)
		{
			MemoryStream data = new MemoryStream();
			long length = response.ContentLength;
			byte[] buffer = new byte[this.inBufferSize > 0 ? this.inBufferSize : 16384];
			using (Stream input = response.GetResponseStream())
			{
				int count;
				// Each read is capped by the bytes still allowed. With a limit of 20000 and a
				// 16384-byte buffer, the second read asks for at most 3616 bytes, and then the
				// loop stops.
				while ((this.dataLimit <= 0 || data.Length < this.dataLimit) && (count = input.Read(buffer, 0, (int)(this.dataLimit > 0 ? Math.Min(buffer.Length, this.dataLimit - data.Length) : buffer.Length))) > 0)
				{
					data.Write(buffer, 0, count);
					byte[] chunk = new byte[count];
					Array.Copy(buffer, chunk, count);
					// The percentage is -1 when the length is unknown; 8192 of 16384 bytes gives
					// 50. The sink gets its own copy of each chunk.
					this.events.OnDataReceived(1, data.Length, length > 0 ? (int)(data.Length * 100 / length) : -1, chunk);
				}
			}
			this.responseBytes = data.ToArray();
		}

		// SSL server authentication: accepted when the platform trusts the certificate, unless the event says otherwise.
		private bool CheckServer(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			// The platform's verdict is the default, and the sink may change accept[0]. Without a
			// certificate, no event is fired.
			bool[] accept = new bool[] { errors == SslPolicyErrors.None };
			if (certificate != null)
			{
				this.events.SetBodyData(NativeCertificate.Encode(certificate.GetRawCertData()), certificate.Subject, certificate.Issuer, errors == SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
			}
			return accept[0];
		}
	}
}
