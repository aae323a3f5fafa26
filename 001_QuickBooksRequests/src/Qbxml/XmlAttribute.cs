namespace QuickBooksRequests {
	/// <summary>
	/// An attribute of an element parsed by XmlRequestBase.
	/// </summary>
	internal sealed class XmlAttribute {
		private string name;
		private string value;

		internal XmlAttribute(string name, string value) {
			this.name = name;
			this.value = value;
		}

		public string a() {
			return this.name;
		}

		public string c() {
			return this.value;
		}
	}
}
