/*
 * Serves reads of a table from a local QueryCache copy, with one TableCache per name in a static
 * registry. Fetch goes through ExecuteLocked, which works under a lock shared by all instances and
 * either drops a table (operation 1) or reads. For a read, EnsureCached opens the cache connection
 * on first use and copies the table in when it is missing or expired. The statement then runs
 * against the copy and the rows come back in a TableDataReader. Each copied table is tracked by a
 * CacheEntry3 in tables, which the ExpirationTimer sweeps through RemoveTable. Reset closes the
 * connection, stops the timer and clears tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
namespace QuickBooksRequests
{
	internal class TableCache {
		private static KeyedCollection<string, TableCache> instances = new KeyedCollection<string, TableCache>();
		static Object syncRoot = new Object();
		/// <summary>
		/// When true, the lifetime comes from the context's queryCacheSize; otherwise expirySeconds
		/// is used, where -1 means no expiry.
		/// </summary>
		private bool useConnectionExpiry = true;
		private int expirySeconds = -1;
		private KeyedCollection<string, CacheEntry3> tables = new KeyedCollection<string, CacheEntry3>();
		private ExpirationTimer timer = null;
		private QueryCache cacheConnection = null;
		private TableCache() {
			timer = new ExpirationTimer(this);
		}
		public static TableCache GetInstance(string name) {
			bool locked = false;
			KeyedCollection<string, TableCache> registry = null;
			try {
				System.Threading.Monitor.Enter(registry = instances, ref locked);
				return instances.c(name);
			}
			finally {
				if (locked)
				{
					System.Threading.Monitor.Exit(registry);
				}
			}
		}
		public static TableCache GetOrCreate(string name) {
			bool locked = false;
			KeyedCollection<string, TableCache> registry = null;
			try {
				System.Threading.Monitor.Enter(registry = instances, ref locked);
				// Checking and adding under one lock gives two callers that ask for the same new
				// name the same instance.
				if(instances.ContainsKey(name)) {
					return instances.c(name);
				}
				TableCache created = new TableCache();
				instances.e(name, created);
				return created;
			}
			finally {
				if (locked)
				{
					System.Threading.Monitor.Exit(registry);
				}
			}
		}
		/// <summary>
		/// Exceptions are swallowed, so a failed drop inside the timer sweep does not escape the
		/// callback.
		/// </summary>
		public void RemoveTable(string tableName) {
			try {
				this.ExecuteLocked(1, tableName);
			}
			catch(System.Exception) {
			}
		}
		public string[] GetTableNames() {
			ItemList<string> names = new ItemList<string>();
			for(KeyIterator iterator = this.tables.W(); iterator.Pr(); ) {
				names.Add((string) iterator.Ph());
			}
			return names.e(typeof(String)) as String[];
		}
		public CacheEntry3 GetEntry(string tableName) {
			// RegisterTable stores keys lower-cased, so the name is lowered here to match.
			CacheEntry3 entry = (CacheEntry3) this.tables.c(tableName.ToLower());
			return entry;
		}
		public DataReaderBase Fetch(CacheQueryExecutor executor) {
			DataReaderBase reader = this.FetchInternal(0, executor);
			return reader;
		}
		public DataReaderBase FetchInternal(int operation, CacheQueryExecutor executor) {
			// Queries whose function columns are all known aggregates bypass the cache and get
			// null.
			if(this.IsAggregateOnlyQuery(executor)) {
				return null;
			}
			object result = this.ExecuteLocked(operation, executor);
			if(result == null) {
				return null;
			}
			return (DataReaderBase) result;
		}
		/// <summary>
		/// True only when at least one selected column is a FunctionCall2 and every such call
		/// matches a name in AggregateFunctions. The first unmatched call returns false, plain
		/// columns are ignored, and a null AggregateFunctions list gives false.
		/// </summary>
		private bool IsAggregateOnlyQuery(CacheQueryExecutor executor) {
			bool aggregate = false;
			if(OperationRegistry.AggregateFunctions != null) {
				using(ItemEnumerator<ColumnRef> columns = executor.currentStatement.e().Columns.D()) {
					while(columns.MoveNext()) {
						ColumnRef column = columns.Current;
						if(column is FunctionCall2) {
							string functionName = ((FunctionCall2) column).x;
							bool known = false;
							foreach(string name in OperationRegistry.AggregateFunctions) {
								if(TextHelper.W(name, functionName)) {
									known = true;
									break;
								}
							}
							if(!known) {
								return false;
							}
							aggregate = true;
						}
					}
				}
			}
			return aggregate;
		}
		public bool ContainsTable(string tableName) {
			bool found = this.tables.ContainsKey(tableName.ToLower());
			return found;
		}
		private bool PopulateTable(int operation, CacheQueryExecutor executor, int expiry) {
			if(this.cacheConnection == null) {
				return false;
			}
			if(executor.currentStatement.e() == null) {
				return false;
			}
			try {
				this.cacheConnection.OpenConnection();
				int[] affected = new int[1];
				string tableName = executor.currentStatement.e().Prefix;
				SqlStatement command = null;
				ItemList<NamedValue> parameters = null;
				// Operations 2 and 3 prefix CACHE to the SQL taken from the current statement and
				// pass its parameters, and 3 runs through ExecuteResultSet. Other operations copy
				// the whole table with CACHE WITH TRUNCATE, quoting the name in the context's
				// quote style.
				if( operation == 2 || operation == 3 )
				{
					SqlStatement original = executor.currentStatement.Yt();
					command = SqlStatement.E("CACHE " + original.Yg());
					parameters = executor.GetParameters();
				}
				else
				{
					command = SqlStatement.E("CACHE WITH TRUNCATE SELECT * FROM " + String.Format( executor.context.GetIdentifierQuoteStyle().J(), tableName ) );
				}
				if( operation == 3 )
				{
					executor.ExecuteResultSet(this.cacheConnection, command, parameters, affected, false);
				}
				else
				{
					executor.ExecuteCachedQuery(this.cacheConnection, command, parameters, affected, false);
				}
				// Zero affected rows counts as failure: DropCachedTable removes any older entry
				// for the name and resets the cache if no tables remain.
				if(affected[0] <= 0) {
					this.DropCachedTable(tableName);
					return false;
				}
				this.RegisterTable(tableName, expiry);
				return true;
			}
			finally {
				try {
					this.cacheConnection.ReleaseConnection();
				}
				catch(System.Exception) {
				}
			}
		}
		private void RegisterTable(string tableName, int expiry) {
			this.tables.e(tableName.ToLower(), new CacheEntry3(expiry));
			this.timer.Start();
		}
		/// <summary>
		/// Operation 1 drops the named table; any other value is a read whose argument must be a
		/// CacheQueryExecutor.
		/// </summary>
		private object ExecuteLocked(int operation, object argument) {
			object lockObject = null;
			bool locked = false;
			try {
				System.Threading.Monitor.Enter(lockObject = syncRoot, ref locked);
				switch(operation) {
					case 1:
						string tableName = (string) argument;
						this.DropCachedTable(tableName);
						break;
					default:
						return this.ReadFromCache(operation, argument);
				}
				return null;
			}
			finally {
				if (locked)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}
		/// <summary>
		/// Returns null if the table could not be cached, if no row list was read, or if a step
		/// threw. In that last case the table is dropped, so the next read copies it again.
		/// </summary>
		private object ReadFromCache(int operation, object argument) {
			CacheQueryExecutor executor = (CacheQueryExecutor) argument;
			string tableName = executor.currentStatement.e().Prefix;
			if(!this.EnsureCached(executor, operation)) {
				return null;
			}
			try {
				this.cacheConnection.OpenConnection();
				System.Data.IDataReader reader = this.cacheConnection.ExecuteReader(executor.currentStatement.Yg(), DataHelper.IntToCommandBehavior(executor.executionFlags), executor.GetParameters());
				ItemList<IPropertyMap> rows = SchemaInfo.ReadRows(reader, executor.context);
				ItemList<IPropertyMap> schema = executor.context.GetSchemaForTable(tableName);
				KeyedCollection<string, ItemList<IPropertyMap>> schemas = new KeyedCollection<string, ItemList<IPropertyMap>>();
				schemas.e(tableName.ToLower(), schema);
				if(rows != null) {
					return new TableDataReader((System.Collections.Generic.List<IPropertyMap>) rows, schemas, (SelectQuery) executor.currentStatement.e(), executor.context, true);
				}
			}
			catch(System.Exception) {
				this.DropCachedTable(tableName);
			}
			finally {
				if(this.cacheConnection != null) {
					this.cacheConnection.ReleaseConnection();
				}
			}
			return null;
		}
		private void DropCachedTable(string tableName) {
			if(this.cacheConnection == null) {
				return;
			}
			if(this.tables.ContainsKey(tableName.ToLower())) {
				try {
					// Closing brackets are doubled to keep the name one bracket-quoted identifier:
					// a]b becomes [a]]b].
					string command = "DROP TABLE [" + tableName.Replace("]", "]]") + "]";
					this.cacheConnection.ExecuteNonQuery(command, null);
				}
				catch(System.Exception) {
					// A failed DROP resets the whole cache; the name is then removed from the
					// emptied tables anyway.
					this.Reset();
				}
				this.tables.W(tableName.ToLower());
			}
			if(this.tables.y() <= 0) {
				this.Reset();
			}
		}
		private bool EnsureCached(CacheQueryExecutor executor, int operation) {
			QueryDescriptor query = executor.currentStatement.e();
			int expiry = this.useConnectionExpiry ? executor.context.queryCacheSize : this.expirySeconds;
			// Only plain reads (operation 0) reuse an unexpired copy; other operations go straight
			// to recopying.
			if(operation == 0 && this.ContainsTable(query.Prefix)) {
				CacheEntry3 entry = this.GetEntry(query.Prefix);
				if(!entry.IsExpiredAfter(expiry)) {
					return true;
				}
				this.DropCachedTable(query.Prefix);
			}
			string location = executor.context.GetProperty("QueryCacheLocation");
			if(location == null || location.Length <= 0) {
				location = ":memory:";
			}
			try {
				// The connection is made once and kept until Reset; a failure resets state and
				// throws a ConnectionException naming the supported driver.
				if(this.cacheConnection == null) {
					this.cacheConnection = new QueryCache("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
					this.cacheConnection.OpenConnection();
					this.cacheConnection.logger = executor.context;
				}
			}
			catch(System.Exception) {
				this.Reset();
				throw MessageFormatter.i( "ConnectionException", "Unable to establish a connection. The following drivers are supported with QueryCache: [{0}].", new object[] { "Community.CsharpSqlite.SQLiteClient.SqliteConnection" } );
			}
			return this.PopulateTable(operation, executor, expiry);
		}
		private void Reset() {
			try {
				if(this.cacheConnection != null) {
					this.cacheConnection.CloseConnection();
				}
			}
			catch(System.Exception) {
			}
			this.cacheConnection = null;
			this.timer.Stop();
			this.tables.Clear();
		}
	}
}
