/*
 * Routes a parsed SQL statement to one of several paths: the remote command executor, a local
 * cache or temp database, an in-memory SQLite copy for filtering the remote side cannot do, or
 * cache transaction and sync commands. Execute handles the coarse cases. ExecuteInternal logs the
 * statement, installs per-statement handler objects on the connection and calls ExecuteCore, which
 * picks the detailed path. context and cacheManager must be set before Execute runs. Every path
 * reads the shared parameter list, and ExecuteSyncBlocks clears and refills that list in place.
 * Open cache transactions live in a static collection, so they are shared across executor
 * instances.
 */
using System;
using System.Data;
using System.Data.CData.QuickBooks;

namespace QuickBooksRequests
{
	/// <summary>
	/// Executes a command against QuickBooks, the cache or the temp database.
	/// </summary>
	internal class CacheQueryExecutor
	{
		// Private members.
		private ItemList<NamedValue> parameters = new ItemList<NamedValue>();

		/// <summary>
		/// The SQL command to execute.
		/// </summary>
		public SqlStatement currentStatement;

		/// <summary>
		/// The executor that sends the command.
		/// </summary>
		public CommandExecutor cacheManager;

		/// <summary>
		/// Only a value of 1, together with a null Yn(), sends ExecuteCore through the
		/// single-statement cascade and lets ExecuteInternal swap a non-row result for a count-only
		/// reader. Any other value takes the batch route.
		/// </summary>
		public int bulkOperationCount = 1;

		/// <summary>
		/// The connection handling the command.
		/// </summary>
		public MetadataCacheConnection context;

		/// <summary>
		/// Passed to ExecuteCore as an int. It is converted to a CommandBehavior for readers and
		/// also tested bitwise before the query cache is tried.
		/// </summary>
		public int executionFlags;

		/// <summary>
		/// A one-element array so that callees can write the affected-row count back through it.
		/// ExecuteInternal sets it to -1 and ExecuteCore resets it to 0 before any path runs.
		/// </summary>
		public int[] rowsAffected = new int[] { -1 };

		/// <summary>
		/// Recomputed for each statement in ExecuteInternal from whether context.td is set. When
		/// true, ExecuteCore runs the statement against td instead of the cache database or the
		/// remote side.
		/// </summary>
		private bool useTransactionCache = false;

		public CacheQueryExecutor()
		{
		}

		public CacheQueryExecutor(MetadataCacheConnection a)
		{
			this.context = a;
		}

		/// <summary>
		/// Sets the parameters for the command. If there
		/// are any, this handles serializing them into the 
		/// command string as well.
		/// </summary>
		/// <param name="parameters">The parameters that need
		/// to be added to the command.</param>
		/// <exception cref="Exception">Thrown when a date parameter
		/// cannot be parsed.</exception>
		public void ConvertDateParameters(ItemList<NamedValue> a)
		{
			// A null list is accepted and stored as is, so GetParameters can then return null.
			if (a != null)
			{
				foreach (NamedValue current in a)
				{
					// Only entries whose TypeName starts with "date" (which includes "datetime")
					// and whose value is a DateTime are rewritten. All other entries are left
					// untouched.
					if (current.TypeName.StartsWith("date") && current.Value is System.DateTime)
					{
						try
						{
							System.DateTime dateTime = (System.DateTime)current.Value;
							string text = "";
							// A UTC value is shifted to local time before formatting, so every
							// converted string is in local time. Values of Local or Unspecified
							// kind are formatted as they are.
							if (dateTime.Kind == DateTimeKind.Utc)
							{
								text = dateTime.ToLocalTime().ToString();
							}
							else
							{
								text = dateTime.ToString();
							}
							// The entry is changed in place, so the caller's list now holds a
							// string where it held a DateTime.
							current.Value = text;
						}
						catch (System.Exception)
						{
							// Any failure is reported with the parameter's name so the caller can
							// tell which value was rejected.
							throw new FileReadException("Error", "Failed parsing date value for parameter " + current.Name);
						}
					}
				}
			}
			// The list reference itself is kept, not a copy, so later changes by either side are
			// visible to the other.
			this.parameters = a;
		}

		/// <summary>
		/// Returns the parameters. If there are no parameters null is returned.
		/// </summary>
		/// <returns>The parameters that were set with ConvertDateParameters()</returns>
		public ItemList<NamedValue> GetParameters()
		{
			// This may be null, and after ExecuteSyncBlocks it holds the values of the last
			// statement that method ran.
			ItemList<NamedValue> result = this.parameters;
			return result;
		}

		/// <summary>
		/// Executes the query that has been built so far and returns a reader
		/// with the results.
		/// </summary>
		/// <returns>A reader that retrieves the records returned by the query.</returns>
		public DataReaderBase Execute(SqlStatement a)
		{
			// The checks below run in order and the first match wins. Only statements that match
			// none of them reach ExecuteInternal.
			DataReaderBase result;
			// When the connection is online and not in passthrough mode, a non-null t() is thrown
			// as is, except for Updategram statements.
			if (!this.context.IsOffline() && !this.context.IsQueryPassthrough())
			{
				if (a.t() != null && a.B() != SqlStatement.StatementKind.Updategram)
				{
					throw a.t();
				}
			}
			// Sync block text is handled separately by ExecuteSyncBlocks, which returns a reader
			// carrying only the total count.
			if (a.Yf() != null)
			{
				result = this.ExecuteSyncBlocks(a.Yf());
				return result;
			}
			// A non-null J() yields an empty reader without executing anything.
			if (a.J() != null)
			{
				result = new EmptyDataReader();
				return result;
			}
			if (a.x() != null)
			{
				CacheReplicator replicator = new CacheReplicator(this.context, a);
				result = replicator.RunReplication();
				return result;
			}
			// When e() is present and its K() is true, the result comes from a new Df built from
			// the connection, the statement, the shared parameters and the flags.
			if (a.e() != null && a.e().K())
			{
				result = new Df(this.context, a, this.parameters, this.executionFlags).K();
				return result;
			}
			result = this.ExecuteInternal(a);
			return result;
		}

