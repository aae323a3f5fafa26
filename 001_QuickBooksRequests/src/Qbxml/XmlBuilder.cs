using System.Text;

namespace QuickBooksRequests {
	/// <summary>
	/// Buffer in which a qbXML request body is put together.
	/// </summary>
	internal sealed class XmlBuilder {
		private StringBuilder buffer = new StringBuilder();

		public void sq(string text) {
			this.buffer.Append(text);
		}

		public string y() {
			return this.buffer.ToString();
		}
	}
}
