/*
 * Defines the shared request state and verb helpers that concrete HTTP request classes build on.
 * Callers first configure the request through the setters, Add methods and the live maps returned
 * by the getters, then call a verb method. Each verb method stores the verb in Verb, optionally
 * replaces RequestUrl, calls the subclass's Send and returns ReadResponseString. All settings live
 * in fields that persist between calls, so one instance carries its configuration from request to
 * request until Reset or a setter changes it.
 */
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;

namespace QuickBooksRequests
{
	internal abstract class HttpRequestBase : IFieldAccessor
	{
        /// <summary>
        /// Holds a document model reference that this class never reads or writes itself;
        /// subclasses set and use it.
        /// </summary>
        protected internal IDocumentModel Connection;

        /// <summary>
        /// Subclasses perform the actual exchange here, reading the fields below, which must
        /// already be configured because the verb helpers call it with no arguments.
        /// </summary>
        protected internal abstract void Send();
        public abstract void AddQueryParameter(string a, string b);
        public abstract string GetResponseHeaders();
        public abstract string GetRedirectUrl();
        public abstract int GetStatusCode();
        public abstract string GetResponseEncoding();
        public abstract string ReadResponseString();
        public abstract byte[] ReadResponseBytes();
        public abstract Stream ReadResponseStream();

        /// <summary>
        /// The address the verb helpers send to; Get, Post, Put, Delete and Head reuse whatever
        /// value is already stored here.
        /// </summary>
        protected internal string RequestUrl = null;

        /// <summary>
        /// Each map field starts as its own empty instance, so Add methods can be called before any
        /// setter without a null check.
        /// </summary>
        protected internal IKeyReference Cookies = new IKeyReference();

        protected internal string[] AcceptedTypes = null;
        protected internal string[] AcceptedEncodings = null;
        protected internal string[] Extensions = null;
        protected internal string ContentType = null;
        protected internal string Accept = null;
        protected internal string Host = "";
        protected internal string Referer = "";
        protected internal string Origin = "";
        protected internal string UserAgent = "";
        protected internal string Authorization = null;
        protected internal string KeepAlive = "false";
        /// <summary>
        /// Both this and Port default to -1; this class never interprets the value, so any meaning
        /// of -1 belongs to the subclass.
        /// </summary>
        protected internal int RedirectLimit = -1;
        protected internal string Body = null;
        protected internal string Charset = null;
        protected internal string ProxyHost = null;
        protected internal string ProxyUser = null;
        protected internal string CacheMode = "auto";
        protected internal string ProxyAddress = null;
        protected internal int Port = -1;
        protected internal string Certificate = null;
        protected internal string CertPath = null;
        protected internal string Password = null;
        protected internal IKeyReference Parameters = new IKeyReference();
        /// <summary>
        /// Defaults to 60 and is stored unvalidated, so zero or negative values reach the subclass
        /// unchanged.
        /// </summary>
        protected internal int TimeoutSeconds = 60;

        protected internal string Username = null;
        /// <summary>
        /// Set only through SetTargetUrl, which can strip a file scheme, and cleared by Reset.
        /// </summary>
        protected internal string TargetUrl = null;
        protected internal string Cookie = null;
        protected internal string Verb = null;
        protected internal string RequestId = null;
        protected internal byte[] Payload = null;
        protected internal bool FollowRedirects = true;
        protected internal IKeyReference Files = new IKeyReference();
        protected internal IKeyReference FormFields = new IKeyReference();
        /// <summary>
        /// These start as empty arrays rather than null, so code that concatenates them around a
        /// body never needs a null check.
        /// </summary>
        protected internal byte[] Prefix = new byte[0];
        protected internal byte[] Suffix = new byte[0];
        protected internal IKeyReference Headers = new IKeyReference();