		/// <summary>
		/// This is the common entry for single statements. It is also called repeatedly by
		/// ExecuteSyncBlocks, including for its DROP TABLE cleanup.
		/// </summary>
		private DataReaderBase ExecuteInternal(SqlStatement a)
		{
			this.context.SetParameter(MessageCatalog.FormatMessage("Executed query: [ {0} ].", new object[] { a.n() }), 2);
			TextBuilder builder;
			// The parameter listing is built only at verbosity 2 or above. Example: two unnamed
			// parameters holding 5 and null are logged as "0 = 5, 1 = null", because a missing
			// name falls back to the index.
			if (this.parameters != null && this.parameters.I() > 0 && this.context.GetVerbosity() >= 2)
			{
				builder = new TextBuilder();
				for (int i = 0; i < this.parameters.I(); i++)
				{
					NamedValue parameter = this.parameters.W(i);
					if (i != 0)
					{
						builder.PL(", ");
					}
					builder.PL((parameter.Name == null) ? string.Concat(i) : parameter.Name);
					builder.PL(" = ");
					builder.PL((parameter.Value == null) ? "null" : parameter.Value);
				}
				this.context.SetParameter(MessageCatalog.FormatMessage("Parameters: [{0}].", new object[] { builder.ToString() }), 2);
			}
			// This is computed before ParseQueryStatement replaces the statement. It selects the
			// cache-rows log message below for O() statements whose r is a QueryDescriptor or
			// GetDeletedStatement, the same cases ExecuteCacheStatement forwards to the cache.
			bool flag = a.O() != null && (a.O().r is QueryDescriptor || a.O().r is GetDeletedStatement);
			a = this.context.ParseQueryStatement(a);
			DataReaderBase reader = null;
			try
			{
				// Validation runs before any connection state is touched, so a rejected statement
				// leaves the previous handlers in place.
				this.ValidateStatement(a);
				this.useTransactionCache = (this.context.td != null);
				this.currentStatement = a;
				this.cacheManager.SetStatement(this.currentStatement);
				this.rowsAffected[0] = -1;
				// These three connection-level objects are replaced for every statement.
				// ExecuteResultSet and ExecuteCachedQuery later swap requestState temporarily and
				// restore it.
				this.context.requestState = new QueryProvider(this.executionFlags, this.currentStatement, this.parameters, this.context);
				this.context.executionHandler = new UpdateFieldProvider(this.currentStatement, this.parameters);
				this.context.resultHandler = new WhereClauseProvider(this.currentStatement, this.parameters);
				// PrepareQuery is skipped when the upper-cased target prefix contains "#TEMP"
				// after position 0, or when cacheManager neither returns schema nor processes
				// statements. Example: "Invoices#Temp" gives IndexOf 8, so it is skipped. A prefix
				// starting with "#TEMP" gives 0 and is not skipped.
				if (!((this.currentStatement.A != null && this.currentStatement.A.Prefix.ToUpper().IndexOf("#TEMP") > 0) || (!this.cacheManager.ShouldReturnSchema() && !this.cacheManager.ProcessesStatements())))
				{
					this.context.PrepareQuery(this.currentStatement);
				}
				// The chosen path writes its count into rowsAffected[0].
				reader = this.ExecuteCore(this.executionFlags, this.rowsAffected);
				// For a single online statement that returns no rows and runs with no transaction
				// cache, the underlying reader is reset and replaced by an empty reader carrying
				// the count. Callers then see only rowsAffected[0].
				if (!this.ReturnsRows(this.currentStatement, this.context) && this.bulkOperationCount == 1 && this.currentStatement.Yn() == null && !this.context.IsOffline() && this.context.td == null)
				{
					reader.Reset();
					reader = new EmptyDataReader(this.rowsAffected[0]);
				}
				this.context.SetCommandContext(reader);
			}
			catch (System.Exception ex)
			{
				// The failure is logged at level 0 before being rethrown, so the original
				// exception reaches the caller.
				this.context.SetParameter("Error: " + StringUtil.my(ex), 0);
				throw ex;
			}
			// Cache statements log the row count at level 1. Other statements log field counts,
			// and only when offline.
			if (flag)
			{
				this.context.SetParameter(MessageCatalog.FormatMessage("Cache: {0} rows inserted or updated.", new object[] { this.rowsAffected[0] }), 1);
			}
			else
			{
				if (this.IsOffline())
				{
					this.context.LogQueryResults(this.executionFlags, reader.GetFieldCount());
				}
			}
			return reader;
		}

		/// <summary>
		/// This collection is static, so a transaction begun by one executor can be committed or
		/// rolled back by another. Keys are upper-cased ids, so "t1" and "T1" name the same
		/// transaction.
		/// </summary>
		private static KeyedCollection<string, QueryCache> openTransactions = new KeyedCollection<string, QueryCache>();

		/// <summary>
		/// Each block's statements run through ExecuteInternal. A failing block is recorded and the
		/// loop moves on, so earlier and later blocks still take effect. All collected errors are
		/// thrown together at the end, and the success result is an empty reader holding the summed
		/// GetDepth counts.
		/// </summary>
		private DataReaderBase ExecuteSyncBlocks(RawSqlFragment a)
		{
			SyncBlockReader blockReader = new SyncBlockReader(a.GetText());
			TextBuilder errors = new TextBuilder();
			// This is a 1-based block number used only in error messages.
			int num = 1;
			SyncBlock[] array = blockReader.B();
			// More than one block requires the connection to allow multiple syncs. Otherwise
			// nothing runs at all.
			if (array.Length > 1 && !this.context.AllowsMultipleSyncs())
			{
				throw MessageFormatter.i("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.", new object[0]);
			}
			int num2 = 0;
			SyncBlock[] array2 = array;
			for (int j = 0; j < array2.Length; j++)
			{
				SyncBlock block = array2[j];
				// The name stays empty unless the block runs in bulk mode, so the finally clause
				// drops a table only for bulk blocks.
				string tableName = "";
				try
				{
					// A block whose c() count exceeds 1 runs in bulk mode. This needs the
					// IsBulkModeSupport setting and H() to be true for the block.
					if (block.c() > 1 && !OperationRegistry.ConnectionSettings.k("IsBulkModeSupport"))
					{
						throw MessageFormatter.i("ExecutionException", "Bulk operations are not supported.", new object[0]);
					}
					if (block.c() > 1 && !block.H())
					{
						throw MessageFormatter.i("ExecutionException", "Mixing bulk operation types is not supported.", new object[0]);
					}
					bool flag = block.c() > 1;
					for (int i = 0; i < block.c(); i++)
					{
						string text = block.c(i).a(flag);
						KeyedCollection<string, string> values = block.c(i).w;
						if (flag)
						{
							// Bulk statements target "<U>#Temp", the name shape for which
							// ExecuteInternal skips PrepareQuery.
							tableName = block.c(i).U + "#Temp";
						}
						KeyIterator keys = values.W();
						// The shared list is cleared in place and refilled from this statement's w
						// values. This also empties any list stored earlier by
						// ConvertDateParameters.
						this.parameters.Clear();
						while (keys.Pr())
						{
							string text2 = (string)keys.Ph();
							this.parameters.Add(new NamedValue(text2, values.c(text2)));
						}
						DataReaderBase reader = this.ExecuteInternal(SqlStatement.E(text));
						// In bulk mode the per-row counts are ignored. Only the closing statement
						// built below contributes to the total.
						if (!flag && reader.GetDepth() > 0)
						{
							num2 += reader.GetDepth();
						}
					}
					// After the rows are staged, one more statement produced by W() on the first
					// item runs, and its count is added to the total.
					if (block.c() > 1)
					{
						string text = block.c(0).W();
						DataReaderBase reader = this.ExecuteInternal(SqlStatement.E(text));
						if (reader.GetDepth() > 0)
						{
							num2 += reader.GetDepth();
						}
					}
				}
				catch (System.Exception ex)
				{
					// Messages are joined by newlines. Example: if blocks 1 and 3 fail, the final
					// error lists "Sync[1]: …" and "Sync[3]: …".
					if (errors.K() > 0)
					{
						errors.PL(Environment.NewLine);
					}
					errors.PL(string.Concat(new object[] { "Sync[", num, "]: ", StringUtil.my(ex) }));
				}
				finally
				{
					// Failures to drop the temp table are swallowed so they cannot replace the
					// block's own error.
					try
					{
						if (!StringUtil.wG(tableName))
						{
							this.ExecuteInternal(SqlStatement.E("DROP TABLE " + tableName));
						}
					}
					catch (System.Exception)
					{
					}
				}

				num++;
			}
			// Any recorded error fails the whole call, but only after every block has run.
			if (errors.K() > 0)
			{
				throw MessageFormatter.i("ExecutionException", "Updategrams error: {0}", new object[] { errors.ToString() });
			}
			DataReaderBase result = new EmptyDataReader(num2);
			return result;
		}

