/*
 * Replicates a source table into a local cache table in time-bounded batches and keeps per-table
 * progress in a sync status table inside the cache database. The constructor reads connection
 * settings and the statement's cache clause to pick a timestamp column and build the select list.
 * RunReplication then makes sure the status table exists and optionally alters the cache schema.
 * It picks a start time from the status table, the cache's newest timestamp, a configured start
 * date or the source minimum, and loops CountInRange or ReplicateRows over windows of
 * ReplicateInterval days. Each window's end is written to the status table, and a failure writes
 * an error status and rethrows. SelectColumns is shared state: the constructor sets it,
 * ReplicateRows overwrites it for each column chunk, and CountInRange and AlterCacheSchema read
 * it.
 */
using System;
using System.Data;
using System.Linq;

namespace QuickBooksRequests
{
	internal class CacheReplicator
	{
		protected internal MetadataCacheConnection DataProvider;

		protected internal QueryCache CacheConnection;

		/// <summary>
		/// Column that bounds each batch, or "*" when none of the configured candidates exists in
		/// the source schema; "*" turns off time windows, minimum lookup and deletion counting in
		/// RunReplication.
		/// </summary>
		protected internal string TimestampColumn;

		protected internal string SourceTableName;

		protected internal string CacheTableName;

		/// <summary>
		/// SQL function name wrapped around TimestampColumn by GetMinTimestamp; when empty,
		/// RunReplication never asks the source for its minimum.
		/// </summary>
		protected internal string MinFunction;

		/// <summary>
		/// Column list text placed after SELECT; "*" means every column and also makes
		/// ValidateKeyColumns pass without checks.
		/// </summary>
		protected internal TextBuilder SelectColumns;

		protected internal bool SupportDeleted;

		/// <summary>
		/// Window width in days, from the ReplicateInterval property with 180 as default; a value
		/// of 0 or less makes GetRangeEnd return null, so a run is one unbounded batch.
		/// </summary>
		protected internal int ReplicateInterval;

		protected internal bool CreateSchema;

		protected internal bool UpdateOnly;

		protected internal bool SkipBackfill;

		protected internal bool SkipDeletes;

		protected internal SqlStatement TableConfig;

		/// <summary>
		/// Source table names from a comma-separated setting; CountDeletedRows returns 0 for these
		/// without querying.
		/// </summary>
		internal ItemList<string> SkipDeletedTables;

		/// <summary>
		/// Filled by RunReplication with the columns whose isKey value parses as true;
		/// ValidateKeyColumns requires each of them to appear in SelectColumns.
		/// </summary>
		internal ItemList<string> NonKeyColumns;