        protected internal string Encoding = null;
        protected internal byte[] Data = null;
        protected internal string HttpVersion = "1.1";
        protected internal string ResponseType = "URL";
        protected internal string Proxy = null;
        protected internal bool Pipelining = true;
        protected internal string TextEncoding = "utf-8";
        protected internal string UploadName = null;
        protected internal string Domain = "";
        protected internal string Path = "";
        protected internal string Realm = null;
        /// <summary>
        /// Remains null until SetTransferListener is called; this class only stores it.
        /// </summary>
        protected internal IResponseEventSink Listener = null;
        protected internal string Etag = null;

        // default 1
        protected internal int Retries = 1;
        
        protected internal string Mime = null;
        protected internal string Label = null;
        protected internal bool Streaming = false;

        public HttpRequestBase()
		{
		}

		// application/x-www-form-urlencoded
		
		protected internal string EncodeParameters(IKeyReference a)
		{
			// Builds a form-encoded string by walking the map's keys in iterator order and
			// appending key, an equals sign and the value passed through StringUtil.wh. With keys
			// a and b holding 1 and 2, the output is a=, then wh of 1, then an ampersand, b= and
			// wh of 2. An empty map yields an empty string. Keys and values are cast to string, so
			// a non-string entry throws InvalidCastException.
			TextBuilder sb = new TextBuilder();
			KeyIterator keys = a.G();
            while (keys.Pr())
            {
                string key = (string) keys.Ph();
                // The ampersand goes in only when sb.K() is above zero, which keeps it off the
                // first pair.
                if (sb.K() > 0)
                {
                    sb.PL("&");
                }
                sb.PL(key);
                sb.PL("=");
                sb.PL(StringUtil.wh((string) a.a(key)));
            }
			string payload = sb.ToString();
			return payload;
		}

		public void AddHeader(string a, string b)
		{
			Headers.l(a, b);
		}
		
		public void SetTransferListener(IResponseEventSink a)
		{
			Listener = a;
		}
		
		
		public void AddCookie(string a, string b)
		{
			Cookies.l(a, b);
		}
		/// <summary>
		/// The form without an argument sends to the RequestUrl already stored. Verb is set before
		/// Send runs, so it stays changed even if Send throws.
		/// </summary>
		public string Get()
		{
			
		Verb = "get";
			
			Send();
			
			string result = ReadResponseString();
			
			return result;
		}
		/// <summary>
		/// The URL argument overwrites RequestUrl for good, so later calls to Get or the other
		/// argument-free verbs also go to it.
		/// </summary>
		public string GetUrl(string a)
		{
			RequestUrl = a;
			
			Verb = "get";
			
			Send();
			
			string result = ReadResponseString();
			
			return result;
		}
		public string Post()
		{
			
		Verb = "post";
			
			Send();
			
			string result = ReadResponseString();
			
			return result;
		}
		public string PostTo(string a)
		{
			RequestUrl = a;
			
			Verb = "post";
			
			Send();
			
			string result = ReadResponseString();
			
			return result;
		}
		public string Put()
		{
			
		Verb = "put";
			
			Send();
			
			string result = ReadResponseString();
			
			return result;
		}
		public string PutTo(string a)
		{
			RequestUrl = a;
			
			Verb = "put";
			
			Send();
			
			string result = ReadResponseString();
			
			return result;
		}
		public string Delete()
		{
			
		Verb = "delete";
			
			Send();
			
			string result = ReadResponseString();
			
			return result;
		}
		public string DeleteFrom(string a)
		{
			RequestUrl = a;
			
			Verb = "delete";
			
			Send();
			
			string result = ReadResponseString();
			
			return result;
		}
		/// <summary>
		/// The response is still read back as a string, just as the other verbs do.
		/// </summary>
		public string Head()
		{
			
		Verb = "head";
			
			Send();
			
			string result = ReadResponseString();
			
			return result;
		}
		public string HeadUrl(string a)
		{
			RequestUrl = a;
			
			Verb = "head";
			
			Send();
			
			string result = ReadResponseString();
			
			return result;
		}
		
