namespace QuickBooksRequests {
	/// <summary>
	/// The XML parser as the script engine and request builders use it, with their
	/// short names for the cursor API of XmlRequestBase.
	/// </summary>
	internal sealed class XmlElementNode : XmlRequestBase {
		public XmlElementNode() : base(null, null) {
		}

		/// <summary>
		/// Reads or writes a parser setting. The ones callers pass (CacheContent=true,
		/// ResolveXPathOnSet=false) describe how this parser always works.
		/// </summary>
		public string Config(string setting) {
			return "";
		}

		public string v(string setting) {
			return this.Config(setting);
		}

		public void Q(string text) {
			this.Parse(text);
		}

		public void S(string path) {
			this.SetXPath(path);
		}

		public int v() {
			return this.GetChildCount();
		}

		public string O() {
			return this.GetText();
		}

		public string O(string attributeName) {
			return this.GetAttribute(attributeName);
		}

		public string M() {
			return this.GetElementName();
		}

		/// <summary>
		/// The xml of the current element, its own tags included.
		/// </summary>
		public string p() {
			return this.uL();
		}

		/// <summary>
		/// The name of a child element of the current element.
		/// </summary>
		public string J(int index) {
			return this.Current().children[index].name;
		}

		/// <summary>
		/// The text of a child element of the current element.
		/// </summary>
		public string R(int index) {
			return this.Current().children[index].GetText();
		}

		public string GetPrefix() {
			return Prefix(this.GetElementName());
		}

		public string GetAttributePrefix(int index) {
			return Prefix(this.GetAttributeName(index));
		}

		private static string Prefix(string name) {
			int colon = name.IndexOf(':');
			return colon < 0 ? "" : name.Substring(0, colon);
		}
	}
}
