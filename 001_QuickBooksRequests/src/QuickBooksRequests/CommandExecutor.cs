/*
 * Runs one parsed statement against a metadata connection and returns a data reader.
 * ExecuteCommand checks the connection and derives the table name. It then routes CreateTableSpec
 * and DropTableStatement values to ExecuteCreateTable and ExecuteDropTable, procedure-style calls
 * to ExecuteQuery wrapped in a SchemaReaderResult, and everything else to ExecuteReader.
 * ExecuteQuery resolves a schema path, builds an input map from statement columns, conditions or
 * bound parameters through AddStatementInputs and its helpers, runs the schema query and records
 * page state on the connection. The statement, command type, connection, derived table name and
 * mapped-name counter are shared fields, so SetConnection and SetStatement must be called before
 * ExecuteCommand.
 */
using System;
using System.Text;
using System.Collections.Generic;


namespace QuickBooksRequests
{
		/// <summary>
		/// Processes the execute call for the ADO.NET API.
		/// </summary>
	internal class CommandExecutor
	{
        /// <summary>
        /// Read by every execute path. SetCommandType clears it, so SetStatement has to follow any
        /// change of command type.
        /// </summary>
        private SqlStatement statement;
        /// <summary>
        /// Must be set and open before ExecuteCommand, which calls CheckConnection first and throws
        /// otherwise.
        /// </summary>
        private MetadataCacheConnection connection = null;

		/// <summary>
		/// Numbers the mappedname inputs written by SetInput. ExecuteQuery resets it to 1, so each
		/// query's mapped names start at mappedname1.
		/// </summary>
		private int mappedNameIndex = 0;

		private int timeout = 60;

		/// <summary>
		/// Starts at 1. GetTableName, ExecuteQuery and ExecuteCommand branch on the values 1 and 4.
		/// </summary>
		private int commandType = 1;

		/// <summary>
		/// Set by ExecuteCommand from GetTableName before any query path runs; ExecuteQuery and
		/// ExecuteReader read this field rather than recomputing it.
		/// </summary>
		private string tableName = null;

        public CommandExecutor()
        {
        }

        /// <summary>
        /// Replaces the statement used by the next ExecuteCommand call; later calls also mutate
        /// this object, for example condition operands and ordering.
        /// </summary>
        public void SetStatement(SqlStatement value)
        {
            statement = value;
        }

		public int GetCommandType()
		{
            int result = commandType;
			return result;
		}

		public void SetCommandType(int value)
		{
			commandType = value;
			// Changing the command type drops the current statement, so the statement must be set
			// again before executing.
			statement = null;
		}

		public int GetTimeout()
		{
            int result = timeout;
			return result;
		}

		public void SetTimeout(int value)
		{
			timeout = value;
		}

        /// <summary>
        /// Not checked here; a null or closed connection is only caught when ExecuteCommand runs
        /// CheckConnection.
        /// </summary>
        public void SetConnection(MetadataCacheConnection value)
        {
            this.connection = value;
        }

		/// <summary>
		/// affectedRows is a one-element array used as an out value. It is set to 0 first, then to
		/// -1 on the procedure path, or to whatever ExecuteReader reports. Placeholders are
		/// resolved against parameters through DataHelper.FindParameter.
		/// </summary>
		public DataReaderBase ExecuteCommand(int behavior, ItemList<NamedValue> parameters, int[] affectedRows)
		{
			CheckConnection();
            // The start tick is stamped before the read-only check, so a statement rejected below
            // still records a start time on the connection.
            this.connection.executionStartTicks = Clock.c();

			// On a read-only data source without query passthrough, a statement for which e, O, x
			// and Q all return null is refused before anything runs.
			if (this.connection.GetBoolProperty("readonly", false) && !this.connection.IsQueryPassthrough() && statement.e() == null && statement.O() == null && statement.x() == null && statement.Q() == null)
			{
				throw MessageFormatter.i("ExecuteException", "The read-only datasource supports only SELECT queries.");
			}

			// Computed once here because ExecuteQuery and ExecuteReader both read the tableName
			// field.
			tableName = GetTableName();

			affectedRows[0] = 0;

			bool singleRow = false;

			// Only the 8 bit of behavior is tested. For example, behavior 10 sets singleRow, while
			// behavior 2 alone does not.
			if ((behavior & 8) != 0)
			{
				singleRow = true;
			}

			// Table creation and removal both return an empty reader and leave affectedRows at 0.
			if (statement.W() != null)
			{
				ExecuteCreateTable();
                return new EmptyDataReader();
			}
			else if (statement.H() != null)
			{
				ExecuteDropTable();
                return new EmptyDataReader();
			}
			else
			{
				// Procedure-style statements, or commandType 4, take this branch unless the
				// SPResultsIncludeSchema setting is true; in that case they fall through to
				// ExecuteReader.
				if ((statement.p() || commandType == 4) && !OperationRegistry.ConnectionSettings.GetBool("SPResultsIncludeSchema", false))
				{
					ItemList<IPropertyMap> rows = ExecuteQuery(singleRow, behavior, parameters);

					// Reported as -1 instead of a row count for procedure results.
					affectedRows[0] = -1;

                    string procedureName = GetProcedureName();
					// The reader's columns come from the procedure's output parameters, so they
					// are fixed by metadata rather than by the returned rows.
					return new SchemaReaderResult(procedureName, GetOutputColumns(procedureName), rows, this.connection);
				}
				else
				{
					return ExecuteReader(singleRow, behavior, parameters, affectedRows);
				}
			}
		}

		/// <summary>
		/// Sends a table-creation request through the sys_tables.rsd schema with operation 1 and
		/// the inputs table and query. That schema must exist either as a file in the data location
		/// or in the schema provider. When SupportDDL is off, the schema's info:methods must
		/// mention post, and an existing table of that name either ends the call quietly when the
		/// spec's aen flag is set or throws.
		/// </summary>
		private void ExecuteCreateTable()
		{
			string schemaFile = "sys_tables.rsd";
			string schemaPath = StringUtil.x(this.connection.GetDataLocation(), schemaFile);
			// Refused only when both the IChannelToken check on the file path and the provider's J
			// call return false.
			if (!(new IChannelToken(schemaPath)).a() && !this.connection.GetSchemaProvider().J(schemaFile))
			{
				throw MessageFormatter.i("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.");
			}

			CreateTableSpec createTable = statement.W();

			IKeyReference inputs = new IKeyReference();
			inputs.l("table", createTable.Prefix);
			inputs.l("query", statement.n());

			// When SupportDDL is true, both the methods check and the existence check are skipped,
			// so the request is always sent.
			if (!OperationRegistry.ConnectionSettings.IsTrue("SupportDDL"))
			{
				IPropertyMap info = this.connection.QuerySchema(schemaFile, true).W(0);
				// Matched after ToLower, so a value such as GET,POST passes the check as well as
				// post.
				string methods = info.PX("info:methods");

				if (methods == null || !methods.ToLower().Contains("post"))
				{
					throw MessageFormatter.i("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.");
				}

				ItemList<IPropertyMap> existing = this.connection.GetSchemaByType(LookupKind.Table, createTable.Prefix);

				if (existing.I() > 0)
				{
					if (!createTable.aen)
					{
						throw MessageFormatter.i("ExecuteException", "The table [{0}] already exists.", createTable.Prefix);
					}
	
					return;
				}
			}

			ISessionContext session = null;

			// An OverrideOperationTypes entry for the schema name is passed through MonitorUtil.F
			// and cast to ISessionContext, and then replaces the file-based query. The same lookup
			// appears in ExecuteDropTable and ExecuteQuery.
			if (OperationRegistry.OverrideOperationTypes != null && OperationRegistry.OverrideOperationTypes.ContainsKey(schemaFile))
			{
				session = (ISessionContext)MonitorUtil.F(OperationRegistry.OverrideOperationTypes.c(schemaFile));
			}

			if (session == null)
			{
				// The returned rows are not used, so only an exception signals that the creation
				// failed.
				this.connection.ExecuteSchemaQuery(schemaFile, inputs, 1, ExecuteFlags.Paged);
			}
			else
			{
				this.connection.ExecuteSchemaQueryObject(session, inputs, 1, ExecuteFlags.Paged);
			}
		}

