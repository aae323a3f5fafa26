namespace QuickBooksRequests {
	/// <summary>
	/// An xml namespace declaration: a prefix bound to a uri.
	/// </summary>
	internal sealed class NamespaceDeclaration {
		public string Prefix;
		public string Uri;

		public NamespaceDeclaration() {
		}

		public NamespaceDeclaration(string declaration) {
			this.Parse(declaration);
		}

		/// <summary>
		/// Reads "xmlns:prefix=uri" (the uri may be quoted); Prefix stays null for anything else.
		/// </summary>
		public void Parse(string declaration) {
			this.Prefix = null;
			this.Uri = null;
			int equals = declaration.IndexOf('=');
			if (equals > 6 && declaration.StartsWith("xmlns:")) {
				this.Prefix = declaration.Substring(6, equals - 6).Trim();
				this.Uri = declaration.Substring(equals + 1).Trim().Trim('"', '\'');
			}
		}

		public void h(string prefix, string uri) {
			this.Prefix = prefix;
			this.Uri = uri;
		}

		/// <summary>
		/// The declaration as an xml attribute: xmlns:prefix="uri".
		/// </summary>
		public string s {
			get { return "xmlns:" + this.Prefix + "=\"" + XmlTextCodec.EscapeXml(this.Uri) + "\""; }
		}
	}
}