		private void ValidateStatement(SqlStatement a)
		{
			if (a.e() != null && a.e().Joins.I() > 0 && !OperationRegistry.ConnectionSettings.k("IsJoinSupport"))
			{
				Exception ex = ErrorFactory2.CreateException(402);
			}
			// Statements with D(), v(), l() or I() present are checked against the table's
			// "<prefix>.rsd" schema. Example: the prefix "Customers" looks up "Customers.rsd"
			// under the data location.
			if (a.D() != null || a.v() != null || a.l() != null || a.I() != null)
			{
				string text = "";
				// Any lookup failure is swallowed and leaves text empty, which lets the statement
				// through.
				try
				{
					string prefix = a.A.Prefix;
					string text2 = prefix + ".rsd";
					string text3 = StringUtil.x(this.context.GetDataLocation(), text2);
					if (!StringUtil.Q(text3) || this.context.GetSchemaProvider().J(text2))
					{
						IPropertyMap schema = this.context.QuerySchema(text2, true).W(0);
						text = schema.PX("info:methods");
					}
				}
				catch (System.Exception)
				{
				}
				// Only a value equal to "get", ignoring case, blocks the statement. A value such
				// as "get,post" passes.
				if (text != null && text.Length > 0 && "get".Equals(text.ToLower()))
				{
					throw MessageFormatter.i("ExecutionException", "Views cannot be updated.", new object[0]);
				}
			}
		}

		/// <summary>
		/// With k set, the static tableCaches shared by every connection is cleared and this
		/// connection gets a fresh CacheStore. Otherwise only a positive e changes the connection
		/// limit, and zero or less leaves it alone.
		/// </summary>
		private void ApplyConnectionOptions(xU a)
		{
			if (a.k)
			{
				MetadataCacheConnection.tableCaches.Clear();
				this.context.sharedCache = new CacheStore();
			}
			else
			{
				if (a.e > 0)
				{
					ConnectionRegistry.SetMaxConnections(a.e);
				}
			}
		}

		/// <summary>
		/// Executes the current statement and returns a reader with the
		/// data returned by the query.
		/// </summary>
		private DataReaderBase ExecuteCore(int a, int[] c)
		{
			// Every path starts from a count of 0. Paths that do not write a count therefore
			// report 0.
			c[0] = 0;
			ItemList<NamedValue> d = this.parameters;
			DataReaderBase result;
			if (this.bulkOperationCount == 1 && this.currentStatement.Yn() == null)
			{
				// The YB(), Yp(), Ym() and Z() checks and the system-table test run in this order,
				// and the first match returns.
				if (this.currentStatement.YB() != null)
				{
					result = this.ExecuteMetadataQuery();
					return result;
				}
				if (this.currentStatement.Yp() != null)
				{
					result = this.ExecuteSavedQuery(a, d, c);
					return result;
				}
				if (this.currentStatement.Ym() != null)
				{
					// Offline, a Ym() statement returns an empty reader without running the cache
					// command.
					if (this.IsOffline())
					{
						result = new EmptyDataReader();
					}
					else
					{
						result = this.ExecuteCacheCommand();
					}
					return result;
				}
				if (this.currentStatement.Z() != null)
				{
					this.ApplyConnectionOptions(this.currentStatement.Z());
					c[0] = 0;
					result = new EmptyDataReader();
					return result;
				}
				if (CacheQueryExecutor.IsSystemTableQuery(this.context, this.currentStatement))
				{
					result = this.ExecuteSystemTableQuery();
					return result;
				}
				// Offline or inside a transaction, the statement runs against a local database
				// instead of the remote side, and td takes priority over the cache database.
				if (this.IsOffline() || this.useTransactionCache)
				{
					QueryCache cache = this.context.CacheDatabase;
					if (this.useTransactionCache)
					{
						cache = this.context.td;
					}
					cache.OpenConnection();
					string sql = this.currentStatement.n();
					SqlStatement statement = null;
					// Normalization re-parses the text and rebuilds it for the cache database. On
					// failure the original text is used and statement stays null, which also rules
					// out the transaction-aware adapter below.
					if (this.context.ShouldNormalizeQuery())
					{
						try
						{
							statement = SqlStatement.B(sql, true);
							sql = cache.BuildSql(statement);
						}
						catch (System.Exception)
						{
						}
					}
					// When SqlStatement.h holds for the text, it is read as rows with KeyInfo
					// added. Otherwise it runs as a non-query, and the count is both stored and
					// returned.
					if (SqlStatement.h(this.currentStatement.n()))
					{
						CommandBehavior commandBehavior = DataHelper.IntToCommandBehavior(a) | CommandBehavior.KeyInfo;
						System.Data.IDataReader idataReader = cache.ExecuteReader(sql, commandBehavior, d);
						if (this.useTransactionCache && statement != null)
						{
							result = new DataReaderAdapter(cache, idataReader, this.context.td.O(statement, idataReader, d));
							return result;
						}
						result = new DataReaderAdapter(cache, idataReader);
						return result;
					}
					else
					{
						c[0] = cache.ExecuteNonQuery(sql, d);
						result = new EmptyDataReader(c[0]);
						return result;
					}
				}
				else
				{
					// Online routing order: cache-table names, then temp-table names, then O()
					// statements, and finally the query cache or the remote side.
					if (this.IsCacheTableQuery(this.currentStatement))
					{
						result = this.ExecuteCacheTableQuery(this.currentStatement, a, d, c);
					}
					else
					{
						if (this.IsTempTableQuery(this.currentStatement))
						{
							result = this.ExecuteTempTableQuery(this.currentStatement, a, d, c);
						}
						else
						{
							if (this.currentStatement.O() != null)
							{
								result = this.ExecuteCacheStatement(this.currentStatement, d, c);
							}
							else
							{
								DataReaderBase reader = null;
								TableCache th = this.context.QueryCache;
								bool flag = false;
								// The query cache is tried only when it exists, the connection is
								// online, bit 2 of the flags is clear, e() is present and there
								// are no joins.
								if (th != null && !this.context.IsOffline() && (a & 2) == 0 && this.currentStatement.e() != null && this.currentStatement.e().Joins.I() <= 0)
								{
									try
									{
										reader = th.Fetch(this);
									}
									catch (System.Exception ex)
									{
										// A cache failure is only logged. reader stays null, so
										// the remote path below takes over.
										this.context.SetParameter("Cache failed: " + StringUtil.my(ex), 0);
										reader = null;
									}
									flag = true;
								}
								if (reader == null)
								{
									QueryProvider requestState = this.context.requestState;
									// If the cache was tried and produced nothing, the request key
									// is reset before the remote run.
									if (flag && requestState != null)
									{
										requestState.ResetKey();
									}
									reader = this.ExecuteRemote(a, d, c);
								}
								// AutoCache wraps the reader whether it came from the cache or the
								// remote side. AutoIndex, enabled by a case-insensitive "true",
								// then wraps outside it.
								if (this.IsAutoCache())
								{
									reader = this.WrapWithAutoCache(this.context.CacheDatabase, reader);
								}
								if (this.context.GetProperty("AutoIndex") != null && this.context.GetProperty("AutoIndex").ToLower().Equals("true"))
								{
									reader = this.WrapWithAutoIndex(reader);
								}
								result = reader;
							}
						}
					}
					return result;
				}
			}
			// Batch route: with a transaction cache, the whole text runs as one batch against td.
			// Offline without one is an error. Otherwise the text goes to the remote side.
			if (this.useTransactionCache)
			{
				CommandBehavior commandBehavior2 = DataHelper.IntToCommandBehavior(a) | CommandBehavior.KeyInfo;
				System.Data.IDataReader idataReader2 = this.context.td.ExecuteBatchReader(this.currentStatement.n(), commandBehavior2, d);
				result = new DataReaderAdapter(this.context.td, idataReader2);
				return result;
			}
			if (this.IsOffline())
			{
				throw ErrorFactory2.CreateException(450);
			}
			result = this.ExecuteRemote(a, d, c);
			return result;
		}