		/// <summary>
		/// Follows the same steps as ExecuteCreateTable for table removal. The difference is that
		/// info:methods must mention delete, the request uses operation 3 (the code ExecuteQuery
		/// gives DELETE), and a table the lookup does not find is passed over only when IfExists is
		/// set.
		/// </summary>
		private void ExecuteDropTable()
		{
			string schemaFile = "sys_tables.rsd";
			string schemaPath = StringUtil.x(this.connection.GetDataLocation(), schemaFile);
			if (!(new IChannelToken(schemaPath)).a() && !this.connection.GetSchemaProvider().J(schemaFile))
			{
				throw MessageFormatter.i("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.");
			}

			DropTableStatement dropTable = statement.H();

			IKeyReference inputs = new IKeyReference();
			inputs.l("table", dropTable.Prefix);
			inputs.l("query", statement.n());

			// As with creation, SupportDDL true skips the methods and existence checks entirely.
			if (!OperationRegistry.ConnectionSettings.IsTrue("SupportDDL"))
			{
				IPropertyMap info = this.connection.QuerySchema(schemaFile, true).W(0);
				string methods = info.PX("info:methods");

				if (methods == null || !methods.ToLower().Contains("delete"))
				{
					throw MessageFormatter.i("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.");
				}

				ItemList<IPropertyMap> existing = this.connection.GetSchemaByType(LookupKind.Table, dropTable.Prefix);

				if (existing.I() <= 0)
				{
					if (!dropTable.IfExists)
					{
						throw MessageFormatter.i("ExecuteException", "The table [{0}] does not exist.", dropTable.Prefix);
					}
	
					return;
				}
			}

			ISessionContext session = null;

			if (OperationRegistry.OverrideOperationTypes != null && OperationRegistry.OverrideOperationTypes.ContainsKey(schemaFile))
			{
				session = (ISessionContext)MonitorUtil.F(OperationRegistry.OverrideOperationTypes.c(schemaFile));
			}

			if (session == null)
			{
				this.connection.ExecuteSchemaQuery(schemaFile, inputs, 3, ExecuteFlags.Paged);
			}
			else
			{
				this.connection.ExecuteSchemaQueryObject(session, inputs, 3, ExecuteFlags.Paged);
			}
		}

