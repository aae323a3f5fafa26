namespace QuickBooksRequests {
	/// <summary>
	/// The XML parser as the profile reader and the XML table writer use it.
	/// </summary>
	internal sealed class XPathSegments : XmlRequestBase {
		public XPathSegments(object sink, object syncRoot) : base(sink, syncRoot) {
		}

		public string F(int index) {
			return this.GetAttributeName(index);
		}

		public string v(int index) {
			return this.GetAttributeValue(index);
		}
	}
}