		private DataReaderBase ExecuteRemote(int a, ItemList<NamedValue> c, int[] d)
		{
			DataReaderBase result;
			// CanProcessLocally decides whether rows are filtered in a local SQLite copy or the
			// command goes straight to cacheManager.
			if (!this.CanProcessLocally())
			{
				result = this.cacheManager.ExecuteCommand(a, c, d);
			}
			else
			{
				result = this.ExecuteLocally(a, c, d);
			}
			return result;
		}

		private DataReaderBase ExecuteLocally(int a, ItemList<NamedValue> c, int[] d)
		{
			// This loads every referenced table into a throwaway SQLite database, rewrites the
			// query to run there and reads all result rows into memory. The database is closed in
			// finally whether or not this succeeds.
			QueryCache cache = null;
			QueryDescriptor e = this.currentStatement.e();
			KeyedCollection<string, ItemList<IPropertyMap>> tables = new KeyedCollection<string, ItemList<IPropertyMap>>();
			DataReaderBase result;
			try
			{
				string a2 = this.context.GetPreloadDataLocation();
				// With no preload location the database lives in memory, giving the connection
				// string "data source=file::memory:".
				if (a2 == null || a2.Length <= 0)
				{
					a2 = ":memory:";
				}
				cache = new QueryCache("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + a2);
				cache.logger = this.context;
				cache.OpenConnection();
				// LoadTables renames the statement's prefix and join labels to cache table names
				// and records each table's schema in tables.
				this.LoadTables(cache, e, tables);
				string sql = null;
				try
				{
					// The modified statement is re-parsed from its Yg() text and converted to
					// SQLite SQL. If that fails, the raw text runs instead.
					this.currentStatement = SqlStatement.E(this.currentStatement.Yg());
					sql = DbProviderBase.SqliteConnection.p(this.currentStatement, true);
				}
				catch (System.Exception)
				{
					sql = this.currentStatement.Yg();
				}
				ItemList<IPropertyMap> ks = new ItemList<IPropertyMap>();
				// When the flags equal 2 no query runs, and the reader gets an empty row list but
				// still receives the loaded schemas.
				if (a != 2)
				{
					System.Data.IDataReader idataReader = cache.ExecuteReader(sql, DataHelper.IntToCommandBehavior(a), c);
					ks = SchemaInfo.ReadRows(idataReader, this.context);
				}

				// The rows are already materialized at this point, so the reader does not depend
				// on the connection closed in finally.
				result = new TableDataReader(ks, tables, (SelectQuery)this.currentStatement.e(), this.context, true);
			}
			finally
			{
				if (cache != null)
				{
					cache.CloseConnection();
				}
			}
			return result;
		}

		/// <summary>
		/// Used to determine whether or not the current request should be
		/// handled by the local filter.
		/// </summary>
		/// <returns>True if the local filter can process this command, false otherwise.</returns>
		private bool CanProcessLocally()
		{
			bool flag = false;
			bool result;
			// Local processing needs enhanced SQL support and a QueryDescriptor from e().
			if (!this.context.SupportsEnhancedSql())
			{
				result = false;
				return result;
			}
			if (this.currentStatement.e() == null)
			{
				result = false;
				return result;
			}
			// When the CanProcessQuery setting is false (it defaults to true), any WHERE, ORDER BY
			// or join forces local processing.
			bool flag2 = OperationRegistry.ConnectionSettings.R("CanProcessQuery", true);
			QueryDescriptor e = this.currentStatement.e();
			if (!flag2 && !(e.WhereCondition == null && e.OrderItems.I() <= 0 && !(e.Joins.I() > 0)))
			{
				result = true;
				return result;
			}
			// Otherwise the query runs locally only if it has modifiers or uses an aggregate
			// missing from AggregateFunctions. Example: with the list {"COUNT"}, SUM(x) is not
			// covered and returns true, while COUNT(*) returns false.
			string[] array = OperationRegistry.AggregateFunctions;
			if (array == null)
			{
				array = new string[0];
			}
			flag = (this.currentStatement.e().Modifiers.I() > 0);
			if (!flag)
			{
				foreach (ColumnRef current in this.currentStatement.e().Columns)
				{
					if (this.IsAggregateFunction(current) && !this.IsSupportedAggregate(current, array))
					{
						flag = true;
						break;
					}
				}
			}
			result = flag;
			return result;
		}

		private bool IsSupportedAggregate(ColumnRef a, string[] c)
		{
			// The function name is matched case-insensitively against each entry. An empty list
			// matches nothing.
			string[] array = c;
			for (int i = 0; i < array.Length; i++)
			{
				string b = array[i];
				if (a.x.ToUpper().Equals(b.ToUpper()))
				{
					bool result = true;
					return result;
				}
			}
			return false;
		}

		private bool IsAggregateFunction(ColumnRef a)
		{
			bool result;
			// Only FunctionCall2 columns named SUM, AVG, MIN, MAX, COUNT or TOTAL, in any case,
			// count as aggregates.
			if (a is FunctionCall2)
			{
				string text = ((FunctionCall2)a).x.ToUpper();
				result = (text.Equals("SUM") || text.Equals("AVG") || text.Equals("MIN") || text.Equals("MAX") || text.Equals("COUNT") || text.Equals("TOTAL"));
				return result;
			}
			result = false;
			return result;
		}

		private void LoadTables(QueryCache a, SelectQuery c, KeyedCollection<string, ItemList<IPropertyMap>> d)
		{
			// Each source table is copied into database a with a "CACHE [name] WITH TRUNCATE
			// SELECT * FROM [source]" statement run through ExecuteCachedQuery without change
			// tracking. The statement is then pointed at the copies.
			TextBuilder builder = new TextBuilder();
			MetadataCacheConnection connection = this.context;
			try
			{
				ItemList<NamedValue> ks = new ItemList<NamedValue>();
				string text = this.GetCacheTableName(c.Prefix);
				d.e(text.ToLower(), connection.GetSchemaForTable(c.Prefix));
				builder.PL("CACHE [").PL(text).PL("] WITH TRUNCATE SELECT * FROM [").PL(c.Prefix).PL("] ");
				// The WHERE clause is pushed into the load only when there are no joins and a
				// condition exists. With joins, whole tables are loaded and the later SQLite query
				// does the filtering.
				if (!(c.Joins.I() > 0 || c.WhereCondition == null))
				{
					builder.PL(" WHERE ");
					c.WhereCondition.A(builder, DbProviderBase.SqliteConnection.GetSyntax());
				}
				// The main load uses the shared parameters because its WHERE clause may refer to
				// them. Join loads use an empty list.
				this.ExecuteCachedQuery(a, SqlStatement.E(builder.ToString()), this.parameters, new int[1], false);
				// The prefix is renamed only after the load, so the loading SELECT still read from
				// the source table.
				c.Prefix = text;
				if (c.Joins.I() > 0)
				{
					foreach (SchemaEntry current in c.Joins)
					{
						text = this.GetCacheTableName(current.Label);
						d.e(text.ToLower(), connection.GetSchemaForTable(current.Label));
						// The builder is reset so each join gets its own statement.
						builder.R(0);
						builder.PL("CACHE [").PL(text).PL("] WITH TRUNCATE SELECT * FROM [").PL(current.Label).PL("]");
						this.ExecuteCachedQuery(a, SqlStatement.E(builder.ToString()), ks, new int[1], false);
						current.Label = text;
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any failure in loading or renaming surfaces as one execution error with the
				// inner detail.
				throw MessageFormatter.i("ExecutionException", "Unable to load the requested data. Detail: {0}", new object[] { StringUtil.my(ex) });
			}
		}

		private DataReaderBase WrapWithAutoIndex(DataReaderBase a)
		{
			QueryDescriptor e = this.currentStatement.e();
			S u = null;
			// Indexing needs the IndexLocation property. Without it the reader is returned
			// unchanged.
			if (!StringUtil.wG(this.context.GetProperty("IndexLocation")))
			{
				u = new S(this.context.GetProperty("IndexLocation"), this.context.GetProperty("Location"));
			}
			if (u != null && e != null)
			{
				bool flag2 = false;
				string uniqueCacheName = SchemaInfo.StripTableSuffix(e.Prefix);
				IDataTable dm = new IDataTable(this.currentStatement, this.context);
				flag2 = SchemaInfo.IsKeyIndexComplete(dm);
				bool flag3 = BoolParser.I(this.context.GetProperty("cachepartial"));
				// A complete key index or cachepartial is required. Unlike WrapWithAutoCache,
				// other queries pass through unwrapped rather than failing.
				if (flag2 || flag3)
				{
					u.u(uniqueCacheName, dm);
					try
					{
						DataReaderBase a2 = a;
						// Each row and the final success flag seen by the CallbackReader are
						// forwarded to u.
						Action<IResultSet2> onRow = delegate(IResultSet2 b)
						{
							u.C(b, this.context);
						};
						Action<bool> onComplete = delegate(bool b)
						{
							u.c(b);
						};
						a = new CallbackReader(a2, onRow, onComplete);
					}
					catch (System.Exception)
					{
						// If wrapping fails, u is finished with false and the original reader is
						// returned.
						u.c(false);
					}
				}
			}
			return a;
		}

		internal DataReaderBase WrapWithAutoCache(QueryCache a, DataReaderBase c)
		{
			QueryDescriptor e = this.currentStatement.e();
			// With no cache database or no QueryDescriptor, the reader passes through untouched.
			if (a != null && e != null)
			{
				bool flag2 = false;
				string text = SchemaInfo.StripTableSuffix(e.Prefix);
				IDataTable dm = new IDataTable(this.currentStatement, this.context);
				flag2 = SchemaInfo.IsKeyIndexComplete(dm);
				bool flag3 = BoolParser.I(this.context.GetProperty("cachepartial"));
				bool flag4 = a.GetOptions().GetStrict();
				bool flag5 = a.GetOptions().GetBracketed();
				bool flag6 = a.GetOptions().GetTrimNames();
				bool flag7 = a.GetOptions().GetVerbose();
				// A projection that is neither key-complete nor marked cachepartial is rejected
				// below with an error rather than cached.
				if (flag2 || flag3)
				{
					this.context.BeginChangeSet(text, dm, flag4);
					// When the Bracketed option is set, the table is dropped before caching
					// begins.
					if (flag5)
					{
						a.DropTable(text);
					}
					a.BeginCache(text, dm, flag7, flag6, this.context);
					try
					{
						DataReaderBase a2 = c;
						// Rows are applied to the cache as the CallbackReader reports them.
						// Completion ends both the change set and the cache with the same success
						// flag.
						Action<IResultSet2> onRow = delegate(IResultSet2 b)
						{
							a.ApplyRowChange(b);
						};
						Action<bool> onComplete = delegate(bool b)
						{
							this.context.EndChangeSet(text, b);
							a.EndCache(b);
						};
						c = new CallbackReader(a2, onRow, onComplete);
					}
					catch (System.Exception)
					{
						this.context.EndChangeSet(text, false);
						a.EndCache(false);
					}
				}
				else
				{
					throw ErrorFactory2.CreateExceptionWithDetail(500, MessageFormatter.n("The AutoCache property can only be used for queries that cache all columns (not a projection). To cache partially, set CachePartial=True in addition to AutoCache.", new object[0]));
				}
			}
			return c;
		}

		private bool IsAutoCache()
		{
			return this.context.IsAutoCache();
		}

		private DataReaderBase ExecuteCacheStatement(SqlStatement a, ItemList<NamedValue> c, int[] d)
		{
			// The cache database must be configured before any O() statement runs.
			QueryCache cacheDatabase = this.context.CacheDatabase;
			if (cacheDatabase == null)
			{
				throw MessageFormatter.i("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
			}
			DataReaderBase result;
			if (!(a.A is TU))
			{
				result = new EmptyDataReader();
				return result;
			}
			TU tU = (TU)a.A;
			// A TU with no inner r is valid only when Q() or I() holds. In that case
			// ExecuteCachedQuery handles it, for example transaction commands.
			if (tU.r == null && !tU.Q() && !tU.I())
			{
				throw MessageFormatter.i("ExecutionException", "Invalid query [{0}].", new object[] { a.n() });
			}
			// A GetDeletedStatement inner query goes to ExecuteResultSet. Any other
			// non-QueryDescriptor is rejected. Both forwarding paths pass true so the connection's
			// change set is tracked.
			if (tU.r != null && !(tU.r is QueryDescriptor))
			{
				if (!(tU.r is GetDeletedStatement))
				{
					throw MessageFormatter.i("ExecutionException", "Unsupported cache query: {0}", new object[] { tU.r.ToSql() });
				}
				result = this.ExecuteResultSet(cacheDatabase, a, c, d, true);
				return result;
			}
			else
			{
				result = this.ExecuteCachedQuery(cacheDatabase, a, c, d, true);
			}
			return result;
		}

		public DataReaderBase ExecuteResultSet(QueryCache a, SqlStatement c, ItemList<NamedValue> d, int[] i, bool k)
		{
			// The inner statement runs remotely with flags 0 before the table check, so it
			// executes even when the cache table is missing and the count stays 0.
			i[0] = 0;
			TU tU = (TU)c.A;
			SqlStatement statement = SqlStatement.N(tU.r);
			string text = tU.Prefix;
			this.cacheManager.SetStatement(statement);
			// requestState is swapped for this inner run and restored in finally on every exit.
			QueryProvider previousState = this.context.requestState;
			int num = 0;
			this.context.requestState = new QueryProvider(num, statement, d, this.context);
			DataReaderBase result;
			try
			{
				DataReaderBase reader = this.cacheManager.ExecuteCommand(num, d, i);
				if (!a.TableExists(text))
				{
					result = new EmptyDataReader();
				}
				else
				{
					IDataTable dm = new IDataTable(statement, this.context);
					bool flag = tU.k || a.GetOptions().GetVerbose();
					bool flag2 = tU.x || a.GetOptions().GetTrimNames();
					a.BeginCache(text, dm, flag, flag2, k ? this.context : null);
					if (k)
					{
						this.context.BeginChangeSet(text, dm, false);
					}
					int num2 = 0;
					// Each row is submitted as an alternate change. Only rows for which the cache
					// reports affected rows are counted in i[0].
					while (reader.HasRows())
					{
						a.SubmitAlternateChange(reader);
						if (a.GetRowsAffected() > 0)
						{
							num2++;
						}
					}
					a.EndCache(true);
					if (k)
					{
						this.context.EndChangeSet(text, true);
					}
					i[0] = num2;
					result = new EmptyDataReader();
				}
			}
			catch (System.Exception ex)
			{
				// On failure the cache and the change set are closed as failed before rethrowing.
				a.EndCache(false);
				if (k)
				{
					this.context.EndChangeSet(text, false);
				}
				throw ex;
			}
			finally
			{
				this.context.requestState = previousState;
			}
			return result;
		}

		/// <summary>
		/// Performs the actual cache query operation.
		/// </summary>
		/// <returns>A table with only a count of the number of rows inserted or updated.</returns>
		public DataReaderBase ExecuteCachedQuery(QueryCache a, SqlStatement c, ItemList<NamedValue> d, int[] i, bool k)
		{
			// The transaction flags B, P and V are handled first. Each of them requires a
			// transaction id in l.
			i[0] = 0;
			TU tU = (TU)c.A;
			bool flag = tU.B || tU.P || tU.V;
			if (flag)
			{
				flag = (tU.l != null && tU.l.Length > 0);
				if (!flag)
				{
					throw MessageFormatter.i("ExecutionException", "Transaction Id was missing.", new object[0]);
				}
			}
			// An id without B, P or V replaces a with the open transaction's database, so the rest
			// of this statement runs inside that transaction.
			flag = (tU.l != null && tU.l.Length > 0);
			if (flag)
			{
				flag = tU.B;
				if (flag)
				{
					flag = CacheQueryExecutor.openTransactions.ContainsKey(tU.l.ToUpper());
					if (flag)
					{
						throw MessageFormatter.i("ExecutionException", "Transaction [{0}] is already open.", new object[] { tU.l });
					}
					// A new transaction gets its own cache database in bulk mode with autocommit
					// off. It stays open in the static collection until a later commit or
					// rollback.
					QueryCache transactionCache = this.context.CreateCacheDatabase();
					CacheQueryExecutor.openTransactions.e(tU.l.ToUpper(), transactionCache);
					transactionCache.isBulkMode = true;
					transactionCache.OpenConnection();
					transactionCache.GetConnectionManager().SetAutoCommit(false);
					return new EmptyDataReader();
				}
				else
				{
					a = CacheQueryExecutor.openTransactions.c(tU.l.ToUpper());
					flag = (a == null);
					if (flag)
					{
						throw MessageFormatter.i("ExecutionException", "The transaction [{0}] does not exist.", new object[] { tU.l });
					}
					flag = tU.P;
					if (flag)
					{
						// Commit and rollback both close the transaction's connection and remove
						// its entry, so the id can be reused afterwards.
						a.GetConnectionManager().CommitTransaction();
						a.CloseConnection();
						CacheQueryExecutor.openTransactions.W(tU.l.ToUpper());
						return new EmptyDataReader();
					}
					flag = tU.V;
					if (flag)
					{
						a.GetConnectionManager().RollbackTransaction();
						a.CloseConnection();
						CacheQueryExecutor.openTransactions.W(tU.l.ToUpper());
						return new EmptyDataReader();
					}
				}
			}
			// A non-empty ael first runs ExecuteRawCommand with the current prefix and ael, and
			// ael then becomes the target table.
			flag = (tU.ael != null && tU.ael.Length > 0);
			if (flag)
			{
				a.ExecuteRawCommand(tU.Prefix, tU.ael);
				tU.Prefix = tU.ael;
			}
			// With no inner query there is nothing to fetch, for example a bare transaction or
			// rename command.
			flag = (tU.r == null);
			DataReaderBase result;
			if (flag)
			{
				result = new EmptyDataReader();
				return result;
			}
			SqlStatement statement = SqlStatement.n(tU.r, this.context.GetIdentifierQuoteStyle());
			string text = tU.Prefix;
			this.cacheManager.SetStatement(statement);
			QueryProvider previousState = this.context.requestState;
			int num = 0;
			// The s flag changes the remote flags from 0 to 2.
			flag = tU.s;
			if (flag)
			{
				num = 2;
			}
			this.context.requestState = new QueryProvider(num, statement, d, this.context);
			// The remote query runs before any cache work begins. Its reader is consumed row by
			// row below and reset in finally.
			DataReaderBase reader = this.cacheManager.ExecuteCommand(num, d, i);
			IDataTable dm = new IDataTable(statement, this.context);
			ParserOptions options = a.GetOptions();
			// Each statement flag is ORed with the database's default option. Strict clears the
			// table and uses SubmitChange, Bracketed drops the table first, and Commented collects
			// row errors instead of throwing.
			bool flag2 = tU.Y || options.GetStrict();
			bool flag3 = tU.N || options.GetBracketed();
			bool flag4 = tU.x || options.GetTrimNames();
			bool flag5 = tU.k || options.GetVerbose();
			bool flag6 = tU.W || options.GetCommented();
			bool flag7 = false;
			int j = 0;
			DataReaderBase result2;
			try
			{
				flag = k;
				if (flag)
				{
					this.context.BeginChangeSet(text, dm, flag2);
				}
				flag = flag3;
				if (flag)
				{
					a.DropTable(text);
				}
				a.BeginCache(text, dm, flag5, flag4, k ? this.context : null);
				if (flag2)
				{
					a.ClearTable();
				}
				TextBuilder errors = new TextBuilder();
				// The name list is rebuilt on the connection's cache database for every run, even
				// when rows go to a different database a.
				this.context.CacheDatabase.cachedNames = new ItemList<string>();
				int num2 = -1;
				// For replicated tables, the first key column is found by probing column indexes
				// from 1 upward. Example: a key in column 3 probes 1, 2 and 3, then adds each
				// row's column-3 value to cachedNames.
				bool flag8 = this.context.CacheDatabase.ShouldReplicateTable(text);
				while (reader.HasRows())
				{
					try
					{
						if (flag2)
						{
							a.SubmitChange(reader);
						}
						else
						{
							a.ApplyRowChange(reader);
						}
						if (flag8 && num2 == -1)
						{
							for (int count = 1; ; count++)
							{
								try
								{
									if (SchemaColumnReader.IsKeyColumn(a, reader, count))
									{
										num2 = count;
										break;
									}
								}
								catch (System.Exception)
								{
									// An exception while probing stops the search with num2 still
									// -1, so the probe is repeated on the next row.
									break;
								}
							}
						}
						if (num2 != -1)
						{
							this.context.CacheDatabase.cachedNames.Add(SchemaColumnReader.GetValue(reader, num2).ToString());
						}
					}
					catch (System.Exception ex)
					{
						// Without Commented, the first bad row aborts the run. With it, each
						// failure is logged with its 1-based row number and the loop continues.
						flag = flag6;
						if (!flag)
						{
							throw ex;
						}
						errors.PL("Failed to cache row [").PL(j + 1).PL("] ").PL(StringUtil.my(ex)).PL(Environment.NewLine);
					}
					// The counter includes failed rows, and it becomes the reported count.
					j++;
				}
				flag = (errors.K() > 0);
				if (flag)
				{
					// Collected row errors still fail the whole operation, but only after every
					// row was attempted.
					throw new System.Exception(errors.ToString());
				}
				flag7 = false;
				i[0] = j;
			}
			catch (System.Exception ex2)
			{
				System.Exception ex3 = ex2;
				// With the x flag and at least one processed row, the message gains the count.
				// Example: 12 rows gives "… Cache update affected: 12.".
				flag = (j > 0 && tU.x);
				if (flag)
				{
					ex3 = new System.Exception(StringUtil.my(ex2) + " Cache update affected: " + j + ".");
				}
				this.context.SetParameter("Cache failed: " + StringUtil.my(ex3), 0);
				flag7 = true;
				throw ex3;
			}
			finally
			{
				flag = k;
				if (flag)
				{
					// The change set is ended as successful when nothing failed or when the x flag
					// is set. The cache itself is ended as successful only when nothing failed.
					this.context.EndChangeSet(text, !flag7 || flag4);
				}
				a.EndCache(!flag7);
				this.context.requestState = previousState;
				reader.Reset();
			}
			result2 = new EmptyDataReader();
			return result2;
		}

		/// <summary>
		/// Determines whether or not this command targets a cache table.
		/// </summary>
		/// <param name="a">The command.</param>
		/// <returns>True if the command targets a cache table.</returns>
		private bool IsCacheTableQuery(SqlStatement a)
		{
			// A statement with no A target is never a cache-table query.
			bool result;
			if (a.A == null)
			{
				result = false;
				return result;
			}
			string prefix = a.A.Prefix;
			result = SchemaInfo.IsCacheTable(prefix);
			return result;
		}

		private bool IsTempTableQuery(SqlStatement a)
		{
			// A statement with no A target is never a temp-table query.
			bool result;
			if (a.A == null)
			{
				result = false;
				return result;
			}
			string prefix = a.A.Prefix;
			result = SchemaInfo.IsTempTable(prefix);
			return result;
		}

		private DataReaderBase ExecuteCacheTableQuery(SqlStatement a, int c, ItemList<NamedValue> d, int[] i)
		{
			// Cache tables go through ExecuteWithTempTables with s false, so missing tables are
			// not created automatically.
			QueryCache cacheDatabase = this.context.CacheDatabase;
			if (cacheDatabase == null)
			{
				throw MessageFormatter.i("ExecutionException", "Cannot execute command: Cache has not been configured.", new object[0]);
			}
			DataReaderBase result = this.ExecuteWithTempTables(cacheDatabase, a, c, d, i, false);
			return result;
		}

		private DataReaderBase ExecuteTempTableQuery(SqlStatement a, int c, ItemList<NamedValue> d, int[] i)
		{
			// The MemoryTempDB setting, false by default, selects the in-memory command cache.
			// Otherwise the temp database is created on first use and reused afterwards.
			bool flag = OperationRegistry.ConnectionSettings.R("MemoryTempDB", false);
			DataReaderBase result;
			if (!flag)
			{
				QueryCache tempDatabase = this.context.TempDatabase;
				if (tempDatabase == null)
				{
					tempDatabase = this.context.CreateTempDatabase();
				}
				result = this.ExecuteWithTempTables(tempDatabase, a, c, d, i, true);
			}
			else
			{
				SchemaCache commandCache = this.context.CommandCache;
				result = this.ExecuteInMemoryTempQuery(commandCache, a, c, d, i);
			}
			return result;
		}

		private DataReaderBase ExecuteInMemoryTempQuery(SchemaCache a, SqlStatement c, int d, ItemList<NamedValue> i, int[] k)
		{
			// The count is taken only when BuildCommand returns an EmptyDataReader. A row reader
			// leaves it at 0.
			k[0] = 0;
			string text = this.GetCacheTableName(c.A.Prefix);
			c.A.Prefix = text;
			DataReaderBase reader = a.BuildCommand(c, i);
			if (reader is EmptyDataReader)
			{
				k[0] = reader.GetDepth();
			}
			return reader;
		}

		/// <summary>
		/// Executes the statement against the cache or the temp database.
		/// </summary>
		public DataReaderBase ExecuteWithTempTables(QueryCache a, SqlStatement c, int d, ItemList<NamedValue> i, int[] k, bool s)
		{
			// The statement is renamed to the cache table name and its literal values become
			// parameters before the SQL is built for database a.
			k[0] = 0;
			string a2 = this.GetCacheTableName(c.A.Prefix);
			c.A.Prefix = a2;
			// New parameters are appended to the list passed in, which is usually the shared
			// parameter list, so it grows.
			this.ConvertValuesToParameters(c, i);
			string text = a.BuildSql(SqlStatement.E(c.Yg()));
			a.OpenConnection();
			DataReaderBase result;
			try
			{
				if (s)
				{
					// When TextHelper.W(a2, "LastResultInfo") holds and that table is missing,
					// only statements with a W() part may continue.
					if (TextHelper.W(a2, "LastResultInfo") && !a.TableExists(a2))
					{
						if (c.W() == null)
						{
							throw MessageFormatter.i("ExecutionException", "There are no results to retrieve from the last results table.", new object[0]);
						}
					}
					else if (!a.TableExists(a2) && c.H() == null && c.W() == null)
					{
						// A missing temp table is created on demand unless H() or W() is present.
						// Without flexibleschema, the table is created from the source schema with
						// "CACHE SCHEMA ONLY SELECT * FROM [name]".
						bool flag = OperationRegistry.ConnectionSettings.k("flexibleschema");
						if (!flag)
						{
							string text2 = "CACHE SCHEMA ONLY SELECT * FROM [" + a2 + "]";
							try
							{
								this.ExecuteCachedQuery(a, SqlStatement.E(text2), new ItemList<NamedValue>(), new int[1], false);
							}
							catch (System.Exception ex)
							{
								System.Exception ex2 = ex;
								this.context.SetParameter(string.Concat(new string[] { "Executed query: ", text2, ". " }), 0);
								this.context.SetParameter("Temp database failed: " + StringUtil.my(ex2) + ".", 0);
								throw MessageFormatter.i("ExecutionException", "Unable to create the table in the temp database. Detail: {0}", new object[] { StringUtil.my(ex2) });
							}
						}
						else if (c.D() != null)
						{
							// With flexibleschema, the table is created from the insert's own
							// columns. A Number argument becomes a double column, and any other
							// kind becomes text.
							TextBuilder createSql = new TextBuilder();
							DatabaseClient client = a.GetConnectionManager();
							createSql.PL("CREATE TABLE ").PL(client.QuoteIdentifier(a2)).PL(" (");
							bool first = true;
							foreach (ColumnRef column in c.D().Columns)
							{
								if (!first)
								{
									createSql.PL(", ");
								}
								string columnName = column.x;
								string columnType = (column.w.aew == ArgumentKind.Number) ? "double" : "text";
								createSql.PL(client.QuoteIdentifier(columnName)).PL(" ").PL(columnType);
								first = false;
							}
							createSql.PL(")");
							a.ExecuteNonQuery(createSql.ToString(), new ItemList<NamedValue>());
						}
					}
				}
				// Row results keep the connection open for the returned adapter. Non-queries store
				// their count in k[0] and release the connection.
				if (this.ReturnsRows(c, this.context))
				{
					CommandBehavior commandBehavior = DataHelper.IntToCommandBehavior(d) | CommandBehavior.KeyInfo;
					System.Data.IDataReader source = a.ExecuteReader(text, commandBehavior, i);
					result = new DataReaderAdapter(a, source);
					return result;
				}
				k[0] = a.ExecuteNonQuery(text, i);
				a.ReleaseConnection();
				result = new EmptyDataReader();
			}
			catch (System.Exception ex3)
			{
				System.Exception ex4 = ex3;
				this.context.SetParameter("Executed query: " + text + ". ", 0);
				// The log prefix depends on whether the temp database or the cache was in use. The
				// connection is released before the wrapped error is thrown.
				string text3 = (!s) ? "Cache failed: " : "Temp database failed: ";
				this.context.SetParameter(text3 + StringUtil.my(ex4) + ".", 0);
				a.ReleaseConnection();
				throw ErrorFactory2.Wrap(ex4);
			}
			return result;
		}

		private string GetUniqueName(string a, ItemList<string> c, int d)
		{
			// Counts up from d until a name is free. Example: base "param", existing names
			// {param2, param3}, d = 2 returns "param4".
			while (c.Contains(string.Concat(a, d)))
			{
				d++;
			}
			return string.Concat(a, d);
		}

		/// <summary>
		/// Replaces literal values in the statement with parameters 
		/// to avoid problems caused by invalid date formats.
		/// </summary>
		/// <param name="a">The statement.</param>
		/// <param name="c">Any parameters that were set on the command.</param>
		private void ConvertValuesToParameters(SqlStatement a, ItemList<NamedValue> c)
		{
			// The first non-null of D(), l() and v() is used, and every other statement is left
			// unchanged.
			SelectQuery ti = null;
			if (a.D() != null)
			{
				ti = a.D();
			}
			else
			{
				if (a.l() != null)
				{
					ti = a.l();
				}
				else
				{
					if (a.v() != null)
					{
						ti = a.v();
					}
				}
			}
			// Existing parameter names are collected first so that generated names cannot collide
			// with them.
			ItemList<string> ks = new ItemList<string>();
			if (ti != null)
			{
				int j2 = 0;
				while (j2 < c.I())
				{
					ks.Add(c.W(j2).Name);
					j2++;
				}
				// Rewriting happens only when Columns holds more entries than GetColumnsUsed()
				// reports.
				if (ti.Columns.I() > ti.GetColumnsUsed().I())
				{
					ItemList<IPropertyMap> ks2 = this.context.GetSchemaForTable(ti.Prefix);
					int i = 0;
					while (i < ti.Columns.I())
					{
						if (!ti.Columns.W(i).w.E())
						{
							// The declared DataType comes from the first schema row whose
							// ColumnName TextHelper.W accepts, and defaults to "string".
							string text = "string";
							string x = ti.Columns.W(i).x;
							foreach (IPropertyMap current in ks2)
							{
								if (TextHelper.W(x, current.PX("ColumnName")))
								{
									if (!StringUtil.wG(current.PX("DataType")))
									{
										text = current.PX("DataType");
									}
									break;
								}
							}
							object p = ti.Columns.W(i).w.p;
							// Null arguments stay literal. Non-empty date or datetime values are
							// parsed by DateFormatHelper and their parameter is typed "datetime".
							if (ti.Columns.W(i).w.aew != ArgumentKind.Null)
							{
								if (!StringUtil.wG(ti.Columns.W(i).w.p) && (text.Equals("datetime") || text.Equals("date")))
								{
									p = DateFormatHelper.R(ti.Columns.W(i).w.p).v();
								}
								// Naming starts at the column index. Example: column 1 with no
								// existing names gets "param1", and the column's value becomes
								// "@param1" of kind Parameter.
								string text2 = this.GetUniqueName("param", ks, i);
								NamedValue parameter = new NamedValue(text2, p);
								if (!StringUtil.wG(ti.Columns.W(i).w.p) && (text.Equals("datetime") || text.Equals("date")))
								{
									parameter.TypeName = "datetime";
								}
								c.Add(parameter);
								ks.Add(text2);
								ti.Columns.W(i).w.p = "@" + text2;
								ti.Columns.W(i).w.aew = ArgumentKind.Parameter;
							}
						}
						i++;
					}
				}
			}
		}

		private DataReaderBase ExecuteCacheCommand()
		{
			QueryCache cache = null;
			// With AutoCache on, the connection's cache database is reused. Otherwise a new
			// database is built from the cache provider and connection string.
			if (this.IsAutoCache())
			{
				cache = this.context.CacheDatabase;
			}
			else
			{
				cache = new QueryCache(this.context.GetCacheProvider(), this.context.GetCacheConnectionString());
			}
			cache.logger = this.context;
			// Above verbosity 10 the database is kept open on dispose.
			if (this.context.GetVerbosity() > 10)
			{
				cache.closeOnDispose = false;
			}
			// Storing the database as SecondaryDatabase lets a later ExecuteSavedQuery read from
			// it when AutoCache is off and the connection is online.
			this.context.SecondaryDatabase = cache;
			// The query runs as "CACHE WITH TRUNCATE <QueryName>" without change tracking. A null
			// parameter list is replaced by an empty one.
			SqlStatement statement = SqlStatement.E("CACHE WITH TRUNCATE " + this.currentStatement.Ym().QueryName);
			return this.ExecuteCachedQuery(cache, statement, (this.parameters == null) ? new ItemList<NamedValue>() : this.parameters, new int[1], false);
		}

		private DataReaderBase ExecuteSavedQuery(int a, ItemList<NamedValue> c, int[] d)
		{
			QueryCache cache = null;
			// Offline or AutoCache reads use the cache database. Otherwise the SecondaryDatabase
			// set by ExecuteCacheCommand is used.
			if (this.IsOffline() || this.IsAutoCache())
			{
				cache = this.context.CacheDatabase;
			}
			else
			{
				cache = this.context.SecondaryDatabase;
			}
			DataReaderBase result;
			try
			{
				cache.OpenConnection();
				string adx = this.currentStatement.Yp().adx;
				// The Alias of Yp() is used as the SQL text, with the shared parameters.
				System.Data.IDataReader source = cache.ExecuteReader(this.currentStatement.Yp().Alias, CommandBehavior.KeyInfo, this.parameters);
				ItemList<IPropertyMap> ks = new ItemList<IPropertyMap>();
				try
				{
					// A failed schema lookup is ignored and does not stop the read.
					ks = this.context.GetSchemaTables(adx);
				}
				catch (System.Exception)
				{
				}
				result = new DataReaderAdapter(cache, source);
			}
			catch (System.Exception ex)
			{
				// On failure the connection is released before the wrapped error is thrown.
				cache.ReleaseConnection();
				throw ErrorFactory2.Wrap(ex);
			}
			return result;
		}

		/// <summary>
		/// Returns true if the connection is offline.
		/// </summary>
		/// <returns></returns>
		private bool IsOffline()
		{
			// Delegates to the connection, so the answer can change between calls.
			return this.context.IsOffline();
		}

		private DataReaderBase ExecuteMetadataQuery()
		{
			// The metadata cache must exist and be synced before YB().Name is read from it. Values
			// are returned without conversion.
			this.context.EnsureMetadataCache();
			QueryCache cache = this.context.MetadataDatabase;
			try
			{
				cache.OpenConnection();
				this.context.SyncMetadataCache();
				if (cache != null)
				{
					System.Data.IDataReader source = cache.ExecuteReader(this.currentStatement.YB().Name, CommandBehavior.Default, this.parameters);
					DataReaderAdapter adapter = new DataReaderAdapter(cache, source);
					adapter.SetConvertValues(false);
					return adapter;
				}
			}
			catch (System.Exception ex)
			{
				// If anything fails, each of these metadata tables is dropped, ignoring individual
				// drop errors, before the wrapped error is rethrown.
				string[] array = new string[]
				{
					"asys_tables",
					"asys_tablecolumns",
					"asys_procedures",
					"asys_procedureparameters",
					"asys_constraints",
					"asys_constraintcolumns"
				};
				for (int i = 0; i < array.Length; i++)
				{
					try
					{
						cache.DropTable(array[i]);
					}
					catch (System.Exception)
					{
					}
				}
				cache.ReleaseConnection();
				throw ErrorFactory2.Wrap(ex);
			}
			// Reached only when MetadataDatabase is null.
			return new EmptyDataReader();
		}

		private bool ReturnsRows(SqlStatement a, MetadataCacheConnection c)
		{
			// Passthrough mode counts every statement as returning rows, otherwise a non-null e(),
			// Q(), YB() or Yp() does.
			return c.IsQueryPassthrough() || a.e() != null || a.Q() != null || a.YB() != null || a.Yp() != null;
		}

		/// <summary>
		/// Returns the cache table name for the given table.
		/// </summary>
		private string GetCacheTableName(string a)
		{
			// All cache and temp table lookups in this class go through StripTableSuffix, so name
			// mappings stay consistent.
			return SchemaInfo.StripTableSuffix(a);
		}

		private DataReaderBase ExecuteSystemTableQuery()
		{
			// System tables are answered by the connection itself with the shared parameters.
			return this.context.CreateCommand(this.currentStatement, this.parameters);
		}

		public static bool IsSystemTableQuery(MetadataCacheConnection a, SqlStatement c)
		{
			// Any prefix starting with "sys_", ignoring case, matches. "dual" matches only when
			// IncludeDualTable is true, since it defaults to false. Example: "SYS_TABLES" is true,
			// and "Dual" with the default setting is false.
			return (a.GetBoolProperty("IncludeDualTable", false) && c.e() != null && c.e().Prefix.ToLower().Equals("dual")) || (c.e() != null && c.e().Prefix.ToLower().StartsWith("sys_"));
		}
	}
}
