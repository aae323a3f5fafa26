/*
 * Sends one HTTP request through an HttpRequestBuilder and keeps the response for the base class
 * to read. Send copies the inherited settings into the builder, then stores the body bytes in
 * Payload, the decoded text in RequestId and the lowercased response headers in FormFields. The
 * class is also the builder's IResponseEventSink, so the builder calls back into it while the
 * request runs: status, cookies (into Files) and raw headers are recorded here, and each callback
 * first goes to the optional eventSink. When the connection property with an empty name is set,
 * Send runs ValidateRequest instead, which checks the outgoing request against a script file and
 * loads a scripted response. Multipart bodies rely on GenerateBoundary filling base.Encoding and
 * Data, and file parts built by AddQueryParameter wait in Prefix until an upload is sent.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using QuickBooksRequests;
using System.Text;

namespace QuickBooksRequests
{
	#region HttpConnection
	
	/// <summary>
	/// This file contains definitions for the HttpConnection class.
	/// <para>HttpConnection: abstracts connecting with an HTTP server.</para>
	/// </summary>

	internal class HttpConnection : HttpRequestBase, IResponseEventSink
	{
		/// <summary>
		/// Static, so every instance shares it. It counts how many ValidateRequest calls have
		/// stopped on a chained directive line, so the k-th call follows the nextdata chain k steps
		/// before it stops.
		/// </summary>
		private static int nextDataCounter = 0;
		/// <summary>
		/// GetUserAgent returns this, and Send passes it to the builder as the UserAgent setting.
		/// </summary>
		protected internal string UserAgent2 = ("EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
        
		/// <summary>
		/// Holds the body data from the most recent SetBodyData callback.
		/// </summary>
		private byte[] binaryData = null;

		/// <summary>
		/// Collects every header string that the builder passes to AddRawHeader, in arrival order.
		/// </summary>
		private LineItemList rawHeaders = (new LineItemList());
		/// <summary>
		/// The status fields are written by SetStatus, OnResponseComplete and SetVersionAndStatus.
		/// GetStatusCode and the status-line builders read them.
		/// </summary>
		private string statusText = ("");
		private int statusCode = (0);
		/// <summary>
		/// Stays "1.1" until SetVersionAndStatus reports the version the server sent.
		/// </summary>
		private string responseVersion = ("1.1");
		/// <summary>
		/// Optional outer listener. Each callback below passes its arguments here first, when it is
		/// set, before updating this object's own state.
		/// </summary>
		private IResponseEventSink eventSink = null;


		#region defined_methods
		/// <summary>
		/// This routine initializes the HttpConnection class object with default values.
		/// </summary>
		
		public HttpConnection()
		{
		}
        
		/// <summary>
		/// This method generates a boundary for a multipart/form-data request and stores it,
		/// prefixed by '--', as bytes.
		/// </summary>
		
		private void GenerateBoundary()
		{
			// Wraps DateTime.Now.Ticks in fixed text, so boundaries made in different ticks
			// differ. It is stored in base.Encoding, which the multipart Content-Type header
			// quotes.
			base.Encoding = ("####MelmeTro.IHttpService." + (Convert.ToString(DateTime.Now.Ticks)) + ".MelmeTro.IHttpService####");
			// Data becomes the delimiter line ("--" plus the boundary) in TextEncoding. Send,
			// BuildMultipartBody and AddQueryParameter write these bytes between parts.
			Data = StringUtil.GetBytes(("--") + base.Encoding, TextEncoding);
		}

		/// <summary>
		/// Replays a scripted exchange with no network traffic. It reads directives from the script
		/// file, checks the URL, the method and the submitted body against them, copies scripted
		/// headers into FormFields, and makes the scripted response lines the response text and
		/// bytes.
		/// </summary>
		public void ValidateRequest()
		{
			// The script path comes from the connection property whose name is empty. This is the
			// same property Send tests to choose this path.
			string testData = StringUtil.ReadFile(Connection.GetProperty(""));
			// The line break is CRLF when the file contains one, otherwise LF. An empty result
			// skips the directive loop below.
			string lineBreak = "\r\n";

			if (testData.IndexOf("\r\n") <= -1)
			{
				if (testData.IndexOf("\n") > -1)
				{
					lineBreak = "\n";
				}
				else
				{
					lineBreak = "";
				}
			}

			// A value of -1 means that range was not given. The request body is compared as XML
			// unless a validaterequest directive names another type.
			string requestType = "xml";
			int headersStart = -1;
			int headersEnd = -1;
			int requestStart = -1;
			int requestEnd = -1;
			int responseStart = -1;
			int responseEnd = -1;

			bool caseSensitive = true;

			string[] lines = StringUtil.Split(testData, lineBreak);

			if (lineBreak.Length > 0)
			{
				// Index of the directive line, starting at 0. The first line of the file always
				// holds the first directives.
				int workingLine = 0;

				for (int pass = 0; ; ++pass)
				{
					// Reached when a nextdata value points past the last line of the file.
					if (workingLine >= lines.Length)
					{
						throw (new QbxmlException("The working line: " + workingLine + " is greater than file lines."));
					}

					int nextData = -1;
					// Directives on one line are separated by '|'. Each one is trimmed, and its
					// key is matched without regard to case.
					string[] parts = StringUtil.Split(lines[workingLine], '|');

					for (int i = 0; i < parts.Length; ++i)
					{
						parts[i] = parts[i].Trim();

						if (parts[i].ToLower().StartsWith("requestlines="))
						{
							// Strips the 13-character key and reads "start,end" as 1-based,
							// inclusive line numbers. For example, "requestlines=5,8" gives start
							// 5 and end 8. The value must have text before its comma, or the range
							// stays unset.
							parts[i] = parts[i].Substring(13);
							if (parts[i].IndexOf(",") > 0 && parts[i].IndexOf(",") < parts[i].Length)
							{
								requestStart = StringUtil.ToInt(parts[i].Substring(0, parts[i].IndexOf(",")));
								requestEnd = StringUtil.ToInt(parts[i].Substring(parts[i].IndexOf(",") + 1));
							}
						}

						else if (parts[i].ToLower().StartsWith("responselines="))
						{
							parts[i] = parts[i].Substring(14);
							if (parts[i].IndexOf(",") > 0 && parts[i].IndexOf(",") < parts[i].Length)
							{
								responseStart = StringUtil.ToInt(parts[i].Substring(0, parts[i].IndexOf(",")));
								responseEnd = StringUtil.ToInt(parts[i].Substring(parts[i].IndexOf(",") + 1));
							}
						}

						else if (parts[i].ToLower().StartsWith("responseheaders="))
						{
							parts[i] = parts[i].Substring(16);
							if (parts[i].IndexOf(",") > 0 && parts[i].IndexOf(",") < parts[i].Length)
							{
								headersStart = StringUtil.ToInt(parts[i].Substring(0, parts[i].IndexOf(",")));
								headersEnd = StringUtil.ToInt(parts[i].Substring(parts[i].IndexOf(",") + 1));
							}
						}

						else if (parts[i].ToLower().StartsWith("validaterequest="))
						{
							// The remainder chooses the comparer used below: xml, json or text.
							requestType = parts[i].Substring(16);
						}

						else if (parts[i].ToLower().Equals("caseinsensitive"))
						{
							caseSensitive = false;
						}

						else if (parts[i].ToLower().StartsWith("nextdata="))
						{
							// A 1-based line number of the next directive line to read on a later
							// pass.
							nextData = StringUtil.ToInt(parts[i].Substring(9));
						}

						else if (parts[i].ToLower().StartsWith("validateurl="))
						{
							string expectedUrl = parts[i].Substring(12);
							// The URL must match base.RequestUrl exactly, including case.
							if (!expectedUrl.Equals(base.RequestUrl))
							{
								throw (new QbxmlException("The submitted url does not match the expected url.\r\n" + "Submitted " + base.RequestUrl + ".\r\n" + "Expected " + expectedUrl));
							}
						}

						else if (parts[i].ToLower().StartsWith("validatehttpmethod="))
						{
							string expectedMethod = parts[i].Substring(19);
							// The method is compared with Verb without regard to case.
							if (!TextHelper.EqualsIgnoreCase(expectedMethod, Verb))
							{
								throw (new QbxmlException("The submitted method does not match the expected method. Submitted " + Verb + ". Expected " + expectedMethod + "."));
							}
						}
					}

					// A line without nextdata ends the search, and the ranges gathered so far are
					// used.
					if (nextData == -1)
					{
						break;
					}

					// On the k-th call the loop stops at pass k and advances the shared counter.
					// For example, with the counter at 1, pass 0 jumps to the nextdata line and
					// pass 1 stops there.
					if (pass == nextDataCounter)
					{
						nextDataCounter = ((nextDataCounter) + 1);
						break;
					}

					// Turns the 1-based number into an index. Ranges set on earlier passes stay in
					// effect unless this later line sets them again.
					workingLine = nextData - 1;
				}
			}

			string requestText = "";
			string responseText = "";
			bool hasRequest = false;

			// Either bound marks a request as expected. The range must satisfy start >= 1, end >=
			// start and end <= line count. For 5,8 the loop copies indexes 4 to 7, each followed
			// by CRLF.
			if (requestEnd > -1 || requestStart > -1)
			{
				hasRequest = true;
				if (requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length)
				{
					for (int i = requestStart - 1; i < requestEnd; ++i)
					{
						requestText = (((requestText + lines[i]) + ("\r\n")));
					}
				}
				else
				{
					throw (new QbxmlException("There is a problem with the test. Please make sure the RequestLines are set properly."));
				}
			}

			// Each scripted header line is split at its first ": ". The name is stored lowercased
			// in FormFields, so GetResponseEncoding can find content-type there. Any exception
			// during the split is rethrown as a QbxmlException.
			if (headersEnd > -1 || headersStart > -1)
			{
				if (headersEnd > headersStart - 1 && headersStart - 1 > -1 && headersEnd <= lines.Length)
				{
					for (int i = headersStart - 1; i < headersEnd; ++i)
					{
						string headerLine = (lines[i]);

						try
						{
							string headerName = (TextHelper.Substring(headerLine, 0, headerLine.IndexOf(": ")));
							string headerValue = (TextHelper.Substring(headerLine, headerLine.IndexOf(": ") + 2));

							FormFields.Put(headerName.ToLower(), headerValue);
						}
						catch (Exception)
						{
							throw (new QbxmlException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly."));
						}
					}
				}
				else
				{
					throw (new QbxmlException("There is a problem with the test. Please make sure the ResponseHeaders are set properly."));
				}
			}

			// Uses the same range rules as the request lines. The copied text becomes the response
			// body at the end of the method.
			if (responseEnd > -1 || responseStart > -1)
			{
				if (responseEnd > responseStart - 1 && responseStart - 1 > -1 && responseEnd <= lines.Length)
				{
					for (int i = responseStart - 1; i < responseEnd; ++i)
					{
						responseText = (((responseText + lines[i]) + ("\r\n")));
					}
				}
				else
				{
					throw (new QbxmlException("There is a problem with the test. Please make sure the ResponseLines are set properly."));
				}
			}

			if (hasRequest)
			{
				// TargetUrl holds the text Send would post as the body, so an empty value means
				// nothing was submitted.
				if (StringUtil.IsNullOrEmpty(TargetUrl))
				{
					throw (new QbxmlException("Component failed to submit postdata when postdata was expected."));
				}

				// Parse the submitted postdata and the expected request with the parser of the expected type.
				if (requestType.ToLower().Equals("xml"))
				{
					// Resolving the XPath on set is turned off for both parsers. Both cursors then
					// start at the root element "/[1]", and the trees are compared from there.
					XmlElementNode submitted = (new XmlElementNode());
					submitted.Config(("ResolveXPathOnSet=false"));
					XmlElementNode expected = (new XmlElementNode());
					expected.Config(("ResolveXPathOnSet=false"));
					submitted.Parse(TargetUrl);
					expected.Parse(requestText);
					submitted.SetXPath(("/[1]"));
					expected.SetXPath(("/[1]"));
					CompareXml(submitted, expected, caseSensitive);
				}
				else if (requestType.ToLower().Equals("json"))
				{
					// JSON documents are compared starting from the root "/".
					JsonElementNode submitted = (new JsonElementNode());
					JsonElementNode expected = (new JsonElementNode());
					submitted.Load(TargetUrl);
					expected.Load(requestText);
					submitted.SetXPath(("/"));
					expected.SetXPath(("/"));
					CompareJson(submitted, expected, caseSensitive);
				}
				else if (requestType.ToLower().Equals("text"))
				{
					// Plain text is compared after trimming both ends, and case matters.
					if (!requestText.Trim().Equals(TargetUrl.Trim()))
					{
						throw (new QbxmlException("The submitted request text does not match the expected request text."));
					}
				}
				else
				{
					throw (new QbxmlException("Unable to validate a request of type " + requestType + ". Only XML, JSON, and TEXT are currently supported."));
				}
			}

			// The joined response lines become both the response text (RequestId) and its bytes
			// (Payload). ReadResponseString and ReadResponseBytes return these.
			this.RequestId = responseText;
			this.Payload = ((StringUtil.ToBytes(responseText)));
			if (this.eventSink != null)
			{
				// Sends the payload to the sink in pieces of at most 1024 bytes. For 2500 bytes,
				// offset goes 1024, 2048 and 2500, so the chunks are 1024, 1024 and 452 bytes.
				int chunkStart = 0;

				for (int offset = 0; offset < this.Payload.Length;)
				{
					chunkStart = offset;
					offset += ((((offset) + 1024) < this.Payload.Length ? 1024 : this.Payload.Length - offset));
					byte[] chunk = new byte[(offset - chunkStart)];

					for (int k = 0; k < chunk.Length; ++k)
					{
						chunk[k] = this.Payload[chunkStart + k];
					}
					
					this.eventSink.OnDataReceived(1, offset - chunkStart, 10, chunk);
				}
			}
		}

		/// <summary>
		/// This method traverses both XML documents and compares their elements
		/// for validation purposes.
		/// </summary>
		
		private void CompareXml(XmlElementNode actual, XmlElementNode expected, bool caseSensitive)
		{
			// When caseSensitive is false only the lowercased test applies; when true only the
			// exact test applies. Each clause is trivially true in the other mode.
			if (!((caseSensitive || expected.GetElementName().ToLower().Equals(actual.GetElementName().ToLower())) && (!caseSensitive || expected.GetElementName().Equals(actual.GetElementName()))))
			{
				throw (new QbxmlException("Element names do not match. Expected " + expected.GetElementName() + " but found " + actual.GetElementName()));
			}

			if (!((caseSensitive || expected.GetPrefix().ToLower().Equals(actual.GetPrefix().ToLower())) && (!caseSensitive || expected.GetPrefix().Equals(actual.GetPrefix()))))
			{
				throw (new QbxmlException("Prefixes do not match. For element " + expected.GetElementName() + " expected prefix " + expected.GetPrefix() + " but found " + actual.GetPrefix()));
			}

			// Counts are checked before the per-index loops, so indexing actual with the expected
			// indexes stays in range.
			if (expected.GetChildCount() != actual.GetChildCount())
			{
				throw (new QbxmlException("Children count does not match for element " + expected.GetElementName() + ("." )));
			}

			if (expected.GetAttributeCount() != actual.GetAttributeCount())
			{
				throw (new QbxmlException("Attribute count does not match for element " + expected.GetElementName() + ("." )));
			}

			for (int i = 0; i < expected.GetAttributeCount(); ++i)
			{
				// Attributes are matched by position rather than by name, so the same attributes
				// in another order fail.
				if (!((!caseSensitive || expected.GetAttributeName(i).Equals(actual.GetAttributeName(i))) && (caseSensitive || expected.GetAttributeName(i).ToLower().Equals(actual.GetAttributeName(i).ToLower()))))
				{
					throw (new QbxmlException("Attributes do not match for element " + expected.GetElementName() + ". " +
						"Expected attribute named " + expected.GetAttributeName(i) + " but instead found " + actual.GetAttributeName(i) + "."));
				}

				if (!((!caseSensitive || expected.GetAttributePrefix(i).Equals(actual.GetAttributePrefix(i))) && (caseSensitive || expected.GetAttributePrefix(i).ToLower().Equals(actual.GetAttributePrefix(i).ToLower()))))
				{
					throw (new QbxmlException("Attribute prefixes do not match for element " + expected.GetElementName() + " attribute " + expected.GetAttributeName(i) + ". " +
						"Expected prefix " + expected.GetAttributePrefix(i) + " but instead found " + actual.GetAttributePrefix(i) + "."));
				}

				// Attribute values are always compared exactly, whatever caseSensitive is.
				if (!expected.GetAttributeValue(i).Equals(actual.GetAttributeValue(i)))
				{
					throw (new QbxmlException("Attribute values do not match for element " + expected.GetElementName() + " attribute " + expected.GetAttributeName(i) + ". " +
								  "Expected value " + expected.GetAttributeValue(i) + " but instead found " + actual.GetAttributeValue(i) + "."));
				}
			}

			// An expected text of "*" accepts any actual text. Otherwise the text must match
			// exactly, including case.
			if (expected.GetText() != ("*") && !expected.GetText().Equals(actual.GetText()))
			{
				throw (new QbxmlException("Element values do not match. Expected element " + expected.GetElementName() + " to have value " +
							  expected.GetText() + ", but instead found " + actual.GetText() + "."));
			}
			
			// Both cursors move to the i-th child (1-based in the path), the recursion runs, and
			// then both are restored to the saved parent path. That way the next sibling's path is
			// built from the parent again.
			for (int i = 0; i < expected.GetChildCount(); ++i)
			{
				string xpath = expected.GetXPath();
				expected.SetXPath(xpath + "/[" + (i + 1) + "]");
				actual.SetXPath(xpath + "/[" + (i + 1) + "]");
				this.CompareXml(actual, expected, caseSensitive);
				expected.SetXPath(xpath);
				actual.SetXPath(xpath);
			}
		}

		/// <summary>
		/// This method traverses both JSON documents and compares their elements
		/// for validation purposes.
		/// </summary>
		
		private void CompareJson(JsonElementNode actual, JsonElementNode expected, bool caseSensitive)
		{
			// JSON nodes have no prefixes or attributes, so only the name, the child count and the
			// value are checked.
			if (!((caseSensitive || expected.GetElementName().ToLower().Equals(actual.GetElementName().ToLower())) && (!caseSensitive || expected.GetElementName().Equals(actual.GetElementName()))))
			{
				throw (new QbxmlException("Element names do not match. Expected " + expected.GetElementName() + " but found " + actual.GetElementName()));
			}

			if (expected.GetChildCount() != actual.GetChildCount())
			{
				throw (new QbxmlException("Children count does not match for element " + expected.GetElementName() + ("." )));
			}

			// Unlike CompareXml, there is no "*" wildcard, and values always compare exactly.
			if (!expected.GetValue().Equals(actual.GetValue()))
			{
				throw (new QbxmlException("Element values do not match. Expected element " + expected.GetElementName() + " to have value " +
							  expected.GetValue() + ", but instead found " + actual.GetValue() + "."));
			}

			for (int i = 0; i < expected.GetChildCount(); ++i)
			{
				// Uses the same save, descend and restore pattern as CompareXml, so both cursors
				// always point at matching positions.
				string xpath = expected.GetXPath();
				expected.SetXPath(xpath + "/[" + (i + 1) + "]");
				actual.SetXPath(xpath + "/[" + (i + 1) + "]");
				this.CompareJson(actual, expected, caseSensitive);
				expected.SetXPath(xpath);
				actual.SetXPath(xpath);
			}
		}

		/// <summary>
		/// This method makes the connection to the HTTP server and sets all the necessary headers.
		/// It also sets all of the values for the response properties, and writes to
		/// the log if one is specified.
		/// </summary>
		
		protected internal override void Send()
		{
			// A non-empty script path switches Send into replay mode, and no builder is created.
			if (!StringUtil.IsNullOrEmpty(Connection.GetProperty("")))
			{
				this.ValidateRequest();
			}
			else
			{
				// The builder gets this object as its sink, so its callbacks fill in the status,
				// cookies and headers here.
				HttpRequestBuilder request = (new HttpRequestBuilder((IResponseEventSink)this));
				request.Config(("OutBufferSize=0x10100"));
				request.Config(("InBufferSize=0x10100"));
				request.Config(("SynchronizeEvents=false"));
				request.Config(("SSLIncludeCertChain=True"));

				// Read with false as the fallback value.
				bool usePlatformHttp = StringUtil.ToBool(Connection.GetProperty("UsePlatformHTTP"), false);
				if (usePlatformHttp)
				{
					request.Config(("UsePlatformHTTPClient=true"));
				}

				if (Streaming)
				{
					request.Config(("UseManagedSecurityAPI=true"));
				}

				request.SetAllowCompression(true);
				request.Config(("UserAgent=" + this.GetUserAgent()));

				// The Proxy value is passed, quoted, as the RecordToFile setting.
				if (!StringUtil.IsNullOrEmpty(Proxy))
				{
					request.Config(("RecordToFile=\"" + Proxy + "\""));
				}

				// The Label value is passed, quoted, as the Authorization setting.
				if (!StringUtil.IsNullOrEmpty(Label))
				{
					request.Config(("Authorization=\"" + Label + "\""));
				}

				// Each entry is passed to Config unchanged, after the settings above.
				if (Extensions != null && Extensions.Length > 0)
				{
					for (int i = 0; i < Extensions.Length; ++i)
					{
						request.Config(Extensions[i]);
					}
				}

				// Clears the response state left by any earlier Send. Files receives cookies, and
				// FormFields receives response headers.
				this.RequestId = null;
				this.Files = ((new IKeyReference()));
				this.FormFields = ((new IKeyReference()));

				request.SetUrl(base.RequestUrl);

				// base.Host names the auth scheme, matched without regard to case. Any other value
				// leaves the builder's scheme unset here.
				if (!StringUtil.IsNullOrEmpty(base.Host))
				{
					if (TextHelper.EqualsIgnoreCase(base.Host, ("basic")))
					{
						request.SetAuthScheme(0);
					}
					else if (TextHelper.EqualsIgnoreCase(base.Host, ("digest")))
					{
						request.SetAuthScheme(1);
					}
					else if (TextHelper.EqualsIgnoreCase(base.Host, ("none")))
					{
						request.SetAuthScheme(3);
					}
					else if (TextHelper.EqualsIgnoreCase(base.Host, ("ntlm")))
					{
						request.SetAuthScheme(4);
					}
					else if (TextHelper.EqualsIgnoreCase(base.Host, ("negotiate")))
					{
						request.SetAuthScheme(5);
					}
				}

				// The Referer value is passed, quoted, as the KerberosSPN setting.
				if (!StringUtil.IsNullOrEmpty(Referer))
				{
					request.Config(("KerberosSPN=\"" + Referer + "\""));
				}

				// A POST whose ResponseType is querystring is turned into a GET, with the Headers
				// pairs encoded into the URL. Verb itself is changed, so the dispatch further down
				// takes the get branch.
				if (TextHelper.EqualsIgnoreCase(Verb, ("post")) && !StringUtil.IsNullOrEmpty(this.ResponseType) && TextHelper.EqualsIgnoreCase(this.ResponseType, ("querystring")))
				{
					Verb = ("get");
					request.SetUrl(base.RequestUrl + "?" + this.EncodeParameters(Headers));
				}

				request.Config(("HTTPVersion=" + HttpVersion));

				// Realm is opened as a certificate stream through the connection. Any failure is
				// rethrown as a QbxmlException that carries only the message.
				if (this.Realm != null)
				{
					Stream certificateStream = (null);
					try
					{
						certificateStream = StringUtil.OpenStream(Connection, this.Realm);
					}
					catch (Exception ex)
					{
						throw (new QbxmlException(ex.Message));
					}
					request.SetCertificateStream(certificateStream);
				}

				if (this.FollowRedirects)
				{
					request.SetFollowRedirects(1);
				}
				else
				{
					request.SetFollowRedirects(0);
				}

				// Each entry in base.Parameters becomes a request header.
				if (base.Parameters != null && base.Parameters.Count() > 0)
				{
					KeyIterator keys = base.Parameters.Keys();
					while (keys.HasNext())
					{
						string key = (string)keys.Next();
						request.AddHeader(key, (string)(base.Parameters.Get(key)));
					}
				}

				string value;

				// Builds "key: value" lines joined by CRLF, writing an empty value as two quote
				// characters. The last CRLF is cut off, so {A:1, B:""} gives "A: 1\r\nB: \"\"".
				if (this.Cookies != null && this.Cookies.Count() > 0)
				{
					TextBuilder otherHeaders = (new TextBuilder());

					KeyIterator keys = this.Cookies.Keys();
					while (keys.HasNext())
					{
						string key = (string)keys.Next();
						value = (string)this.Cookies.Get(key);

						otherHeaders.Append(key);
						otherHeaders.Append(": ");

						if (StringUtil.IsNullOrEmpty(value))
						{
							otherHeaders.Append("\"\"");
						}
						else
						{
							otherHeaders.Append(value);
						}

						otherHeaders.Append("\r\n");
					}

					request.SetOtherHeaders(otherHeaders.ToString().Substring(0, otherHeaders.Length() - 2));
				}

				if (!StringUtil.IsNullOrEmpty(this.Cookie))
				{
					request.SetCookies(this.Cookie);
				}

				request.SetTimeout(base.TimeoutSeconds);

				if (!StringUtil.IsNullOrEmpty(UploadName))
				{
					request.SetUploadName(UploadName);
				}

				if (!StringUtil.IsNullOrEmpty(ContentType))
				{
					request.SetMediaType(ContentType);
				}

				if (!StringUtil.IsNullOrEmpty(Accept))
				{
					request.SetAccept(Accept);
				}

				// Only the exact, lowercase string "true" turns on the system proxy. That also
				// skips the explicit proxy block below.
				if (this.KeepAlive.Equals(("true")))
				{
					request.Config(("RaiseProxyReadErrors=false"));
					request.SetUseSystemProxy(true);
				}

				if (!StringUtil.IsNullOrEmpty(Authorization) && !this.KeepAlive.Equals(("true")))
				{
					// Authorization is used as the proxy address and RedirectLimit as its port.
					request.SetProxy(Authorization, RedirectLimit);
					// The proxy scheme name maps to codes 0 to 5. "proprietary" exists only for
					// the proxy, and other names leave the scheme unset.
					string proxyAuthScheme = this.GetProxyHost();

					if (!StringUtil.IsNullOrEmpty(proxyAuthScheme))
					{
						if (TextHelper.EqualsIgnoreCase(proxyAuthScheme, ("basic")))
						{
							request.SetProxyAuthScheme(0);
						}
						else if (TextHelper.EqualsIgnoreCase(proxyAuthScheme, ("digest")))
						{
							request.SetProxyAuthScheme(1);
						}
						else if (TextHelper.EqualsIgnoreCase(proxyAuthScheme, ("proprietary")))
						{
							request.SetProxyAuthScheme(2);
						}
						else if (TextHelper.EqualsIgnoreCase(proxyAuthScheme, ("none")))
						{
							request.SetProxyAuthScheme(3);
						}
						else if (TextHelper.EqualsIgnoreCase(proxyAuthScheme, ("ntlm")))
						{
							request.SetProxyAuthScheme(4);
						}
						else if (TextHelper.EqualsIgnoreCase(proxyAuthScheme, ("negotiate")))
						{
							request.SetProxyAuthScheme(5);
						}
					}

					// Body supplies the proxy user and Charset the proxy password, each only when
					// non-empty.
					if (!StringUtil.IsNullOrEmpty(base.Body))
					{
						request.SetProxyUser(base.Body);
					}

					if (!StringUtil.IsNullOrEmpty(Charset))
					{
						request.SetProxyPassword(Charset);
					}

					value = this.GetProxyUser();

					if (!StringUtil.IsNullOrEmpty(value))
					{
						request.Config(("ProxyAuthorization=" + value));
					}

					// Maps the proxy SSL mode name to a code from 0 to 3. Unknown names set
					// nothing.
					string proxySsl = this.GetCacheMode();
					if (TextHelper.EqualsIgnoreCase(proxySsl, ("auto")))
					{
						request.SetProxySsl(0);
					}
					else if (TextHelper.EqualsIgnoreCase(proxySsl, ("always")))
					{
						request.SetProxySsl(1);
					}
					else if (TextHelper.EqualsIgnoreCase(proxySsl, ("never")))
					{
						request.SetProxySsl(2);
					}
					else if (TextHelper.EqualsIgnoreCase(proxySsl, ("tunnel")))
					{
						request.SetProxySsl(3);
					}
				}

				// The firewall settings are applied only when a host is given. The password from
				// GetCertPath is set only together with a user from GetCertificate.
				string firewallHost = this.GetProxyAddress();

				if (!StringUtil.IsNullOrEmpty(firewallHost))
				{
					request.ResetFirewall();
					request.SetFirewallHost(this.GetProxyAddress());
					request.SetFirewallPort(this.GetPort());

					string firewallUser = this.GetCertificate();
					if (!StringUtil.IsNullOrEmpty(firewallUser))
					{
						request.SetFirewallUser(firewallUser);
						request.SetFirewallPassword(this.GetCertPath());
					}

					// The firewall type name maps to codes 0 to 3, and unknown names set nothing.
					string firewallType = this.GetPassword();

					if (TextHelper.EqualsIgnoreCase(firewallType, ("none")))
					{
						request.SetFirewallType(0);
					}
					else if (TextHelper.EqualsIgnoreCase(firewallType, ("tunnel")))
					{
						request.SetFirewallType(1);
					}
					else if (TextHelper.EqualsIgnoreCase(firewallType, ("socks4")))
					{
						request.SetFirewallType(2);
					}
					else if (TextHelper.EqualsIgnoreCase(firewallType, ("socks5")))
					{
						request.SetFirewallType(3);
					}
				}

				// The default body is TargetUrl encoded in TextEncoding. For PATCH, PUT and POST,
				// the content type comes from Username.
				byte[] postData = StringUtil.GetBytes(this.TargetUrl, this.TextEncoding);

				if (TextHelper.EqualsIgnoreCase(Verb, ("patch")))
				{
					request.SetHttpMethod(("PATCH"));
					request.SetContentType(this.Username);
					request.SetPostData(postData);
				}
				else if (TextHelper.EqualsIgnoreCase(Verb, ("put")))
				{
					request.SetHttpMethod(("PUT"));
					request.SetContentType(this.Username);
					request.SetPostData(postData);
				}
				else if (TextHelper.EqualsIgnoreCase(Verb, ("post")))
				{
					request.SetContentType(this.Username);
					if (TextHelper.EqualsIgnoreCase(this.ResponseType, ("querystring")))
					{
						request.SetUrl(base.RequestUrl + "?" + this.EncodeParameters(Headers));
						request.SetHttpMethod(("GET"));
					}
					else if (TextHelper.EqualsIgnoreCase(this.ResponseType, ("multipartformdata")))
					{
						// The multipart body starts with "\n--boundary\n": one LF byte, then Data,
						// then a final LF. The field parts, each closed by a boundary line,
						// follow.
						if (StringUtil.IsNullOrEmpty(base.Encoding))
						{
							this.GenerateBoundary();
						}

						request.SetHttpMethod(("POST"));
						request.SetContentType("multipart/form-data; boundary=\"" + base.Encoding + "\"");
						postData = new byte[1];
						postData[0] = 10;
						int offset = postData.Length;
						postData = this.ResizeBuffer(postData, postData.Length + this.Data.Length + 1);

						this.CopyBytesInto(this.Data, postData, offset);

						postData[postData.Length - 1] = 10;
						byte[] formData = StringUtil.GetBytes(this.BuildMultipartBody(Headers), this.TextEncoding);

						offset = postData.Length;
						postData = this.ResizeBuffer(postData, postData.Length + formData.Length);

						this.CopyBytesInto(formData, postData, offset);

						request.SetPostData(postData);
					}
					else
					{
						request.SetHttpMethod(("POST"));
						// When TargetUrl gives no bytes, the Headers pairs are URL-encoded as the
						// body. The form content type is applied only if none was set from
						// Username.
						if (postData == null || postData.Length == 0)
						{
							postData = StringUtil.GetBytes(this.EncodeParameters(Headers), this.TextEncoding);
						}

						string contentType = request.GetContentType();
						if (StringUtil.IsNullOrEmpty(contentType))
						{
							request.SetContentType(("application/x-www-form-urlencoded"));
						}

						request.SetPostData(postData);
					}
				}
				else if (TextHelper.EqualsIgnoreCase(Verb, ("get")))
				{
					request.SetHttpMethod(("GET"));
				}
				else if (TextHelper.EqualsIgnoreCase(Verb, ("delete")))
				{
					request.SetHttpMethod(("DELETE"));

				}
				else if (TextHelper.EqualsIgnoreCase(Verb, ("upload")))
				{
					// An upload body is the boundary line plus LF, then the Headers fields when
					// Suffix is non-empty, then the file parts accumulated in Prefix.
					if (StringUtil.IsNullOrEmpty(base.Encoding))
					{
						this.GenerateBoundary();
					}

					request.SetHttpMethod(("POST"));
					request.SetContentType("multipart/form-data; boundary=\"" + base.Encoding + "\"");

					byte[] uploadData = new byte[0];

					uploadData = this.ResizeBuffer(uploadData, this.Data.Length + 1);

					this.CopyBytesInto(this.Data, uploadData, 0);
					uploadData[this.Data.Length] = 10;

					if (Suffix != null && Suffix.Length > 0)
					{
						int offset = uploadData.Length;

						byte[] formData = StringUtil.GetBytes(this.BuildMultipartBody(Headers), this.TextEncoding);
						uploadData = this.ResizeBuffer(uploadData, uploadData.Length + formData.Length);

						this.CopyBytesInto(formData, uploadData, offset);
					}

					if (Prefix != null && Prefix.Length > 0)
					{
						int offset = uploadData.Length;
						uploadData = this.ResizeBuffer(uploadData, uploadData.Length + Prefix.Length);
						this.CopyBytesInto(Prefix, uploadData, offset);
					}

					request.SetPostData(uploadData);
				}

				try
				{
					request.SetTransferredDataLimit(0L);

					// Etag names a logger. When it is set, the request line is logged at level 2
					// before sending.
					if (!StringUtil.IsNullOrEmpty(this.Etag))
					{
						Logger.Get(this.Etag).D(2, ("[Request] {0} {1}"), new string[]{Verb.ToUpper(), request.GetUrl()});
					}

					/* Start processing the request. */

					if (TextHelper.EqualsIgnoreCase(Verb, ("get")))
					{
						request.Get(request.GetUrl());
					}
					else if (TextHelper.EqualsIgnoreCase(Verb, ("head")))
					{
						request.Head(request.GetUrl());
					}
					else if (TextHelper.EqualsIgnoreCase(Verb, ("put")))
					{
						request.Put(request.GetUrl());
					}
					else
					{
						request.Post(request.GetUrl());
					}

					/* Read the response returned by the server. */

					Payload = request.GetResponseBytes();

					// Response headers are split at the first ": " and stored lowercased. Lines
					// without ": " are skipped. Set-Cookie is left out because cookies arrive
					// through AddCookie into Files.
					string[] headerLines = StringUtil.Split(request.GetResponseHeaderText(), "\r\n");
					for (int i = 0; i < headerLines.Length; ++i)
					{
						string headerName = headerLines[i];
						if (headerName.IndexOf(": ") > -1)
						{
							value = TextHelper.Substring(headerName, headerName.IndexOf(": ") + (2));
							headerName = TextHelper.Substring(headerName, 0, headerName.IndexOf(": "));

							if (!TextHelper.EqualsIgnoreCase(headerName, ("Set-Cookie")))
							{
								this.FormFields.Put(headerName.ToLower(), value);
							}
						}
					}

					// The body is decoded with the charset from the content-type header when there
					// is one. If decoding throws, TextEncoding is used instead.
					string charset = this.ExtractCharset(this.GetResponseEncoding());

					if (!StringUtil.IsNullOrEmpty(charset))
					{
						try
						{
							this.RequestId = StringUtil.GetString(this.Payload, charset);
						}
						catch (Exception)
						{
							this.RequestId = StringUtil.GetString(this.Payload, this.TextEncoding);
						}
					}
					else
					{
						this.RequestId = StringUtil.GetString(this.Payload, this.TextEncoding);
					}
				}
				catch (Exception ex)
				{
					// Whatever bytes arrived are kept as text before the error is wrapped, so
					// ReadResponseString can still show them.
					this.RequestId = StringUtil.GetString(request.GetResponseBytes(), this.TextEncoding);
					throw (new QbxmlException(ex));
				}
				finally
				{
					// Logging in finally runs whether or not the request failed. The builder is
					// disposed afterwards in every case.
					if (!StringUtil.IsNullOrEmpty(this.Etag))
					{
						Logger.Get(this.Etag).D(2, ("[Response] {0}"), new string[]{request.GetStatusLine()});

						TextBuilder log = new TextBuilder();

						if (!StringUtil.IsNullOrEmpty(this.Mime))
						{
							log.Append("\t[Connection: ").Append(this.Mime).Append("]\t");
						}

						log.Append(("[Request]\r\n[HTTP Headers]\r\n"));

						// Log authentication information for debugging purposes.
						log.Append(("HTTP Auth Scheme: ")).Append((object)request.GetAuthScheme());
						log.Append(("\r\nUser: ")).Append(request.GetUser());
						log.Append(("\r\nPassword: ")).Append(StringUtil.Replace(request.GetPassword(), ".", "*")).Append(("\r\n"));

						// Scheme code 4 is NTLM. The 401 test uses the statusCode recorded by the
						// callbacks.
						if (request.GetAuthScheme() == 4 && StringUtil.IsNullOrEmpty(request.GetUser()) && StringUtil.IsNullOrEmpty(request.GetPassword()))
						{
							log.Append(("NTLM: User and password were not specified, using credentials from the credential cache.\r\n"));
							if (statusCode == 401)
							{
								log.Append(("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n"));
							}
						}

						log.Append(request.Config(("SentHeaders")));

						// Bodies are logged only when Retries is 4 or more, or when Pipelining is
						// set. Otherwise only the headers are written.
						if (this.Retries >= 4 || this.Pipelining)
						{
							byte[] sentBody = request.GetSentBody();
							if (sentBody != null)
							{
								log.Append(StringUtil.BytesToText(sentBody));
							}
						}

						log.Append(("\r\n"));

						Logger.Get(this.Etag).Log(3, log.ToString());

						// Empties the builder so it can be reused for the response log entry.
						log.SetLength(0);

						if (!StringUtil.IsNullOrEmpty(this.Mime))
						{
							log.Append("\t[Connection: " + this.Mime + "]\t");
						}

						log.Append(("[Response]\r\n[HTTP Headers]\r\n")).
                            Append(request.GetStatusLine()).
                            Append(("\r\n")).
                            Append(request.GetResponseHeaderText());

						if (this.Retries >= 4 || this.Pipelining)
						{
							byte[] responseBytes = request.GetResponseBytes();
							if (responseBytes != null)
							{
								log.Append(StringUtil.BytesToText(responseBytes));
							}
						}

						Logger.Get(this.Etag).Log(3, log.ToString());
					}

					request.Dispose();
				}
			}
		}

		/// <summary>
		/// Takes the value of the first ";"-separated part that starts with "charset" (any case)
		/// and has exactly one "=". For example, "text/xml; charset=utf-8" gives "utf-8". It
		/// returns "" for null, empty or missing input, and any quotes around the value stay in
		/// place.
		/// </summary>
		public string ExtractCharset(string contentType)
		{
			string charset = ("");

			if (contentType != null && contentType != (""))
			{
				string[] parts = TextHelper.Split(contentType, ";");

				for (int i = 0; i < parts.Length; ++i)
				{
					string part = parts[i].Trim();
					if (part.ToLower().StartsWith("charset"))
					{
						string[] pair = TextHelper.Split(part, ("="));

						if (pair.Length == 2)
						{
							charset = (pair[1].Trim());
							break;
						}
					}
				}
			}

			return charset;
		}

		/// <summary>
		/// This method returns a string representation of the response line of the HTTP response.
		/// </summary>
		
		public override string GetResponseHeaders()
		{
			// The 999 is overwritten by statusCode before use. The result looks like "HTTP/1.1 200
			// OK", built from the fields the callbacks set.
			int responseCode = 999;
			TextBuilder builder = (new TextBuilder());
			builder.Append(("HTTP/"));
			builder.Append(this.responseVersion);
			builder.Append((" "));
			responseCode = statusCode;
			builder.Append((object)responseCode);
			builder.Append((" "));
			builder.Append(statusText);
			string responseLine = builder.ToString();
			return responseLine;
		}

		/// <summary>
		/// This method returns a string representation of the response line of the HTTP response.
		/// </summary>
		
		public override string GetRedirectUrl()
		{
			// Builds the same status line as GetResponseHeaders, from the same fields.
			int responseCode = 999;
			TextBuilder builder = (new TextBuilder());
			builder.Append(("HTTP/"));
			builder.Append(this.responseVersion);
			builder.Append((" "));
			responseCode = statusCode;
			builder.Append((object)responseCode);
			builder.Append((" "));
			builder.Append(statusText);
			string responseLine = builder.ToString();
			return responseLine;
		}

		/// <summary>
		/// This method returns the status code of the HTTP response.
		/// </summary>
		
		public override int GetStatusCode()
		{
			int responseCode = statusCode;
			return responseCode;
		}

		/// <summary>
		/// This method returns a string containing the content type of the response.
		/// </summary>
		
		public override string GetResponseEncoding()
		{
			// Reads the header stored by Send or ValidateRequest. A missing or non-string entry
			// gives null.
			object contentType = this.FormFields.Get(("content-type"));

			if (contentType is string)
			{
				return ((string)contentType);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// This method returns a string containing the body of the response.
		/// </summary>
		
		public override string ReadResponseString()
		{
			// RequestId holds the decoded response text set by Send or ValidateRequest. It is null
			// after a fresh Send until a body is decoded.
			string responseBody = this.RequestId;
			return responseBody;
		}

		/// <summary>
		/// This method returns a byte array representing the returned binary data
		/// of the response body.
		/// </summary>
		
		public override byte[] ReadResponseBytes()
		{
			byte[] responseBody = this.Payload;
			return responseBody;
		}

		/// <summary>
		/// Returns a Stream version of the response body.
		/// </summary>
		
		public override Stream ReadResponseStream()
		{
			if (this.RequestId != null)
			{
				// The text is re-encoded with TextEncoding, so the stream can differ from Payload
				// when the body was decoded with another charset. It returns null when there is no
				// text.
				return new MemoryStream(StringUtil.GetBytes(this.RequestId, this.TextEncoding));
			}

			return null;
		}

		/// <summary>
		/// This method takes a collection of key/value pairs and generates a multipart/form-data
		/// request body from it.
		/// </summary>
		
		private string BuildMultipartBody(IKeyReference fields)
		{
			TextBuilder body = (new TextBuilder());
			KeyIterator keys = fields.Keys();

			while (keys.HasNext())
			{
				string name = (string)keys.Next();

				// Each field is written as a Content-Disposition header, a blank line, the escaped
				// value, a LF, then the boundary line and a LF. This matches the leading boundary
				// that Send writes.
				string header = ((("Content-Disposition: form-data; name=\"") + name + ("\"") + ("\n\n")));

				// Creates the boundary lazily, so Data is filled before its first use on the next
				// lines.
				if (StringUtil.IsNullOrEmpty(base.Encoding))
				{
					this.GenerateBoundary();
				}

				body.Append(header);
				body.Append(StringUtil.Escape((string)fields.Get(name)));
				body.Append('\n');
				body.Append(StringUtil.GetString(this.Data, this.TextEncoding));
				body.Append('\n');
			}

			string requestBody = body.ToString();
			return requestBody;
		}

		/// <summary>
		/// This method takes an input name and file name and adds the file contents to the output
		/// so it can be included in a multipart/form-data request.
		/// </summary>
		
		public override void AddQueryParameter(string name, string fileName)
		{
			// The file part's name is the name argument and its filename is fileName. The file
			// bytes are read through the connection.
			string fileFrom = fileName;
			string fileTo = name;
			string fileHeader = (("Content-Disposition: form-data; name=\"") + (fileTo) + ("\"; filename=\"") + (fileFrom) + ("\"\n" + "Content-Type: application/octet-stream\n\n"));

			// Offset is taken before the header is appended. Each append grows Prefix with
			// ResizeBuffer and copies into the new tail.
			int offset = this.Prefix.Length;

			if (StringUtil.IsNullOrEmpty(base.Encoding))
			{
				this.GenerateBoundary();
			}

			byte[] header = StringUtil.GetBytes(fileHeader, this.TextEncoding);

			this.Prefix = this.ResizeBuffer(this.Prefix, this.Prefix.Length + header.Length);

			this.CopyBytesInto(header, this.Prefix, offset);

			byte[] fileContent = new byte[0];

			try
			{
				fileContent = StringUtil.ReadFileBytes(Connection, fileFrom);
			}
			catch (Exception ex)
			{
				throw (new QbxmlException(ex.Message));
			}

			offset = this.Prefix.Length;

			this.Prefix = this.ResizeBuffer(this.Prefix, this.Prefix.Length + fileContent.Length);
			this.CopyBytesInto(fileContent, this.Prefix, offset);

			// Closes the part with LF, the boundary and LF. For example, with Prefix at 180 bytes
			// and a 40-byte Data, the result is 222 bytes: LF at 180, Data at 181 to 220, and LF
			// at 221.
			offset = this.Prefix.Length;
			this.Prefix = this.ResizeBuffer(this.Prefix, this.Prefix.Length + this.Data.Length + 2);

			this.Prefix[offset] = 10;
			this.CopyBytesInto(this.Data, this.Prefix, offset + 1);
			this.Prefix[this.Data.Length + offset + 1] = 10;
		}

		/// <summary>
		/// This method records the status code and status text of the response.
		/// </summary>
		
		public void SetStatus(int code, string text)
		{
			// Forwards the status first, then records it for GetStatusCode and the status line.
			if (this.eventSink != null)
			{
				this.eventSink.SetStatus(code, text);
			}

			statusCode = code;
			statusText = text;
		}

		/// <summary>
		/// OnMessage, OnStatusInfo, OnSignal, OnHeader, OnHttpEvent and OnDataReceived only forward
		/// to eventSink and keep no state of their own.
		/// </summary>
		public void OnMessage(string message, int code, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.OnMessage(message, code, text);
			}
		}

		public void OnStatusInfo(int code, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.OnStatusInfo(code, text);
			}
		}

		public void OnSignal(int signal)
		{
			if (this.eventSink != null)
			{
				this.eventSink.OnSignal(signal);
			}
		}

		public void OnResponseComplete(int code, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.OnResponseComplete(code, text);
			}

			// The final status is recorded only when StringUtil.SuppressStatus returns false.
			if (!StringUtil.SuppressStatus())
			{
				statusCode = code;
				statusText = text;
			}
		}

		public void OnHeader(string name, string value)
		{
			if (this.eventSink != null)
			{
				this.eventSink.OnHeader(name, value);
			}
		}

		/// <summary>
		/// After the sink has run, following redirects forces accept[0] to true. It also clears the
		/// headers and cookies collected so far, so only the final response's values remain.
		/// </summary>
		public void OnResetSession(string location, bool[] accept)
		{
			if (this.eventSink != null)
			{
				this.eventSink.OnResetSession(location, accept);
			}

			if (this.FollowRedirects)
			{
				accept[0] = true;
				this.FormFields.Clear();
				this.Files.Clear();
			}
		}

		/// <summary>
		/// This method stores a cookie received from the server.
		/// </summary>
		
		public void AddCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (this.eventSink != null)
			{
				this.eventSink.AddCookie(name, value, expires, domain, path, secure);
			}

			// The stored cookie is the value followed by whichever of expires, domain, path and
			// secure are present, and the name is not included. For example, "v; path=/; secure".
			string cookie = value;

			if (!StringUtil.IsNullOrEmpty(expires))
			{
				cookie = cookie + ("; expires=") + expires;
			}

			if (!StringUtil.IsNullOrEmpty(domain))
			{
				cookie = cookie + ("; domain=") + domain;
			}

			if (!StringUtil.IsNullOrEmpty(path))
			{
				cookie = cookie + ("; path=") + path;
			}

			if (secure)
			{
				cookie += ("; secure");
			}

			// A repeated cookie name turns the single string into a LineItemList that holds every
			// value in arrival order.
			if (this.Files.ContainsKey(name))
			{
				if (this.Files.Get(name) is LineItemList)
				{
					((LineItemList)this.Files.Get(name)).Add(cookie);
				}
				else
				{
					// Transform this into a list.
					LineItemList values = (new LineItemList());
					values.Add((string)this.Files.Get(name));
					values.Add(cookie);
					this.Files.Remove(name);
					this.Files.Put((name), values);
				}
			}
			else
			{
				this.Files.Put((name), cookie);
			}
		}

		public void SetVersionAndStatus(string version, int code, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.SetVersionAndStatus(version, code, text);
			}

			// Overwrites the version, code and text together, so the status line stays consistent.
			this.responseVersion = version;
			statusCode = code;
			statusText = text;
		}

		public void OnHttpEvent(int eventCode)
		{
			if (this.eventSink != null)
			{
				this.eventSink.OnHttpEvent(eventCode);
			}
		}

		public void OnDataReceived(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.OnDataReceived(direction, bytesTransferred, percentDone, text);
			}
		}

		public void AddRawHeader(string header)
		{
			if (this.eventSink != null)
			{
				this.eventSink.AddRawHeader(header);
			}

			// Kept after forwarding, whether or not a sink is set.
			this.rawHeaders.Add(header);
		}

		public void SetBodyData(byte[] data, string path, string domain, string name, bool[] accept)
		{
			try
			{
				// ResponseFilter may change accept[0]. Any exception is ignored and leaves
				// accept[0] as it was before the sink is called.
				accept[0] = ResponseFilter.Apply(Connection, data, accept[0]);
			}
			catch (Exception)
			{
			}

			if (this.eventSink != null)
			{
				this.eventSink.SetBodyData(data, path, domain, name, accept);
			}

			// Stores the body data along with the path and domain passed in by the builder.
			this.binaryData = data;
			this.Domain = domain;
			this.Path = path;
		}

		/// <summary>
		/// Returns a new array of the given size holding the first min(size, source length) bytes.
		/// Growing 3 bytes to 5 leaves two zero bytes at the end, and shrinking truncates.
		/// </summary>
		public byte[] ResizeBuffer(byte[] source, int size)
		{
			byte[] tempArray = new byte[size];
			int count = size < source.Length ? size : source.Length;
			for (int i = 0; i < count; ++i)
			{
				tempArray[i] = source[i];
			}
			return tempArray;
		}

		/// <summary>
		/// Copies only as many bytes as fit after offset. With a 10-byte target, offset 8 and 5
		/// source bytes, 2 bytes are copied. An offset past the end copies nothing.
		/// </summary>
		public void CopyBytesInto(byte[] source, byte[] target, int offset)
		{
			int count = target.Length - offset;
			count = count < source.Length ? count : source.Length;
			for (int i = 0; i < count; ++i)
			{
				target[offset + i] = source[i];
			}
		}

		/// <summary>
		/// This method returns the user agent string sent with each request.
		/// </summary>
		
		public string GetUserAgent()
		{
			// Returns the fixed UserAgent2 field. Send passes it through Config on every request.
			string userAgent = this.UserAgent2;
			return userAgent;
		}
		
		#endregion
	}
	#endregion
}
