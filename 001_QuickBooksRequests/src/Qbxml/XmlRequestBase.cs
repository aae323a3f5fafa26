using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace QuickBooksRequests {
	/// <summary>
	/// The XML parser of the components: System.Xml reads the text; this class keeps
	/// the element tree (with each element's place in the text), moves a cursor over
	/// it with simple XPaths ("/a/b[2]", "/[1]", "..", relative names) and reports
	/// the elements and their text to an IDataSink as they are read.
	/// </summary>
	internal class XmlRequestBase {
		private IDataSink sink;
		private bool buildDom = true;
		private bool validate = true;
		private bool notifyAll = false;
		/// <summary>
		/// The parsed document; its children are the top-level elements.
		/// </summary>
		private XmlNode document;
		private string xpath = "";

		/// <summary>
		/// The text of the last parsed document.
		/// </summary>
		internal string r;

		/// <summary>
		/// The current element.
		/// </summary>
		internal XmlNode cgs;

		public XmlRequestBase(object sink, object syncRoot) {
			this.sink = sink as IDataSink;
		}

		public void Reset() {
			this.document = null;
			this.cgs = null;
			this.r = null;
			this.xpath = "";
		}

		public void uA() {
			this.Reset();
		}

		public void SetBuildDom(bool value) {
			this.buildDom = value;
		}

		public void sV(bool value) {
			this.SetBuildDom(value);
		}

		/// <summary>
		/// Whether invalid characters are rejected.
		/// </summary>
		public void SetValidate(bool value) {
			this.validate = value;
		}

		/// <summary>
		/// Whether whitespace, comments and processing instructions are reported too.
		/// </summary>
		public void SetNotifyAll(bool value) {
			this.notifyAll = value;
		}

		public void Parse(string text) {
			this.Reset();
			this.r = text;
			this.document = new XmlNode("", null);
			int start = System.Math.Max(text.IndexOf('<'), 0);
			List<int> lines = new List<int>();
			lines.Add(0);
			for (int i = start; i < text.Length; i++) {
				if (text[i] == '\n' || (text[i] == '\r' && (i + 1 == text.Length || text[i + 1] != '\n'))) {
					lines.Add(i + 1 - start);
				}
			}
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			settings.CheckCharacters = this.validate;
			XmlNode current = this.document;
			try {
				using (XmlReader reader = XmlReader.Create(new StringReader(text.Substring(start)), settings)) {
					IXmlLineInfo info = (IXmlLineInfo)reader;
					while (reader.Read()) {
						int pos = start + lines[info.LineNumber - 1] + info.LinePosition - 1;
						switch (reader.NodeType) {
						case XmlNodeType.Element:
							XmlNode node = new XmlNode(reader.Name, current);
							node.cxk = pos - 1;
							node.cxl = TagEnd(text, pos);
							bool empty = reader.IsEmptyElement;
							string ns = reader.NamespaceURI, local = reader.LocalName, qname = reader.Name;
							while (reader.MoveToNextAttribute()) {
								node.u.Add(new XmlAttribute(reader.Name, reader.Value));
							}
							if (this.buildDom) {
								current.children.Add(node);
							}
							this.cgs = node;
							if (this.sink != null) {
								this.sink.WriteEntry(ns, local, qname, empty);
							}
							if (empty) {
								node.cxm = node.A = node.cxl;
								if (this.sink != null) {
									this.sink.WriteRecord(ns, local, qname, true);
								}
							} else {
								current = node;
							}
							break;
						case XmlNodeType.EndElement:
							current.cxm = pos - 2;
							current.A = text.IndexOf('>', pos) + 1;
							if (this.sink != null) {
								this.sink.WriteRecord(reader.NamespaceURI, reader.LocalName, reader.Name, false);
							}
							current = current.parent;
							break;
						case XmlNodeType.Text:
						case XmlNodeType.CDATA:
							current.text += reader.Value;
							if (this.sink != null) {
								this.sink.WriteBlob(TextCodec.GetBytes(System.Security.SecurityElement.Escape(reader.Value)));
							}
							break;
						case XmlNodeType.Whitespace:
						case XmlNodeType.SignificantWhitespace:
							current.text += reader.Value;
							if (this.sink != null && this.notifyAll) {
								this.sink.WriteName(reader.Value);
							}
							break;
						case XmlNodeType.Comment:
							if (this.sink != null && this.notifyAll) {
								this.sink.WriteText(reader.Value);
							}
							break;
						case XmlNodeType.ProcessingInstruction:
							if (this.sink != null && this.notifyAll) {
								this.sink.WriteSource(reader.Name + " " + reader.Value);
							}
							break;
						}
					}
				}
			}
			catch (XmlException ex) {
				throw new SdkException(204, "Invalid XML markup: " + ex.Message);
			}
			this.cgs = this.Resolve("/");
			this.xpath = "/";
		}

		public void sd(string text) {
			this.Parse(text);
		}

		/// <summary>
		/// Position after the '>' that closes the tag whose name starts at pos.
		/// </summary>
		private static int TagEnd(string text, int pos) {
			char quote = '\0';
			for (; pos < text.Length; pos++) {
				char c = text[pos];
				if (quote != '\0') {
					if (c == quote) {
						quote = '\0';
					}
				} else if (c == '"' || c == '\'') {
					quote = c;
				} else if (c == '>') {
					return pos + 1;
				}
			}
			return pos;
		}

		/// <summary>
		/// The element an XPath leads to, or null. "/" and "/[1]" are the top element.
		/// </summary>
		private XmlNode Resolve(string path) {
			if (this.document == null) {
				return null;
			}
			XmlNode node = path.StartsWith("/") ? this.document : this.cgs;
			if (node == null) {
				return null;
			}
			foreach (string step in path.Split('/')) {
				if (step.Length == 0 || step == ".") {
					continue;
				}
				if (step == "..") {
					node = node.parent ?? this.document;
					continue;
				}
				string name = step;
				int index = 1;
				int open = step.IndexOf('[');
				if (open >= 0) {
					name = step.Substring(0, open);
					string selector = step.Substring(open + 1).TrimEnd(']');
					if (selector == "last()") {
						index = -1;
					} else if (!int.TryParse(selector, out index)) {
						return null;
					}
				}
				XmlNode found = null;
				int count = 0;
				foreach (XmlNode child in node.children) {
					if (name.Length == 0 || name == "*" || child.name == name) {
						count++;
						if (count == index || index == -1) {
							found = child;
						}
						if (count == index) {
							break;
						}
					}
				}
				if (found == null) {
					return null;
				}
				node = found;
			}
			if (node == this.document) {
				return node.children.Count > 0 ? node.children[0] : null;
			}
			return node;
		}

		protected XmlNode Current() {
			if (this.cgs == null) {
				throw new SdkException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			return this.cgs;
		}

		public void SetXPath(string path) {
			XmlNode node = this.Resolve(path);
			if (node == null) {
				if (this.document == null) {
					throw new SdkException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
				}
				throw new SdkException(208, "No such element: " + path);
			}
			this.cgs = node;
			this.xpath = path.StartsWith("/") ? path : this.xpath + "/" + path;
		}

		public void sy(string path) {
			this.SetXPath(path);
		}

		public string GetXPath() {
			return this.xpath;
		}

		public bool HasXPath(string path) {
			return this.Resolve(path) != null;
		}

		/// <summary>
		/// Moves to an XPath if it leads to an element; false, the cursor staying, when it does not.
		/// </summary>
		public bool sX(string path) {
			if (!this.HasXPath(path)) {
				return false;
			}
			this.SetXPath(path);
			return true;
		}

		/// <summary>
		/// The element an XPath leads to, or null; the cursor does not move.
		/// </summary>
		public XmlNode si(string path) {
			return this.Resolve(path);
		}

		public ConnectionList GetChildren() {
			return this.Current().M();
		}

		public ConnectionList um() {
			return this.GetChildren();
		}

		public int GetChildCount() {
			return this.Current().GetChildCount();
		}

		public string GetElementName() {
			return this.Current().name;
		}

		public string GetText() {
			return this.Current().GetText();
		}

		public string GetInnerXml() {
			return this.R(this.Current().cxl, this.Current().cxm);
		}

		/// <summary>
		/// The xml of the current element, its own tags included.
		/// </summary>
		public string uL() {
			return this.R(this.Current().cxk, this.Current().A);
		}

		/// <summary>
		/// The value of an attribute of the current element, "" when it has none of that name.
		/// </summary>
		public string GetAttribute(string name) {
			foreach (XmlAttribute attribute in this.Current().u) {
				if (attribute.a() == name) {
					return attribute.c();
				}
			}
			return "";
		}

		public int GetAttributeCount() {
			return this.Current().u.Count;
		}

		public string GetAttributeName(int index) {
			return ((XmlAttribute)this.Current().u[index]).a();
		}

		public string GetAttributeValue(int index) {
			return ((XmlAttribute)this.Current().u[index]).c();
		}

		/// <summary>
		/// The parsed text between two offsets.
		/// </summary>
		public string R(int start, int end) {
			return this.r.Substring(start, end - start);
		}
	}
}
