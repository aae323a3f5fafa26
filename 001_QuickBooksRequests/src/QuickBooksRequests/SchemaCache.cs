/*
 * Answers metadata requests and small SQL statements against a MetadataCacheConnection.
 * ColumnsCommand and TableListing get a connection either by parsing a given connection string or
 * from the document. They read column or table/view schema rows and write each row's fields into
 * the document, ending each row with document.Ps(). Failures are rethrown as FileReadException.
 * TablesCommand builds its connection from settings held in the document and releases the session
 * before writing any rows. SchemaCache keeps an in-process store of tables keyed by lowercased
 * name, and BuildCommand dispatches a parsed SqlStatement to one of its select, insert, create or
 * drop paths. Inserts, creates and drops change the store only while holding the static SyncRoot
 * lock. CacheEntry holds one table's column rows and inserted rows and hands out copied lists.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data.Common;
using System.Dynamic;
using Microsoft.VisualBasic;
using System.Management;

namespace QuickBooksRequests
{
	internal class ColumnsCommand {
		public ColumnsCommand() {
		}
		/// <summary>
		/// A non-empty connectionString gives a new connection that is parsed, passed to
		/// host.Attach and opened, and only then is opened set. The finally block therefore closes
		/// only connections this method opened itself; one taken from the document is left as it
		/// was. A close failure is kept in closeError and thrown after the finally block, so it
		/// surfaces only when the listing itself did not throw.
		/// </summary>
		public static void GetTableColumns(ConnectionHost host, IDocumentModel document, string connectionString) {
			MetadataCacheConnection connection = null;
			bool opened = false;
			Exception closeError = null;
			try	{
				try	{
					if (connectionString != null && connectionString.Length > 0)	{
						connection = ProviderHelpers.ParseConnectionString(connectionString);
						host.Attach(connection);
						connection.OpenConnection();
						opened = true;
					}
					else	{
						connection = ProviderHelpers.GetConnectionFromCommand(document);
					}
					// When listpseudocolumns parses as true, the pseudo-columns of
					// document.Yh("table") are listed instead of its regular column schema.
					bool pseudoColumns = BoolParser.I(document.Yh("listpseudocolumns"));
					ItemList<IPropertyMap> columns;
					if (pseudoColumns)	{
						columns = connection.GetPseudoColumnsFor(document.Yh("table"));
					}
					else	{
						columns = connection.LoadColumnSchema(document.Yh("table"), MetadataSchemaProvider.SearchMode.Default, true, true);
					}
					ItemEnumerator<IPropertyMap> columnEnum = columns.D();
					try	{
						while (columnEnum.MoveNext())	{
							WriteColumn(document, columnEnum.Current);
						}
					}
					finally	{
						if (columnEnum != null)	{
							((System.IDisposable)columnEnum).Dispose();
						}
					}
				}
				catch (Exception ex) {
					// Every failure above, including errors raised while writing columns, leaves
					// with only its message, under the code "gettablecolumns".
					throw new FileReadException("gettablecolumns", ex.Message);
				}
			}
			finally	{
				try	{
					if (opened && connection != null)	{
						connection.Close();
					}
				}
				catch (Exception ex) {
					closeError = ex;
				}
			}
			if (closeError != null)	{
				throw new FileReadException("gettablecolumns", closeError.Message);
			}
		}
		/// <summary>
		/// A column whose IsHidden value lower-cases to "true" is skipped entirely, so no fields
		/// and no Ps call are written for it. Otherwise a fixed set of fields is written first.
		/// Then each name returned by column.Pg("other:*") is copied under that same name.
		/// </summary>
		private static void WriteColumn(IDocumentModel document, IPropertyMap column) {
			string hidden = column.PX("IsHidden").ToString();
			if (hidden.ToLower().Equals("true"))	{
				return;
			}
			document.Yw("type", column.PX("type"));
			document.Yw("columnname", column.PX("ColumnName").ToString());
			document.Yw("datatype", column.PX("DataType").ToString());
			document.Yw("ordinal", column.PX("Ordinal").ToString());
			// The lookup key is "ISKEY", because the ToUpper call runs on the literal before PX
			// sees it.
			document.Yw("iskey", column.PX("IsKey".ToUpper()).ToString());
			document.Yw("tablename", column.PX("TableName").ToString());
			document.Yw("columnsize", column.PX("ColumnSize").ToString());
			document.Yw("isnullable", column.PX("IsNullable").ToString());
			document.Yw("isreadonly", column.PX("IsReadOnly").ToString());
			document.Yw("description", StringUtil.kD(column.PX("Description"), ""));
			document.Yw("scale", column.PX("NumericScale").ToString());
			document.Yw("precision", column.PX("NumericPrecision").ToString());
			document.Yw("info:required", column.PX("info:required"));
			string[] otherNames = column.Pg("other:*");
			for (int index = 0; index < otherNames.Length; index++)	{
				document.Yw(otherNames[index], column.PX(otherNames[index]));
			}
			document.Ps();
		}
	}

	internal class TablesCommand : ISessionContext {
		public TablesCommand() {
		}
		public string GetSessionId() {
			// The descriptor lists the inputs that Attach reads: the connection settings under
			// ConnectionObjectKey (required), sysresults with default TRUE, an optional tablename
			// filter, and includinghidden with default true.
			string info = "<mirorel:info desc='Gets the table descriptors. Uses the internal cache if applicable.'><ns prefix='ado' name='http://www.provider.example/ns?AdoOps/'/><input name='" + MetadataCacheConnection.ConnectionObjectKey + "' desc='The connection string used to initialize a connection.' req='true'/><input name=sysresults desc='Should the listing be as exactly as it is from sys_tables scripts?' value='TRUE, FALSE' def='TRUE'/><input name='tablename' desc='The tablename used to narrow the results.'/><input name='includinghidden' desc='Determines whether to return the hidden tables.' def='true'/><output name='*:*' desc='The table descriptors.'/></mirorel:info>";
			return info;
		}
		/// <summary>
		/// Settings, open, and fetch run inside one try block, and any failure is rethrown through
		/// MessageFormatter.i with the code "adoGetTables". ReleaseSession runs in the finally
		/// block even after a failure, and a release error becomes a FileReadException. Rows are
		/// written only after the session is released, and only when the fetch returned a list.
		/// </summary>
		public void Attach(IDocumentModel document) {
			MetadataCacheConnection connection = new MetadataCacheConnection();
			ItemList<IPropertyMap> tables = null;
			try	{
				try	{
					connection.ApplySettingsString(document.Yh(MetadataCacheConnection.ConnectionObjectKey));
					if (!connection.IsOpen())	{
						connection.Open();
					}
					// Both flags go to GetSchemaByTypeOptions together with the tablename value,
					// which narrows the tables returned.
					bool sysResults = BoolParser.I(document.Yh("sysresults"));
					bool includingHidden = BoolParser.I(document.Yh("includinghidden"));
					tables = connection.GetSchemaByTypeOptions(LookupKind.Tables, document.Yh("tablename"), sysResults, includingHidden);
				}
				catch (Exception ex) {
					throw MessageFormatter.i("adoGetTables", "Unable to get table metadata. Error: {0}", ExceptionFormatter.B(ex));
				}
			}
			finally	{
				try	{
					connection.ReleaseSession();
				}
				catch (Exception ex) {
					throw new FileReadException("adoGetTables", ex.Message);
				}
			}
			if (tables != null)	{
				ItemEnumerator<IPropertyMap> tableEnum = tables.D();
				try	{
					while (tableEnum.MoveNext())	{
						IPropertyMap table = tableEnum.Current;
						document.Po().Pu(table);
						document.Ps();
					}
				}
				finally	{
					if (tableEnum != null)	{
						((System.IDisposable)tableEnum).Dispose();
					}
				}
			}
		}
	}

	internal class TableListing {
		public TableListing() {
		}
		/// <summary>
		/// The value of "tableorview" is compared case-sensitively: "TABLES" fetches tables,
		/// "VIEWS" fetches views, and "ALL" fetches both. Any other value fetches nothing, so an
		/// empty list is written. Each row gets a "type" property of "table" or "view" before it is
		/// collected.
		/// </summary>
		public static void ListTables(ConnectionHost host, IDocumentModel document, string connectionString) {
			MetadataCacheConnection connection = null;
			bool opened = false;
			Exception closeError = null;
			ItemList<IPropertyMap> results = new ItemList<IPropertyMap>();
			ItemEnumerator<IPropertyMap> rowEnum;
			try	{
				try	{
					if (connectionString != null && connectionString.Length > 0)	{
						connection = ProviderHelpers.ParseConnectionString(connectionString);
						host.Attach(connection);
						connection.OpenConnection();
						opened = true;
					}
					else	{
						connection = ProviderHelpers.GetConnectionFromCommand(document);
					}
					string kind = document.Yh("tableorview");
					if (kind.Equals("TABLES") || kind.Equals("ALL"))	{
						// The null name and the true flag are the arguments passed for both tables
						// and views, so every entry of each kind is fetched.
						ItemList<IPropertyMap> tables = connection.GetSchemaByTypeOptions(LookupKind.Tables, null, false, true);
						rowEnum = tables.D();
						try	{
							while (rowEnum.MoveNext())	{
								IPropertyMap table = rowEnum.Current;
								table.Po("type", "table");
								results.Add(table);
							}
						}
						finally	{
							if (rowEnum != null)	{
								((System.IDisposable)rowEnum).Dispose();
							}
						}
					}
					if (kind.Equals("VIEWS") || kind.Equals("ALL"))	{
						ItemList<IPropertyMap> views = connection.GetSchemaByTypeOptions(LookupKind.Views, null, false, true);
						rowEnum = views.D();
						try	{
							while (rowEnum.MoveNext())	{
								IPropertyMap view = rowEnum.Current;
								view.Po("type", "view");
								results.Add(view);
							}
						}
						finally	{
							if (rowEnum != null)	{
								((System.IDisposable)rowEnum).Dispose();
							}
						}
					}
				}
				catch (Exception ex) {
					throw new FileReadException("gettables", ex.Message);
				}
			}
			finally	{
				if (connection != null)	{
					// GetConnectionString is called with false whenever a connection was obtained,
					// including one taken from the document.
					document.Pu().Po("data:connection", connection.GetConnectionString(false));
				}
				SortByNames(new string[] { "tablename" }, results);
				rowEnum = results.D();
				try	{
					while (rowEnum.MoveNext())	{
						IPropertyMap row = rowEnum.Current;
						// All of the row's properties are copied first, and then type and
						// tablename are written explicitly for the same row.
						ProviderHelpers.CopyProperties(row, document.Po());
						document.Yw("type", row.PX("type"));
						document.Yw("tablename", row.PX("tablename"));
						document.Ps();
					}
				}
				finally	{
					if (rowEnum != null)	{
						((System.IDisposable)rowEnum).Dispose();
					}
				}
				try	{
					if (opened && connection != null)	{
						connection.Close();
					}
				}
				catch (Exception ex) {
					closeError = ex;
				}
			}
			if (closeError != null)	{
				throw new FileReadException("gettables", closeError.Message);
			}
		}
		/// <summary>
		/// Rows are compared on each name in turn, and the first non-zero string comparison decides
		/// the order. For example, with names {"tablename"}, "Accounts" sorts before "Bills". A
		/// FileReadException during a lookup keeps the result reached so far, which is 0 if it
		/// happens on the first name, so that pair counts as equal. A null names array leaves the
		/// list unsorted.
		/// </summary>
		public static void SortByNames(string[] names, ItemList<IPropertyMap> rows) {
			if (names == null)	{
				return;
			}
			rows.Sort(new System.Comparison<IPropertyMap>(delegate(IPropertyMap left, IPropertyMap right) {
				int result = 0;
				try	{
					for (int index = 0; index < names.Length; index++)	{
						string leftValue = left.PX(names[index]);
						string rightValue = right.PX(names[index]);
						result = leftValue.CompareTo(rightValue);
						if (result != 0)	{
							break;
						}
					}
				}
				catch (FileReadException) {
				}
				return result;
			}));
		}
	}

	internal class ConnectionHost {
		public ConnectionHost() {
		}
		/// <summary>
		/// This does nothing here, but ListTables and GetTableColumns call it on every connection
		/// they create, before opening it.
		/// </summary>
		public virtual void Attach(MetadataCacheConnection connection) {
		}
	}

	internal sealed class TypeResolver : ITypeResolver {
		private static ITypeResolver instance = null;
		public TypeResolver() {
		}
		/// <summary>
		/// The shared instance is created lazily on the first call and returned on every later
		/// call.
		/// </summary>
		public static ITypeResolver GetInstance() {
			if (instance == null)	{
				instance = new TypeResolver();
			}
			return instance;
		}
		/// <summary>
		/// OperationRegistry.OperationTypes is checked first, so a name registered there is never
		/// looked up through FormatterTypes.GetFormatterType.
		/// </summary>
		public Type ResolveType(string name) {
			lock (instance)	{
				if (OperationRegistry.OperationTypes.ContainsKey(name))	{
					return OperationRegistry.OperationTypes.c(name);
				}
				return FormatterTypes.GetFormatterType(name);
			}
		}
	}

	internal class LockHolder {
		private static object syncRoot = new object();
		public LockHolder() {
		}
	}

	internal class SchemaCache {
		private MetadataCacheConnection connection;
		/// <summary>
		/// Keys are lowercased table names, so "Orders" and "ORDERS" name the same entry.
		/// ClearCache replaces the whole collection with an empty one.
		/// </summary>
		private KeyedCollection<string, CacheEntry> tables = new KeyedCollection<string, CacheEntry>();
		public SchemaCache(MetadataCacheConnection owner) {
			connection = owner;
		}
		/// <summary>
		/// Statement parts are checked in the order e(), D(), W(), H(), and only the first non-null
		/// one is acted on. The e() path returns a TableDataReader over the matching rows. Every
		/// other path, including a statement with none of the four parts, returns an
		/// EmptyDataReader.
		/// </summary>
		public DataReaderBase BuildCommand(SqlStatement statement, ItemList<NamedValue> parameters) {
			int affected = 0;
			KeyedCollection<string, ItemList<IPropertyMap>> columnsByTable;
			ItemList<IPropertyMap> rows;
			DataReaderBase reader;
			bool found = statement.e() != null;
			if (found)	{
				columnsByTable = new KeyedCollection<string, ItemList<IPropertyMap>>();
				rows = SelectRows(statement.e(), parameters, columnsByTable);
				reader = CreateReader(statement, columnsByTable, rows);
			}
			else	{
				found = statement.D() != null;
				if (found)	{
					affected = InsertRow(statement.D(), parameters);
				}
				else	{
					found = statement.W() != null;
					if (found)	{
						CreateTable(statement.W());
					}
					else	{
						found = statement.H() != null;
						if (found)	{
							DropTable(statement.H());
						}
					}
				}
				reader = CreateEmptyReader(affected);
			}
			return reader;
		}
		public void ClearCache() {
			tables = new KeyedCollection<string, CacheEntry>();
		}
		/// <summary>
		/// An existing key raises "already exists" unless spec.aen is true, in which case a new
		/// entry is stored under the same key. Column rows get ordinals 0, 1, 2 and so on in
		/// declaration order. The new entry starts with an empty row list.
		/// </summary>
		private void CreateTable(CreateTableSpec spec) {
			string key = spec.adx.ToLower();
			bool taken;
			bool flag = !tables.ContainsKey(key);
			if (!flag)	{
				flag = spec.aen;
				if (!flag)	{
					throw MessageFormatter.i("ExecuteException", "The table [{0}] already exists.", spec.adx);
				}
			}
			ItemList<IPropertyMap> columns = new ItemList<IPropertyMap>();
			int ordinal = 0;
			ItemEnumerator<ColumnDef> columnEnum = spec.V.D();
			try	{
				while (columnEnum.MoveNext())	{
					ColumnDef column = columnEnum.Current;
					columns.Add(SchemaInfo.BuildColumnRow( null,  null,  spec.adx, column.C, column.d, ordinal++, column.n(), column.Y,  false, column.V ? "true" : "false", "", "",  null,  false, "false", false));
				}
			}
			finally	{
				flag = columnEnum == null;
				if (!flag)	{
					((System.IDisposable)columnEnum).Dispose();
				}
			}
			taken = false;
			try	{
				System.Threading.Monitor.Enter(SyncRoot, ref taken);
				tables.e(key, new CacheEntry(columns, new ItemList<IPropertyMap>()));
			}
			finally	{
				flag = !taken;
				if (!flag)	{
					System.Threading.Monitor.Exit(SyncRoot);
				}
			}
		}
		/// <summary>
		/// Dropping a table that is not in the cache is silently ignored.
		/// </summary>
		private void DropTable(DropTableStatement statement) {
			string key = statement.adx.ToLower();
			bool taken;
			bool flag = !tables.ContainsKey(key);
			if (!flag)	{
				taken = false;
				try	{
					System.Threading.Monitor.Enter(SyncRoot, ref taken);
					tables.W(key);
				}
				finally	{
					flag = !taken;
					if (!flag)	{
						System.Threading.Monitor.Exit(SyncRoot);
					}
				}
			}
		}
		/// <summary>
		/// The entry's rows and columns are copied while the lock is held. Filtering then runs on
		/// the copy outside the lock, so concurrent inserts do not change the list being scanned.
		/// An entry that is missing or has null columns has its columns loaded from the connection
		/// instead. The columns are recorded in the caller's columnsByTable under the lowercased
		/// name.
		/// </summary>
		private ItemList<IPropertyMap> SelectRows(QueryDescriptor query, ItemList<NamedValue> parameters, KeyedCollection<string, ItemList<IPropertyMap>> columnsByTable) {
			string tableName = query.adx;
			ItemList<IPropertyMap> rows = new ItemList<IPropertyMap>();
			ItemList<IPropertyMap> columns = null;
			CacheEntry entry = default(CacheEntry);
			bool taken = false;
			try	{
				System.Threading.Monitor.Enter(SyncRoot, ref taken);
				entry = GetEntry(tableName, false);
				bool hasEntry = entry != null;
				if (hasEntry)	{
					rows = entry.GetAdded();
					columns = entry.GetColumns();
				}
			}
			finally	{
				bool notTaken = !taken;
				if (!notTaken)	{
					System.Threading.Monitor.Exit(SyncRoot);
				}
			}
			rows = FilterRows(rows, query.V, parameters);
			bool noColumns = columns == null;
			if (noColumns)	{
				columns = LoadColumns(tableName);
			}
			bool takenAgain = false;
			try	{
				System.Threading.Monitor.Enter(SyncRoot, ref takenAgain);
				columnsByTable.e(tableName.ToLower(), columns);
			}
			finally	{
				bool notTakenAgain = !takenAgain;
				if (!notTakenAgain)	{
					System.Threading.Monitor.Exit(SyncRoot);
				}
			}
			return rows;
		}
		/// <summary>
		/// A single row is built from the column references. A value comes either from the
		/// parameter list, when column.w.E() holds, or from the literal, which is null for
		/// ArgumentKind.Null. A missing parameter throws. A null value, or the text "NULL" in any
		/// letter case, is not stored, so that column is simply absent from the row. The entry is
		/// created on demand, and the method always returns 1.
		/// </summary>
		private int InsertRow(DefaultInsertStatement insert, ItemList<NamedValue> parameters) {
			string tableName = insert.adx;
			IPropertyMap row = RowFactory.N();
			ItemEnumerator<ColumnRef> valueEnum = insert.adv.D();
			try	{
				while (valueEnum.MoveNext())	{
					ColumnRef column = valueEnum.Current;
					string value;
					bool flag = column.w.E();
					if (flag)	{
						NamedValue parameter = parameters == null ? null : DataHelper.FindParameter(parameters, column.w.p);
						flag = parameter == null;
						if (flag)	{
							throw MessageFormatter.i("", "Parameter {0} was not found in the parameter collection.", column.w.p);
						}
						// string.Concat gives the value's string form; an integer 5 becomes "5".
						value = parameter.Value == null ? null : string.Concat(parameter.Value);
					}
					else	{
						value = column.w.aew == ArgumentKind.Null ? null : column.w.p;
					}
					flag = value == null || (value != null && value.ToUpper().Equals("NULL"));
					if (!flag)	{
						// Column names pass through StringUtil.kV with true, the same step Matches
						// uses on the left operand, so stored names and queried names line up.
						string name = StringUtil.kV(column.x, true);
						row.Po(name, value);
					}
				}
			}
			finally	{
				bool noEnum = valueEnum == null;
				if (!noEnum)	{
					((System.IDisposable)valueEnum).Dispose();
				}
			}
			bool taken = false;
			try	{
				System.Threading.Monitor.Enter(SyncRoot, ref taken);
				CacheEntry entry = GetEntry(tableName, true);
				entry.AddRow(row);
			}
			finally	{
				bool notTaken = !taken;
				if (!notTaken)	{
					System.Threading.Monitor.Exit(SyncRoot);
				}
			}
			return 1;
		}
		/// <summary>
		/// Both callers hold SyncRoot when calling this. An entry created here has null columns,
		/// which SelectRows treats as a signal to load the columns from the connection.
		/// </summary>
		private CacheEntry GetEntry(string tableName, bool create) {
			CacheEntry entry = null;
			string key = tableName.ToLower();
			bool missing = !tables.ContainsKey(key);
			if (!missing)	{
				entry = tables.c(key);
			}
			else	{
				bool noCreate = !create;
				if (!noCreate)	{
					entry = new CacheEntry(null, new ItemList<IPropertyMap>());
					tables.e(key, entry);
				}
			}
			return entry;
		}
		private ItemList<IPropertyMap> LoadColumns(string tableName) {
			ItemList<IPropertyMap> columns = connection.GetSchemaByKind(tableName, 0);
			return columns;
		}
		private DataReaderBase CreateReader(SqlStatement statement, KeyedCollection<string, ItemList<IPropertyMap>> columnsByTable, ItemList<IPropertyMap> rows) {
			DataReaderBase reader = new TableDataReader((System.Collections.Generic.List<IPropertyMap>)rows, columnsByTable, statement.A, connection);
			return reader;
		}
		private DataReaderBase CreateEmptyReader(int affected) {
			DataReaderBase reader = new EmptyDataReader();
			return reader;
		}
		/// <summary>
		/// Returns a new list of the rows for which Matches holds, in their original order; empty
		/// input gives an empty list.
		/// </summary>
		private ItemList<IPropertyMap> FilterRows(ItemList<IPropertyMap> rows, Binding condition, ItemList<NamedValue> parameters) {
			ItemList<IPropertyMap> matched = new ItemList<IPropertyMap>();
			ItemEnumerator<IPropertyMap> rowEnum = rows.D();
			try	{
				while (rowEnum.MoveNext())	{
					IPropertyMap row = rowEnum.Current;
					bool isMatch = Matches(row, condition, parameters);
					if (isMatch)	{
						matched.Add(row);
					}
				}
			}
			finally	{
				bool noEnum = rowEnum == null;
				if (!noEnum)	{
					((System.IDisposable)rowEnum).Dispose();
				}
			}
			ItemList<IPropertyMap> result = matched;
			return result;
		}
		/// <summary>
		/// And and Or recurse into both sides with short-circuit evaluation. A comparison that has
		/// a function on either side throws. A left column that cannot be read leaves actual null,
		/// and a null expected value matches only rows where the column is absent. Any other
		/// condition type, a null condition, or another binary operator matches every row.
		/// </summary>
		private bool Matches(IPropertyMap row, Binding condition, ItemList<NamedValue> parameters) {
			bool flag = condition is BinaryExpression;
			bool result;
			if (flag)	{
				flag = ((BinaryExpression)condition).C == BinaryOperator.And;
				if (flag)	{
					result = Matches(row, ((BinaryExpression)condition).V, parameters) && Matches(row, ((BinaryExpression)condition).Y, parameters);
					return result;
				}
				flag = ((BinaryExpression)condition).C == BinaryOperator.Or;
				if (flag)	{
					result = Matches(row, ((BinaryExpression)condition).V, parameters) || Matches(row, ((BinaryExpression)condition).Y, parameters);
					return result;
				}
			}
			else	{
				flag = condition is ComparisonExpression;
				if (flag)	{
					ComparisonExpression comparison = (ComparisonExpression)condition;
					flag = comparison.LeftFunction != null || comparison.RightFunction != null;
					if (flag)	{
						throw MessageFormatter.i("", "This query expression is not supported.");
					}
					string expected;
					flag = comparison.RightOperand.E();
					if (flag)	{
						NamedValue parameter = parameters == null ? null : DataHelper.FindParameter(parameters, comparison.RightOperand.p);
						flag = parameter == null;
						if (flag)	{
							throw MessageFormatter.i("", "Parameter {0} was not found in the parameter collection.", comparison.RightOperand.p);
						}
						expected = parameter.Value == null ? null : string.Concat(parameter.Value);
					}
					else	{
						expected = comparison.RightOperand.p;
					}
					string columnName = StringUtil.kV(comparison.LeftOperand.p, true);
					string actual = null;
					try	{
						actual = row.PX(columnName);
					}
					catch (FileReadException ) {}
					flag = expected == null;
					if (flag)	{
						result = actual == null;
						return result;
					}
					// TextHelper.W receives the expected value first and the row's value second.
					result = TextHelper.W(expected, actual);
					return result;
				}
			}
			result = true;
			return result;
		}
		/// <summary>
		/// The lock is static, so SchemaCache instances serialize against one another, not only
		/// within a single cache.
		/// </summary>
		private static object SyncRoot = new object();
	}

	internal sealed class CacheEntry {
		private ItemList<IPropertyMap> columns;
		private ItemList<IPropertyMap> rows;
		public CacheEntry(ItemList<IPropertyMap> columnList, ItemList<IPropertyMap> rowList) {
			columns = columnList;
			rows = rowList;
			return;
		}
		/// <summary>
		/// Null is returned unchanged, meaning the columns are unknown. Otherwise a new list
		/// holding the same column maps is returned, so callers may reorder or extend it without
		/// affecting the entry.
		/// </summary>
		public ItemList<IPropertyMap> GetColumns() {
			ItemList<IPropertyMap> copy;
			ItemList<IPropertyMap> result;
			bool hasColumns = columns != null;
			if (hasColumns)	{
				copy = new ItemList<IPropertyMap>();
				ItemEnumerator<IPropertyMap> columnEnum = columns.D();
				try	{
					while (columnEnum.MoveNext())	{
						IPropertyMap column = columnEnum.Current;
						copy.Add(column);
					}
				}
				finally	{
					bool noEnum = columnEnum == null;
					if (!noEnum)	{
						((System.IDisposable)columnEnum).Dispose();
					}
				}
				result = copy;
			}
			else	{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// A new list holding the same row maps is returned, so SelectRows can filter it after
		/// releasing the lock. Both constructors used here pass a non-null row list.
		/// </summary>
		public ItemList<IPropertyMap> GetAdded() {
			ItemList<IPropertyMap> copy = new ItemList<IPropertyMap>();
			ItemEnumerator<IPropertyMap> rowEnum = rows.D();
			try	{
				while (rowEnum.MoveNext())	{
					IPropertyMap row = rowEnum.Current;
					copy.Add(row);
				}
			}
			finally	{
				bool noEnum = rowEnum == null;
				if (!noEnum)	{
					((System.IDisposable)rowEnum).Dispose();
				}
			}
			ItemList<IPropertyMap> result = copy;
			return result;
		}
		public void AddRow(IPropertyMap row) {
			// Callers hold SyncRoot while appending, and that same lock is what keeps GetAdded's
			// copy consistent.
			rows.Add(row);
			return;
		}
	}
}
