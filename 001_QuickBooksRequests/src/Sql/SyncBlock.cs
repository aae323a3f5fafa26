using System.Collections;
using System.Collections.Specialized;

namespace QuickBooksRequests
{
	/// <summary>
	/// One &lt;sync&gt; block of an updategram: the row changes run together. In bulk mode
	/// (more than one change) every change is inserted into the table [U#Temp] and W() of the
	/// first change is the statement that applies the temp table to U.
	/// </summary>
	internal class SyncBlock
	{
		internal const string Namespace = "urn:schemas-microsoft-com:xml-updategram";

		private ItemList<Change> changes = new ItemList<Change>();

		internal void Add(System.Xml.XmlElement before, System.Xml.XmlElement after)
		{
			this.changes.Add(new Change(before, after));
		}

		/// <summary>Number of changes.</summary>
		public int c()
		{
			return this.changes.Count;
		}

		public Change c(int index)
		{
			return this.changes[index];
		}

		/// <summary>Whether all changes are of the same kind (needed for bulk mode).</summary>
		public bool H()
		{
			foreach (Change change in this.changes)
			{
				if (change.Kind != this.changes[0].Kind)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// One row change: INSERT (after only), DELETE (before only) or UPDATE (both).
		/// </summary>
		internal class Change
		{
			/// <summary>The table.</summary>
			public string U;
			/// <summary>The parameter values of the statement a() returns.</summary>
			public KeyedCollection<string, string> w = new KeyedCollection<string, string>();
			internal SqlStatement.StatementKind Kind;
			private OrderedDictionary before;
			private OrderedDictionary after;
			private int parameterCount;

			internal Change(System.Xml.XmlElement before, System.Xml.XmlElement after)
			{
				this.U = (after ?? before).LocalName;
				this.before = Values(before);
				this.after = Values(after);
				this.Kind = before == null ? SqlStatement.StatementKind.INSERT : (after == null ? SqlStatement.StatementKind.DELETE : SqlStatement.StatementKind.UPDATE);
			}

			/// <summary>The statement of the change; in bulk mode the insert into the temp table.</summary>
			public string a(bool bulk)
			{
				ReplicationMode mode = ReplicationMode.Default;
				this.w = new KeyedCollection<string, string>();
				this.parameterCount = 0;
				if (bulk || this.Kind == SqlStatement.StatementKind.INSERT)
				{
					OrderedDictionary values = bulk ? this.BulkColumns() : this.after;
					string names = "";
					string parameters = "";
					foreach (DictionaryEntry entry in values)
					{
						names += (names.Length > 0 ? ", " : "") + mode.E((string)entry.Key);
						parameters += (parameters.Length > 0 ? ", " : "") + this.Parameter((string)entry.Value);
					}
					return "INSERT INTO " + mode.E(bulk ? this.U + "#Temp" : this.U) + " (" + names + ") VALUES (" + parameters + ")";
				}
				string where = "";
				foreach (DictionaryEntry entry in this.before)
				{
					where += (where.Length > 0 ? " AND " : "") + mode.E((string)entry.Key) + " = " + this.Parameter((string)entry.Value);
				}
				if (this.Kind == SqlStatement.StatementKind.DELETE)
				{
					return "DELETE FROM " + mode.E(this.U) + " WHERE " + where;
				}
				string set = "";
				foreach (DictionaryEntry entry in this.after)
				{
					set += (set.Length > 0 ? ", " : "") + mode.E((string)entry.Key) + " = " + this.Parameter((string)entry.Value);
				}
				return "UPDATE " + mode.E(this.U) + " SET " + set + " WHERE " + where;
			}

			/// <summary>The statement that applies the bulk temp table to the table.</summary>
			public string W()
			{
				ReplicationMode mode = ReplicationMode.Default;
				string columns = "";
				foreach (string column in this.BulkColumns().Keys)
				{
					columns += (columns.Length > 0 ? ", " : "") + mode.E(column);
				}
				string select = "SELECT " + columns + " FROM " + mode.E(this.U + "#Temp");
				switch (this.Kind)
				{
					case SqlStatement.StatementKind.DELETE:
						return "DELETE FROM " + mode.E(this.U) + " WHERE EXISTS " + select;
					case SqlStatement.StatementKind.UPDATE:
						return "UPDATE " + mode.E(this.U) + " (" + columns + ") " + select;
					default:
						return "INSERT INTO " + mode.E(this.U) + " (" + columns + ") " + select;
				}
			}

			/// <summary>The columns of the temp table row: the new values, then the old ones not changed.</summary>
			private OrderedDictionary BulkColumns()
			{
				OrderedDictionary columns = new OrderedDictionary();
				foreach (OrderedDictionary values in new OrderedDictionary[] { this.after, this.before })
				{
					foreach (DictionaryEntry entry in values)
					{
						if (!columns.Contains(entry.Key))
						{
							columns.Add(entry.Key, entry.Value);
						}
					}
				}
				return columns;
			}

			private string Parameter(string value)
			{
				string name = "p" + ++this.parameterCount;
				this.w.e(name, value);
				return "@" + name;
			}

			/// <summary>The column values of a row element: its attributes and text child elements.</summary>
			private static OrderedDictionary Values(System.Xml.XmlElement row)
			{
				OrderedDictionary values = new OrderedDictionary();
				if (row == null)
				{
					return values;
				}
				foreach (System.Xml.XmlAttribute attribute in row.Attributes)
				{
					if (attribute.NamespaceURI != Namespace && attribute.Prefix != "xmlns" && attribute.Name != "xmlns")
					{
						values[attribute.LocalName] = attribute.Value;
					}
				}
				foreach (System.Xml.XmlNode child in row.ChildNodes)
				{
					if (child is System.Xml.XmlElement)
					{
						values[child.LocalName] = child.InnerText;
					}
				}
				return values;
			}
		}
	}
}