		/// <summary>
		/// Builds the input map for the current statement, runs it against the resolved schema and
		/// returns the rows. Non-procedure statements map their kind to an operation code: UPDATE
		/// 2; INSERT, NEW and SUBMIT 1; DELETE and REMOVE 3; GETDELETED 4; otherwise 0. They then
		/// add column and condition inputs. Procedure-style statements instead bind parameters by
		/// name or by position. When the connection's isDirty flag is set, nothing runs and an
		/// empty list is returned.
		/// </summary>
		private ItemList<IPropertyMap> ExecuteQuery(bool singleRow, int behavior, ItemList<NamedValue> parameters)
		{
            MetadataCacheConnection conn = this.connection;

            // Resets the mapped-name numbering and the pending page before this query may record a
            // new page through SetNextPage below.
            mappedNameIndex = 1;
            conn.ClearPendingPage();

            ExecuteFlags flags = ExecuteFlags.Paged;
			// For commandType 4 the schema name is the procedure name; otherwise it is the
			// tableName field set by ExecuteCommand.
			string name = commandType == 4 ? GetProcedureName() : tableName;

			if (SchemaInfo.IsDeletedTable(name))
			{
				// The schema path is then resolved from the stripped name rather than the name as
				// written.
				name = SchemaInfo.StripTableSuffix(name);
			}

			bool[] found = new bool[1];
			// found is a one-element out flag filled by ResolveSchemaPath. The second argument is
			// true only for commandType 1 when Yn returns null.
			string schemaPath = conn.ResolveSchemaPath(name, commandType == 1 && statement.Yn() == null, found);
			ItemList<IPropertyMap> rows = null;
			IKeyReference inputs = new IKeyReference();

			int operation = 0;

			bool useCallSchema = false;

			if (commandType != 4 && !statement.p())
			{
				// A statement kind of MAX is refused for non-procedure command types.
				if (statement.B() == SqlStatement.StatementKind.MAX)
				{
					throw MessageFormatter.i("ConnectionException", "Invalid statement for the command type specified.");
				}

				// The Table input is added only when ResolveSchemaPath reported the name as found.
				if (found[0])
				{
					inputs.l("Table", name);
				}

				bool addInputs = true;

				if (statement.B() == SqlStatement.StatementKind.UPDATE)
				{
					operation = 2;
				}
				else if (statement.B() == SqlStatement.StatementKind.INSERT || statement.B() == SqlStatement.StatementKind.NEW)
				{
					operation = 1;
				}
				else if (statement.B() == SqlStatement.StatementKind.DELETE)
				{
					operation = 3;
				}
				else if (statement.B() == SqlStatement.StatementKind.GETDELETED)
				{
					operation = 4;
				}
				else if (statement.B() == SqlStatement.StatementKind.SUBMIT)
				{
					// SUBMIT and REMOVE reuse the insert and delete codes but skip
					// AddStatementInputs, so they send no column or condition inputs.
					operation = 1;
					addInputs = false;
				}
				else if (statement.B() == SqlStatement.StatementKind.REMOVE)
				{
					operation = 3;
					addInputs = false;
				}

				if (statement.A != null && addInputs)
				{
					AddStatementInputs(inputs, statement.A, parameters, operation);
				}
			}
			else
			{
				// A schema path that is not a cached table is later swapped for sys_call.rsd when
				// that schema is available.
				useCallSchema = !conn.IsCachedTable(schemaPath);

				// When Yn returns a value, its column list replaces the caller's parameters. Each
				// column name is paired with its literal text or, for a placeholder, with the
				// bound parameter's value; for example, a column @id whose value is a placeholder
				// bound to 5 gives a pair named from id with value 5.
				if (statement.Yn() != null)
				{
					ItemList<NamedValue> boundParameters = new ItemList<NamedValue>();
					foreach (ColumnRef column in statement.Yn().Columns)
					{
						string parameterName = column.x;
						object value = column.w.Text;

						if (parameterName.StartsWith("@"))
						{
							parameterName = TextHelper.t(parameterName, 1);
						}

						if (column.w.IsPlaceholder())
						{
							NamedValue boundParameter = DataHelper.FindParameter(parameters, column.w.Text);

							// An unbound placeholder stops execution instead of sending a missing
							// value.
							if (boundParameter == null)
							{
								throw MessageFormatter.i("CommandException", "Unable to bind the parameter: {0}.", column.w.Text);
							}

							value = boundParameter.Value;
						}

						boundParameters.Add(new NamedValue(parameterName, value));
					}

					parameters = boundParameters;
				}

				// Fetched once so that positional parameter names below can be resolved against
				// it.
				ItemList<IPropertyMap> procedureParameters = this.connection.GetProcedureParameterList(name);
				foreach (NamedValue parameter in parameters)
				{
					string parameterName = parameter.Name;
					if (parameterName != null && parameterName.Length > 0)
					{
						if (parameterName.StartsWith("@"))
						{
							parameterName = TextHelper.t(parameterName, 1);
						}

						int index = -1;

						// Names starting with a digit from 1 to 9 are treated as positions. For
						// example, parameter 2 is renamed to the info:name of
						// procedureParameters.W(2). A name starting with 0 is never remapped, and
						// a position past the list leaves the name as it is.
						if (parameterName.Length > 0 && parameterName[0] >= '1' && parameterName[0] <= '9')
						{
							try
							{
								index = int.Parse(parameterName);
								if (index < procedureParameters.I())
								{
									parameter.Name = procedureParameters.W(index).PX("info:name");
								}
							}
							catch (System.Exception)
							{
								;
							}
						}
					}
				}

				// Inputs are rebuilt from the parameter list alone, so in this branch the Table
				// input is never set.
				inputs = this.BuildParameterInputs(parameters);
			}

			if (commandType == 4 || useCallSchema)
			{
				string callSchema = "sys_call.rsd";
				// The swap happens only if StringUtil.Q on the file path or the provider's J call
				// returns true; otherwise the resolved path stays.
				if (StringUtil.Q(StringUtil.x(conn.GetDataLocation(), callSchema)) || conn.GetSchemaProvider().J(callSchema))
				{
					schemaPath = StringUtil.x(conn.GetDataLocation(), callSchema);
				}
			}

			if (!this.connection.isDirty)
			{
				ISessionContext session = null;

				// Same override lookup as in the DDL methods, but keyed by the full resolved
				// schema path.
				if (OperationRegistry.OverrideOperationTypes != null && OperationRegistry.OverrideOperationTypes.ContainsKey(schemaPath))
				{
					session = (ISessionContext)MonitorUtil.F(OperationRegistry.OverrideOperationTypes.c(schemaPath));
				}

				if (session == null)
				{
					rows = conn.ExecuteSchemaQuery(schemaPath, inputs, operation, flags);
				}
				else
				{
					rows = conn.ExecuteSchemaQueryObject(session, inputs, operation, flags);
				}
				
				// For operation 0 and operation 4 results that contain rows, the last row is
				// passed to SetNextPage along with the inputs, path and request state.
				if (rows.I() > 0 && flags != ExecuteFlags.None && (operation == 0 || operation == 4))
				{
					IPropertyMap lastRow = rows.W(rows.I() - 1);
					conn.SetNextPage(lastRow, inputs, schemaPath, conn.requestState);
				}

				conn.LogQueryResults(behavior, rows.I());

				// Trimming happens after LogQueryResults, so the log reflects the untrimmed
				// result; afterwards only rows.W(0) is kept.
				if (singleRow && rows.I() > 1)
				{
					ItemList<IPropertyMap> firstRow = new ItemList<IPropertyMap>();
					firstRow.Add(rows.W(0));
					rows = firstRow;
				}

				return rows;
			}

			return new ItemList<IPropertyMap>();
		}

		/// <summary>
		/// Skips parameters whose name or value is null. Each remaining value is passed through
		/// StringUtil.kg with the connection culture before it is stored under the parameter name.
		/// </summary>
		private IKeyReference BuildParameterInputs(ItemList<NamedValue> parameters)
		{
			IKeyReference inputs = new IKeyReference();

			for (int index = 0; index < parameters.I(); index++)
			{
				NamedValue parameter = parameters.W(index);

				if (parameter.Name == null || parameter.Value == null)
				{
					continue;
				}

				inputs.l(parameter.Name, StringUtil.kg(parameter.Value, this.connection.GetCulture()));
			}

			IKeyReference result = inputs;
			return result;
		}