		/// <summary>
		/// Sets the verb to upload, which the subclass's Send must recognise; this class has no
		/// argument-free version of it.
		/// </summary>
		public string UploadTo(string a)
		{
			
			RequestUrl = a;
			
			Verb = "upload";
			
			Send();
			
			string result = ReadResponseString();
			
			return result;
		}
		
		
		/// <summary>
		/// Assigns new maps instead of emptying the old ones, so maps the caller got earlier from
		/// GetCookies or GetParameters keep their old entries. RequestUrl, Verb, Body, Files,
		/// FormFields and credentials are not touched.
		/// </summary>
		public void Reset()
		{
			this.Cookies = new IKeyReference();
			AcceptedTypes = null;
			AcceptedEncodings = null;

			this.Parameters = new IKeyReference();
			TargetUrl = null;

			Headers = new IKeyReference();
		}


		
		
		/// <summary>
		/// Returns the live map, so entries the caller adds become part of this request.
		/// </summary>
		public IKeyReference GetFiles()
		{
			
			IKeyReference rh = Files;
			return rh;
		}
		
		
		
		public IKeyReference GetFormFields()
		{
			
			IKeyReference rp = this.FormFields;
			return rp;
		}
		
		
		public string GetDomain()
		{
			string url = Domain;
			return url;
		}
		public string GetPath()
		{
			string file = Path;
			return file;
		}
		public string GetHttpVersion()
		{
			string version = HttpVersion;
			return version;
		}
		
		/// <summary>
		/// Matching is exact and case-sensitive: null gives 1.1, 1.0 or 1 gives 1.0, 1.1 gives 1.1,
		/// and anything else, such as 2, throws QbxmlException without changing the current value.
		/// </summary>
		public void SetHttpVersion(string a)
		{
			if (a == null) {
				HttpVersion = "1.1";
			} else if ((a.Equals("1.0") || a.Equals("1"))) {
				HttpVersion = "1.0";
			} else if (a.Equals("1.1")) {
				HttpVersion = "1.1";
			} else {
				throw new QbxmlException("Unknown HTTP Protocol version: " + a);
			}
		}
		public string GetRequestUrl()
		{
			string file = this.RequestUrl;
			return file;
		}
		
		public void SetRequestUrl(string a)
		{
			this.RequestUrl = a;
		}
		
		
		
		/// <summary>
		/// Keeps the caller's map itself, so changes the caller makes to it later show up in the
		/// request.
		/// </summary>
		public void SetCookies(IKeyReference a)
		{
			this.Cookies = a;
		}
		
		public IKeyReference GetCookies()
		{
			IKeyReference hd = this.Cookies;
			return hd;
		}

		
		
		
		public string GetContentType()
		{
			string host = ContentType;
			return host;
		}
		
		public void SetContentType(string a)
		{
			ContentType = a;
		}
		public string GetAccept()
		{
			string addr = Accept;
			return addr;
		}
		
		public void SetAccept(string a)
		{
			Accept = a;
		}
		public string GetHost()
		{
			string encoding = Host;
			return encoding;
		}
		
		public void SetHost(string a)
		{
			Host = a;
		}
		public string GetAuthorization()
		{
			string mime = Authorization;
			return mime;
		}
		
		public void SetAuthorization(string a)
		{
			Authorization = a;
		}
		
		public void SetRedirectLimit(int a)
		{
			
			RedirectLimit = a;
		}
		public int GetRedirectLimit()
		{
			int a = RedirectLimit;
			return a;
		}
		
		
		public void SetBody(string a)
		{
			this.Body = a;
		}
		
		public string GetBody()
		{
			string host = this.Body;
			return host;
		}
		
		
		
		
		public void SetCharset(string a)
		{
			Charset = a;
		}
		public string GetCharset()
		{
			string userinfo = Charset;
			return userinfo;
		}
		
		
		public void SetProxyHost(string a)
		{
			
			this.ProxyHost = a;
		}
		public string GetProxyHost()
		{
			string authority = this.ProxyHost;
			return authority;
		}
		
		
		public void SetProxyUser(string a)
		{
			
			this.ProxyUser = a;
		}
		public string GetProxyUser()
		{
			string usr = this.ProxyUser;
			return usr;
		}
		
		
		public void SetCacheMode(string a)
		{
			CacheMode = a;
		}
		
		
		public string GetCacheMode()
		{
			string protocol = CacheMode;
			return protocol;
		}
		
