/*
 * Builds parameterized SELECT, INSERT, UPDATE and DELETE statements for the active table of a
 * QueryCache, and turns the current row of a result set into their parameter values. Each
 * Get...Command method builds its SQL and DbCommand on the first call and records which 1-based
 * column indexes feed the parameters p1, p2 and so on. On every call it clears the command's
 * parameters and refills the shared _parametersList from the row in that recorded order. Because
 * that list is shared, GetCachedRows reflects only the most recent Get...Command call.
 * ReleaseCommands disposes the commands so that the next request rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;

namespace QuickBooksRequests
{
    internal sealed class TableCommandCache
    {
        /// <summary>
        /// These SQL texts are kept so that InsertSql, UpdateSql, DeleteSql and SelectSql can
        /// return them. They stay null until the matching Get...Command method builds them.
        /// </summary>
        private string _deleteStatement;
        private string _updateStatement;
        private string _insertStatement;
        private string _selectStatement;
        private DbCommand _deleteCommand;
        private DbCommand _updateCommand;
        private DbCommand _insertCommand;
        private DbCommand _selectCommand;
        /// <summary>
        /// In each list, position i holds the column index whose value becomes parameter p(i+1) of
        /// the matching statement.
        /// </summary>
        private List <int> _insertParamsArray;
        private List<int> _selectParamsArray;
        private List<int> _updateParamsArray;
        private List<int> _deleteParamsArray;
        /// <summary>
        /// One list is shared by all four commands, and BuildParameterArray clears it at the start
        /// of every call.
        /// </summary>
        private ItemList<QueryParameter2> _parametersList;
        private QueryCache _cachedDataTable;
        private DatabaseClient _driverAccess;
        /// <summary>
        /// This is a one-element array so that GetUpdateStatement can set the flag through its
        /// parameter. Element 0 is true when the update statement was turned into a SELECT.
        /// </summary>
        private bool[] _reload;		

        public TableCommandCache(QueryCache cachedDataTable)
        {
            _cachedDataTable = cachedDataTable;
            // The connection manager is fetched once here and supplies the parameter prefix,
            // identifier quoting and command creation for every statement.
            _driverAccess = cachedDataTable.GetConnectionManager();
            _parametersList = new ItemList<QueryParameter2>();
            _reload = new bool[1];
        }

        #region Disposal Methods
        /// <summary>
        /// Each command that exists is disposed, and all four fields are set to null so the next
        /// Get...Command call rebuilds its SQL and index list. The statement strings and the
        /// _reload flag keep their old values until that rebuild.
        /// </summary>
        public void ReleaseCommands()
        {
            if (this._insertCommand != null)
            {
                this._insertCommand.Dispose();
            }

            if (_updateCommand != null)
            {
                _updateCommand.Dispose();
            }

            if (_deleteCommand != null)
            {
                _deleteCommand.Dispose();
            }

            if (this._selectCommand != null)
            {
                this._selectCommand.Dispose();
            }

            this._insertCommand = null;
            _updateCommand = null;
            _deleteCommand = null;
            this._selectCommand = null;
        }
        #endregion

        /// <summary>
        /// True when the last update statement had to be built as a SELECT because no column was updatable
        /// </summary>
        /// <returns></returns>
        public bool NeedsRequery()
        {
            return _reload[0];
        }

        /// <summary>
        /// Fills the parameter list with the values of the given columns of the current row
        /// </summary>
        /// <param name="table"></param>
        /// <param name="parameterArray"></param>
        private void BuildParameterArray(IResultSet2 table, List<int> parameterArray)
        {
            // Clearing first means the list holds only the values for the command being prepared
            // now.
            _parametersList.Clear();
            for (int i = 0; i < parameterArray.Count; i++)
            {
                int columnIndex = parameterArray[i];
                DbType dbType = SchemaColumnReader.GetDbType(table, columnIndex);
                object parameterValue = SchemaColumnReader.GetValue(table, columnIndex);
                int columnSize;
                // Truncation is checked only for non-null string values, and only when the
                // provider's Yf returns true.
                if (dbType == DbType.String && parameterValue != null && _driverAccess.GetProvider().Yf())
                {
                    columnSize = SchemaColumnReader.GetColumnSize(table, columnIndex);
                    // For example, with columnSize 10 and a 14-character value: if the option Z is
                    // set, the value is cut to its first 10 characters; otherwise it is sent at
                    // full length and a warning is logged on every call.
                    if(parameterValue.ToString().Length > columnSize)
                    {					
                        if(_cachedDataTable.GetOptions().Z())
                        {
                            // Only show warning if user has not seen it before.
                            string columnName = SchemaColumnReader.GetColumnName(table, columnIndex);
                            // The columnsWarned dictionary lives as long as this object and is
                            // keyed by column name. A truncation warning is therefore logged once
                            // per column, across all four commands.
                            if (!columnsWarned.ContainsKey(columnName)) 
                            {
                                _cachedDataTable.WriteLog("Warning: The size of data for the column '" + columnName + "' with size '" + parameterValue.ToString().Length + "' is too large for this column and will be truncated.'", 3);
                                columnsWarned.Add(columnName, parameterValue.ToString().Length);
                            }
                            parameterValue = parameterValue.ToString().Substring(0, columnSize);
                        }
                        else
                        {
                            _cachedDataTable.WriteLog("Warning: The size of data for the column '" + SchemaColumnReader.GetColumnName(table, columnIndex) + "' with size '" + parameterValue.ToString().Length + "' is too large for this column and may be truncated.'", 3);
                        }
                    }
                }
                // Values are appended in the order of parameterArray, so list position i matches
                // placeholder p(i+1).
                _parametersList.Add(new QueryParameter2(dbType, parameterValue));
            }
        }
        
        /// <summary>
        /// Maps each column name already warned about to the value length that triggered the
        /// warning. Only the keys are checked.
        /// </summary>
        private Dictionary<string, int> columnsWarned = new Dictionary<string, int>();
        #region DbCommand Getter Methods
        /// <summary>
        /// Gets the SELECT statement that reads a row by its key columns, or null when there are no key columns
        /// </summary>
        /// <param name="table"></param>
        /// <param name="parameterArray"></param>
        /// <returns></returns>
        private string GetWhereStatement(IResultSet2 table, List<int> parameterArray)
        {
            int totalWhereParameterCount = SchemaColumnReader.GetColumnCount(table);
            int i;
            bool whereParametersFound = false;

            // Key columns are collected in ascending index order. The same order drives the
            // placeholder numbering below.
            for (i = 1; i <= totalWhereParameterCount; i++)
            {
                if (SchemaColumnReader.IsKeyColumn(_cachedDataTable, table, i))
                {
                    parameterArray.Add(i);
                    whereParametersFound = true;
                }
            }
            

            // When there is no key column, null is returned with parameterArray left empty.
            // GetSelectCommand then creates no command.
            if (!whereParametersFound)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            string tildeMarker = _driverAccess.GetParameterPrefix();
            sb.Append("SELECT * FROM ");
            sb.Append(_driverAccess.QuoteIdentifier(_cachedDataTable.GetActiveTableName()));
            sb.Append(" WHERE ");
            int paramCount = 1;
            for (i = 0; i < parameterArray.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(" AND ");
                }
                int columnIndex = parameterArray[i];
                string columnName = SchemaColumnReader.GetColumnName(table, columnIndex);
                sb.Append(_driverAccess.QuoteIdentifier(columnName));
                sb.Append("=");
                // For example, with key columns 2 and 5 and a prefix of @, the result is SELECT *
                // FROM t WHERE c2=@p1 AND c5=@p2, with the names quoted by QuoteIdentifier.
                sb.Append(tildeMarker + "p" + paramCount++);
            }
            
            return sb.ToString();

        }

        private string GetUpdateStatement(IResultSet2 table, List<int> parameterArray, bool[] reload)
        {

            StringBuilder sb = new StringBuilder();
            reload[0] = false;
            string tildeMarker = _driverAccess.GetParameterPrefix();

            int paramCount = 1;
            sb.Append("UPDATE ");
            sb.Append(_driverAccess.QuoteIdentifier(_cachedDataTable.GetActiveTableName()));
            sb.Append(" SET ");
            // Despite its name, this flag is true only while no SET column has been written yet.
            bool isExpressionEncounteredOnce = true;
            List<int> whereParamIndecies = new List<int>();

            int totalParamCount = SchemaColumnReader.GetColumnCount(table);

            for (int i = 1; i <= totalParamCount; i++)
            {
                // Expression columns are left out of both the SET and the WHERE clause, even when
                // they are key columns.
                if (SchemaColumnReader.IsExpression(table, i))
                {
                    continue;
                }

                if (SchemaColumnReader.IsKeyColumn(_cachedDataTable, table, i))
                {
                    whereParamIndecies.Add(i);
                    continue;
                }

                if (!isExpressionEncounteredOnce)
                {
                    sb.Append(", ");
                }

                sb.Append(_driverAccess.QuoteIdentifier(SchemaColumnReader.GetColumnName(table, i)));
                sb.Append(" = " + tildeMarker + "p" + paramCount++);
                parameterArray.Add(i);
                isExpressionEncounteredOnce = false;
            }

            //Update statement cannot be created without any primary keys
            if (whereParamIndecies.Count <= 0)
            {
                throw MessageFormatter.i("QueryException", "Primary keys are required to update cached rows.", new object[0]);
            }

            //This case exists when no new columns are declared, and we are depending on a WHERE clause from an earlier query
            // So essentially, everything is a key and everything that is a key have been used as parameter for earlier
            //  queries
            if (isExpressionEncounteredOnce) 
            {
                reload[0] = true;
                sb.Remove(0, sb.Length);
                sb.Append("SELECT * FROM ");
                sb.Append(_driverAccess.QuoteIdentifier(_cachedDataTable.GetActiveTableName()));
            }

            // The flag is reused to mean that no WHERE condition has been written yet.
            isExpressionEncounteredOnce = true;
            sb.Append(" WHERE ");

            for (int i = 0; i < whereParamIndecies.Count; i++)
            {
                if (!isExpressionEncounteredOnce)
                {
                    sb.Append(" AND ");
                }

                int columnIndex = whereParamIndecies[i];
                sb.Append(_driverAccess.QuoteIdentifier(SchemaColumnReader.GetColumnName(table, columnIndex)));
                sb.Append(" = " + tildeMarker + "p" + paramCount++);
                parameterArray.Add(columnIndex);
                isExpressionEncounteredOnce = false;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Both loops skip the same expression columns, so the column names and the placeholders
        /// line up one to one. Each placeholder number is taken from parameterArray.Count + 1
        /// before the column is added. With the empty list passed in by GetInsertCommand, this
        /// gives p1 through pn.
        /// </summary>
        private string GetInsertStatement(IResultSet2 table, List<int> parameterArray)
        {
            int totalParamCount = SchemaColumnReader.GetColumnCount(table);
            StringBuilder statementBuilder = new StringBuilder();
            string tildeMarker = _driverAccess.GetParameterPrefix();

            statementBuilder.Append("INSERT INTO ");
            statementBuilder.Append(_driverAccess.QuoteIdentifier(_cachedDataTable.GetActiveTableName()));
            statementBuilder.Append(" (");

            bool isFirstColumn = true;
            for (int i = 1; i <= totalParamCount; i++)
            {
                if (SchemaColumnReader.IsExpression(table, i))
                {
                    continue;
                }

                if (!isFirstColumn)
                {
                    statementBuilder.Append(", ");
                }

                statementBuilder.Append(_driverAccess.QuoteIdentifier(SchemaColumnReader.GetColumnName(table, i)));
                isFirstColumn = false;
            }

            statementBuilder.Append(") VALUES (");

            isFirstColumn = true;
            for (int i = 1; i <= totalParamCount; i++)
            {
                if (SchemaColumnReader.IsExpression(table, i))
                {
                    continue;
                }

                if (!isFirstColumn)
                {
                    statementBuilder.Append(", ");
                }

                statementBuilder.Append(tildeMarker + "p" + (parameterArray.Count + 1));
                parameterArray.Add(i);
                isFirstColumn = false;
            }

            statementBuilder.Append(")");

            return statementBuilder.ToString();
            
        }

        
        /// <summary>
        /// Unlike the update statement, this one does not skip expression columns. Every key column
        /// is matched, or every column when the current table's l() result has a non-null Q().
        /// </summary>
        private string GetDeleteStatement(IResultSet2 table, List<int> parameterArray)
        {
            int totalParamCount = SchemaColumnReader.GetColumnCount(table);
            StringBuilder sb = new StringBuilder();
            string tildeMarker = _driverAccess.GetParameterPrefix();
            sb.Append("DELETE FROM ");
            sb.Append(_driverAccess.QuoteIdentifier(_cachedDataTable.GetActiveTableName()));
            sb.Append(" WHERE ");
            int paramCount = 1;
            bool isExpressionEncounteredOnce = true;
            IDataTable currentTable = _cachedDataTable.currentTable;
            bool hasTableList = currentTable != null && currentTable.l() != null && currentTable.l().Q() != null;
            for (int i = 1; i <= totalParamCount; i++)
            {
                bool isPart = SchemaColumnReader.IsKeyColumn(_cachedDataTable, table, i);
                if (isPart || hasTableList)
                {
                    if (!isExpressionEncounteredOnce)
                    {
                        sb.Append(" AND ");
                    }

                    string columnName = SchemaColumnReader.GetColumnName(table, i);
                    sb.Append(_driverAccess.QuoteIdentifier(columnName));
                    sb.Append(" = ");
                    sb.Append(tildeMarker + "p" + paramCount++);
                    parameterArray.Add(i);
                    isExpressionEncounteredOnce = false;
                }
            }

            // The flag is still true only when no column matched at all, for example when the
            // result set has no columns or no key columns.
            if (isExpressionEncounteredOnce)
            {
                throw MessageFormatter.i("QueryException", "Primary keys are required to update cached rows.", new object[0]);
            }

            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// The SQL is built from the table passed on the first call only, and later calls reuse it
        /// whatever table they pass. Each call clears the command's parameters and rebuilds
        /// _parametersList from the row passed in.
        /// </summary>
        public DbCommand GetDeleteCommand(IResultSet2 table)
        {
            if (this._deleteCommand == null)
            {
                _deleteParamsArray = new List<int>();
                this._deleteStatement = GetDeleteStatement(table, _deleteParamsArray);
                this._deleteCommand = _driverAccess.CreateDbCommand(_deleteStatement, true);
            }

            this._deleteCommand.Parameters.Clear();
            BuildParameterArray(table, this._deleteParamsArray);
            return this._deleteCommand;
        }

        public DbCommand GetUpdateCommand(IResultSet2 table)
        {
            if (_updateCommand == null)
            {
                _updateParamsArray = new List<int>();
                // Passing _reload lets NeedsRequery report whether this cached statement is really
                // a SELECT.
                _updateStatement = GetUpdateStatement(table, _updateParamsArray, _reload);
                _updateCommand = _driverAccess.CreateDbCommand(_updateStatement, true);
            }

            _updateCommand.Parameters.Clear();
            BuildParameterArray(table, this._updateParamsArray);
            return this._updateCommand;
        }

        public DbCommand GetInsertCommand(IResultSet2 table)
        {
            if (_insertCommand == null)
            {
                _insertParamsArray = new List<int>();
                _insertStatement = GetInsertStatement(table, _insertParamsArray);
                _insertCommand = _driverAccess.CreateDbCommand(_insertStatement, true);
            }

            _insertCommand.Parameters.Clear();
            BuildParameterArray(table, this._insertParamsArray);
            return this._insertCommand;
        }

        /// <summary>
        /// This returns null when the table has no key columns. Because _selectCommand then stays
        /// null, every later call runs GetWhereStatement again with a new list.
        /// </summary>
        public DbCommand GetSelectCommand(IResultSet2 table)
        {
            if (_selectCommand == null)
            {
                _selectParamsArray = new List<int>();
                _selectStatement = GetWhereStatement(table, _selectParamsArray);
                if (_selectStatement != null)
                {
                    _selectCommand = _driverAccess.CreateDbCommand(_selectStatement, true);
                }
            }

            if (_selectCommand != null)
            {
                _selectCommand.Parameters.Clear();
                BuildParameterArray(table, this._selectParamsArray);
            }
            return this._selectCommand;
        }

        /// <summary>
        /// These accessors return null until the matching Get...Command method has built the
        /// statement.
        /// </summary>
        public string InsertSql()
        {
            return _insertStatement;
        }

        public string UpdateSql()
        {
            return _updateStatement;
        }

        public string DeleteSql()
        {
            return _deleteStatement;
        }

        public string SelectSql()
        {
            return _selectStatement;
        }

        /// <summary>
        /// This returns the live shared list, not a copy, so its contents are replaced by the next
        /// Get...Command call.
        /// </summary>
        public ItemList<QueryParameter2> GetCachedRows()
        {
            return _parametersList;
        }
    }
}