		/// <summary>
		/// Adds column values and condition inputs for a non-procedure statement. An insert with a
		/// select query, an update with a select part, or a delete with an EXISTS subquery gets no
		/// inputs here. Column and pseudo-column schemas for the main table and each join are
		/// gathered by lower-cased name unless getschemainops is set; a load failure is rethrown
		/// unless flexibleschema is on.
		/// </summary>
		private void AddStatementInputs(IKeyReference inputs, SelectQuery query, ItemList<NamedValue> parameters, int operation)
		{
			bool insertSelect = (object)query is DefaultInsertStatement && ((DefaultInsertStatement)query).GetSelectQuery() != null;
			bool updateSelect = (object)query is UpdateStatement && ((UpdateStatement)query).GetSelectPart() != null;
			bool deleteExists = (object)query is DeleteStatement && ((DeleteStatement)query).GetExistsSubquery() != null;

			if (insertSelect || updateSelect || deleteExists)
			{
				return;
			}

			KeyedCollection<string, ItemList<IPropertyMap>> columnSchemas = new KeyedCollection<string, ItemList<IPropertyMap>>();
			KeyedCollection<string, ItemList<IPropertyMap>> pseudoColumns = new KeyedCollection<string, ItemList<IPropertyMap>>();
			bool flexibleSchema = OperationRegistry.ConnectionSettings.IsTrue("flexibleschema");
			bool getSchemaInOps = OperationRegistry.ConnectionSettings.IsTrue("getschemainops");

			// With getschemainops set, both collections stay empty, so later lookups by table name
			// find no schema.
			if (!getSchemaInOps)
			{
				try
				{
					columnSchemas.e(query.Prefix.ToLower(), this.connection.LoadColumnSchema(query.Prefix, MetadataSchemaProvider.SearchMode.Default, false, false));
					pseudoColumns.e(query.Prefix.ToLower(), this.connection.GetPseudoColumnsFor(query.Prefix));

					if (query.Joins.I() > 0)
					{
						foreach (SchemaEntry join in query.Joins)
						{
							columnSchemas.e(join.Label.ToLower(), this.connection.LoadColumnSchema(join.Label, MetadataSchemaProvider.SearchMode.Default, false, false));
							pseudoColumns.e(join.Label.ToLower(), this.connection.GetPseudoColumnsFor(join.Label));
						}
					}
				}
				catch (System.Exception ex)
				{
					if (!flexibleSchema)
					{
						throw ex;
					}
				}
			}

			// Column values are added only for write operations, so operation 0 skips this loop.
			// Updates without flexibleschema first check each assigned column against the
			// read-only flag.
			if (query.Columns != null && operation != 0)
			{
				foreach (ColumnRef column in query.Columns)
				{
					if (operation == 2 && !flexibleSchema)
					{
						CheckReadOnlyColumn(column, columnSchemas.c(query.Prefix.ToLower()));
					}

					// Columns without text, or whose kind is not ColumnKind.Column, are skipped.
					// Passing allowMultiple as true lets a repeated column collect a list of
					// values.
					if (column.w.Text == null || column.W != ColumnKind.Column)
					{
						continue;
					}

					this.AddColumnInput(inputs, column.x, false, column.w, parameters, columnSchemas, pseudoColumns, true);
				}
			}

			NamedValueStore settings = OperationRegistry.ConnectionSettings;
			string allowUpdateKey = "AllowUpdateWithoutKey";
			bool allowUpdateWithoutKey = settings.IsTrue(allowUpdateKey);
			if (query.WhereCondition != null)
			{
				if (operation == 2 || operation == 3)
				{
					string allowNonKeyKey = "AllowNonKeyColumnInWhereClause";
					// Only key columns are accepted in the condition unless
					// AllowNonKeyColumnInWhereClause is set to true; an empty setting counts as
					// not allowed.
					bool keyColumnsOnly = settings.GetString(allowNonKeyKey).Equals("") || !settings.IsTrue(allowNonKeyKey);

					KeyedCollection<string, int> keyColumns = new KeyedCollection<string, int>();
					AddConditionInputs(inputs, query.WhereCondition, parameters, columnSchemas, pseudoColumns, keyColumnsOnly, keyColumns);
					
					if (!flexibleSchema)
					{
						ItemList<IPropertyMap> schemaColumns = columnSchemas.c(query.Prefix.ToLower());
						int keyCount = 0;

						foreach (IPropertyMap schemaColumn in schemaColumns)
						{
							if (StringUtil.kO(schemaColumn.PX("IsKey"), false))
							{
								keyCount++;
							}
						}

						// Without AllowUpdateWithoutKey, every key column of the table must appear
						// in the condition. For example, a table whose schema marks Id and Line as
						// keys, with a condition on Id alone, collects one key against a keyCount
						// of 2 and throws error 405.
						if (!allowUpdateWithoutKey && (keyColumns.y() == 0 || keyColumns.y() != keyCount))
						{
							throw ErrorFactory2.CreateException(405);
						}
					}
				}
				else
				{
					AddCriteriaInputs(inputs, query.WhereCondition, parameters, columnSchemas, pseudoColumns);
				}
			}
			else
			{
				// An update or delete with no condition at all is refused unless
				// AllowUpdateWithoutKey is true.
				if (!allowUpdateWithoutKey && (operation == 2 || operation == 3))
				{
					throw ErrorFactory2.CreateException(405);
				}
			}
		}

		/// <summary>
		/// Compares the column with each schema row's ColumnName using StringUtil.kh and stops at
		/// the first match. It throws if that row's ISREADONLY value, passed through BoolParser.I,
		/// is true and allowreadonlycolumnsinupdate is not set. A column with no matching row
		/// passes.
		/// </summary>
		private void CheckReadOnlyColumn(ColumnRef column, ItemList<IPropertyMap> columns)
		{
			bool allowReadOnly = this.connection.GetBoolProperty("allowreadonlycolumnsinupdate", false);

			foreach (IPropertyMap schemaColumn in columns)
			{
                string columnName = schemaColumn.PX("ColumnName");
				string readOnlyValue = schemaColumn.PX("ISREADONLY");
				bool readOnly = false;

				// An empty or missing ISREADONLY value leaves the column writable.
				if (readOnlyValue != null && readOnlyValue.Length > 0)
				{
                    readOnly = BoolParser.I(readOnlyValue);
				}

				if (StringUtil.kh(column.x, columnName))
				{
					if (readOnly && !allowReadOnly)
					{
                        throw MessageFormatter.i("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", column.x);
					}

					break;
				}
			}
		}

		/// <summary>
		/// Used for non-write conditions: every plain column comparison adds an input, and no key
		/// columns are tracked.
		/// </summary>
		private void AddCriteriaInputs(IKeyReference inputs, Binding condition, ItemList<NamedValue> parameters, KeyedCollection<string, ItemList<IPropertyMap>> columnSchemas, KeyedCollection<string, ItemList<IPropertyMap>> pseudoColumns)
		{
			AddConditionInputs(inputs, condition, parameters, columnSchemas, pseudoColumns, false, null);
		}