		public void SetProxyAddress(string a)
		{
			ProxyAddress = a;
		}
		
		
		public string GetProxyAddress()
		{
			string russ = ProxyAddress;
			return russ;
		}
		
		
		public void SetPort(int a)
		{
			
			this.Port = a;
		}
		
		
		public int GetPort()
		{
			int port = this.Port;
			return port;
		}
		
		
		public void SetCertificate(string a)
		{
			Certificate = a;
		}
		
		
		public string GetCertificate()
		{
			string path = Certificate;
			return path;
		}
		
		
		
		public void SetCertPath(string a)
		{
			
			this.CertPath = a;
		}
		public string GetCertPath()
		{
			string query = this.CertPath;
			return query;
		}

		
		
		
		public string GetPassword()
		{
			
			string proxyhost = this.Password;
			return proxyhost;
		}
		public void SetPassword(string a)
		{
			this.Password = a;
		}
		
		
		
		
		public IKeyReference GetParameters()
		{
			IKeyReference rp = this.Parameters;
			return rp;
		}
		
		
		public void SetParameters(IKeyReference a)
		{
			this.Parameters = a;
		}
		
		/// <summary>
		/// Goes into the current Parameters map, which is whatever SetParameters last stored or the
		/// new map Reset made.
		/// </summary>
		public void AddParameter(string a, string b)
		{
			this.Parameters.l(a, b);
		}
		
		
		public int GetTimeoutSeconds()
		{
			
			int ago = TimeoutSeconds;
			return ago;
		}

		public void SetTimeoutSeconds(int a)
		{
			TimeoutSeconds = a;
		}
		
		
		public string GetUsername()
		{
			string razon = Username;
			return razon;
		}
		

		public string GetFileUrl()
		{
			string ago = TargetUrl;
			return ago;
		}
		

		/// <summary>
		/// Delegates fully, so the same file-scheme handling and no-change cases apply.
		/// </summary>
		public void SetUrl(string a)
		{
			SetTargetUrl(a);
		}
		

		/// <summary>
		/// Returns TargetUrl when it has text. When it is null or empty, the result depends on
		/// Headers.l(). A value of zero or less returns TargetUrl as it is, which can be null or
		/// empty. Otherwise the Headers map is encoded through EncodeParameters.
		/// </summary>
		public string GetEffectiveUrl()
		{
			string result;
			if ((((TargetUrl != null) && ! TargetUrl.Equals("")) || (Headers.l() <= 0))) {
				result = TargetUrl;
			} else {
				result = EncodeParameters(Headers);
			}
			return result;
		}

		/// <summary>
		/// When StringUtil.wG(a) is true the call changes nothing, so the previous TargetUrl stays.
		/// </summary>
		public void SetTargetUrl(string a)
		{
			if (! StringUtil.wG(a)) {
				if (! a.StartsWith("file://")) {
					TargetUrl = a;
				} else {
					TargetUrl = StringUtil.G(TextHelper.t(a, "file://".Length));
				}
			}
		}
		
		
		public void SetUserAgent(string a)
		{
			this.UserAgent = a;
		}
		public string GetCookie()
		{
			string mtd = this.Cookie;
			return mtd;
		}
		
		
		public bool IsFollowRedirects()
		{
			bool area = FollowRedirects;
			return area;
		} 
		
		public void SetFollowRedirects(bool a)
		{
			FollowRedirects = a;
		}
		
		
		public string GetUploadName()
		{
			string area = UploadName;
			return area;
		}

		
		
		public void SetUploadName(string a)
		{
			UploadName = a;
		}
	}
	
}