		internal CacheReplicator(MetadataCacheConnection dataProvider, SqlStatement statement)
		{
			this.SupportDeleted = false;
			this.ReplicateInterval = 0;
			this.CreateSchema = false;
			this.UpdateOnly = false;
			this.SkipBackfill = false;
			this.SkipDeletes = false;
			this.SkipDeletedTables = new ItemList<string>();
			this.NonKeyColumns = new ItemList<string>();
			this.DataProvider = dataProvider;
			this.TableConfig = statement;
			// The cache database logs through the same DataProvider that receives this class's own
			// log lines.
			this.CacheConnection = this.DataProvider.CreateCacheDatabase();
			this.CacheConnection.logger = this.DataProvider;
			// When the cache clause wraps a source query, rows come from that query's prefix;
			// otherwise the source and cache share the cache table's name.
			this.SourceTableName = statement.GetCacheClause().SourceQuery == null ? statement.GetCacheClause().TableName : statement.GetCacheClause().SourceQuery.Prefix;
			this.CacheTableName = statement.GetCacheClause().TableName;
			// SplitColumns returns null for an empty setting. FindTimestampColumn accepts that
			// null and yields "*", so the null check below still runs after it.
			string[] timeColumns = this.SplitColumns(OperationRegistry.ConnectionSettings.GetString("ReplicationTimeCheckColumn"));
			this.TimestampColumn = this.FindTimestampColumn(this.DataProvider.GetSchemaForTable(this.SourceTableName), timeColumns);
			if (timeColumns == null)
			{
				throw MessageFormatter.CreateException("ReplicationException", "Replication is not currently supported for this data source.", new object[0]);
			}
			if (this.TableConfig.GetCacheClause().AlterSchema)
			{
				this.CreateSchema = true;
			}
			if (this.TableConfig.GetCacheClause().UpdateOnly)
			{
				this.UpdateOnly = true;
			}
			if (this.TableConfig.GetCacheClause().SkipBackfill)
			{
				this.SkipBackfill = true;
			}
			if (this.TableConfig.GetCacheClause().SkipDeletes)
			{
				this.SkipDeletes = true;
			}
			this.SupportDeleted = OperationRegistry.ConnectionSettings.GetBool("ReplicationSupportDeleted", false);
			// The skip list is only read when deletions are tracked and the statement does not
			// skip them.
			if (this.SupportDeleted && !this.SkipDeletes)
			{
				string skipList = OperationRegistry.ConnectionSettings.GetString("ReplicationSkipGetDeleted");
				if (!StringUtil.IsNullOrEmpty(skipList))
				{
					string[] tables = StringUtil.Split(skipList, ',');
					string[] array = tables;
					for (int index = 0; index < array.Length; index++)
					{
						string table = array[index];
						this.SkipDeletedTables.Add(table);
					}
				}
			}
			this.MinFunction = OperationRegistry.ConnectionSettings.GetStringOrDefault("ReplicationMinFunction", null);
			this.ReplicateInterval = StringUtil.ToInt(this.DataProvider.GetProperty("ReplicateInterval"), 180);
			this.SelectColumns = new TextBuilder();
			int maxPrecision = this.CacheConnection.GetOptions().MaxPrecision();
			bool autoIncrement = this.CacheConnection.GetOptions().AutoIncrementClause();
			// Column names are written out unless the cache supports auto-increment and reports a
			// max precision of -1. For example, autoIncrement true with maxPrecision 38 still
			// writes names.
			bool writeNames = !autoIncrement || !(maxPrecision == -1);
			// Without a source query, or with excluded columns, the list comes from the source
			// schema minus exclusions. Otherwise the source query writes its own columns.
			if (statement.GetCacheClause().SourceQuery == null || statement.GetCacheClause().GetExcludedColumns(this.TableConfig.Alias.TableName).Count() != 0)
			{
				if (writeNames || statement.GetCacheClause().GetExcludedColumns(this.TableConfig.Alias.TableName).Count() != 0)
				{
					ItemList<IPropertyMap> columns = this.DataProvider.GetSchemaForTable(this.SourceTableName);
					ItemList<string> selected = new ItemList<string>();
					foreach (IPropertyMap column in columns)
					{
						bool excluded = false;
						FieldSet<string> excludedColumns = statement.GetCacheClause().GetExcludedColumns(this.TableConfig.Alias.TableName);
						// Exclusions match column names case-insensitively, so "Name" excludes
						// "NAME".
						for (int index = 0; index < excludedColumns.Count(); index++)
						{
							string excludedColumn = excludedColumns.GetAt(index);
							if (column.GetValue("columnname").ToLower().Equals(excludedColumn.ToLower()))
							{
								excluded = true;
							}
						}
						if (!excluded)
						{
							selected.Add(column.GetValue("columnname"));
						}
					}
					if (writeNames)
					{
						foreach (string name in selected)
						{
							SelectQuery.WriteName(this.SelectColumns, name, maxPrecision, autoIncrement);
						}
					}
					else
					{
						foreach (string name in selected)
						{
							// A comma follows every name except the last one found by IndexOf,
							// giving a plain quoted list such as "a","b".
							this.SelectColumns.Append(this.CacheConnection.GetConnectionManager().QuoteIdentifier(name)).Append((selected.IndexOf(name) != selected.GetCount() - 1) ? "," : "");
						}
					}
				}
				else
				{
					// No names need writing and nothing is excluded, so every source column is
					// selected.
					this.SelectColumns.Append("*");
				}
			}
			else if (writeNames)
			{
				statement.GetCacheClause().SourceQuery.WriteColumns(this.SelectColumns, ReplicationMode.Cache, this.DataProvider.GetSchemaForTable(this.SourceTableName), maxPrecision, autoIncrement);
			}
			else
			{
				statement.GetCacheClause().SourceQuery.WriteColumnList(this.SelectColumns, ReplicationMode.Cache);
			}
		}

		/// <summary>
		/// Builds a fresh executor bound to DataProvider for each call, so no executor state
		/// carries over between statements.
		/// </summary>
		private DataReaderBase ExecuteQuery(ItemList<NamedValue> parameters, SqlStatement statement)
		{
			CacheQueryExecutor executor = new CacheQueryExecutor();
			executor.cacheManager = new CommandExecutor();
			executor.context = this.DataProvider;
			executor.cacheManager.SetConnection(this.DataProvider);
			executor.ConvertDateParameters(parameters);
			executor.bulkOperationCount = 1;
			executor.executionFlags = 0;
			DataReaderBase result = executor.Execute(statement);
			return result;
		}

		public bool CacheTableExists()
		{
			bool exists = this.CacheConnection.TableExists(this.CacheTableName);
			return exists;
		}

