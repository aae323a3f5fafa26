using System.Collections.Generic;

namespace QuickBooksRequests {
	/// <summary>
	/// An element of a document parsed by XmlRequestBase, with the offsets of its
	/// outer (cxk..A) and inner (cxl..cxm) xml in the parsed text.
	/// </summary>
	internal sealed class XmlNode {
		internal string name;
		internal string text = "";
		internal XmlNode parent;
		internal List<XmlNode> children = new List<XmlNode>();
		/// <summary>
		/// The attributes (XmlAttribute).
		/// </summary>
		internal ConnectionList u = new ConnectionList();
		internal int cxk;
		internal int A;
		internal int cxl;
		internal int cxm;

		internal XmlNode(string name, XmlNode parent) {
			this.name = name;
			this.parent = parent;
		}

		public string GetName() {
			return this.name;
		}

		public string a() {
			return this.GetName();
		}

		/// <summary>
		/// The text of the element (trimmed when it also holds child elements).
		/// </summary>
		public string GetText() {
			return this.children.Count == 0 ? this.text : this.text.Trim();
		}

		public string K() {
			return this.GetText();
		}

		public int GetChildCount() {
			return this.children.Count;
		}

		public int p() {
			return this.GetChildCount();
		}

		/// <summary>
		/// The child elements.
		/// </summary>
		public ConnectionList M() {
			ConnectionList list = new ConnectionList();
			foreach (XmlNode child in this.children) {
				list.Add(child);
			}
			return list;
		}

		/// <summary>
		/// The first child element with the given name, or null.
		/// </summary>
		public XmlNode l(string childName) {
			foreach (XmlNode child in this.children) {
				if (child.name == childName) {
					return child;
				}
			}
			return null;
		}
	}
}