		/// <summary>
		/// Walks the condition tree recursively. A comparison adds one input; any other node is
		/// cast to BinaryExpression, and its V and Y sides are visited in that order. A left side
		/// that is not a column, or that has a function applied, is ignored. When keyColumns is
		/// given and flexibleschema is off, matched key columns are recorded, and with
		/// keyColumnsOnly a non-key comparison adds nothing.
		/// </summary>
		private void AddConditionInputs(IKeyReference inputs, Binding condition, ItemList<NamedValue> parameters, KeyedCollection<string, ItemList<IPropertyMap>> columnSchemas, KeyedCollection<string, ItemList<IPropertyMap>> pseudoColumns, bool keyColumnsOnly, KeyedCollection<string, int> keyColumns)
		{
			bool flexibleSchema = OperationRegistry.ConnectionSettings.IsTrue("flexibleschema");

			if ((object)condition is ComparisonExpression)
			{
				ComparisonExpression comparison = (ComparisonExpression)condition;


				if (comparison.LeftOperand.Kind != ArgumentKind.Column || comparison.LeftFunction != null)
				{
					return;
				}

				// A placeholder on the left is replaced in place with a typed token built from the
				// bound value, so the statement itself changes. A null value gives SqlToken.Null;
				// numbers, booleans and other values give Number, Boolean and quoted String
				// tokens.
				if (comparison.LeftOperand.IsPlaceholder())
				{
                    NamedValue parameter = FindParameter(parameters, comparison.LeftOperand.Text);

					if (parameter.Value == null)
					{
						comparison.LeftOperand = SqlToken.Null;
					}
					else if (DataHelper.IsNumericValue(parameter.Value))
					{
						comparison.LeftOperand = new SqlToken(parameter.Value + "", ArgumentKind.Number);
					}
					else if ((parameter.Value) is bool)
					{
						comparison.LeftOperand = new SqlToken(parameter.Value + "", ArgumentKind.Boolean);
					}
					else
					{
						comparison.LeftOperand = new SqlToken(parameter.Value + "", true, ArgumentKind.String);
					}
				}

				if (!flexibleSchema && keyColumns != null)
				{
					// Key lookup always uses the schema of the statement's main table, even when
					// the column belongs to a join.
					ItemList<IPropertyMap> schemaColumns = columnSchemas.c(statement.A.Prefix.ToLower());
					bool isKey = false;

					foreach (IPropertyMap schemaColumn in schemaColumns)
					{
                        string columnName = SchemaInfo.GetColumnName(schemaColumn);

						if (comparison.LeftOperand.Equals(columnName))
						{
							isKey = SchemaInfo.IsKeyColumn(schemaColumn);

							if (isKey)
							{
								// Stored under the lower-cased name, so the same key compared
								// twice is still counted once by name.
								keyColumns.e(columnName.ToLower(), 1);
							}

							break;
						}
					}

					if (keyColumnsOnly && !isKey)
					{
						return;
					}
				}

				// Checked again because the placeholder replacement above can change the operand's
				// kind.
				if (comparison.LeftOperand.Kind == ArgumentKind.Column)
				{
					this.AddColumnInput(inputs, comparison.LeftOperand.Text, comparison.LeftOperand.IsQuoted, comparison.RightOperand, parameters, columnSchemas, pseudoColumns, false);
				}
			}
			else
			{
				BinaryExpression expression = (BinaryExpression)condition;
				AddConditionInputs(inputs, expression.V, parameters, columnSchemas, pseudoColumns, keyColumnsOnly, keyColumns);
				AddConditionInputs(inputs, expression.Y, parameters, columnSchemas, pseudoColumns, keyColumnsOnly, keyColumns);
			}
		}

		/// <summary>
		/// Adds one input for a column and its value token. Without flexibleschema, the name is
		/// validated against the table and pseudo-column schemas. A dotted name either keeps only
		/// its first segment as a hierarchy column (when quoted and SupportHierarchyColumns is on)
		/// or picks the table or alias named by that segment. With UseInternalName, the schema's
		/// InternalColumnName replaces the input name when it is present.
		/// </summary>
		private void AddColumnInput(IKeyReference inputs, string columnName, bool isQuoted, SqlToken value, ItemList<NamedValue> parameters, KeyedCollection<string, ItemList<IPropertyMap>> columnSchemas, KeyedCollection<string, ItemList<IPropertyMap>> pseudoColumns, bool allowMultiple)
		{
            string table = statement.A.Prefix.ToLower();
			bool flexibleSchema = OperationRegistry.ConnectionSettings.IsTrue("flexibleschema");
			ItemList<IPropertyMap> columns = null;
			ItemList<IPropertyMap> pseudo = null;

			if (!flexibleSchema)
			{
				columns = columnSchemas.c(table);
				pseudo = pseudoColumns.c(table);

				int dot = columnName.IndexOf('.');
				if (dot > -1)
				{
					if (isQuoted && OperationRegistry.ConnectionSettings.GetBool("SupportHierarchyColumns", false))
					{
						// For example, a quoted Address.City becomes address.
						columnName = columnName.ToLower().Substring(0, dot);
					}
					else
					{
                        // For example, o.Amount sets table to o. If TextHelper.W pairs o with an
                        // alias in the statement's Defaults, table becomes the lower-cased table
                        // that alias maps to.
                        table = columnName.ToLower().Substring(0, dot);
						KeyIterator aliases = statement.A.Defaults.W();

						while (aliases.Pr())
						{
							string alias = (string)aliases.Ph();

							if (TextHelper.W(alias, table))
							{
								string aliasedTable = statement.A.Defaults.c(alias);
                                table = aliasedTable.ToLower();
								break;
							}
						}
						
						columns = columnSchemas.c(table);
						pseudo = pseudoColumns.c(table);
					}
				}

				// Runs after any table switch, so a joined column is checked against its own
				// table's schemas.
				SchemaInfo.ValidateQueryColumns(columnName, columns, pseudo, table);
			}

			string inputName = columnName;

			if (OperationRegistry.ConnectionSettings.IsTrue("UseInternalName"))
			{
				// The Extended search is used here regardless of the schema collections gathered
				// by AddStatementInputs.
				ItemList<IPropertyMap> schemaColumns = this.connection.GetColumnSchema(table, MetadataSchemaProvider.SearchMode.Extended);
                string baseName = this.StripColumnSuffix(columnName);

				foreach (IPropertyMap schemaColumn in schemaColumns)
				{
					if (StringUtil.kh(baseName, SchemaInfo.GetColumnName(schemaColumn)))
					{
						inputName = schemaColumn.PX("InternalColumnName");

						if (inputName == null || inputName.Length <= 0)
						{
							inputName = columnName;
						}

						break;
					}
				}
			}

			if (value.IsPlaceholder())
			{
                NamedValue parameter = FindParameter(parameters, value.Text);

				// The guard checks columnName against existing inputs, while the value is stored
				// under inputName; these differ when an internal name applies.
				if (parameter != null && parameter.Value != null && !inputs.ContainsKey(columnName))
				{
					SetInput(inputs, inputName, StringUtil.kg(parameter.Value, this.connection.GetCulture()), allowMultiple);
				}
			}
			else if (value.Kind != ArgumentKind.Null)
			{
				if (!flexibleSchema)
				{
					value.Text = FormatColumnValue(columns, columnName, value.Text);
				}

				SetInput(inputs, inputName, value.Text, allowMultiple);
			}
		}

