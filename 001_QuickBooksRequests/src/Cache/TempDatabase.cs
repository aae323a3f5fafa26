using System.Collections.Generic;
using System.Data;

namespace QuickBooksRequests
{
	/// <summary>
	/// Client of the connection's temp database, where the "#TEMP" tables live (rows for bulk inserts,
	/// LastResultInfo, client-side filtering of a page of results). The temp database is the connection's
	/// SQLite TempDatabase, or its in-memory command cache when the MemoryTempDB setting is on. Tables are
	/// named without their "#TEMP" suffix there.
	/// </summary>
	internal class TempDatabase
	{
		/// <summary>Where an INSERT/UPDATE/DELETE/UPSERT ... SELECT statement takes its rows from.</summary>
		internal enum TableKind
		{
			None,
			Bulk
		}

		private MetadataCacheConnection connection;

		public TempDatabase(IDocumentModel document)
		{
			this.connection = ProviderHelpers.GetConnectionFromCommand(document);
		}

		/// <summary>Bulk when the query selects its rows from a temp table (TempSelectTable).</summary>
		public static TableKind r(IPropertyMap query)
		{
			string table = query == null ? null : query.PX("TempSelectTable");
			return !StringUtil.wG(table) && SchemaInfo.IsTempTable(table) ? TableKind.Bulk : TableKind.None;
		}

		/// <summary>All rows of a temp table (none when it does not exist).</summary>
		public IPropertyMap[] l(string table)
		{
			return this.v(table, null, null, false);
		}

		/// <summary>SELECT [DISTINCT] columns FROM table [WHERE where] on a temp table (no rows when it does not exist).</summary>
		public IPropertyMap[] v(string table, string where, string columns, bool distinct)
		{
			string sql = "SELECT " + (distinct ? "DISTINCT " : "") + (StringUtil.wG(columns) ? "*" : columns)
				+ " FROM [" + Name(table).Replace("]", "]]") + "]" + (StringUtil.wG(where) ? "" : " WHERE " + where);
			if (IsInMemory())
			{
				return ReadRows(this.connection.CommandCache.BuildCommand(SqlStatement.E(sql), new ItemList<NamedValue>())).ToArray();
			}
			QueryCache db = this.Open();
			try
			{
				if (!db.TableExists(Name(table)))
				{
					return new IPropertyMap[0];
				}
				return this.Query(db, db.BuildSql(SqlStatement.E(sql))).ToArray();
			}
			finally
			{
				db.ReleaseConnection();
			}
		}

		/// <summary>
		/// Filters a page of rows on the client: stores them (the columns of the schema) in a temp table named
		/// after the table and returns those that match the filter (a WHERE condition). The caller drops the
		/// table afterwards (j).
		/// </summary>
		public ItemList<IPropertyMap> O(ItemList<IPropertyMap> rows, ItemList<IPropertyMap> schema, string table, string filter, DatabaseClient cacheClient)
		{
			if (StringUtil.wG(filter) || rows.I() == 0)
			{
				return rows;
			}
			QueryCache db = this.Open();
			DatabaseClient client = db.GetConnectionManager();
			string name = client.QuoteIdentifier(Name(table));
			try
			{
				db.DropTable(Name(table));
				TextBuilder create = new TextBuilder();
				TextBuilder insert = new TextBuilder();
				TextBuilder values = new TextBuilder();
				for (int i = 0; i < schema.Count; i++)
				{
					string separator = i > 0 ? ", " : "";
					string column = client.QuoteIdentifier(SchemaInfo.GetColumnName(schema[i]));
					create.Append(separator).Append(column).Append(" ").Append(client.GetSizedTypeDeclaration(SchemaInfo.GetSystemDataTypeName(schema[i]), SchemaInfo.GetColumnSize(schema[i])));
					insert.Append(separator).Append(column);
					values.Append(separator).Append(client.GetParameterPrefix()).Append("p" + i);
				}
				db.ExecuteNonQuery("CREATE TABLE " + name + " (" + create + ")", null);
				string insertSql = "INSERT INTO " + name + " (" + insert + ") VALUES (" + values + ")";
				client.SetAutoCommit(false);
				foreach (IPropertyMap row in rows)
				{
					ItemList<NamedValue> parameters = new ItemList<NamedValue>();
					for (int i = 0; i < schema.Count; i++)
					{
						NamedValue value = new NamedValue("p" + i, row.PX(SchemaInfo.GetColumnName(schema[i])));
						value.TypeName = SchemaInfo.GetSystemDataTypeName(schema[i]);
						parameters.Add(value);
					}
					db.ExecuteNonQuery(insertSql, parameters);
				}
				client.CommitTransaction();
				return this.Query(db, "SELECT * FROM " + name + " WHERE " + filter);
			}
			finally
			{
				db.ReleaseConnection();
			}
		}

		/// <summary>Drops a temp table, if it exists.</summary>
		public void j(string table)
		{
			if (IsInMemory())
			{
				this.connection.CommandCache.BuildCommand(SqlStatement.E("DROP TABLE [" + Name(table).Replace("]", "]]") + "]"), new ItemList<NamedValue>());
				return;
			}
			QueryCache db = this.Open();
			try
			{
				db.DropTable(Name(table));
			}
			finally
			{
				db.ReleaseConnection();
			}
		}

		private static bool IsInMemory()
		{
			return OperationRegistry.ConnectionSettings.GetBool("MemoryTempDB", false);
		}

		private static string Name(string table)
		{
			return SchemaInfo.StripTableSuffix(table);
		}

		private QueryCache Open()
		{
			QueryCache db = this.connection.TempDatabase ?? this.connection.CreateTempDatabase();
			db.OpenConnection();
			return db;
		}

		private ItemList<IPropertyMap> Query(QueryCache db, string sql)
		{
			IDataReader reader = db.ExecuteReader(sql, CommandBehavior.Default, null);
			try
			{
				return SchemaInfo.ReadRows(reader, this.connection);
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>The rows of a reader of the in-memory temp database.</summary>
		private static ItemList<IPropertyMap> ReadRows(DataReaderBase reader)
		{
			ItemList<IPropertyMap> rows = new ItemList<IPropertyMap>();
			List<IPropertyMap> columns = reader.GetRows();
			while (reader.HasRows())
			{
				IPropertyMap row = new DataServiceAdapter(new DataRow2(), true);
				for (int i = 0; i < columns.Count; i++)
				{
					row.Po(SchemaInfo.GetColumnName(columns[i]), StringUtil.ToText(reader.GetValue(i)));
				}
				rows.Add(row);
			}
			return rows;
		}
	}
}
