namespace QuickBooksRequests
{
	/// <summary>
	/// Reads an updategram: each &lt;sync&gt; element (namespace
	/// urn:schemas-microsoft-com:xml-updategram) is one SyncBlock. Its &lt;before&gt; and
	/// &lt;after&gt; elements hold rows, one element per row named after the table, with the
	/// column values as attributes or child elements. Rows of the same table paired in order
	/// (or by the updg:id attribute) are updates, unpaired &lt;before&gt; rows deletes and unpaired
	/// &lt;after&gt; rows inserts.
	/// </summary>
	internal class SyncBlockReader
	{
		private string text;

		public SyncBlockReader(string text)
		{
			this.text = text;
		}

		public SyncBlock[] B()
		{
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			document.LoadXml(this.text);
			ItemList<SyncBlock> blocks = new ItemList<SyncBlock>();
			foreach (System.Xml.XmlNode sync in document.GetElementsByTagName("sync", SyncBlock.Namespace))
			{
				ItemList<System.Xml.XmlElement> before = new ItemList<System.Xml.XmlElement>();
				ItemList<System.Xml.XmlElement> after = new ItemList<System.Xml.XmlElement>();
				foreach (System.Xml.XmlNode part in sync.ChildNodes)
				{
					if (part.NamespaceURI == SyncBlock.Namespace && (part.LocalName == "before" || part.LocalName == "after"))
					{
						foreach (System.Xml.XmlNode row in part.ChildNodes)
						{
							if (row is System.Xml.XmlElement)
							{
								(part.LocalName == "before" ? before : after).Add((System.Xml.XmlElement)row);
							}
						}
					}
				}
				SyncBlock block = new SyncBlock();
				for (int index = 0; index < before.Count; index++)
				{
					System.Xml.XmlElement match = FindMatch(before[index], after);
					if (match != null)
					{
						after.Remove(match);
					}
					block.Add(before[index], match);
				}
				foreach (System.Xml.XmlElement row in after)
				{
					block.Add(null, row);
				}
				blocks.Add(block);
			}
			return blocks.ToArray();
		}

		private static System.Xml.XmlElement FindMatch(System.Xml.XmlElement row, ItemList<System.Xml.XmlElement> after)
		{
			string id = row.GetAttribute("id", SyncBlock.Namespace);
			foreach (System.Xml.XmlElement candidate in after)
			{
				if (id.Length > 0 ? id == candidate.GetAttribute("id", SyncBlock.Namespace) : candidate.LocalName == row.LocalName)
				{
					return candidate;
				}
			}
			return null;
		}
	}
}
