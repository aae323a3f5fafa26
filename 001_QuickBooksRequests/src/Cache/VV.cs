using System.Data;

namespace QuickBooksRequests
{
	/// <summary>
	/// The SQLite format of the mirorel:cache element (format='sqlite'): the items of a feed (the first one
	/// is its meta item) are kept as the rows of a table of the cache file, one text column per attribute.
	/// </summary>
	internal static class VV
	{
		/// <summary>Saves the items into the table (replacing it).</summary>
		public static void R(RequestContext context, LineItemList items, string cacheFile, string tableName)
		{
			QueryCache db = Open(cacheFile);
			DatabaseClient client = db.GetConnectionManager();
			string table = Table(tableName);
			try
			{
				LineItemList columns = new LineItemList();
				for (int i = 0; i < items.U(); i++)
				{
					LineItemList keys = ((DataRow2)items.J(i)).GetKeys();
					for (int k = 0; k < keys.U(); k++)
					{
						if (!columns.Contains(keys.J(k)))
						{
							columns.Add(keys.J(k));
						}
					}
				}
				db.DropTable(table);
				if (columns.U() == 0)
				{
					return;
				}
				TextBuilder create = new TextBuilder();
				TextBuilder values = new TextBuilder();
				for (int c = 0; c < columns.U(); c++)
				{
					create.Append(c > 0 ? ", " : "").Append(client.QuoteIdentifier((string)columns.J(c))).Append(" TEXT");
					values.Append(c > 0 ? ", " : "").Append(client.GetParameterPrefix()).Append("p" + c);
				}
				db.ExecuteNonQuery("CREATE TABLE " + client.QuoteIdentifier(table) + " (" + create + ")", null);
				string insert = "INSERT INTO " + client.QuoteIdentifier(table) + " VALUES (" + values + ")";
				client.SetAutoCommit(false);
				for (int i = 0; i < items.U(); i++)
				{
					DataRow2 item = (DataRow2)items.J(i);
					ItemList<NamedValue> parameters = new ItemList<NamedValue>();
					for (int c = 0; c < columns.U(); c++)
					{
						parameters.Add(new NamedValue("p" + c, item.GetValue((string)columns.J(c))));
					}
					db.ExecuteNonQuery(insert, parameters);
				}
				client.CommitTransaction();
			}
			finally
			{
				db.CloseConnection();
			}
		}

		/// <summary>Loads the table into the output: the first row into the meta item, the others as items.</summary>
		public static void O(RequestContext context, string cacheFile, string tableName)
		{
			QueryCache db = Open(cacheFile);
			IDataReader reader = null;
			try
			{
				reader = db.ExecuteReader("SELECT * FROM " + db.GetConnectionManager().QuoteIdentifier(Table(tableName)) + " ORDER BY rowid", CommandBehavior.Default, null);
				for (bool first = true; reader.Read(); first = false)
				{
					DataRow2 item = new DataRow2();
					for (int i = 0; i < reader.FieldCount; i++)
					{
						if (!reader.IsDBNull(i))
						{
							item.PutValue(reader.GetName(i), reader.GetValue(i).ToString());
						}
					}
					if (!first)
					{
						context.DispatchToHandler(item);
					}
					else if (context.PeekMeta() != null)
					{
						context.PeekMeta().MergeFrom(item, false);
					}
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				db.CloseConnection();
			}
		}

		private static QueryCache Open(string cacheFile)
		{
			QueryCache db = new QueryCache(DbProviderBase.SqliteConnection.GetConnectionString(), "data source=file:" + cacheFile);
			db.OpenConnection();
			return db;
		}

		private static string Table(string tableName)
		{
			return StringUtil.wG(tableName) ? "items" : tableName;
		}
	}
}
