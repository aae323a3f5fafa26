using System.IO;

namespace QuickBooksRequests
{
	/// <summary>
	/// Auto-index writer (AutoIndex with IndexLocation): stores the rows of a query in an SQLite index file
	/// while they are read, the way the cache stores them. A relative IndexLocation is taken from the
	/// connection's Location; a folder gets the file index.db.
	/// </summary>
	internal class S
	{
		private QueryCache index;

		public S(string indexLocation, string location)
		{
			string file = indexLocation;
			if (!Path.IsPathRooted(file) && !StringUtil.wG(location))
			{
				file = Path.Combine(location, file);
			}
			if (Directory.Exists(file))
			{
				file = Path.Combine(file, "index.db");
			}
			this.index = new QueryCache(DbProviderBase.SqliteConnection.GetConnectionString(), "data source=file:" + file);
		}

		/// <summary>Begins indexing the rows of a table (its columns are added to an existing index table).</summary>
		public void u(string tableName, IDataTable table)
		{
			this.index.BeginCache(tableName, table, true, false, null);
		}

		/// <summary>Indexes one row.</summary>
		public void C(IResultSet2 row, MetadataCacheConnection connection)
		{
			this.index.logger = connection;
			this.index.ApplyRowChange(row);
		}

		/// <summary>Ends indexing: keeps the rows when the query completed, discards them otherwise.</summary>
		public void c(bool completed)
		{
			this.index.EndCache(completed);
		}
	}
}
