/*
 * Opens and manages files kept in a blob store over HTTP, and loads and runs pluggable request
 * components. BlobFileProvider turns mscs/mscss URIs into BlobLocation values, and each operation
 * builds a fresh BlobRequest that signs itself with the SharedKey from the URI's query string
 * before sending. Uploads go through BlobStream, which holds the PUT body open and only sends the
 * request when it is disposed. ProviderHost shares one static EngineHost among all its instances
 * while keeping its own session and results, and ProviderLoader resolves names into instances of
 * four component kinds by trying a fixed sequence of type names.
 */
namespace QuickBooksRequests
{
	internal sealed class BlobFileProvider : IStorageProvider
	{
		#region IStorageProvider Members
		/// <summary>
		/// Mode letters decide the action: 'f' first tries to create the parent container, 'r'
		/// returns the body of a GET, and any other mode returns a BlobStream that uploads on
		/// dispose. For example, "wf" creates the parent and then opens an upload, and "r" only
		/// downloads.
		/// </summary>
		public System.IO.Stream OpenRead(string a, string b, bool c)
		{
			// Rejects modes holding both 'r' and 'w', or holding '+', before anything is sent.
			ValidateMode(b);
			BlobFileProvider.BlobLocation d = this.ParseLocation(a);
			BlobFileProvider.BlobRequest f;
			System.IO.Stream g;
			bool i = b.IndexOf('f') < 0;
			if (!i)
			{
				this.EnsureContainer(d.GetParentLocation());
			}
			i = b.IndexOf('r') < 0;
			if (!i)
			{
				f = new BlobFileProvider.BlobRequest(d);
				g = f.GetStream();
			}
			else
			{
				g = new BlobFileProvider.BlobStream(d);
			}
			return g;
		}
		/// <summary>
		/// Appends 'w', so a mode of "r" becomes "rw" and is rejected by ValidateMode.
		/// </summary>
		public System.IO.Stream OpenWrite(string a, string b, bool c)
		{
			System.IO.Stream d = this.OpenRead(a, b + "w", c);
			return d;
		}
		/// <summary>
		/// Copies the blob with a GET into a PUT, then deletes the source.
		/// </summary>
		public void Rename(string a, string b)
		{
			BlobFileProvider.BlobLocation c = this.ParseLocation(a);
			BlobFileProvider.BlobLocation d = this.ParseLocation(b);
			BlobFileProvider.BlobRequest f = new BlobFileProvider.BlobRequest(c);
			// The upload is only sent when the BlobStream is disposed at the end of this using
			// block, so the delete below must come after it.
			using (System.IO.Stream g = f.GetStream())
			using (System.IO.Stream i = new BlobFileProvider.BlobStream(d))
			{
				byte[] j = new byte[4096];
				int k;
				while ((k = g.Read(j, 0, j.Length)) > 0)
				{
					i.Write(j, 0, k);
				}
			}
			// A new BlobRequest is needed because each instance wraps a single HttpWebRequest that
			// has already been used for the GET.
			new BlobFileProvider.BlobRequest(c).Delete();
		}
		public void Delete2(string a)
		{
			BlobFileProvider.BlobLocation b = this.ParseLocation(a);
			BlobFileProvider.BlobRequest c = new BlobFileProvider.BlobRequest(b);
			c.Delete();
		}
		public void CreateDirectory(string a)
		{
			BlobFileProvider.BlobLocation b = this.ParseLocation(a);
			BlobFileProvider.BlobRequest c = new BlobFileProvider.BlobRequest(b);
			c.CreateContainer();
		}
		/// <summary>
		/// Parses the string as a plain Uri, so no scheme translation happens here. For example, a
		/// path of "/c/dir/f.txt" yields "f.txt".
		/// </summary>
		public string GetFileName(string a)
		{
			System.Uri b = new System.Uri(a);
			string c = System.IO.Path.GetFileName(b.AbsolutePath);
			return c;
		}
		/// <summary>
		/// Sends a HEAD request and takes the server's Last-Modified value, converted to local
		/// time, as ticks passed to TimeConverter.p. The caller of GetHeadResponse owns the
		/// response, so it is closed here.
		/// </summary>
		public long GetLastModified(string a)
		{
			BlobFileProvider.BlobLocation b = this.ParseLocation(a);
			BlobFileProvider.BlobRequest c = new BlobFileProvider.BlobRequest(b);
			System.Net.HttpWebResponse d = c.GetHeadResponse();
			long f;
			System.DateTime g = d.LastModified;
			g = g.ToLocalTime();
			f = TimeConverter.p(g.Ticks);
			d.Close();
			return f;
		}
		#endregion
		/// <summary>
		/// Any failure while creating the container is ignored so that opening the file can still
		/// go ahead.
		/// </summary>
		private void EnsureContainer(BlobFileProvider.BlobLocation a)
		{
			try
			{
				BlobFileProvider.BlobRequest b = new BlobFileProvider.BlobRequest(a);
				b.CreateContainer();
			}
			catch (System.Exception)
			{
			}
		}
		/// <summary>
		/// Maps "mscs" to http and "mscss" to https. Any other scheme is passed through unchanged,
		/// and BlobLocation then parses the rebuilt string.
		/// </summary>
		private BlobFileProvider.BlobLocation ParseLocation(string a)
		{
			System.UriBuilder b = new System.UriBuilder(a);
			BlobFileProvider.BlobLocation c;
			bool d = !(b.Scheme == "mscs");
			if (!d)
			{
				b.Scheme = System.Uri.UriSchemeHttp;
			}
			else
			{
				d = !(b.Scheme == "mscss");
				if (!d)
				{
					b.Scheme = System.Uri.UriSchemeHttps;
				}
			}
			c = new BlobFileProvider.BlobLocation(b.ToString());
			return c;
		}
		/// <summary>
		/// Throws FileReadException for combined read/write modes and for append modes. Every other
		/// letter is allowed.
		/// </summary>
		private void ValidateMode(string a)
		{
			bool b = a.IndexOf('r') < 0 || a.IndexOf('w') < 0;
			if (!b)
			{
				throw new FileReadException("mscs:FileService", "Opening a file in Read/Write mode is not supported.");
			}
			b = a.IndexOf('+') < 0;
			if (!b)
			{
				throw new FileReadException("mscs:FileService", "Append mode is not supported at this time.");
			}
		}
		/// <summary>
		/// Holds the parsed parts of one blob address: scheme, host, port, path, account, SharedKey
		/// and optional content type. The constructor throws if the query string has no SharedKey.
		/// </summary>
		internal sealed class BlobLocation
		{
			/// <summary>
			/// Path parsing runs before query parsing, and ParsePath depends on host already being
			/// set.
			/// </summary>
			public BlobLocation(string a)
			{
				System.Uri b = new System.Uri(a);
				this.scheme = b.Scheme;
				this.host = b.Host;
				this.port = b.Port;
				this.ParsePath(b.AbsolutePath);
				this.ParseQuery(b);
			}
			public BlobLocation()
			{
			}
			public string GetAccount()
			{
				string a = this.account;
				return a;
			}
			public string GetSharedKey()
			{
				string a = this.sharedKey;
				return a;
			}
			public string GetPath()
			{
				string a = this.path;
				return a;
			}
			public string GetComponent()
			{
				string a = this.component;
				return a;
			}
			public string GetContentType()
			{
				string a = this.contentType;
				return a;
			}
			/// <summary>
			/// Returns "?comp=&lt;component&gt;" when a component is set, and an empty string
			/// otherwise. The result is used both in the request URI and in the signed resource.
			/// </summary>
			public string GetQueryComponent()
			{
				string a;
				bool b = string.IsNullOrEmpty(this.component);
				if (!b)
				{
					a = "?comp=" + this.GetComponent();
				}
				else
				{
					a = "";
				}
				return a;
			}
			/// <summary>
			/// Copies the connection and credential fields but not the content type or component,
			/// and cuts the path at its last '/'. For example, "/c/f.txt" gives "/c", while
			/// "/f.txt" (slash at index 0) gives "".
			/// </summary>
			public BlobFileProvider.BlobLocation GetParentLocation()
			{
				BlobFileProvider.BlobLocation a = new BlobFileProvider.BlobLocation();
				a.account = this.account;
				a.port = this.port;
				a.sharedKey = this.sharedKey;
				a.host = this.host;
				a.scheme = this.scheme;
				int b = this.path.LastIndexOf('/');
				BlobFileProvider.BlobLocation result;
				bool f = b <= 0;
				if (!f)
				{
					a.path = this.path.Substring(0, b);
				}
				else
				{
					a.path = "";
				}
				result = a;
				return result;
			}
			/// <summary>
			/// Rebuilds the request URI from the stored parts, so any query other than the
			/// component is not sent to the server.
			/// </summary>
			public System.Uri ToUri()
			{
				System.UriBuilder a = new System.UriBuilder();
				a.Scheme = this.scheme;
				a.Host = this.host;
				a.Port = this.port;
				a.Path = this.path;
				a.Query = this.GetQueryComponent();
				System.Uri b = a.Uri;
				return b;
			}
			/// <summary>
			/// The account comes from the host when possible. Otherwise it comes from the first
			/// path segment: "/acct/c/f" is stripped to "acct/c/f" and gives "acct". The stored
			/// path keeps its leading slash and all segments in both cases.
			/// </summary>
			private void ParsePath(string a)
			{
				this.isAccountHost = this.ParseHostAccount();
				this.path = a;
				int b;
				bool d = this.isAccountHost;
				if (!d)
				{
					d = !a.StartsWith("/");
					if (!d)
					{
						a = a.Substring(1);
					}
					b = a.IndexOf('/');
					d = b <= 0;
					if (!d)
					{
						this.account = a.Substring(0, b);
					}
				}
			}
			/// <summary>
			/// Strips the ".core.windows.net" suffix, ignoring case, and takes the text before the
			/// first dot. For example, "acct.blob.core.windows.net" leaves "acct.blob" and yields
			/// "acct". If no dot follows a non-empty prefix, the result is false.
			/// </summary>
			private bool ParseHostAccount()
			{
				string a;
				int b;
				bool f = !this.host.EndsWith(".core.windows.net", System.StringComparison.CurrentCultureIgnoreCase);
				if (!f)
				{
					a = this.host.Substring(0, this.host.Length - ".core.windows.net".Length);
					b = a.IndexOf('.');
					f = b <= 0;
					if (!f)
					{
						this.account = a.Substring(0, b);
						return true;
					}
				}
				return false;
			}
			private void ParseQuery(System.Uri a)
			{
				LineItemList b = QueryParameter.O(a.Query, '&');
				bool g;
				// A later matching entry overwrites an earlier one. Entries matching neither name
				// are ignored.
				foreach (QueryParameter d in b)
				{
					g = !d.K("ContentType");
					if (!g)
					{
						this.contentType = d.W();
					}
					else
					{
						g = !d.K("SharedKey");
						if (!g)
						{
							this.sharedKey = d.W();
						}
					}
				}
				g = string.IsNullOrEmpty(this.sharedKey);
				if (!g)
				{
					// Spaces are turned back into '+' because a '+' in a query string can arrive
					// decoded as a space, and the key must stay valid Base64 for signing.
					this.sharedKey = this.sharedKey.Replace(' ', '+');
				}
				else
				{
					throw new FileReadException("mscs:FileService", "The Azure SharedKey is required on the query string");
				}
			}
			private string scheme;
			private string host;
			private int port;
			private string account;
			private string sharedKey;
			private string component;
			private string contentType;
			private bool isAccountHost;
			private string path = "";
		}
		/// <summary>
		/// Wraps one HttpWebRequest for one blob operation. Each operation sets the method and
		/// calls Execute, which signs and sends the request, so an instance should be used for a
		/// single call.
		/// </summary>
		private sealed class BlobRequest
		{
			public BlobRequest(BlobFileProvider.BlobLocation b)
			{
				this.location = b;
				this.CreateRequest();
			}
			private void CreateRequest()
			{
				this.request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(this.location.ToUri());
				// 500000 milliseconds, which is 500 seconds.
				this.request.Timeout = 500000;
			}
			/// <summary>
			/// The response is left open here because the caller reads the returned stream.
			/// </summary>
			public System.IO.Stream GetStream()
			{
				this.request.Method = "GET";
				this.Execute();
				System.IO.Stream b = this.response.GetResponseStream();
				return b;
			}
			/// <summary>
			/// Only returns the request body stream. Nothing is sent until Execute is called, which
			/// BlobStream does on dispose.
			/// </summary>
			public System.IO.Stream GetWriteStream()
			{
				this.request.Method = "PUT";
				System.IO.Stream b;
				bool c = string.IsNullOrEmpty(this.location.GetContentType());
				if (!c)
				{
					this.request.ContentType = this.location.GetContentType();
				}
				b = this.request.GetRequestStream();
				return b;
			}
			public System.Net.HttpWebResponse GetHeadResponse()
			{
				this.request.Method = "HEAD";
				this.Execute();
				System.Net.HttpWebResponse b = this.response;
				return b;
			}
			public void Delete()
			{
				this.request.Method = "DELETE";
				this.Execute();
			}
			public void CreateContainer()
			{
				this.request.Method = "PUT";
				this.request.ContentLength = 0L;
				this.Execute();
			}
			public void SetPublicAccess()
			{
				this.request.Method = "PUT";
				this.request.Headers["x-ms-prop-publicaccess"] = "true";
				this.request.ContentLength = 0L;
				this.Execute();
			}
			/// <summary>
			/// x-ms-date must be set before Sign, because the date header is part of the signed
			/// canonical headers. Responses to verbs other than GET and HEAD are closed here. For
			/// GET and HEAD the caller closes them.
			/// </summary>
			public void Execute()
			{
				this.request.Headers["x-ms-date"] = System.DateTime.UtcNow.ToString("R");
				this.Sign();
				try
				{
					this.response = (System.Net.HttpWebResponse)this.request.GetResponse();
				}
				catch (System.Net.WebException b)
				{
					// Without a response, the transport message is used. With one, the status and
					// any XML error body are turned into a FileReadException.
					throw b.Response == null ? new FileReadException("rd:FileService", b.Message) : this.CreateException(b.Response);
				}
				if (this.request.Method != "GET" && this.request.Method != "HEAD")
				{
					this.response.Close();
				}
			}
			/// <summary>
			/// With no SharedKey, the request goes out unsigned. Otherwise the text to sign is the
			/// method, an empty line, the content type, an empty line, the canonical headers and
			/// then the canonical resource, each joined by '\n'.
			/// </summary>
			private void Sign()
			{
				System.Text.StringBuilder b;
				bool c = string.IsNullOrEmpty(this.location.GetSharedKey());
				if (!c)
				{
					b = new System.Text.StringBuilder();
					b.Append(this.request.Method).Append('\n').Append('\n').Append(this.request.ContentType).Append('\n').Append('\n').Append(this.GetCanonicalHeaders()).Append(this.GetCanonicalResource());
					this.request.Headers["Authorization"] = "SharedKey " + this.location.GetAccount() + ":" + this.ComputeSignature(b.ToString());
				}
			}
			/// <summary>
			/// Collects header names starting with "x-ms-" (a case-sensitive match), sorts them,
			/// and writes each as the lowercase name, a colon, the value and '\n'. For example, the
			/// single header x-ms-prop-publicaccess gives "x-ms-prop-publicaccess:true\n".
			/// </summary>
			private string GetCanonicalHeaders()
			{
				System.Collections.Generic.List<string> b = new System.Collections.Generic.List<string>();
				System.Text.StringBuilder d;
				string g;
				foreach (string c in this.request.Headers.Keys)
				{
					if (c.StartsWith("x-ms-"))
					{
						b.Add(c);
					}
				}
				b.Sort();
				d = new System.Text.StringBuilder();
				for (int f = 0; f < b.Count; f++)
				{
					g = this.request.Headers[b[f]];
					d.Append(b[f].ToLower()).Append(':');
					// An empty char array makes TrimStart remove leading whitespace, and line
					// breaks become spaces so that each header stays on one line.
					g = g.TrimStart(new char[0]);
					g = g.Replace("\r\n", " ");
					g = g.Replace("\r", " ");
					g = g.Replace("\n", " ");
					d.Append(g).Append('\n');
				}
				return d.ToString();
			}
			/// <summary>
			/// Builds "/" + account + path, adding a '/' when the path lacks one, then adds the
			/// component query. For example, account "acct" with path "c/f" gives "/acct/c/f".
			/// </summary>
			private string GetCanonicalResource()
			{
				string b = "/" + this.location.GetAccount();
				string c = this.location.GetPath();
				string d;
				bool f = string.IsNullOrEmpty(c);
				if (!f)
				{
					f = c.StartsWith("/");
					if (!f)
					{
						b += '/';
					}
					b += c;
				}
				d = b + this.location.GetQueryComponent();
				return d;
			}
			/// <summary>
			/// The key is Base64-decoded and used as the HMAC-SHA256 key over the UTF-8 text, and
			/// the hash is returned as Base64. A key that is not valid Base64 makes
			/// FromBase64String throw.
			/// </summary>
			private string ComputeSignature(string b)
			{
				byte[] c = System.Convert.FromBase64String(this.location.GetSharedKey());
				using (System.Security.Cryptography.HMACSHA256 d = new System.Security.Cryptography.HMACSHA256(c))
				{
					byte[] f = System.Text.Encoding.UTF8.GetBytes(b);
					return System.Convert.ToBase64String(d.ComputeHash(f));
				}
			}
			/// <summary>
			/// Starts from the HTTP status code and description. If the body has a code or Code
			/// element, that text and the following Message element replace them. For example,
			/// status 404 with no XML body gives "(404) Not Found".
			/// </summary>
			private System.Exception CreateException(System.Net.WebResponse b)
			{
				string c = null;
				string d = null;
				System.Net.HttpWebResponse h = b as System.Net.HttpWebResponse;
				if (h != null)
				{
					c = ((int)h.StatusCode).ToString();
					d = h.StatusDescription;
				}
				using (System.IO.Stream f = b.GetResponseStream())
				{
					System.Xml.XmlTextReader textReader = new System.Xml.XmlTextReader(f);
					// A null resolver stops the reader from fetching anything referenced by the
					// error body.
					textReader.XmlResolver = null;
					try
					{
					using (System.Xml.XmlReader g = textReader)
					{
						while (g.Read())
						{
							if (g.NodeType == System.Xml.XmlNodeType.Element)
							{
								switch (g.LocalName)
								{
								case "code":
								case "Code":
									c = g.ReadElementContentAsString();
									// ReadElementContentAsString leaves the reader on the next
									// node, so the reader only skips ahead to Message when it has
									// not already landed on an element.
									if (g.NodeType != System.Xml.XmlNodeType.Element)
									{
										g.ReadToNextSibling("Message");
									}
									d = g.ReadElementContentAsString();
									break;
								}
							}
						}
					}
					}
					catch (System.Xml.XmlException)
					{
					}
				}
				System.Exception i = new FileReadException("rd:FileService", string.Format("({0}) {1}", c, d));
				return i;
			}
			private System.Net.HttpWebRequest request;
			private System.Net.HttpWebResponse response;
			private BlobFileProvider.BlobLocation location;
		}
		/// <summary>
		/// Passes every stream call through to the PUT body of its own BlobRequest. The upload is
		/// only sent when the stream is disposed, so an undisposed stream sends nothing.
		/// </summary>
		private sealed class BlobStream : System.IO.Stream
		{
			public BlobStream(BlobFileProvider.BlobLocation a)
			{
				this.request = new BlobFileProvider.BlobRequest(a);
				this.stream = this.request.GetWriteStream();
			}
			protected override void Dispose(bool a)
			{
				// Closes the body before calling Execute so the request can complete. Setting
				// stream to null makes a second dispose do nothing.
				bool b = !a || this.stream == null;
				if (!b)
				{
					this.stream.Close();
					this.request.Execute();
					this.stream = null;
				}
			}
			public override int EndRead(System.IAsyncResult a)
			{
				int b = this.stream.EndRead(a);
				return b;
			}
			public override void EndWrite(System.IAsyncResult a)
			{
				this.stream.EndWrite(a);
			}
			public override void Flush()
			{
				this.stream.Flush();
			}
			public override int Read(byte[] a, int b, int c)
			{
				int d = this.stream.Read(a, b, c);
				return d;
			}
			public override int ReadByte()
			{
				int a = this.stream.ReadByte();
				return a;
			}
			public override long Seek(long a, System.IO.SeekOrigin b)
			{
				long c = this.stream.Seek(a, b);
				return c;
			}
			public override void SetLength(long a)
			{
				this.stream.SetLength(a);
			}
			public override void Write(byte[] a, int b, int c)
			{
				this.stream.Write(a, b, c);
			}
			public override void WriteByte(byte a)
			{
				this.stream.WriteByte(a);
			}
			public override bool CanRead
			{
				get
				{
					bool a = this.stream.CanRead;
					return a;
				}
			}
			public override bool CanSeek
			{
				get
				{
					bool a = this.stream.CanSeek;
					return a;
				}
			}
			public override bool CanWrite
			{
				get
				{
					bool a = this.stream.CanWrite;
					return a;
				}
			}
			public override long Length
			{
				get
				{
					long a = this.stream.Length;
					return a;
				}
			}
			public override long Position
			{
				get
				{
					long a = this.stream.Position;
					return a;
				}
				set
				{
					this.stream.Position = value;
				}
			}
			private BlobFileProvider.BlobRequest request;
			private System.IO.Stream stream;
		}
	}
}
namespace QuickBooksRequests
{
	/// <summary>
	/// Each instance has its own session and last results, while Instance is static and shared by
	/// all ProviderHost objects.
	/// </summary>
	internal class ProviderHost : System.IDisposable
	{
		/// <summary>
		/// Creates the shared EngineHost only once. Later calls with different arguments do not
		/// replace it, so the first arguments win.
		/// </summary>
		private void EnsureInstance(string b, string c)
		{
			lock ("v2")
			{
				if (ProviderHost.Instance == null)
				{
					ProviderHost.Instance = new EngineHost(b, c);
				}
			}
		}
		public ProviderHost()
		{
			string b = ".";
			string c = null;
			this.EnsureInstance(b, c);
			this.Session = ProviderHost.Instance.CreateRequest(new ProviderState(null), null, null);
		}
		public ProviderHost(string b, string c) : this(b, c, null)
		{
		}
		/// <summary>
		/// SetOwner runs on every construction, so the shared host keeps the resolver from the most
		/// recent call.
		/// </summary>
		public ProviderHost(string b, string c, ITypeResolver d)
		{
			this.EnsureInstance(b, c);
			ProviderHost.Instance.SetOwner(d);
			this.Session = ProviderHost.Instance.CreateRequest(new ProviderState(null), null, null);
		}
		/// <summary>
		/// Replaces the session with a fresh one and clears results, so GetParameterValues returns
		/// null until the next Execute or Attach.
		/// </summary>
		public void Reset()
		{
			this.Session = ProviderHost.Instance.CreateRequest(new ProviderState(null), null, null);
			this.results = null;
		}
		public IDocumentModel GetSession()
		{
			IDocumentModel b = this.Session;
			return b;
		}
		public IDocumentModel Q()
		{
			return this.GetSession();
		}
		public void B()
		{
			this.Reset();
		}
		public void F(IStringResolver[] b)
		{
			this.RegisterBindings(b);
		}
		/// <summary>
		/// Returns false when the shared host has no state.
		/// </summary>
		public bool IsEnabled(string b)
		{
			bool result;
			bool c = ProviderHost.Instance.GetState() != null;
			if (c)
			{
				result = ProviderHost.Instance.GetState().p(b);
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Does nothing when the shared host has no state. c must be a DataServiceAdapter, or the
		/// cast throws InvalidCastException.
		/// </summary>
		public void Attach(string b, IPropertyMap c)
		{
			DataRow2 d;
			bool f = ProviderHost.Instance.GetState() != null;
			if (f)
			{
				d = ((DataServiceAdapter)c).x();
				this.results = ProviderHost.Instance.GetState().a(b, d);
			}
		}
		public void ApplySettings(System.Collections.Hashtable b)
		{
			ProviderHost.Instance.BindParameters(this.Session, b);
		}
		public IPropertyMap GetProvider()
		{
			IPropertyMap b = this.Session.Pg();
			return b;
		}
		public IPropertyMap GetDataService()
		{
			IPropertyMap b = this.Session.Pi();
			return b;
		}
		/// <summary>
		/// The session must be a ProviderBridge. The consumer replaces the current handler, which
		/// Execute later reads back.
		/// </summary>
		public void SetFilter(IRecordConsumer b)
		{
			RequestContext c = ((ProviderBridge)this.Session).B();
			c.ReplaceCurrentHandler(new ProviderState(b));
		}
		/// <summary>
		/// Each resolver's key name is added to the list and mapped in variables. A repeated key
		/// replaces the earlier variables entry but is added to the list again.
		/// </summary>
		public void RegisterBindings(IStringResolver[] b)
		{
			RequestContext c = ((ProviderBridge)this.Session).B();
			IStringResolver d;
			IStringResolver[] f = b;
			for (int g = 0; g < f.Length; g++)
			{
				d = f[g];
				c.responseOptions.ahi.Add(d.GetKeyName());
				c.variables[d.GetKeyName()] = new BindingWrapper(d);
			}
		}
		public static string GetDescription()
		{
			string description = (ProviderHost.Instance == null) ? "" : ProviderHost.Instance.GetConfiguration();
			return description;
		}
		/// <summary>
		/// Returns null when there are no results. Otherwise it builds an array sized from the
		/// result list and fills it by index, casting each element to IPropertyMap.
		/// </summary>
		public IPropertyMap[] GetParameterValues()
		{
			IPropertyMap[] result;
			bool isEmpty = this.results == null;
			if (isEmpty)
			{
				result = null;
			}
			else
			{
				IPropertyMap[] b = new IPropertyMap[this.results.U()];
				for (int c = 0; c < this.results.U(); c++)
				{
					b[c] = (IPropertyMap)this.results.t(c);
				}
				result = b;
			}
			return result;
		}
		/// <summary>
		/// Expects the current handler to be a ProviderState. A FileReadException is logged and
		/// handed to the handler rather than rethrown. Other exceptions propagate, but the finally
		/// block still collects results and calls S on the handler.
		/// </summary>
		public void Execute(ISessionContext b)
		{
			RequestContext c = ((ProviderBridge)this.Session).B();
			ProviderState d = (ProviderState)c.CurrentHandler();
			bool traced = this.debugMode;
			if (traced)
			{
				d.W(this.debugMode);
			}
			try
			{
				((ProviderBridge)this.Session).Yn(b);
			}
			catch (FileReadException f)
			{
				this.LogError(b.ToString(), null, f);
				d.c(c, f);
			}
			finally
			{
				this.results = d.a();
				d.S(c);
			}
		}
		/// <summary>
		/// Does nothing when there is no shared host or it has no formatter.
		/// </summary>
		public void LogError(string b, string c, System.Exception d)
		{
			bool f = ProviderHost.Instance == null || ProviderHost.Instance.GetFormatter() == null;
			if (!f)
			{
				ProviderHost.Instance.GetFormatter().R(b, c, d);
			}
		}
		#region IDisposable Members
		public void Dispose()
		{
		}
		#endregion
		public static string ProviderName = "CData Provider";
		internal static EngineHost Instance = null;
		private static System.Collections.Hashtable cache = new System.Collections.Hashtable();
		public static string DefaultMode = "net";
		public static bool IsLoaded = false;
		public static bool IsDebugEnabled = false;
		private static string label = null;
		internal IDocumentModel Session = null;
		private LineItemList results = null;
		private bool debugMode = false;
	}

}
namespace QuickBooksRequests
{
	/// <summary>
	/// Kind numbers used throughout: 1 is ISessionContext, 2 is ITextBuilder, 3 is IQueryWriter and
	/// 4 is IQueryReader.
	/// </summary>
	internal sealed class ProviderLoader
	{
		public ProviderLoader()
		{
		}
		public ISessionContext LoadOperation(string a, RequestContext b)
		{
			object c = this.FindComponent(a, 1, b);
			ISessionContext d;
			bool f = c == null;
			if (!f)
			{
				d = (ISessionContext)c;
				return d;
			}
			throw new FileReadException("mirorel:load_operation", "The operation '" + a + "' could not be found.");
		}
		public ITextBuilder LoadFormatter(string a, RequestContext b)
		{
			object c = this.FindComponent(a, 2, b);
			ITextBuilder d;
			bool f = c == null;
			if (!f)
			{
				d = (ITextBuilder)c;
				return d;
			}
			throw new FileReadException("mirorel:load_formatter", "The formatter '" + a + "' could not be found.");
		}
		public IQueryWriter LoadItemFormatter(string a, RequestContext b)
		{
			object c = this.FindComponent(a, 3, b);
			IQueryWriter d;
			bool f = c == null;
			if (!f)
			{
				d = (IQueryWriter)c;
				return d;
			}
			throw new FileReadException("mirorel:load_formatter", "The formatter '" + a + "' could not be found.");
		}
		public IQueryReader LoadFeedFormatter(string a, RequestContext b)
		{
			object c = this.FindComponent(a, 4, b);
			IQueryReader d;
			bool f = c == null;
			if (!f)
			{
				d = (IQueryReader)c;
				return d;
			}
			throw new FileReadException("mirorel:load_formatter", "The formatter '" + a + "' could not be found.");
		}
		/// <summary>
		/// Resolves the type with kind argument 1, then asks the binding for a method by name with
		/// the given string array. A missing type and a missing method raise different errors.
		/// </summary>
		public System.Reflection.MethodInfo LoadFunction(string a, string b, string[] c, RequestContext d)
		{
			TypeBinding f = d.GetResponseChain().Resolve(a, 1);
			bool g = f == null || f.TargetType == null;
			if (g)
			{
				throw new FileReadException("mirorel:load_function", "The function type '" + a + "' could not be found.");
			}
			System.Reflection.MethodInfo i = f.FindMethod(b, c);
			bool j = i == null;
			if (j)
			{
				throw new FileReadException("mirorel:load_function", "The function '" + b + "' could not be found.");
			}
			System.Reflection.MethodInfo result = i;
			return result;
		}
		/// <summary>
		/// Tries names in order: the mapped name (or the raw name when NameMapper.D gives null),
		/// then the fixed prefix plus the mapped name, then the raw name. Kinds 2 to 4 go on to the
		/// Formatters names, and kinds 3 and 4 then to the ItemFormatters or FeedFormatters names.
		/// The first match of the right kind wins.
		/// </summary>
		private object FindComponent(string a, int b, RequestContext c)
		{
			TypeBinding d = null;
			IDirectoryEntry f = c.GetResponseChain();
			string g = NameMapper.D(a);
			bool k = g == null;
			if (k)
			{
				g = a;
			}
			d = f.Resolve(g, b);
			object i = this.Instantiate(d, b);
			k = (i == null);
			if (k)
			{
				d = f.Resolve("MelmeTro." + g, b);
				i = this.Instantiate(d, b);
				k = (i == null);
				if (k)
				{
					d = f.Resolve(a, b);
					i = this.Instantiate(d, b);
					// The extra formatter searches only run for kinds 2, 3 and 4, so an unfound
					// operation (kind 1) returns null here.
					k = (i == null && (b == 2 || b == 3 || b == 4));
					if (k)
					{
						i = this.Instantiate(f.Resolve("MelmeTro.Formatters." + g, b), b);
						k = (i == null);
						if (k)
						{
							// The lowercase forms of the mapped name and then the raw name are
							// tried, so a mixed-case name can still match a lowercase type name.
							i = this.Instantiate(f.Resolve("MelmeTro.Formatters." + g.ToLowerInvariant(), b), b);
						}
						k = (i == null);
						if (k)
						{
							i = this.Instantiate(f.Resolve("MelmeTro.Formatters." + a.ToLowerInvariant(), b), b);
						}
						k = (i == null && b == 3);
						if (k)
						{
							i = this.Instantiate(f.Resolve("MelmeTro.ItemFormatters." + g, b), b);
							k = (i == null);
							if (k)
							{
								i = this.Instantiate(f.Resolve("MelmeTro.ItemFormatters." + g.ToLowerInvariant(), b), b);
							}
							k = (i == null);
							if (k)
							{
								i = this.Instantiate(f.Resolve("MelmeTro.ItemFormatters." + a.ToLowerInvariant(), b), b);
							}
						}
						else
						{
							k = (i == null && b == 4);
							if (k)
							{
								i = this.Instantiate(f.Resolve("MelmeTro.FeedFormatters." + g, b), b);
								k = (i == null);
								if (k)
								{
									i = this.Instantiate(f.Resolve("MelmeTro.FeedFormatters." + g.ToLowerInvariant(), b), b);
								}
								k = (i == null);
								if (k)
								{
									i = this.Instantiate(f.Resolve("MelmeTro.FeedFormatters." + a.ToLowerInvariant(), b), b);
								}
							}
						}
					}
				}
			}
			object result = i;
			return result;
		}
		/// <summary>
		/// A binding with a TargetType is created through its parameterless constructor. One with
		/// only Identifier and Category becomes a ConstructorBinding. Anything whose kind differs
		/// from b is dropped and returns null.
		/// </summary>
		private object Instantiate(TypeBinding a, int b)
		{
			object c;
			bool f = a == null;
			if (f)
			{
				c = null;
			}
			else
			{
				c = null;
				f = (a.TargetType != null);
				if (f)
				{
					c = System.Activator.CreateInstance(a.TargetType);
				}
				else
				{
					f = (a.Identifier != null && a.Category != null);
					if (f)
					{
						c = new ConstructorBinding(a.Identifier, a.Category);
					}
				}
				f = (c == null || this.GetKind(c) != b);
				if (f)
				{
					c = null;
				}
			}
			return c;
		}
		/// <summary>
		/// IQueryReader is checked before IQueryWriter, so an object implementing both reports 4
		/// and is never accepted as kind 3. Objects matching none of the four report -1.
		/// </summary>
		private int GetKind(object a)
		{
			int result;
			bool c = a is ISessionContext;
			if (c)
			{
				result = 1;
			}
			else
			{
				c = (a is ITextBuilder);
				if (c)
				{
					result = 2;
				}
				else
				{
					c = (a is IQueryReader);
					if (c)
					{
						result = 4;
					}
					else
					{
						c = (a is IQueryWriter);
						if (c)
						{
							result = 3;
						}
						else
						{
							result = -1;
						}
					}
				}
			}
			return result;
		}
	}
}