		/// <summary>
		/// Counts cache rows whose timestamp column is non-null, because COUNT(column) skips nulls.
		/// Any failure is logged and leaves the result at 0, which CountDeletedRows treats as an
		/// empty cache.
		/// </summary>
		public int CountCachedRows()
		{
			IDataReader reader = null;
			int count = 0;
			TextBuilder log = new TextBuilder();
			long start = Clock.CurrentMillis();
			try
			{
				this.CacheConnection.OpenConnection();
				DbProviderBase provider = this.CacheConnection.GetConnectionManager().GetDbProvider();
				string[] array = new string[5];
				array[0] = "SELECT COUNT(";
				array[1] = this.TimestampColumn;
				array[2] = ") AS Count FROM [";
				array[3] = this.CacheTableName;
				array[4] = "]";
				string query = provider.RenderStatement(SqlStatement.Create(string.Concat(array), true));
				log.Append("Executed cache query: " + query);
				reader = this.CacheConnection.ExecuteReaderCore(query, CommandBehavior.Default, null, 3);
				while (reader.Read())
				{
					int ordinal = reader.GetOrdinal("Count");
					if (!reader.IsDBNull(ordinal))
					{
						object value = reader.GetValue(ordinal);
						count = Convert.ToInt32(value);
					}
				}
			}
			catch (Exception ex)
			{
				log.Append("Error: " + StringUtil.GetMessage(ex));
				this.DataProvider.SetParameter(log.ToString(), 0);
			}
			finally
			{
				// The connection is released before the reader is closed, and errors from both
				// steps are swallowed so cleanup never replaces the method's result.
				try
				{
					this.CacheConnection.ReleaseConnection();
				}
				catch (Exception)
				{
				}
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			long end = Clock.CurrentMillis();
			log.Append(" Success: ");
			log.Append("(").Append(end - start).Append(" ms)");
			this.DataProvider.SetParameter(log.ToString(), 1);
			int result = count;
			return result;
		}

		/// <summary>
		/// Finds where the next run should start. It first reads the stored LastModTime for the
		/// cache table from the status table, then falls back to the newest timestamp in the cache
		/// itself, and returns null when both give nothing.
		/// </summary>
		public DateFormatHelper GetLastModTime()
		{
			IDataReader reader = null;
			DateFormatHelper lastModified = null;
			TextBuilder log = new TextBuilder();
			long start = Clock.CurrentMillis();
			try
			{
				this.CacheConnection.OpenConnection();
				DbProviderBase provider = this.CacheConnection.GetConnectionManager().GetDbProvider();
				string query = provider.RenderStatement(SqlStatement.Create("SELECT LastModTime AS Max FROM EVDEFEN_SYNC_STATUS WHERE TableName=@tbl", true));
				log.Append("Executed cache query: " + query);
				try
				{
					ItemList<NamedValue> parameters = new ItemList<NamedValue>();
					parameters.Add(new NamedValue("tbl", this.CacheTableName));
					reader = this.CacheConnection.ExecuteReaderCore(query, CommandBehavior.Default, parameters, 3);
					while (reader.Read())
					{
						int ordinal = reader.GetOrdinal("Max");
						if (!reader.IsDBNull(ordinal))
						{
							object value = reader.GetValue(ordinal);
							lastModified = DateFormatHelper.Parse(StringUtil.AsString(value));
						}
					}
				}
				catch (Exception ex)
				{
					log.Append("Error: " + StringUtil.GetMessage(ex));
					this.DataProvider.SetParameter(log.ToString(), 0);
				}
				if (lastModified == null)
				{
					string[] array = new string[5];
					array[0] = "SELECT MAX(";
					array[1] = this.TimestampColumn;
					array[2] = ") AS Max FROM [";
					array[3] = this.CacheTableName;
					array[4] = "]";
					query = provider.RenderStatement(SqlStatement.Create(string.Concat(array), true));
					log.Append("Executed cache query: " + query);
					reader = this.CacheConnection.ExecuteReaderCore(query, CommandBehavior.Default, null, 3);
					while (reader.Read())
					{
						int ordinal = reader.GetOrdinal("Max");
						if (!reader.IsDBNull(ordinal))
						{
							object value = reader.GetValue(ordinal);
							lastModified = DateFormatHelper.Parse(StringUtil.AsString(value));
						}
					}
				}
			}
			catch (Exception ex)
			{
				log.Append("Error: " + StringUtil.GetMessage(ex));
				this.DataProvider.SetParameter(log.ToString(), 0);
			}
			finally
			{
				try
				{
					this.CacheConnection.ReleaseConnection();
				}
				catch (Exception)
				{
				}
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			long end = Clock.CurrentMillis();
			log.Append(" Success: ");
			log.Append("(").Append(end - start).Append(" ms)");
			this.DataProvider.SetParameter(log.ToString(), 1);
			if (lastModified != null)
			{
				// Moving the start back 5 seconds makes the next window overlap the last one. For
				// example, a stored 12:00:05 starts the next batch at 12:00:00.
				lastModified.AddSeconds(-5);
			}
			DateFormatHelper result = lastModified;
			return result;
		}

		/// <summary>
		/// Returns the source's earliest timestamp through MinFunction, or null when there is no
		/// timestamp column, the result is not a single DateTime field, or the query fails.
		/// </summary>
		public DateFormatHelper GetMinTimestamp()
		{
			DateFormatHelper result;
			if (TextHelper.EqualsIgnoreCase(this.TimestampColumn, "*"))
			{
				result = null;
			}
			else
			{
				SqlStatement statement = SqlStatement.Parse("SELECT " + this.MinFunction + "(" + this.TimestampColumn + ") AS Min FROM [" + this.SourceTableName + "]");
				try
				{
					DataReaderBase reader = this.ExecuteQuery(null, statement);
					while (reader.HasRows())
					{
						if (reader.GetFieldCount() == 1 && reader.GetValue(0).GetType() == typeof(DateTime))
						{
							result = new DateFormatHelper((DateTime)reader.GetValue(0));
							return result;
						}
					}
				}
				catch (Exception)
				{
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Counts rows removed at the source since a given time by running a GETDELETED cache
		/// statement. It returns 0 for skipped tables, a null start or an empty cache.
		/// </summary>
		public int CountDeletedRows(DateFormatHelper since)
		{
			int result;
			if (this.SkipDeletedTables.GetCount() > 0 && this.SkipDeletedTables.Contains(this.SourceTableName))
			{
				result = 0;
			}
			else if (since == null)
			{
				result = 0;
			}
			else if (this.CountCachedRows() <= 0)
			{
				result = 0;
			}
			else
			{
				DateFormatHelper from = new DateFormatHelper(since.GetDateTime());
				DateFormatHelper earliest = DateFormatHelper.Now();
				earliest.AddDays(-28);
				// The look-back is capped at 28 days. A start 40 days ago is moved up to 28 days
				// ago, while a start 10 days ago is kept.
				if (from.CompareTo(earliest) < 0)
				{
					from = earliest;
				}
				SqlStatement statement = SqlStatement.Parse(string.Concat(new string[]
				{
					"CACHE [",
					this.CacheTableName,
					"] GETDELETED FROM [",
					this.SourceTableName,
					"] WHERE ",
					this.TimestampColumn,
					" >= '",
					from.ToString(),
					"'"
				}));
				DataReaderBase deleted = null;
				try
				{
					deleted = this.ExecuteQuery(null, statement);
				}
				catch (Exception ex)
				{
					// Errors are rethrown unless ReplicateIgnoreDeletedErrors is true; in that
					// case a warning is logged and the count stays 0.
					if (!StringUtil.ToBool(this.DataProvider.GetProperty("ReplicateIgnoreDeletedErrors"), false))
					{
						throw ex;
					}
					this.DataProvider.SetParameter("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", 1);
				}
				int count = 0;
				// The deleted count is carried as the depth of an EmptyDataReader; any other
				// reader, or null after an ignored error, counts as 0.
				if (deleted is EmptyDataReader)
				{
					count = (deleted as EmptyDataReader).GetDepth();
				}
				result = count;
			}
			return result;
		}

		/// <summary>
		/// Replicates wide tables by splitting non-key columns into chunks, each sent with the key
		/// columns so it lines up with existing rows. Each chunk runs CountInRange and replaces
		/// count, so the value returned comes from the last chunk.
		/// </summary>
		public int ReplicateRows(DateFormatHelper from, DateFormatHelper to, bool inclusive)
		{
			// Creates the cache table's schema from all source columns before any partial column
			// lists are cached into it.
			this.ExecuteQuery(null, SqlStatement.Parse(string.Concat(new string[]
			{
				"CACHE [",
				this.CacheTableName,
				"] SCHEMA ONLY  SELECT * FROM [",
				this.SourceTableName,
				"]"
			})));
			// Each cached SELECT holds at most 127 columns, keys included.
			int maxColumns = 127;
			int count = 0;
			ItemList<IPropertyMap> columns = this.DataProvider.GetSchemaForTable(this.SourceTableName);
			string keyColumns = "";
			int keyCount = 0;
			for (int i = 0; i < columns.GetCount(); i++)
			{
				if (columns.GetAt(i).GetValue("iskey").Equals("True"))
				{
					keyColumns = keyColumns + columns.GetAt(i).GetValue("columnname") + ",";
					// Key columns are removed from the list as they are found, and i is
					// decremented so the column that shifts into slot i is not skipped.
					columns.RemoveAt(i);
					i--;
					keyCount++;
				}
			}
			ItemList<string> chunks = new ItemList<string>();
			int chunkIndex = 0;
			// Number of chunks is ceil(non-key columns / (127 - keys)). For example, 300 columns
			// with 2 keys gives 299/125+1 = 3 chunks of 125, 125 and 50 columns.
			for (int j = 0; j < (columns.GetCount() - 1) / (maxColumns - keyCount) + 1; j++)
			{
				chunks.Add("");
			}
			TextBuilder chunk = new TextBuilder();
			for (int k = 0; k < columns.GetCount(); k++)
			{
				if (chunk.GetLength() > 0)
				{
					chunk.Append(",");
				}
				chunk.Append(columns.GetAt(k).GetValue("columnname"));
				// A chunk closes after every (127 - keyCount) columns or at the last column.
				int position = (k + 1) % (maxColumns - keyCount);
				if (position == 0 || k == columns.GetCount() - 1)
				{
					chunks.SetAt(chunkIndex, chunk.ToString());
					chunkIndex++;
					chunk.SetLength(0);
				}
			}
			foreach (string chunkColumns in chunks)
			{
				this.SelectColumns = new TextBuilder();
				// keyColumns already ends with a comma, so the chunk's names follow it directly.
				this.SelectColumns.Append(keyColumns);
				this.SelectColumns.Append(chunkColumns);
				count = this.CountInRange(from, to, inclusive);
			}
			return count;
		}

		/// <summary>
		/// Builds and runs a CACHE ... SELECT over the window. The start uses &gt;= when inclusive
		/// and &gt; otherwise, and the end always uses &lt;=. A null bound drops that side of the
		/// WHERE clause. Returns the cached row count, or -1 when the executor does not return an
		/// EmptyDataReader.
		/// </summary>
		public int CountInRange(DateFormatHelper from, DateFormatHelper to, bool inclusive)
		{
			int count = -1;
			string query = "CACHE [" + this.CacheTableName + "]";
			query = string.Concat(new object[]
			{
				query,
				" SELECT ",
				this.SelectColumns
			});
			query = query + " FROM [" + this.SourceTableName + "]";
			if (from != null || to != null)
			{
				query += " WHERE ";
				if (from != null)
				{
					if (inclusive)
					{
						string prefix = query;
						query = string.Concat(new string[]
						{
							prefix,
							this.TimestampColumn,
							" >= '",
							from.ToString(),
							"'"
						});
					}
					else
					{
						string prefix = query;
						query = string.Concat(new string[]
						{
							prefix,
							this.TimestampColumn,
							" > '",
							from.ToString(),
							"'"
						});
					}
				}
				if (from != null && to != null)
				{
					query += " AND ";
				}
				if (to != null)
				{
					string prefix = query;
					query = string.Concat(new string[]
					{
						prefix,
						this.TimestampColumn,
						" <= '",
						to.ToString(),
						"'"
					});
				}
			}
			SqlStatement statement = SqlStatement.Parse(query);
			DataReaderBase reader = this.ExecuteQuery(null, statement);
			if (reader is EmptyDataReader)
			{
				count = (reader as EmptyDataReader).GetDepth();
			}
			return count;
		}

		/// <summary>
		/// Runs a schema-only cache statement with ALTER SCHEMA so the existing cache table is
		/// changed to match the current select list; no rows are copied.
		/// </summary>
		private void AlterCacheSchema()
		{
			string query = "CACHE [" + this.CacheTableName + "]";
			query += " ALTER SCHEMA";
			query += " SCHEMA ONLY";
			query = string.Concat(new object[]
			{
				query,
				" SELECT ",
				this.SelectColumns
			});
			query = query + " FROM [" + this.SourceTableName + "]";
			SqlStatement statement = SqlStatement.Parse(query);
			this.ExecuteQuery(null, statement);
		}

		/// <summary>
		/// Drives a full run and returns an EmptyDataReader holding the total rows inserted or
		/// updated. On any exception, an error status is written for the table and the exception is
		/// rethrown.
		/// </summary>
		public DataReaderBase RunReplication()
		{
			DateFormatHelper started = DateFormatHelper.Now();
			DataReaderBase result;
			try
			{
				this.DataProvider.SetParameter("Executing query: [" + this.TableConfig.GetQueryText() + "].", 2);
				this.EnsureStatusTable();
				DateFormatHelper from = null;
				DateFormatHelper to = null;
				bool cacheExists = this.CacheTableExists();
				int deletedCount = 0;
				bool inclusive = false;
				// The schema is only altered when the cache table already exists; a new table gets
				// its schema from the first cache statement.
				if (cacheExists && this.CreateSchema)
				{
					this.AlterCacheSchema();
				}
				// Key columns must be collected before ValidateKeyColumns runs, since that check
				// reads this list.
				foreach (IPropertyMap column in this.DataProvider.GetSchemaForTable(this.SourceTableName))
				{
					string columnName = column.GetValue("columnname");
					bool isKey = StringUtil.ToBool(column.GetValue("isKey"), false);
					if (isKey)
					{
						this.NonKeyColumns.Add(columnName);
					}
				}
				if (!TextHelper.EqualsIgnoreCase(this.TimestampColumn, "*"))
				{
					this.ValidateKeyColumns();
					if (cacheExists)
					{
						// An existing cache resumes from its recorded or newest timestamp; a new
						// cache goes on to the configured start date and then the source minimum.
						from = this.GetLastModTime();
					}
					if (from == null)
					{
						string startDate = this.DataProvider.GetProperty("ReplicateStartDate");
						if (!StringUtil.IsNullOrEmpty(startDate))
						{
							try
							{
								from = DateFormatHelper.Parse(startDate);
							}
							catch (Exception)
							{
								throw MessageFormatter.CreateException("ReplicationException", "Failed to parse ReplicateStartDate.", new object[0]);
							}
						}
					}
					if (from == null && !StringUtil.IsNullOrEmpty(this.MinFunction))
					{
						from = this.GetMinTimestamp();
						// Only a start taken from the source minimum is inclusive, so the earliest
						// row itself is copied; resumed starts use > to avoid re-reading the
						// boundary.
						inclusive = true;
					}
					// Returns null when windowing is off, the start is null, or one interval past
					// the start would reach the present.
					to = this.GetRangeEnd(this.ReplicateInterval, from);
					if (this.SupportDeleted && !this.SkipDeletes && cacheExists)
					{
						deletedCount = this.CountDeletedRows(from);
					}
				}
				int batchCount = 0;
				int totalCount = 0;
				while (true)
				{
					// When the provider's connection string equals System.Data.OleDb, rows are
					// copied in column chunks through ReplicateRows; other providers copy the full
					// select list in one statement.
					if (this.CacheConnection.GetConnectionManager().GetDbProvider().GetConnectionString().Equals("System.Data.OleDb"))
					{
						batchCount = this.ReplicateRows(from, to, inclusive);
					}
					else
					{
						batchCount = this.CountInRange(from, to, inclusive);
					}
					// Each window's end, or the run's start time for an unbounded window, is
					// stored as LastModTime, so an interrupted run resumes after the last finished
					// window.
					this.UpdateSyncStatus("", (to == null) ? started : to);
					if (inclusive)
					{
						inclusive = false;
					}
					if (batchCount <= -1)
					{
						break;
					}
					totalCount += batchCount;
					// A null end means the window reached the present, so this pass was the last
					// one.
					if (to == null)
					{
						break;
					}
					// An empty window is widened by another interval from its end while the start
					// stays put. Otherwise the next window starts where this one ended. For
					// example, with 180 days, an empty first window covers 360 days on the next
					// pass.
					if (batchCount == 0)
					{
						to = this.GetRangeEnd(this.ReplicateInterval, to);
					}
					else
					{
						from = new DateFormatHelper(to.GetDateTime());
						to = this.GetRangeEnd(this.ReplicateInterval, from);
					}
				}
				DataReaderBase reader = new EmptyDataReader(totalCount);
				this.DataProvider.SetCommandContext(reader);
				DateFormatHelper finished = DateFormatHelper.Now();
				TextBuilder log = new TextBuilder();
				log.Append("Executed query: [" + this.TableConfig.GetQueryText() + "].");
				log.Append(" Success: ");
				log.Append(deletedCount + " rows deleted ");
				log.Append(totalCount + " rows inserted/updated ");
				log.Append("(").Append(StringUtil.DateDiff(finished.GetDateTime(), started.GetDateTime(), "millisecond")).Append(" ms)");
				this.DataProvider.SetParameter(log.ToString(), 1);
				result = reader;
			}
			catch (Exception ex)
			{
				this.UpdateSyncStatus(StringUtil.GetMessage(ex), started);
				throw;
			}
			return result;
		}

		/// <summary>
		/// Makes sure the sync status table exists by probing it with a query that returns no rows.
		/// Any error from the probe is taken to mean the table is missing, and it is created with
		/// provider-specific column types.
		/// </summary>
		private void EnsureStatusTable()
		{
			IDataReader reader = null;
			TextBuilder log = new TextBuilder();
			long start = Clock.CurrentMillis();
			DbProviderBase provider = this.CacheConnection.GetConnectionManager().GetDbProvider();
			try
			{
				this.CacheConnection.OpenConnection();
				string query = provider.RenderStatement(SqlStatement.Create("SELECT * FROM EVDEFEN_SYNC_STATUS WHERE 0=1", true));
				log.Append("Executed cache query: " + query);
				reader = this.CacheConnection.ExecuteReaderCore(query, CommandBehavior.Default, null, 4);
			}
			catch (Exception ex)
			{
				log.Append("Error: " + StringUtil.GetMessage(ex));
				string createTemplate = "CREATE TABLE EVDEFEN_SYNC_STATUS (TableName {0}, LastModTime {1}, LastRunTime {1}, Status {2}, Info {3}, PRIMARY KEY (TableName))";
				string createQuery = provider.RenderStatement(SqlStatement.Parse(StringUtil.Format(createTemplate, new string[]
				{
					provider.VarcharType(100),
					provider.DateTimeType(),
					provider.VarcharType(1),
					provider.TextType()
				})));
				log.Append("Executed cache query: " + createQuery);
				this.CacheConnection.ExecuteNonQuery(createQuery, null);
			}
			finally
			{
				try
				{
					this.CacheConnection.ReleaseConnection();
				}
				catch (Exception)
				{
				}
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			long end = Clock.CurrentMillis();
			log.Append(" Success: ");
			log.Append("(").Append(end - start).Append(" ms)");
			this.DataProvider.SetParameter(log.ToString(), 4);
		}

		/// <summary>
		/// Writes one status row per table, keyed by the statement's table name. On success it
		/// stores LastModTime, LastRunTime and status "S". On error it stores LastRunTime, status
		/// "E" and the message in Info, and leaves LastModTime unchanged or unset. It updates an
		/// existing row or inserts a new one.
		/// </summary>
		private void UpdateSyncStatus(string error, DateFormatHelper lastModified)
		{
			IDataReader reader = null;
			TextBuilder log = new TextBuilder();
			long start = Clock.CurrentMillis();
			DbProviderBase provider = this.CacheConnection.GetConnectionManager().GetDbProvider();
			bool isOleDb = false;
			// For OleDb, dates are sent as text in this format rather than as DateTime values.
			string dateFormat = "MM/dd/yyyy HH:mm:ss";
			if (provider.GetConnectionString().Equals("System.Data.OleDb"))
			{
				isOleDb = true;
			}
			try
			{
				this.CacheConnection.OpenConnection();
				bool exists = false;
				ItemList<NamedValue> parameters = new ItemList<NamedValue>();
				string query = provider.RenderStatement(SqlStatement.Parse("SELECT * FROM EVDEFEN_SYNC_STATUS WHERE TableName=@tbl"));
				string tableName = this.TableConfig.GetTable().TableName;
				parameters.Add(new NamedValue("tbl", tableName));
				reader = this.CacheConnection.ExecuteReaderCore(query, CommandBehavior.Default, parameters, 4);
				// Reading one row is enough to know whether the table already has a status entry.
				exists = reader.Read();
				if (exists && StringUtil.IsNullOrEmpty(error))
				{
					query = provider.RenderStatement(SqlStatement.Create("UPDATE EVDEFEN_SYNC_STATUS SET LastModTime=@lastmod, LastRunTime=@lastrun, Status=@status, Info=@info WHERE TableName=@tbl", true));
					parameters.Clear();
					parameters.Add(new NamedValue("lastmod", isOleDb ? StringUtil.FormatDate(lastModified.GetDateTime(), dateFormat) : (object)lastModified.GetDateTime()));
					parameters.GetAt(0).TypeName = "datetime";
					parameters.Add(new NamedValue("lastrun", isOleDb ? StringUtil.FormatDate(DateFormatHelper.Now().GetDateTime(), dateFormat) : (object)DateFormatHelper.Now().GetDateTime()));
					parameters.GetAt(1).TypeName = "datetime";
					parameters.Add(new NamedValue("status", "S"));
					parameters.Add(new NamedValue("info", ""));
					parameters.Add(new NamedValue("tbl", tableName));
					log.Append(string.Concat(new string[]
					{
						"Executed cache query: ",
						query,
						"; @lastmod: ",
						lastModified.ToString(),
						", @lastrun: ",
						DateFormatHelper.Now().ToString(),
						", @status: S, @info: , @tbl: ",
						tableName
					}));
				}
				else if (exists)
				{
					query = provider.RenderStatement(SqlStatement.Create("UPDATE EVDEFEN_SYNC_STATUS SET LastRunTime=@lastrun, Status=@status, Info=@info WHERE TableName=@tbl", true));
					parameters.Clear();
					parameters.Add(new NamedValue("lastrun", isOleDb ? StringUtil.FormatDate(DateFormatHelper.Now().GetDateTime(), dateFormat) : (object)DateFormatHelper.Now().GetDateTime()));
					parameters.GetAt(0).TypeName = "datetime";
					parameters.Add(new NamedValue("status", "E"));
					parameters.Add(new NamedValue("info", error));
					parameters.Add(new NamedValue("tbl", tableName));
					log.Append(string.Concat(new string[]
					{
						"Executed cache query: ",
						query,
						"; @lastrun: ",
						DateFormatHelper.Now().ToString(),
						", @status: E, @info: ",
						error,
						", @tbl: ",
						tableName
					}));
				}
				else if (!exists && StringUtil.IsNullOrEmpty(error))
				{
					query = provider.RenderStatement(SqlStatement.Create("INSERT INTO EVDEFEN_SYNC_STATUS (TableName, LastModTime, LastRunTime, Status, Info) VALUES (@tbl, @lastmod, @lastrun, @status, @info)", true));
					parameters.Clear();
					parameters.Add(new NamedValue("tbl", tableName));
					parameters.Add(new NamedValue("lastmod", isOleDb ? StringUtil.FormatDate(lastModified.GetDateTime(), dateFormat) : (object)lastModified.GetDateTime()));
					parameters.GetAt(1).TypeName = "datetime";
					parameters.Add(new NamedValue("lastrun", isOleDb ? StringUtil.FormatDate(DateFormatHelper.Now().GetDateTime(), dateFormat) : (object)DateFormatHelper.Now().GetDateTime()));
					parameters.GetAt(2).TypeName = "datetime";
					parameters.Add(new NamedValue("status", "S"));
					parameters.Add(new NamedValue("info", ""));
					log.Append(string.Concat(new string[]
					{
						"Executed cache query: ",
						query,
						"; @tbl: ",
						tableName,
						", @lastmod: ",
						lastModified.ToString(),
						", @lastrun: ",
						DateFormatHelper.Now().ToString(),
						", @status: S, @info: ''"
					}));
				}
				else
				{
					query = provider.RenderStatement(SqlStatement.Create("INSERT INTO EVDEFEN_SYNC_STATUS (TableName, LastRunTime, Status, Info) VALUES (@tbl, @lastrun, @status, @info)", true));
					parameters.Clear();
					parameters.Add(new NamedValue("tbl", tableName));
					parameters.Add(new NamedValue("lastrun", isOleDb ? StringUtil.FormatDate(DateFormatHelper.Now().GetDateTime(), dateFormat) : (object)DateFormatHelper.Now().GetDateTime()));
					parameters.GetAt(1).TypeName = "datetime";
					parameters.Add(new NamedValue("status", "E"));
					parameters.Add(new NamedValue("info", error));
					log.Append(string.Concat(new string[]
					{
						"Executed cache query: ",
						query,
						"; @tbl: ",
						tableName,
						", @lastrun: ",
						DateFormatHelper.Now().ToString(),
						", @status: E, @info: ",
						error
					}));
				}
				this.CacheConnection.ExecuteNonQuery(query, parameters);
			}
			finally
			{
				try
				{
					this.CacheConnection.ReleaseConnection();
				}
				catch (Exception)
				{
				}
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			long end = Clock.CurrentMillis();
			log.Append(" Success: ");
			log.Append("(").Append(end - start).Append(" ms)");
			this.DataProvider.SetParameter(log.ToString(), 4);
		}

		/// <summary>
		/// Returns the start plus interval days when that point is still in the past, else null.
		/// With 180 days, a start 200 days ago gives an end 20 days ago, and a start 100 days ago
		/// gives null.
		/// </summary>
		private DateFormatHelper GetRangeEnd(int interval, DateFormatHelper from)
		{
			DateFormatHelper result;
			if (interval > 0 && from != null)
			{
				DateFormatHelper end = new DateFormatHelper(from.GetDateTime());
				end.AddDays(interval);
				if (end.CompareTo(DateFormatHelper.Now()) < 0)
				{
					result = end;
					return result;
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Turns a comma-separated setting into trimmed names, a single value into a one-item
		/// array, and null or empty into null.
		/// </summary>
		private string[] SplitColumns(string value)
		{
			string[] result;
			if (StringUtil.IsNullOrEmpty(value))
			{
				result = null;
			}
			else if (value.Contains(","))
			{
				result = StringUtil.SplitAndTrim(value, true, new char[]
				{
					','
				});
			}
			else
			{
				result = new string[]
				{
					value
				};
			}
			return result;
		}

		/// <summary>
		/// Picks the first candidate, in configured order, that matches a source column name
		/// exactly and case-sensitively; with no match or no candidates it returns "*".
		/// </summary>
		private string FindTimestampColumn(ItemList<IPropertyMap> columns, string[] candidates)
		{
			string found = "*";
			if (candidates != null)
			{
				string[] array = candidates;
				for (int i = 0; i < array.Length; i++)
				{
					string candidate = array[i];
					foreach (IPropertyMap column in columns)
					{
						if (candidate.Equals(column.GetValue("ColumnName")))
						{
							found = candidate;
							break;
						}
					}
					if (!found.Equals("*"))
					{
						break;
					}
				}
			}
			string result = found;
			return result;
		}

		/// <summary>
		/// Checks with a lowercase substring match that every key column appears in the select
		/// list, and throws when one is missing; a "*" list passes.
		/// </summary>
		private void ValidateKeyColumns()
		{
			string selected = this.SelectColumns.ToString().ToLower();
			if (!selected.Equals("*"))
			{
				foreach (string keyColumn in this.NonKeyColumns)
				{
					if (!selected.Contains(keyColumn.ToLower()))
					{
						throw new FileReadException("ReplicationException", "You must SELECT the primary key '" + keyColumn + "' to replicate this table.");
					}
				}
			}
		}
	}
}