		/// <summary>
		/// Re-renders a literal according to the column's SystemDataType. Double and decimal values
		/// are parsed and passed through StringUtil.kg with the connection culture. Datetime values
		/// are re-rendered through DateFormatHelper only when the connection converts dates to GMT.
		/// Values that fail to parse are returned as given, and so are empty values and calls with
		/// no column schema.
		/// </summary>
		private string FormatColumnValue(ItemList<IPropertyMap> columns, string columnName, string value)
		{
			if (value == null || value.Length <= 0 || columns == null || columns.I() <= 0)
			{
				return value;
			}

            string dataType = this.GetColumnProperty(columns, columnName, "SystemDataType");
			string result = value;

			if ("double".Equals(dataType))
			{
				try
				{
					// double.Parse uses the current thread culture, so the same text can parse
					// differently depending on the process locale.
					double number = double.Parse(result);
					result = StringUtil.kg(number, this.connection.GetCulture());
				}
				catch (System.Exception)
				{
					;
				}
			}
			else if ("decimal".Equals(dataType))
			{
				try
				{
					decimal number = decimal.Parse(result);
					result = StringUtil.kg(number, this.connection.GetCulture());
				}
				catch (System.Exception)
				{
					;
				}
			}
			else if ("datetime".Equals(dataType))
			{
				// When GMT conversion is off, datetime literals are sent exactly as written.
				if (this.connection != null && this.connection.IsDateTimeConvertedToGmt())
				{
					try
					{
						DateFormatHelper date = DateFormatHelper.R(value, true);
						result = date.ToString();
					}
					catch (FileReadException)
					{
						;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// For a dotted name, the text after the dot is taken through TextHelper.t. The method then
		/// returns the named property of the first schema row whose name TextHelper.W pairs with
		/// it. It returns an empty string when nothing matches or any step throws, so callers never
		/// get an exception from here.
		/// </summary>
		private string GetColumnProperty(ItemList<IPropertyMap> columns, string columnName, string property)
		{
			try
			{
                int dot = columnName.IndexOf('.');
                if (dot > -1)
				{
					columnName = TextHelper.t(columnName, dot + 1);
				}

				foreach (IPropertyMap column in columns)
				{
					string name = SchemaInfo.GetColumnName(column);

					if (TextHelper.W(columnName, name))
					{
                        return column.PX(property);
					}
				}
			}
			catch (System.Exception)
			{
				;
			}

			return "";
		}

		/// <summary>
		/// Stores a value under the input name, cutting it at # unless flexibleschema is on. With
		/// UseMappedInput, the real name goes into map:mappednameN and the value into mappednameN,
		/// where N comes from mappedNameIndex and is then incremented; for example, the first call
		/// of a query writes map:mappedname1 holding the name and mappedname1 holding the value.
		/// With allowMultiple and an existing entry, values accumulate in an ItemList of strings.
		/// </summary>
		private void SetInput(IKeyReference inputs, string columnName, string value, bool allowMultiple)
		{
            string inputName = OperationRegistry.ConnectionSettings.IsTrue("flexibleschema") ? columnName : this.StripColumnSuffix(columnName);
			bool useMappedInput = OperationRegistry.ConnectionSettings.IsTrue("UseMappedInput");

			if (useMappedInput)
			{
				inputs.l("map:mappedname" + mappedNameIndex, inputName);
				inputName = "mappedname" + mappedNameIndex++;
			}

			// Without allowMultiple, a later value for the same name replaces or adds according to
			// inputs.l alone.
			if (inputs.ContainsKey(inputName) && allowMultiple)
			{
				object existing = inputs.a(inputName);

				if (existing is ItemList<string>)
				{
					((ItemList<string>)existing).Add(value);
				}
				else
				{
					// A first single string value is turned into a two-item list holding the old
					// and new values, stored under the same name.
					string previous = (string)existing;
					inputs.t(inputName);

					ItemList<string> values = new ItemList<string>();
					values.Add(previous);
					values.Add(value);

					inputs.l(inputName, values);
				}
			}
			else
			{
				inputs.l(inputName, value);
			}
		}

		/// <summary>
		/// Cuts the name at its first # through TextHelper.K from 0 to that index, so Amount#2
		/// yields the text before the #. A name without # is returned unchanged.
		/// </summary>
		private string StripColumnSuffix(string columnName)
		{
			string result;

			if (columnName.Contains("#"))
			{
				result = TextHelper.K(columnName, 0, columnName.IndexOf('#'));
			}
			else
			{
				result = columnName;
			}

			return result;
		}

		private NamedValue FindParameter(ItemList<NamedValue> parameters, string name)
		{
            NamedValue parameter = DataHelper.FindParameter(parameters, name);
			return parameter;
		}

		/// <summary>
		/// Decides which branch ExecuteReader takes. An offline connection answers false. A
		/// ResultsIncludeSchema value that StringUtil.wG accepts, or that equals false, answers
		/// true. Otherwise: no statement A gives false; an empty A prefix gives true only for a
		/// first column named SCOPE_IDENTITY or _LAST_ or for the setting columnsonly; an ordered
		/// statement gives true; and otherwise a FAKE table kind gives true.
		/// </summary>
		public bool ShouldReturnSchema()
		{
			if (this.connection.IsOffline())
			{
				return false;
			}

			if (StringUtil.wG(OperationRegistry.ConnectionSettings.GetString("ResultsIncludeSchema")) || OperationRegistry.ConnectionSettings.GetString("ResultsIncludeSchema").ToLower().Equals("false"))
			{
				return true;
			}

			if (statement.A == null)
			{
				return false;
			}

			if (statement.A.Prefix.Equals(""))
			{
				// Only the first column of the e() value is inspected, in upper case, so
				// scope_identity matches too.
				if ((statement.e() != null && (statement.e().Columns.W(0).x.ToUpper().Equals("SCOPE_IDENTITY") || statement.e().Columns.W(0).x.ToUpper().Equals("_LAST_"))) || OperationRegistry.ConnectionSettings.GetString("ResultsIncludeSchema").ToLower().Equals("columnsonly"))
				{
					return true;
				}

				return false;
			}

			if (statement.e() != null && statement.e().IsOrdered)
			{
				return true;
			}

			SchemaAccess access = SchemaInfo.ResolveTableKind(this.connection.GetDataLocation(), this.connection.GetSchemaProvider(), statement.A.Prefix);

			if (access == SchemaAccess.FAKE)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Defaults to true when RequiresStatementProcessing is not set.
		/// </summary>
		public bool ProcessesStatements()
		{
            bool result = OperationRegistry.ConnectionSettings.GetBool("RequiresStatementProcessing", true);
			return result;
		}

        /// <summary>
        /// Has two main branches, chosen by ShouldReturnSchema. When that is false, behavior 2 with
        /// an e() value returns an empty TableDataReader over the table and join schemas without
        /// querying; otherwise the query runs and results go to an EmptyDataReader or a
        /// ResultSetReader. When it is true, statements with an e() or Q() value get a
        /// TableDataReader, and the rest are run as writes whose count is reported.
        /// </summary>
        private DataReaderBase ExecuteReader(bool singleRow, int behavior, ItemList<NamedValue> parameters, int[] affectedRows)
        {
            DataReaderBase reader = null;

            if (!ShouldReturnSchema())
            {
                if (behavior == 2 && statement.e() != null)
                {
                    KeyedCollection<string, ItemList<IPropertyMap>> schemas = new KeyedCollection<string, ItemList<IPropertyMap>>();

                    if (tableName != null && tableName.Length > 0)
                    {
                        schemas.e(tableName.ToLower(), this.connection.GetSchemaByKind(tableName, 0));

                        if (statement.e() != null && statement.e().Joins.I() > 0)
                        {
                            foreach (SchemaEntry join in statement.e().Joins)
                            {
                                schemas.e(join.Label.ToLower(), this.connection.GetSchemaByKind(join.Label, 0));
                            }
                        }
                    }

                    DataReaderBase schemaReader = new TableDataReader(new ItemList<IPropertyMap>(), schemas, statement.A, this.connection);
                    return schemaReader;
                }

                ItemList<IPropertyMap> rows = ExecuteQuery(singleRow, behavior, parameters);
                // Only the first row is checked for the @isnonquery marker. Its affectedrows
                // value, passed through BoolParser.R, becomes the reported count, and the rows are
                // saved as the table's last results.
                if (rows.I() > 0 && rows.W(0).PX("@isnonquery") != null)
                {
                    this.connection.SetLastResults(tableName, rows);
                    affectedRows[0] = BoolParser.R(rows.W(0).PX("affectedrows"));
                    reader = new EmptyDataReader(affectedRows[0]);
                }
                else
                {
                    if (behavior == 2)
                    {
                        // Behavior 2 keeps only the leading schema rows from the result.
                        rows = GetSchemaRows(rows);
                    }

                    reader = new ResultSetReader((System.Collections.Generic.List<IPropertyMap>)rows, statement, this.connection);
                    // Hands the reader the page state that SetNextPage may have just recorded in
                    // ExecuteQuery.
                    reader.readerContext = this.connection.pendingPage;
                }
            }
            else
            {
                if (statement.e() != null || statement.Q() != null)
                {
                    ItemList<IPropertyMap> columns = new ItemList<IPropertyMap>();
                    ItemList<IPropertyMap> rows = new ItemList<IPropertyMap>();
                    KeyedCollection<string, ItemList<IPropertyMap>> schemas = new KeyedCollection<string, ItemList<IPropertyMap>>();

                    if (tableName != null && tableName.Length > 0)
                    {
                        columns = this.connection.GetSchemaByKind(tableName, 0);
                        schemas.e(tableName.ToLower(), columns);

                        if (statement.e() != null && statement.e().Joins.I() > 0)
                        {
                            foreach (SchemaEntry join in statement.e().Joins)
                            {
                                schemas.e(join.Label.ToLower(), this.connection.GetSchemaByKind(join.Label, 0));
                            }
                        }
                    }

                    // A lone SCOPE_IDENTITY function call with no table returns the connection's
                    // last stored results instead of running anything; if none are stored, an
                    // empty reader is returned.
                    if (tableName.Equals("") && statement.e() != null && statement.e().Columns.I() == 1 && statement.e().Columns.W(0) is FunctionCall2 && statement.e().Columns.W(0).x.ToUpper().Equals("SCOPE_IDENTITY"))
                    {
                        rows = this.connection.GetLastResults();

                        if (rows == null)
                        {
                            return new EmptyDataReader();
                        }
                    }
                    else if (statement.Q() != null)
                    {
                        rows = ExecuteQuery(singleRow, behavior, parameters);
                        GetDeletedStatement deletedStatement = statement.Q();

                        // A DELETEBY value on the first row is passed through StringUtil.S with a
                        // comma, and each returned entry is appended as a ColumnRef to the
                        // GetDeletedStatement, which TableDataReader then receives through the
                        // statement.
                        if (rows.I() > 0)
                        {
                            string deleteBy = rows.W(0).PX("DELETEBY");

                            if (deleteBy != null && deleteBy.Length > 0)
                            {
                                string[] deleteColumns = StringUtil.S(deleteBy, true, ',');
                                for (int index = 0; index < deleteColumns.Length; index++)
                                {
                                    string deleteColumn = deleteColumns[index];
                                    deletedStatement.Columns.Add(new ColumnRef(deleteColumn));
                                }
                            }
                        }
                    }
                    else if (behavior != 2 || columns.I() == 0)
                    {
                        if (statement.e() != null && statement.e().Columns.I() == 1)
                        {
                            ColumnRef firstColumn = statement.e().Columns.W(0);

                            // With a lone * column, numeric ordering tokens are replaced by schema
                            // column names. For example, position 2 takes the columnname of
                            // columns.W(1), and a position at or below 0, or above columns.I(),
                            // throws.
                            if (firstColumn.x != null && firstColumn.x.Equals("*"))
                            {
                                foreach (ColumnBinding orderItem in statement.e().OrderItems)
                                {
                                    if (orderItem.Token != null && orderItem.Token.Kind == ArgumentKind.Number)
                                    {
                                        int position = StringUtil.t(orderItem.Token.Text, 0);

                                        if (position > 0 && position <= columns.I())
                                        {
                                            orderItem.Text = columns.W(position - 1).PX("columnname");
                                        }
                                        else
                                        {
                                            throw MessageFormatter.i("ExecuteException", "Index out of range: The index must be between 1 and {0}.", columns.I());
                                        }
                                    }
                                }
                            }
                        }

                        // For ordered statements, the recent results for the table are reused. If
                        // any requested column is missing from their first row, the statement is
                        // made unordered, its condition is replaced by one BuildKeyQuery builds
                        // from that row, and the query runs again.
                        if (statement.e().IsOrdered)
                        {
                            rows = this.connection.GetRecentResults(tableName);

                            if (rows != null && rows.I() > 0)
                            {
                                bool missingColumn = false;
                                IPropertyMap firstRow = rows.W(0);
                                foreach (ColumnRef column in statement.e().Columns)
                                {
                                    if (firstRow.PX(column.x) == null)
                                    {
                                        missingColumn = true;
                                        break;
                                    }
                                }

                                if (missingColumn)
                                {
                                    // This change stays on the shared statement, so any later
                                    // execution of it runs unordered with the key condition.
                                    statement.e().IsOrdered = false;
                                    SqlStatement keyQuery = BuildKeyQuery(tableName, columns, firstRow);
                                    statement.e().WhereCondition = keyQuery.e().WhereCondition;
                                    rows = ExecuteQuery(singleRow, behavior, parameters);
                                }
                            }
                        }
                        else
                        {
                            // With no table, a single synthetic row with column X holding X is
                            // returned without querying.
                            if (statement.e().Prefix.Equals(""))
                            {
                                rows = new ItemList<IPropertyMap>();
                                IPropertyMap row = RowFactory.N();
                                row.Po("X", "X");
                                rows.Add(row);
                            }
                            else
                            {
                                rows = ExecuteQuery(singleRow, behavior, parameters);
                            }
                        }
                    }

                    reader = new TableDataReader((System.Collections.Generic.List<IPropertyMap>)rows, schemas, statement.A, this.connection);
                    reader.readerContext = this.connection.pendingPage;
                }
                else
                {
                    // Remaining statements are run as writes. The table's cache entry is dropped,
                    // and the rows are stored as last results, which the SCOPE_IDENTITY branch
                    // above returns later. affectedRows then starts at 1.
                    ItemList<IPropertyMap> rows = ExecuteQuery(singleRow, behavior, parameters);

                    if (this.connection.QueryCache != null)
                    {
                        this.connection.QueryCache.RemoveTable(tableName);
                    }

                    this.connection.SetLastResults(tableName, rows);
                    affectedRows[0] = 1;

                    // For an insert or update backed by a select, or a delete with an EXISTS
                    // subquery, the count comes from LastResultInfo in a TempDatabase built from
                    // requestSession.Q(). Without MemoryTempDB it is the length of the array
                    // tempDatabase.l returns; with it, it is the count column that tempDatabase.v
                    // returns for the filter Success = 1, defaulting to 1.
                    if ((statement.D() != null && statement.D().GetSelectQuery() != null) || (statement.v() != null && statement.v().GetSelectQuery() != null) || (statement.l() != null && statement.l().GetSelectPart() != null) || (statement.I() != null && statement.I().GetExistsSubquery() != null))
                    {
                        IStringResolver[] resolvers = new IStringResolver[1];
                        resolvers[0] = new CacheSettingsProvider(this.connection);

                        this.connection.requestSession.F(resolvers);
                        TempDatabase tempDatabase = new TempDatabase(this.connection.requestSession.Q());

                        if (!OperationRegistry.ConnectionSettings.GetBool("MemoryTempDB", false))
                        {
                            IPropertyMap[] results = tempDatabase.l("LastResultInfo");
                            if (results != null && results.Length > 0)
                            {
                                affectedRows[0] = results.Length;
                            }
                        }
                        else
                        {
                            IPropertyMap[] results = tempDatabase.v("LastResultInfo", "Success = 1", "Count(*) AS count", false);
                            if (results != null && results.Length > 0)
                            {
                                affectedRows[0] = StringUtil.t(results[0].PX("count"), 1);
                            }
                        }

                        this.connection.requestSession.B();
                    }

                    reader = new EmptyDataReader(affectedRows[0]);
                }
            }

            return reader;
        }

		private ItemList<IPropertyMap> GetSchemaRows(ItemList<IPropertyMap> rows)
		{
			ItemList<IPropertyMap> schemaRows = new ItemList<IPropertyMap>();

			foreach (IPropertyMap row in rows)
			{
				if (row.PX("@isschema") != null)
				{
					schemaRows.Add(row);
					continue;
				}

				break;
			}

			return schemaRows;
		}

		/// <summary>
		/// Builds a query on key columns only, taking each key's value from the given row. Values
		/// of int and long keys are appended bare; all others are quoted, with embedded single
		/// quotes doubled. For example, an int key Id with 7 and a string key Code with x'y give
		/// SELECT * FROM [T] WHERE [Id] = 7 AND [Code] = 'x''y'.
		/// </summary>
		private SqlStatement BuildKeyQuery(string table, ItemList<IPropertyMap> columns, IPropertyMap row)
		{
			System.Text.StringBuilder query = new System.Text.StringBuilder();
			query.Append("SELECT * FROM [").Append(table).Append("] WHERE ");

			bool first = true;

			foreach (IPropertyMap column in columns)
			{
				if (SchemaInfo.IsKeyColumn(column))
				{
					if (!first)
					{
						query.Append(" AND ");
					}

					string columnName = SchemaInfo.GetColumnName(column);
					query.Append("[").Append(columnName).Append("] = ");

					System.Type type = DataHelper.GetTypeByName(column.PX("systemdatatype"));

					// A type name that DataHelper.GetTypeByName cannot resolve falls through to
					// the quoted form.
					if (type != null && (type == typeof(int) || type == typeof(long)))
					{
						query.Append(row.PX(columnName));
					}
					else
					{
						string value = row.PX(columnName);
						query.Append("'").Append(value == null ? null : value.Replace("'", "''")).Append("'");
					}
					
					first = false;
				}
			}

			SqlStatement result = SqlStatement.E(query.ToString());
			return result;
		}

        /// <summary>
        /// Turns the procedure's output parameters into string-typed column rows, with ordinals
        /// counted from 0. A name ending in # is shortened by one character through TextHelper.K,
        /// and a missing info:columnsize becomes 2000. An output parameter named * returns an empty
        /// list, so no fixed columns are declared.
        /// </summary>
        private ItemList<IPropertyMap> GetOutputColumns(string procedureName)
		{
            ItemList<IPropertyMap> procedureParameters;
            ItemList<IPropertyMap> outputColumns = new ItemList<IPropertyMap>();

			procedureParameters = this.connection.GetProcedureParameterList(procedureName);
			int ordinal = 0;

			foreach (IPropertyMap parameter in procedureParameters)
			{
                string parameterType = parameter.PX("info:type");

				// Parameters whose info:type is not paired with output by TextHelper.W are left
				// out, so ordinals count output parameters only.
				if (TextHelper.W(parameterType, "output"))
				{
                    string columnName = parameter.PX("info:name");

					if (columnName.Equals("*"))
					{
						return new ItemList<IPropertyMap>();
					}

					if (columnName.EndsWith("#"))
					{
						columnName = TextHelper.K(columnName, 0, columnName.Length - 1);
					}

                    string columnSize = parameter.PX("info:columnsize");
					if (columnSize == null || columnSize.Length <= 0)
					{
						columnSize = "2000";
					}

					outputColumns.Add(SchemaInfo.CreateSizedColumnRow(this.connection.GetCatalogName(), this.connection.GetSchemaName(), procedureName, columnName, columnSize, ordinal++, "string", false, true, null, "", "", ""));
					continue;
				}
			}
			return outputColumns;
		}

		/// <summary>
		/// With query passthrough, returns the A prefix, or an empty string when A is null.
		/// Otherwise it returns the A prefix when commandType is 1 or when Yn or YY returns a
		/// value, and an empty string in every other case.
		/// </summary>
		private string GetTableName()
		{
            if (this.connection.IsQueryPassthrough())
			{
				if (statement.A != null)
				{
					return statement.A.Prefix;
				}
				else
				{
					return "";
				}
			}
			else
			{
				if (commandType == 1 || statement.Yn() != null)
				{
					return statement.A.Prefix;
				}
				else if (statement.YY() != null)
				{
					return statement.A.Prefix;
				}
				else
				{
					return "";
				}

			}
		}

		/// <summary>
		/// Prefers the Yn prefix, then the YY prefix, and falls back to statement.n(), the same
		/// value the DDL methods send as their query input.
		/// </summary>
		private string GetProcedureName()
		{
			if (statement.Yn() != null)
			{
				return statement.Yn().Prefix;
			}
			else if (statement.YY() != null)
			{
				return statement.YY().Prefix;
			}
			else
			{
				return statement.n();
			}

		}

		/// <summary>
		/// Throws error 240 for a missing connection and 201 for one that is not open;
		/// ExecuteCommand calls this first so later steps never see a null connection.
		/// </summary>
		private void CheckConnection()
		{
			if (this.connection == null)
			{
				throw ErrorFactory2.CreateException(240);
			}

			if (!this.connection.IsOpen())
			{
				throw ErrorFactory2.CreateException(201);
			}
		}
	}
}
