/*
 * Exposes a page of query result rows, held as property maps, through a data-reader interface,
 * together with a schema DataTable that describes each result column. The constructor resolves the
 * requested columns, builds the schema table from per-table column metadata, and then derives one
 * ColumnInfo per schema row that tells GetValue where to read each cell and how to convert it.
 * HasRows moves the position forward and, once the page is used up and a reader context exists,
 * asks the owning connection for the next page. Schema building fills ordinal, addedColumns and
 * columnAliases, which are read later, so BuildSchemaTable must run before BuildColumnInfos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace QuickBooksRequests {
	internal class TableDataReader : DataReaderBase {
		private MetadataCacheConnection connection;
		/// <summary>
		/// Current page of rows; HasRows replaces it when the next page is fetched, and Reset sets
		/// it to null.
		/// </summary>
		private List<IPropertyMap> rows;
		private DataTable schemaTable;


		/// <summary>
		/// The query being served; its Prefix is lowercased for table lookups and is tested for the
		/// "sys_" prefix when ColumnInfos are built.
		/// </summary>
		internal SelectQuery SourceTable;
		/// <summary>
		/// One entry per schema row, in schema-row order, so GetValue can index it directly by
		/// column ordinal.
		/// </summary>
		private ColumnInfo[] columnInfos;
		/// <summary>
		/// Appends a rising counter until the lowercased name is unused, then records it as an
		/// alias of qualifiedName. Example: with "id" and "id1" already taken, name "Id" returns
		/// "Id2" and maps "id2" to qualifiedName. The check is case-insensitive because every key
		/// is lowercased.
		/// </summary>
		private string GetUniqueColumnName(string name, string qualifiedName) {
			string text = name;
			int num = 1;
			while (true) {
				if (!this.columnAliases.ContainsKey(text.ToLowerInvariant())) {
					break;
				}
				text = name + num;
				num++;
			}
			this.columnAliases[text.ToLowerInvariant()] = qualifiedName;
			return text;
		}

		public TableDataReader(List<IPropertyMap> rowList, KeyedCollection<string, ItemList<IPropertyMap>> tableColumns, SelectQuery query, MetadataCacheConnection owner)
			: this(rowList, tableColumns, query, owner, false) {
		}

		/// <summary>
		/// -1 means no row has been read yet; HasRows increments the position before it checks it.
		/// </summary>
		private int position = -1;
		/// <summary>
		/// Counts rows across all pages and is never reset on a page fetch; GetValue compares it
		/// with connection.rowLimit.
		/// </summary>
		private int rowsRead = 0;
		/// <summary>
		/// Ordinal of the next schema row; AddSchemaRow increments it, and BuildSchemaTable resets
		/// it to 0 when it finishes.
		/// </summary>
		private int ordinal = 0;

		/// <summary>
		/// Filled by CollectColumns only for QueryDescriptor queries; the explicit-column branch of
		/// BuildSchemaTable walks it.
		/// </summary>
		private List<QueryInfo> queryColumns = new List<QueryInfo>();

		/// <summary>
		/// Uppercased base names of the schema rows added so far, used to check that every
		/// requested column was found.
		/// </summary>
		private List<string> addedColumns = new List<string>();

		/// <summary>
		/// Maps each lowercased unique column name to its qualified name; BuildColumnInfos uses it
		/// to override base column names.
		/// </summary>
		private Dictionary<string, string> columnAliases = new Dictionary<string, string>();

		private string culture = "";

		private bool useBaseNames = false;

		private bool reportsGmtTime = false;

		private bool convertToGmt = false;

		/// <summary>
		/// The order of steps matters: CollectColumns fills queryColumns before BuildSchemaTable
		/// reads them, and BuildColumnInfos needs both the finished schema table and columnAliases.
		/// </summary>
		public TableDataReader(List<IPropertyMap> rowList, KeyedCollection<string, ItemList<IPropertyMap>> tableColumns, SelectQuery query, MetadataCacheConnection owner, bool baseNamesOnly) {
			
			rows = rowList;
			SourceTable = query;
			connection = owner;
			useBaseNames = baseNamesOnly;

			culture = owner.GetProperty("culture");
			reportsGmtTime = OperationRegistry.ConnectionSettings.R("ReportsGMTTime", false);
			if( owner != null ) {
				convertToGmt = owner.ConvertsDateTimeToGmt();
			}

			if( query is QueryDescriptor ) {
				CollectColumns((QueryDescriptor)query, tableColumns);
			}

			// With no column metadata supplied, columns are derived from the first row and stored
			// under the lowercased prefix, the key every later lookup uses.
			if( tableColumns == null || tableColumns.Count == 0 ) {
				ItemList<IPropertyMap> firstRowColumns = SchemaInfo.CreateColumnsFromFirstRow(connection.GetCatalogName(), connection.GetSchemaName(), (ItemList<IPropertyMap>)rowList, query);
				tableColumns = new KeyedCollection<string, ItemList<IPropertyMap>>();
				tableColumns.e(query.Prefix.ToLowerInvariant(), firstRowColumns);
			}

			schemaTable = BuildSchemaTable(tableColumns, query);

			columnInfos = BuildColumnInfos();
		}

		public override DataTable GetTable() {
			return schemaTable;
		}

		/// <summary>
		/// Returns early when SchemaInfo.ValidateStarColumn is true. Otherwise each column's x is
		/// split at its last dot, so "a.b.c" gives table "a.b" and column "c", and text without a
		/// dot uses the query prefix. Star entries expand a table once per resolved lowercase key,
		/// adding "TABLE.NAME" with the plain name as Value. Other entries add the uppercased x
		/// with f as Value.
		/// </summary>
		private void CollectColumns(QueryDescriptor query, KeyedCollection<string, ItemList<IPropertyMap>> tableColumns) {
			if( SchemaInfo.ValidateStarColumn(query) ) {
				return;
			}

			Dictionary<string, int> expandedTables = new Dictionary<string, int>();

			for( int i = 0; i < query.Columns.Count; i++ ) {
				ColumnRef column = query.Columns[i];
				string tableName = query.Prefix;
				string columnName = column.x;
				int num = column.x.LastIndexOf(".");
				if( num > -1 ) {
					tableName = column.x.Substring(0, num);
					columnName = column.x.Substring(num + 1);
				}

				if( columnName.Equals("*") ) {
					string key = DataHelper.ResolveColumnName(query, tableName);
					if( !expandedTables.ContainsKey(key.ToLower()) ) {
						expandedTables.Add(key.ToLower(), 1);
						ItemList<IPropertyMap> list = tableColumns.c(key.ToLower());
						if( list == null ) {
							throw new Exception("Unknown table [" + tableName + "encountered.");
						}
						using( ItemEnumerator<IPropertyMap> enumerator = list.D() ) {
							while( enumerator.MoveNext() ) {
								IPropertyMap map = enumerator.Current;
								string name = SchemaInfo.GetColumnName(map);
								QueryInfo item = new QueryInfo {
									Name = tableName.ToUpper() + "." + name.ToUpper(),
									Value = name
								};
								queryColumns.Add(item);
							}
						}
					}
				} else {
					QueryInfo item = new QueryInfo {
						Name = column.x.ToUpper(),
						Value = column.f
					};
					queryColumns.Add(item);
				}
			}
		}

		/// <summary>
		/// Fills each schema column by its name. ColumnName and Id both get columnName, and since
		/// Id is the primary key, adding a second row with the same name raises a
		/// ConstraintException. ORDINAL_POSITION is one-based while Ordinal and ColumnOrdinal are
		/// zero-based.
		/// </summary>
		private void AddSchemaRow(string columnName, string baseName, DataTable table, IPropertyMap source) {
			if( !addedColumns.Contains(baseName.ToUpper()) ) {
				addedColumns.Add(baseName.ToUpper());
			}

			DataRow dataRow = table.NewRow();
			IEnumerator enumerator = table.Columns.GetEnumerator();

			try {
				while( enumerator.MoveNext() ) {
					DataColumn dataColumn = (DataColumn)enumerator.Current;
					string name = dataColumn.ColumnName;
					if( name.Equals("ColumnName") || name.Equals("Id") ) {
						dataRow[name] = columnName;
					} else if( name.Equals("Ordinal") || name.Equals("ColumnOrdinal") ) {
						dataRow[name] = this.ordinal;
					} else if( name.Equals("ORDINAL_POSITION") ) {
						dataRow[name] = this.ordinal + 1;
					} else if( name.Equals("OriginalDataType") ) {
						// Takes the SystemDataType value, and falls back to DataType when
						// StringUtil.wG returns true for it.
						string text = source.PX("SystemDataType");
						if( StringUtil.wG(text) ) {
							text = source.PX("DataType");
						}
						dataRow[name] = text;
					} else {
						// Any other schema column takes the same-named metadata value, converted
						// to that column's type using the connection culture.
						dataRow[name] = DataHelper.ConvertValueWithCulture(source.PX(name), dataColumn.DataType, culture);
					}
				}
			} finally {
				IDisposable disposable = enumerator as IDisposable;

				if( disposable != null ) {
					disposable.Dispose();
				}

			}

			table.Rows.Add(dataRow);
			// Incremented only after the row is added, so the next row gets the next ordinal.
			this.ordinal++;
		}

		/// <summary>
		/// Chooses one of three layouts: deleted-record statements, a lone "*", or an explicit
		/// column list. Afterwards it checks that every requested column was produced.
		/// </summary>
		private DataTable BuildSchemaTable(KeyedCollection<string, ItemList<IPropertyMap>> tableColumns, SelectQuery query) {
			DataTable dataTable = new DataTable();
			for( int i = 0; i < SchemaInfo.SchemaColumnNames.Length; i++ ) {
				DataColumn dataColumn = new DataColumn(SchemaInfo.SchemaColumnNames[i], SchemaInfo.SchemaColumnTypes[i]);
				dataTable.Columns.Add(dataColumn);
			}

			dataTable.PrimaryKey = new DataColumn[] {
				dataTable.Columns["Id"]
			};
			// A deleted-record statement keeps each requested column that matches a metadata name
			// of the prefix table, ignoring case, taking the first match. With no columns
			// requested, it keeps only the columns whose IsKey parses true.
			if( query is GetDeletedStatement ) {
				List<IPropertyMap> list = (List<IPropertyMap>)tableColumns.c(query.Prefix.ToLower());
				if( query.Columns.Count > 0 ) {
					using( ItemEnumerator<ColumnRef> enumerator = query.Columns.D() ) {
						while( enumerator.MoveNext() ) {
							ColumnRef column = enumerator.Current;
							foreach( IPropertyMap map in list ) {
								string name = map.PX("ColumnName");
								if( string.Compare(name, column.x, true) == 0 ) {
									AddSchemaRow(name, name, dataTable, map);
									break;
								}
							}
						}
					}
				} else {
					foreach( IPropertyMap map in list ) {
						bool isKey = DataHelper.ParseBoolean(map.PX("IsKey"));
						if( isKey ) {
							string name = map.PX("ColumnName");
							AddSchemaRow(name, name, dataTable, map);
						}
					}
				}
			} else if( query.Columns.Count == 1 && query.Columns[0].x.Equals("*") ) {
				// A lone "*" with joins lists only the prefix table's columns, under their own
				// names.
				if( query.Joins != null && query.Joins.Count >= 1 ) {
					List<IPropertyMap> list = (List<IPropertyMap>)tableColumns.c(query.Prefix.ToLowerInvariant());
					for( int i = 0; i < list.Count; i++ ) {
						IPropertyMap map = list[i];
						string name = map.PX("ColumnName");
						AddSchemaRow(name, name, dataTable, map);
					}
				} else {
					// Without joins every table is listed. The table's alias is the last
					// ParameterValues entry whose key equals the table name, ignoring case, and
					// whose value is non-empty. Names that clash are made unique, so two tables
					// that both have "Id" yield "Id" and "Id1".
					foreach( DictionaryEntry entry in tableColumns ) {
						string tableName = (string)entry.Key;
						string tableAlias = tableName;
						ItemList<IPropertyMap> list = (ItemList<IPropertyMap>)entry.Value;
						IDictionaryEnumerator aliasEnumerator = query.ParameterValues.GetEnumerator();
						try {
							while( aliasEnumerator.MoveNext() ) {
								DictionaryEntry alias = (DictionaryEntry)aliasEnumerator.Current;
								if( ((string)alias.Key).Equals(tableName, StringComparison.InvariantCultureIgnoreCase) && alias.Value != null && !((string)alias.Value).Equals("") ) {
									tableAlias = (string)alias.Value;
								}
							}
						} finally {
							IDisposable disposable = aliasEnumerator as IDisposable;
							if( disposable != null ) {
								disposable.Dispose();
							}
						}
						for( int i = 0; i < list.Count; i++ ) {
							IPropertyMap map = new DataServiceAdapter(DataRow2.N(((DataServiceAdapter)list[i]).x(), false));
							((DataServiceAdapter)map).t(true);
							string name = map.PX("ColumnName");
							string uniqueName = GetUniqueColumnName(name, tableAlias + "." + name);
							map.Po("ColumnName", uniqueName);
							map.Po("BaseColumnName", name);
							map.Po("BaseTableName", tableName);
							AddSchemaRow(uniqueName, name, dataTable, map);
						}
					}
				}
			} else {
				// Each collected column is tried first as a procedure, then as a constant, then as
				// a plain metadata column.
				foreach( QueryInfo info in queryColumns ) {
					FunctionCall function = null;
					if( connection != null ) {
						function = connection.GetProcedure(info.Value);
					}
					if( function != null ) {
						FunctionDefinition definition = function.GetDefinition();
						// Procedure columns default to size 2000 and scale 6. A cast with a
						// positive Length or a non-negative Scale replaces these values, and IsKey
						// comes from the last prefix-table column whose name matches the x of
						// function.Call.O().W(0).
						string size = "2000";
						string scale = 6.ToString();
						bool isKey = false;
						if( definition is CastFunction ) {
							CastFunction cast = (CastFunction)definition;
							if( cast.Length > 0 ) {
								size = cast.Length.ToString();
							}

							if( cast.Scale >= 0 ) {
								scale = cast.Scale.ToString();
							}

							List<IPropertyMap> list = (List<IPropertyMap>)tableColumns.c(query.Prefix.ToLowerInvariant());
							ColumnRef argument = function.Call.O().W(0);
							foreach( IPropertyMap map in list ) {
								if( string.Compare(map.PX("ColumnName"), argument.x, true) == 0 ) {
									isKey = BoolParser.I(map.PX("IsKey"));
								}
							}
						}
						IPropertyMap row = SchemaInfo.BuildColumnRow(connection.GetCatalogName(), connection.GetSchemaName(), query.Prefix, info.Name, size, this.ordinal, definition.ReturnType, isKey, false, null, "This column is automatically generated and maps to the formula " + definition.Name, null, scale, false, null, false);
						AddSchemaRow(info.Value, info.Name, dataTable, row);
					} else {
						SqlToken constant = null;
						if( connection != null ) {
							constant = connection.GetFunction(info.Value);
						}
						if( constant == null ) {
							// With joins, info.Name is matched against the prefix table's column
							// names. Without joins, alias + "." + name is compared, ignoring case,
							// with the uppercased info.Name, so alias "c" and column "Name" match
							// "C.NAME".
							if( query.Joins != null && query.Joins.Count >= 1 ) {
								List<IPropertyMap> list = (List<IPropertyMap>)tableColumns.c(query.Prefix.ToLowerInvariant());
								for( int i = 0; i < list.Count; i++ ) {
									IPropertyMap map = list[i];
									if( string.Compare(map.PX("ColumnName"), info.Name, true) == 0 ) {
										AddSchemaRow(info.Value, info.Name, dataTable, map);
										break;
									}
								}
							} else {
								foreach( DictionaryEntry entry in tableColumns ) {
									string tableName = (string)entry.Key;
									string tableAlias = tableName;
									ItemList<IPropertyMap> list = (ItemList<IPropertyMap>)entry.Value;
									IDictionaryEnumerator aliasEnumerator = query.ParameterValues.GetEnumerator();
									try {
										while( aliasEnumerator.MoveNext() ) {
											DictionaryEntry alias = (DictionaryEntry)aliasEnumerator.Current;
											if( ((string)alias.Key).Equals(tableName, StringComparison.InvariantCultureIgnoreCase) && alias.Value != null && !((string)alias.Value).Equals("") ) {
												tableAlias = (string)alias.Value;
											}
										}
									} finally {
										IDisposable disposable = aliasEnumerator as IDisposable;
										if( disposable != null ) {
											disposable.Dispose();
										}
									}
									for( int i = 0; i < list.Count; i++ ) {
										IPropertyMap map = new DataServiceAdapter(DataRow2.N(((DataServiceAdapter)list[i]).x(), false));
										((DataServiceAdapter)map).t(true);
										string name = map.PX("ColumnName");
										if( string.Compare(tableAlias + "." + name, info.Name, true) == 0 ) {
											string uniqueName = GetUniqueColumnName(info.Value, tableName + "." + name);
											map.Po("ColumnName", uniqueName);
											map.Po("BaseColumnName", name);
											map.Po("BaseTableName", tableName);
											AddSchemaRow(uniqueName, name, dataTable, map);
											break;
										}
									}
								}
							}
						} else {
							// The constant's type comes from its token: "42" parses as int, "4.2"
							// fails int.TryParse and becomes double, Boolean tokens become bool,
							// and everything else stays string.
							string typeName = "string";
							if( constant.Kind == ArgumentKind.Number ) {
								int num;
								if( int.TryParse(constant.Text, out num) ) {
									typeName = "int";
								} else {
									typeName = "double";
								}
							} else if( constant.Kind == ArgumentKind.Boolean ) {
								typeName = "bool";
							}
							IPropertyMap row = SchemaInfo.CreateDescribedColumnRow(connection.GetCatalogName(), connection.GetSchemaName(), query.Prefix, info.Value, this.ordinal, typeName, false, false, "This column ia automatically generated and maps to a constant.");
							AddSchemaRow(info.Value, info.Name, dataTable, row);
						}
					}
				}
			}
			// Takes the text after the first dot of each requested column and looks for it, or for
			// the full uppercased text, in addedColumns. "*" is exempt, and a miss throws a 400
			// error.
			using( ItemEnumerator<ColumnRef> enumerator = query.Columns.D() ) {
				while( enumerator.MoveNext() ) {
					ColumnRef column = enumerator.Current;
					string name = (column.x.IndexOf(".") != -1) ? column.x.Substring(column.x.IndexOf(".") + 1) : column.x;
					if( !addedColumns.Contains(name.ToUpper()) && !name.Equals("*") && !addedColumns.Contains(column.x.ToUpper()) ) {
						throw ErrorFactory2.CreateExceptionWithDetail(400, "Column \"" + column.x + "\" doesn't exist.");
					}
				}
			}
			this.ordinal = 0;
			return dataTable;
		}

		/// <summary>
		/// Reports whether position points inside the current page, without moving it; before the
		/// first HasRows call, position -1 gives false.
		/// </summary>
		public override bool MoveNext() {
			return rows != null && position >= 0 && position < rows.Count;
		}

		/// <summary>
		/// Moves to the next row and returns whether it exists. Example: on a three-row page, calls
		/// one to three give positions 0 to 2. The fourth call reaches 3 and fetches a new page
		/// when readerContext is set, then returns true only if that page has rows.
		/// </summary>
		public override bool HasRows() {
			if( rows == null ) {
				return false;
			}

			position++;
			rowsRead++;
			if( position >= rows.Count && this.readerContext != null ) {
				rows = (List<IPropertyMap>)connection.FetchNextPage(this);
				if( rows.Count > 0 ) {
					DataServiceAdapter first = (DataServiceAdapter)rows[0];
					// A new page can carry its own position table, so the Scale of each column is
					// recomputed from it.
					if( first.PL() ) {
						UpdateColumnIndexes(first.PT());
					}
				}
				position = 0;
			}

			return position < rows.Count;
		}

		/// <summary>
		/// After this call HasRows returns false, and GetRows returns an empty list.
		/// </summary>
		public override void Reset() {
			rows = null;
			schemaTable = null;
			position = -1;
		}

		public override List<IPropertyMap> GetRows() {
			if( schemaTable == null ) {
				return new List<IPropertyMap>();
			}

			List<IPropertyMap> list = new List<IPropertyMap>();
			foreach( DataRow dataRow in schemaTable.Rows ) {
				list.Add(CreateColumnMap(dataRow));
			}

			return list;
		}

		/// <summary>
		/// A DBNull BaseTableName becomes "" and a DBNull IsKey becomes false. IsReadOnly and
		/// IsExpression are read only when those schema columns exist, with IsExpression defaulting
		/// to "false". Catalog and schema names are fixed strings.
		/// </summary>
		private IPropertyMap CreateColumnMap(DataRow dataRow) {
			string columnName = (string)dataRow["ColumnName"];

			string tableName = (dataRow["BaseTableName"] == DBNull.Value) ? "" : ((string)dataRow["BaseTableName"]);
			bool isKey = dataRow["IsKey"] != DBNull.Value && (bool)dataRow["IsKey"];
			int columnOrdinal = (int)dataRow["ColumnOrdinal"];
			string typeName = DataHelper.TypeToSchemaName((Type)dataRow["DataType"]);
			bool isReadOnly = dataRow.Table.Columns.Contains("IsReadOnly") && BoolParser.I(string.Concat(dataRow["IsReadOnly"]).ToLowerInvariant());
			IPropertyMap map = SchemaInfo.CreateDescribedColumnRow("EvdeFen", "QuickBooks", tableName, columnName, columnOrdinal, typeName, isKey, isReadOnly, "");
			string isExpression = dataRow.Table.Columns.Contains("IsExpression") ? string.Concat(dataRow["IsExpression"]).ToLowerInvariant() : "false";
			map.Po("IsExpression", isExpression);

			return map;
		}

		/// <summary>
		/// The first row's PT table is used only when that row's PL() is true, and the presence of
		/// that table decides between reading by position and reading by KeyInfo. tableSchemas
		/// caches column schemas so each base table is fetched from the connection at most once.
		/// </summary>
		private ColumnInfo[] BuildColumnInfos() {
			ColumnInfo[] infos = new ColumnInfo[schemaTable.Rows.Count];
			Hashtable indexes = null;
			if( rows.Count > 0 && ((DataServiceAdapter)rows[0]).PL() ) {
				indexes = ((DataServiceAdapter)rows[0]).PT();
			}
			Dictionary<string, List<IPropertyMap>> tableSchemas = new Dictionary<string, List<IPropertyMap>>();
			for( int j = 0; j < schemaTable.Rows.Count; j++ ) {
				ColumnInfo column = new ColumnInfo();
				DataRow dataRow = schemaTable.Rows[j];

				column.BaseColumnName = (dataRow["basecolumnname"] as string);
				column.ColumnName = (dataRow["columnname"] as string);
				column.UseExpression = !useBaseNames;
				column.OriginalDataType = (dataRow["OriginalDataType"] as string);
				if( string.IsNullOrEmpty(column.BaseColumnName) ) {
					column.BaseColumnName = string.Empty;
				}
				if( string.IsNullOrEmpty(column.ColumnName) ) {
					column.ColumnName = string.Empty;
				}
				// Lowercased before the alias lookup, because columnAliases keys are stored in
				// lowercase.
				column.ColumnName = column.ColumnName.ToLowerInvariant();
				if( columnAliases.Count > 0 && columnAliases.ContainsKey(column.ColumnName) ) {
					column.BaseColumnName = columnAliases[column.ColumnName];
				}

				// Later steps override earlier ones: the schema base name, then the alias, then
				// the column name when the registry is enabled for non-"sys_" tables or
				// baseNamesOnly is set, and last the InternalColumnName when the setting allows
				// it.
				if( OperationRegistry.IsEnabled && SourceTable != null && !SourceTable.Prefix.StartsWith("sys_") ) {
					column.BaseColumnName = column.ColumnName;
				}
				if( useBaseNames ) {
					column.BaseColumnName = column.ColumnName;
				}

				if( connection != null && !string.IsNullOrEmpty(dataRow["BaseTableName"] as string) && OperationRegistry.ConnectionSettings.k("UseInternalName") ) {
					string tableName = dataRow["BaseTableName"] as string;
					if( !tableName.ToLower().StartsWith("sys_") ) {
						List<IPropertyMap> list = null;
						if( tableSchemas.ContainsKey(tableName) ) {
							list = tableSchemas[tableName];
						} else {
							list = (List<IPropertyMap>)connection.GetColumnSchema(tableName, MetadataSchemaProvider.SearchMode.Exact);
							tableSchemas.Add(tableName, list);
						}
						foreach( IPropertyMap map in list ) {
							if( string.Compare(column.BaseColumnName, SchemaInfo.GetColumnName(map), true) == 0 ) {
								string internalName = map.PX("InternalColumnName");
								if( !string.IsNullOrEmpty(internalName) ) {
									column.BaseColumnName = internalName;
									break;
								}
							}
						}
					}
				}
				if( connection != null ) {
					column.ExpressionSource = connection.GetProcedure(column.ColumnName);
				}

				if( column.UseExpression ) {
					// Expressions are used only when the registry is disabled or the prefix starts
					// with "sys_". A SCOPE_IDENTITY definition turns them on anyway, and
					// baseNamesOnly turns them off beforehand.
					column.UseExpression = (!OperationRegistry.IsEnabled || SourceTable.Prefix.ToLower().StartsWith("sys_"));
					if( column.ExpressionSource != null ) {
						column.UseExpression |= (column.ExpressionSource.GetDefinition().Name.Equals("SCOPE_IDENTITY"));
					}
				}

				// Without a position table, KeyInfo comes from NameMapper.wp on the base name. If
				// that returns null, the base name is replaced by StringUtil.wy of itself and
				// looked up again.
				if( indexes == null && (column.KeyInfo = NameMapper.wp(column.BaseColumnName)) == null ) {
					column.BaseColumnName = StringUtil.wy(column.BaseColumnName);
					column.KeyInfo = NameMapper.wp(column.BaseColumnName);
				}
				Type type = typeof(string);
				if( dataRow.Table.Columns.Contains("SystemDataType") ) {
					type = (dataRow["SystemDataType"] as Type);
				}
				else if( dataRow.Table.Columns.Contains("DataType") ) {
					type = (dataRow["DataType"] as Type);
				}
				if( type != null ) {
					column.SystemDataType = DataHelper.TypeToSchemaName(type);
				} else {
					column.SystemDataType = "string";
				}
				// Scale stores the cell's position in the row's value list, keyed by lowercased
				// base name; -1 tells GetValue to use KeyInfo instead.
				if( indexes != null ) {
					object obj = indexes[(object)column.BaseColumnName.ToLowerInvariant()];
					if( obj != null ) {
						column.Scale = (int)obj;
					} else {
						column.Scale = -1;
					}
				} else {
					column.Scale = -1;
				}

				int columnSize = (int)dataRow["ColumnSize"];
				bool isKey = BoolParser.I(dataRow["IsKey"].ToString());
				// The placeholder text is 17 characters long, so only non-key string columns of
				// size 17 or more are marked. A size-10 column is never replaced.
				if( connection != null && connection.rowLimitExceeded && !isKey && column.SystemDataType.ToLower().Equals("string") && columnSize >= "N/A-Trial Version".Length ) {
					column.IsLimitedText = true;
				}
				if( connection != null ) {
					column.FormulaSource = connection.GetFunction(column.ColumnName);
				}
				column.UseFormula = !OperationRegistry.IsEnabled || SourceTable.Prefix.ToLower().StartsWith("sys_");
				// A Precision of 255 turns off rounding in GetValue; other values set the number
				// of decimal places.
				column.Precision = (int)dataRow["NumericScale"];
				// Columns whose type name is "type" return a Type object from GetValue rather than
				// a converted value.
				column.IsHidden = column.SystemDataType.Equals("type");
				infos[j] = column;
			}
			return infos;
		}

		/// <summary>
		/// Called on each fetched page that carries a position table. Base names missing from that
		/// table get -1.
		/// </summary>
		private void UpdateColumnIndexes(Hashtable indexes) {
			ColumnInfo[] array = columnInfos;
			foreach( ColumnInfo column in array ) {
				object obj = indexes[(object)column.BaseColumnName.ToLowerInvariant()];
				if( obj != null ) {
					column.Scale = (int)obj;
				} else {
					column.Scale = -1;
				}
			}
		}

		public override object GetValue(int index) {
			ColumnInfo column = columnInfos[index];
			// Example: with rowLimit 10, rows 1 to 10 return real values, and from the eleventh
			// row on (rowsRead 11) marked columns return the placeholder.
			if( column.IsLimitedText && rowsRead > connection.rowLimit ) {
				return "N/A-Trial Version";
			}

			IPropertyMap row = rows[position];
			string text = null;
			object result = null;
			// A position past the end of the value list leaves text null. When Scale is -1 and
			// PL() is true, no text is read at all.
			if( column.Scale > -1 ) {
				ArrayList values = ((DataServiceAdapter)row).PC();
				if( values.Count > column.Scale ) {
					text = (string)values[column.Scale];
				}

			} else if( !row.PL() ) {
				text = ((DataServiceAdapter)row).x().Yh(column.KeyInfo, true);
			}

			// An expression's result also replaces text, so it goes through the same conversion. A
			// formula is used only when no expression produced a value.
			if( column.ExpressionSource != null && column.UseExpression ) {
				result = (text = column.ExpressionSource.Evaluate(row));
			}

			if( result == null && column.FormulaSource != null && column.UseFormula ) {
				result = (text = column.FormulaSource.Text);
			}

			if( column.IsHidden ) {
				if( string.IsNullOrEmpty(text) ) {
					return typeof(string);
				}

				result = DataHelper.GetTypeByName(text);
			} else {
				bool nullInvalidDates = connection != null && connection.ReplacesInvalidDatesWithNull();
				result = DataHelper.ConvertColumnValue(text, column.SystemDataType, culture, nullInvalidDates, reportsGmtTime);
				// Converts to universal time only when the connection asks for it and
				// StringUtil.kh matches "datetime" or "time" against OriginalDataType.
				if( convertToGmt && result is DateTime && (StringUtil.kh("datetime", column.OriginalDataType) || StringUtil.kh("time", column.OriginalDataType)) ) {
					result = ((DateTime)result).ToUniversalTime();
				}
			}
			// Digits are clamped to 0–15 for double and 0–28 for decimal, the ranges Math.Round
			// accepts. Example: Precision 2 turns 3.14159 into 3.14, and Precision -1 is clamped
			// to 0, giving 3.
			if( column.Precision != 255 ) {
				if( result is double ) {
					double value = (double)result;
					result = Math.Round(value, Math.Min(Math.Max(0, column.Precision), 15));
				} else if( result is decimal ) {
					decimal value2 = (decimal)result;
					result = Math.Round(value2, Math.Min(Math.Max(0, column.Precision), 28));
				}

			}

			return result;
		}

		public override bool IsDbNull() {
			return rows.Count > 0;
		}

		public override int GetFieldCount() {
			return rows.Count;
		}
	}
}
