/*
 * Runs SQL through an ADO.NET provider connection and turns column metadata into provider-specific
 * type declarations. DatabaseClient holds one connection, one current command, one data reader and
 * an optional transaction. A caller opens the connection, prepares a command, queues parameters,
 * then executes either as a non-query or as a reader, and finally reads rows through accessors
 * that require a live reader. QueryParameter2 converts each queued value toward its DbType when it
 * is created, and Execute binds those values under provider-prefixed names. DatabaseHelper wraps
 * common sequences (open if closed, prepare, bind, execute) and lists tables from the connection's
 * schema.
 */
namespace QuickBooksRequests {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Keeps exactly one current command and one current reader, so preparing or executing a new
    /// command discards the previous reader. The connection must be opened before any Prepare or
    /// SetCommand call, because ResetCommand throws while no connection object exists.
    /// </summary>
    internal class DatabaseClient {
        
        private DbConnection connection;
        
        /// <summary>
        /// Set only by a reader execution and nulled by CloseDataReader, which runs before every
        /// execute, on commit, rollback and Close; every reader accessor throws while it is null.
        /// </summary>
        private DbDataReader reader;
        
        /// <summary>
        /// Holds -1 until a non-query succeeds; it is reset to -1 on every prepare and every
        /// execute, so after a reader execution or a failure it reads -1.
        /// </summary>
        private int recordsAffected;
        
        private DbCommand command;
        
        private ParserOptions options;
        
        private DbProviderBase provider;
        
        private string connectionString;
        
        private string providerName;
        
        /// <summary>
        /// Used only for reader executions. ResetCommand puts it back to Default, so
        /// SetCommandBehavior must be called after PrepareCommand, not before.
        /// </summary>
        private CommandBehavior commandBehavior = CommandBehavior.Default;
        
        /// <summary>
        /// Uses the default provider kind and a new ParserOptions instance.
        /// </summary>
        public DatabaseClient(string providerName, string connectionString) : 
                this(providerName, connectionString, CacheBehavior.Community_CsharpSqlite_SQLiteClient_SqliteConnection, new ParserOptions()) {
        }
        
        public DatabaseClient(string providerName, string connectionString, ParserOptions options) : 
                this(providerName, connectionString, CacheBehavior.Community_CsharpSqlite_SQLiteClient_SqliteConnection, options) {
        }
        
        /// <summary>
        /// Parameters queued between prepare and execute. They are cleared on every reset and after
        /// a successful execute; if execution throws they stay queued until the next prepare.
        /// </summary>
        private ItemList<QueryParameter2> parameters = new ItemList<QueryParameter2>();
        
        /// <summary>
        /// True when the current command came from SetCommand; ResetCommand then leaves it
        /// undisposed because the caller supplied it.
        /// </summary>
        private bool externalCommand = false;
        
        /// <summary>
        /// When non-null, Execute attaches it to the command before running; commit and rollback
        /// set it back to null.
        /// </summary>
        private DbTransaction transaction = null;

        /// <summary>
        /// Shared DbType aliases; DatabaseHelper.ExecuteWithValues binds every value with
        /// StringType.
        /// </summary>
        public static DbType StringType = DbType.String;

        public static DbType IntType = DbType.Int32;

        public static DbType DoubleType = DbType.Double;

        public static DbType LongType = DbType.Int64;

        public static DbType DateTimeType = DbType.DateTime;

        public static DbType DecimalType = DbType.Decimal;

        public static DbType TimeType = DbType.Time;
        
        /// <summary>
        /// A null connection string throws InvalidOperationException at once. The provider is first
        /// looked up by name and, when that lookup returns null, created from providerKind instead.
        /// </summary>
        public DatabaseClient(string providerName, string connectionString, CacheBehavior providerKind, ParserOptions options) {
            if ((connectionString == null)) {
                throw new System.InvalidOperationException(MessageFormatter.n("Connection string cannot be null.", new object[0]));
            }
            this.connectionString = connectionString;
            this.providerName = providerName;
            if (((providerName == null) 
                        || (providerName.Length <= 0))) {
                // Only the local parameter is replaced here; the providerName field keeps the null
                // or empty value it was given.
                providerName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
            }
            this.provider = DbProviderBase.GetProvider(providerName);
            if ((provider == null)) {
                this.provider = DbProviderBase.CreateProvider(providerKind);
                this.provider.SetConnectionString(providerName);
            }
            this.options = options;
        }
        
        public string GetConnectionString() {
            return this.connectionString;
        }
        
        /// <summary>
        /// True before the first open, after Close (which nulls the connection), or whenever the
        /// connection reports Closed.
        /// </summary>
        public bool IsConnectionClosed() {
            if ((this.connection == null)) {
                return true;
            }
            return this.connection.State == ConnectionState.Closed;
        }
        
        public void OpenConnection() {
            if ((false == this.IsConnectionClosed())) {
                return;
            }
            this.connection = this.provider.OpenConnection(this.connectionString);
            if ((this.connection.State == ConnectionState.Closed)) {
                this.connection.Open();
            }
            this.ApplySqlitePragmas();
        }
        
        private void ApplySqlitePragmas() {
            if (((this.provider != null) 
                        && (this.provider is SqliteProvider))) {
                try {
                    this.ExecuteRaw("PRAGMA journal_mode = OFF;");
                    this.ExecuteRaw("PRAGMA synchronous = OFF;");
                    this.ExecuteRaw("PRAGMA auto_vacuum = 1;");
                    this.ExecuteRaw("PRAGMA count_changes = 0;");
                }
                catch (System.Exception ) {
                }
            }
        }
        
        private void ExecuteRaw(string sql) {
            this.PrepareCommand(sql, false);
            this.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Only false has an effect, starting a transaction; passing true does not commit or end
        /// one already running.
        /// </summary>
        public void SetAutoCommit(bool autoCommit) {
            if ((autoCommit == false)) {
                this.BeginTransaction();
            }
        }
        
        /// <summary>
        /// Closes any open reader first; with no transaction this call only closes the reader.
        /// </summary>
        public void CommitTransaction() {
            this.CloseDataReader();
            if ((this.transaction != null)) {
                this.transaction.Commit();
                this.transaction = null;
            }
        }
        
        public void RollbackTransaction() {
            this.CloseDataReader();
            if ((this.transaction != null)) {
                this.transaction.Rollback();
                this.transaction = null;
            }
        }
        
        /// <summary>
        /// Throws InvalidOperationException when the connection was never opened.
        /// </summary>
        private void BeginTransaction() {
            this.EnsureConnectionOpen();
            this.transaction = this.connection.BeginTransaction();
        }
        
        public void SetCommandBehavior(CommandBehavior behavior) {
            this.commandBehavior = behavior;
        }
        
        /// <summary>
        /// Releases the reader, then the command, then the connection, then the transaction, each
        /// in its own try so a failure in one step does not stop the rest. Errors are caught and
        /// not rethrown. Unlike ResetCommand, this disposes the current command even when it came
        /// from SetCommand.
        /// </summary>
        public void Close() {
            Exception lastError;
            this.CloseDataReader();
            try {
                if ((this.command != null)) {
                    this.command.Dispose();
                    this.command = null;
                }
            }
            catch (Exception commandError) {
                lastError = commandError;
            }
            try {
                if ((this.connection != null)) {
                    this.connection.Close();
                    this.connection.Dispose();
                    this.connection = null;
                }
            }
            catch (Exception connectionError) {
                lastError = connectionError;
            }
            try {
                if ((this.transaction != null)) {
                    this.transaction.Dispose();
                    this.transaction = null;
                }
            }
            catch (Exception transactionError) {
                lastError = transactionError;
            }
        }
        
        /// <summary>
        /// Shared first step of every prepare: requires a connection, drops the reader, the queued
        /// parameters, the affected count and the command behavior, and disposes the previous
        /// command unless it was supplied from outside. The field still points at that disposed
        /// command until the caller assigns a new one, which every caller does next.
        /// </summary>
        private void ResetCommand() {
            this.EnsureConnectionOpen();
            this.CloseDataReader();
            this.parameters.Clear();
            this.recordsAffected = -1;
            this.commandBehavior = CommandBehavior.Default;
            if (((this.command != null) 
                        && (false == this.externalCommand))) {
                try {
                    this.command.Dispose();
                }
                catch (System.Exception ) {
                }
            }
        }
        
        public void PrepareCommand(string sql, bool prepared) {
            this.ResetCommand();
            this.command = this.CreateDbCommand(sql, prepared);
            this.externalCommand = false;
        }

        /// <summary>
        /// The command is created as plain text first, and then its CommandType is switched so the
        /// name is run as a procedure.
        /// </summary>
        public void PrepareStoredProcedure(string procedureName) {
            this.ResetCommand();
            this.command = this.CreateDbCommand(procedureName, false);
            this.command.CommandType = CommandType.StoredProcedure;
            this.externalCommand = false;
        }
        
        /// <summary>
        /// The caller keeps ownership of this command: ResetCommand will not dispose it, although
        /// Close still does. Execute clears the command's own Parameters collection, so only
        /// parameters queued through AddParameter are bound.
        /// </summary>
        public void SetCommand(DbCommand dbCommand) {
            this.ResetCommand();
            this.command = dbCommand;
            this.externalCommand = true;
        }
        
        /// <summary>
        /// Uses the connection field directly without the null check that the Prepare methods get
        /// from ResetCommand, so the connection must already be open.
        /// </summary>
        public System.Data.Common.DbCommand CreateDbCommand(string commandText, bool prepared) {
            DbCommand dbCommand = null;
            dbCommand = this.connection.CreateCommand();
            dbCommand.CommandTimeout = this.options.GetPageSize();
            dbCommand.CommandText = commandText;
            return dbCommand;
        }
        
        /// <summary>
        /// Errors from closing are ignored, and the field is nulled in finally, so afterwards every
        /// reader accessor throws "No result set" until a new reader execution.
        /// </summary>
        public void CloseDataReader() {
            try {
                if ((this.reader != null)) {
                    this.reader.Close();
                }
            }
            catch (System.Exception ) {
            }
            finally {
                this.reader = null;
            }
        }
        
        public void ExecuteNonQuery() {
            this.Execute(false);
        }
        
        public void ExecuteReaderCommand() {
            this.Execute(true);
        }
        
        /// <summary>
        /// The value is converted toward dbType immediately by the QueryParameter2 constructor, not
        /// at execution time.
        /// </summary>
        public void AddParameter(DbType dbType, object value) {
            this.parameters.Add(new QueryParameter2(dbType, value));
        }
        
        public void AddParameterObject(QueryParameter2 parameter) {
            this.parameters.Add(parameter);
        }
        
        /// <summary>
        /// Throws InvalidOperationException unless the last execution was a reader execution and
        /// nothing has closed it since.
        /// </summary>
        public IDataReader GetReader() {
            this.EnsureReaderOpen();
            return this.reader;
        }
        
        /// <summary>
        /// Rebuilds the command's parameter collection from the queue on every call, so the same
        /// prepared command can be run again with fresh values. Each queued parameter has its type
        /// mapped and its value converted by the provider before binding.
        /// </summary>
        private void Execute(bool asReader) {
            string prefix;
            int nextIndex;
            int index;
            QueryParameter2 parameter;
            DbType dbType;
            object value;
            DbParameter dbParameter;
            if ((this.command == null)) {
                throw new System.InvalidOperationException(MessageFormatter.n("No prepared statement to execute.", new object[0]));
            }
            prefix = this.GetParameterPrefix();
            // Clearing first keeps parameters from a previous run of the same command from piling
            // up.
            this.command.Parameters.Clear();
            if ((this.transaction != null)) {
                this.command.Transaction = this.transaction;
            }
            this.CloseDataReader();
            this.recordsAffected = -1;
            // Unnamed parameters are numbered from 1 and named parameters do not advance the
            // counter: queued as unnamed, named "id", unnamed, they bind as prefix+"p1",
            // prefix+"id", prefix+"p2".
            nextIndex = 1;
            for (index = 0; (index < this.parameters.I()); index++) {
                parameter = this.parameters.W(index);
                dbType = this.provider.MapDbType(parameter.GetDbType());
                value = this.provider.ConvertValue(parameter.GetValue(), dbType);
                dbParameter = this.command.CreateParameter();
                if ((parameter.HasName() == true)) {
                    dbParameter.ParameterName = (prefix + parameter.GetName());
                }
                else {
                    dbParameter.ParameterName = ((prefix + "p") 
                                + (nextIndex++));
                }
                dbParameter.DbType = dbType;
                // A null value is bound as DBNull.Value, which ADO.NET uses for SQL NULL.
                dbParameter.Value = ((value == null) 
                            ? DBNull.Value : value);
                this.command.Parameters.Add(dbParameter);
            }
            try {
                if ((asReader == true)) {
                    this.reader = this.command.ExecuteReader(this.commandBehavior);
                }
                else {
                    this.recordsAffected = this.command.ExecuteNonQuery();
                }
            }
            catch (System.Exception executionError) {
                // Every provider error is rethrown as a plain System.Exception carrying only the
                // message built below, so callers must catch System.Exception.
                throw new System.Exception(this.BuildErrorMessage(executionError));
            }
            // Reached only on success; after a failure the queue is kept until the next prepare
            // resets it.
            this.parameters.Clear();
        }
        
        /// <summary>
        /// The fixed texts apply only when the exception's own message is null or empty and its
        /// type matches; every other case is handed to StringUtil.my.
        /// </summary>
        private string BuildErrorMessage(System.Exception error) {
            if ((string.IsNullOrEmpty(error.Message) 
                        == true)) {
                if ((error is DatabaseLockedException)) {
                    return "The database file is locked.";
                }
                if ((error is InternalExecutionException)) {
                    return "Internal execution error occurred. Please check your log file.";
                }
            }
            return StringUtil.my(error);
        }
        
        /// <summary>
        /// Requires a live reader; the count comes from the current result set.
        /// </summary>
        public int GetFieldCount() {
            this.EnsureReaderOpen();
            return this.reader.FieldCount;
        }
        
        internal DbProviderBase GetProvider() {
            return this.provider;
        }
        
        internal DbProviderBase GetDbProvider() {
            return this.GetProvider();
        }
        
        /// <summary>
        /// Advances the current reader one row; false means no more rows.
        /// </summary>
        public bool ReadRow() {
            this.EnsureReaderOpen();
            return this.reader.Read();
        }
        
        public string GetColumnName(int ordinal) {
            this.EnsureReaderOpen();
            return this.reader.GetName(ordinal);
        }
        
        /// <summary>
        /// -1 unless the most recent execution was a successful non-query.
        /// </summary>
        public int GetRecordsAffected() {
            return this.recordsAffected;
        }
        
        public object GetColumnValue(int ordinal) {
            this.EnsureReaderOpen();
            return this.reader.GetValue(ordinal);
        }
        
        /// <summary>
        /// Quoting is delegated to the provider's syntax object.
        /// </summary>
        public string QuoteIdentifier(string identifier) {
            return this.provider.GetSyntax().E(identifier);
        }
        
        public string FormatSqlFragment(SqlStatement statement) {
            return this.provider.RenderStatement(statement);
        }
        
        /// <summary>
        /// Always passes a scale of 6, which GetTypeDeclaration uses only when the type resolves to
        /// decimal.
        /// </summary>
        public string GetSizedTypeDeclaration(string typeName, int size) {
            return this.GetTypeDeclaration(typeName, size, 6);
        }
        
        /// <summary>
        /// Numeric types take their size and scale from the column's precision and scale texts, all
        /// others from its length text. Each text goes through int.Parse, so a null or non-numeric
        /// value throws. For example, a decimal column with precision "10" and scale "2" becomes
        /// the provider's DecimalType(10, 2); a string column with length "50" becomes
        /// VarcharType(50).
        /// </summary>
        public string GetColumnDeclaration(ColumnDefinition column) {
            DbType dbType;
            int precision;
            int scale;
            int length;
            string declaration;
            dbType = DataHelper.ToDbType(DataHelper.GetTypeByName(column.q()));
            if (((dbType == DbType.Decimal) 
                        || (dbType == DbType.Double) 
                        || (dbType == DbType.Int16) 
                        || (dbType == DbType.Int32) 
                        || (dbType == DbType.Int64) 
                        || (dbType == DbType.UInt16) 
                        || (dbType == DbType.UInt32) 
                        || (dbType == DbType.UInt64))) {
                precision = int.Parse(column.G());
                scale = int.Parse(column.c());
                declaration = this.GetTypeDeclaration(column.q(), precision, scale);
            }
            else {
                length = int.Parse(column.p());
                declaration = this.GetTypeDeclaration(column.q(), length, 255);
            }
            return declaration;
        }

        /// <summary>
        /// Only decimal uses both size and scale, and the varchar fallback uses only size; the
        /// other types ignore both. Any type not matched below, including an unrecognised name,
        /// falls through to VarcharType(size). An empty or null name is treated as "string".
        /// </summary>
        public string GetTypeDeclaration(string typeName, int size, int scale) {
            System.Type type;
            string declaration;
            if (((typeName == null) 
                        || (typeName.Length <= 0))) {
                typeName = "string";
            }
            type = DataHelper.GetTypeByName(typeName);
            if ((type == typeof(byte))) {
                declaration = this.provider.TinyIntType();
            }
            else {
                if ((type == typeof(bool))) {
                    declaration = this.provider.BitType();
                }
                else {
                    if ((type == typeof(int))) {
                        declaration = this.provider.IntType();
                    }
                    else {
                        if ((type == typeof(long))) {
                            declaration = this.provider.BigIntType();
                        }
                        else {
                            if ((type == typeof(double))) {
                                declaration = this.provider.FloatType();
                            }
                            else {
                                if ((type == typeof(System.DateTime))) {
                                    declaration = this.provider.DateTimeType();
                                }
                                else {
                                    if ((type == typeof(decimal))) {
                                        declaration = this.provider.DecimalType(size, scale);
                                    }
                                    else {
                                        if ((type == typeof(System.TimeSpan))) {
                                            declaration = this.provider.TimeType();
                                        }
                                        else {
                                            declaration = this.provider.VarcharType(size);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return declaration;
        }
        
        /// <summary>
        /// Reads from the connection field, so the connection must already be open.
        /// </summary>
        public string[] GetTableNames() {
            return DatabaseHelper.GetTableNames(this.connection);
        }
        
        /// <summary>
        /// Returned prefix is prepended to every parameter name bound in Execute.
        /// </summary>
        public string GetParameterPrefix() {
            return this.provider.ParameterPrefix();
        }
        
        public string GetQualifiedName(string oldName, string newName) {
            return this.provider.RenameTable(oldName, newName);
        }

        public bool SupportsIdentityColumns() {
            return this.provider.SupportsAlterRename();
        }
        
        public bool SupportsForeignKeys() {
            return this.provider.SupportsLimitOffset();
        }
        
        /// <summary>
        /// Checks only that a connection object exists, not its State.
        /// </summary>
        private void EnsureConnectionOpen() {
            if ((this.connection == null)) {
                throw new System.InvalidOperationException(MessageFormatter.n("Commands could not be executed because the Java DB is not open.", new object[0]));
            }
        }
        
        /// <summary>
        /// Guards every reader accessor; the reader is null before any reader execution and after
        /// any close.
        /// </summary>
        private void EnsureReaderOpen() {
            if ((this.reader == null)) {
                throw new System.InvalidOperationException(MessageFormatter.n("No result set is currently available.", new object[0]));
            }
        }
        
        /// <summary>
        /// Passes straight through to the connection, which must already be open.
        /// </summary>
        public DataTable GetSchemaTable(string collectionName, string[] restrictions) {
            return this.connection.GetSchema(collectionName, restrictions);
        }
    }
    
    /// <summary>
    /// A typed value for binding. The value is converted once in the constructor; the name is
    /// optional and set afterwards, and unnamed parameters receive positional names in Execute.
    /// </summary>
    internal class QueryParameter2 {
        
        private System.Data.DbType dbType;
        
        private object value;
        
        private string name;
        
        public QueryParameter2(System.Data.DbType dbType, object value) {
            this.dbType = dbType;
            this.value = this.ConvertToDbType(dbType, value);
        }
        
        /// <summary>
        /// A null value stays null and is bound as DBNull later. Any parse failure is swallowed and
        /// the original value is kept, so "abc" for Int32 stays the string "abc". Types without a
        /// case here, such as String, pass through unchanged. The parses use the current culture.
        /// </summary>
        private object ConvertToDbType(System.Data.DbType dbType, object value) {
            if ((value == null)) {
                return null;
            }
            try {
                switch (dbType) {
                    // UInt16 and UInt32 both end as uint: "7" becomes uint 7, not ushort.
                    case DbType.UInt16:
                    case DbType.UInt32:
                        if ((((value is uint) 
                                    || (value is ushort)) 
                                    == false)) {
                            value = uint.Parse(value.ToString());
                        }
                        break;
                    case DbType.UInt64:
                        if ((value is ulong == false)) {
                            value = ulong.Parse(value.ToString());
                        }
                        break;
                    // Booleans are stored as 1 or 0: "true" becomes 1 and false becomes 0. A
                    // string that bool.Parse rejects, such as "yes", throws and is kept as is. The
                    // second check does not fire after the first, because the value's type name is
                    // then Int32.
                    case DbType.Boolean:
                        if ((value.GetType().Name == "String")) {
                            if ((bool.Parse(((string)(value))) == true)) {
                                value = 1;
                            }
                            else {
                                value = 0;
                            }
                        }
                        if ((value.GetType().Name == "Boolean")) {
                            if ((((bool)(value)) == true)) {
                                value = 1;
                            }
                            else {
                                value = 0;
                            }
                        }
                        break;
                    case DbType.Byte:
                    case DbType.Int16:
                    case DbType.Int32:
                    case DbType.SByte:
                        // sbyte, byte, short and int values are kept unchanged; a bool becomes 1
                        // or 0; anything else is parsed to int, so a long 300 aimed at Byte
                        // becomes int 300.
                        if (((((value is sbyte) 
                                        || (value is byte) 
                                        || (value is short) 
                                        || (value is int)) == false))) {
                            if ((value is bool)) {
                                if ((((bool)(value)) == true)) {
                                    value = 1;
                                }
                                else {
                                    value = 0;
                                }
                            }
                            else {
                                value = int.Parse(value.ToString());
                            }
                        }
                        break;
                    // Only a value that is already long is kept; an int 3 is turned into long 3
                    // through its text.
                    case DbType.Int64:
                        if ((value is long == false)) {
                            value = long.Parse(value.ToString());
                        }
                        break;
                    case DbType.Single:
                        if ((value is float == false)) {
                            value = float.Parse(value.ToString());
                        }
                        break;
                    case DbType.Double:
                        if ((value is double == false)) {
                            value = double.Parse(value.ToString());
                        }
                        break;
                    case DbType.Decimal:
                        if ((value is decimal == false)) {
                            value = decimal.Parse(value.ToString());
                        }
                        break;
                    case DbType.DateTime:
                        if ((value is System.DateTime == false)) {
                            value = System.DateTime.Parse(value.ToString());
                        }
                        break;
                    case DbType.Time:
                        if ((value is System.TimeSpan == false)) {
                            value = System.TimeSpan.Parse(value.ToString());
                        }
                        break;
                }
            }
            catch (System.Exception ) {
            }
            return value;
        }
        
        public System.Data.DbType GetDbType() {
            return this.dbType;
        }
        
        public object GetValue() {
            return this.value;
        }
        
        public string GetName() {
            return this.name;
        }
        
        public void SetName(string name) {
            this.name = name;
        }
        
        /// <summary>
        /// An empty name counts as no name, so such a parameter still gets a positional name.
        /// </summary>
        public bool HasName() {
            return ((this.name != null) 
                        && (this.name.Length > 0));
        }
    }

    /// <summary>
    /// Static helpers only; the private constructor prevents instances.
    /// </summary>
    internal class DatabaseHelper {
        
        private DatabaseHelper() {
        }
        
        public static DatabaseClient CreateClient(string providerName, string connectionString, ParserOptions options) {
            return new DatabaseClient(providerName, connectionString, options);
        }
        
        /// <summary>
        /// Reads the "Tables" schema collection and takes names from TABLE_NAME, or from NAME when
        /// that column is missing. When neither column exists, the result is an empty array. The
        /// connection must not be null.
        /// </summary>
        public static string[] GetTableNames(System.Data.Common.DbConnection connection) {
            System.Collections.Generic.List<string> names;
            System.Data.DataTable tables;
            string columnName;
            System.Data.DataRow row;
            string[] result;
            names = new System.Collections.Generic.List<string>();
            tables = connection.GetSchema("Tables");
            columnName = "TABLE_NAME";
            if ((tables.Columns.Contains(columnName) == false)) {
                columnName = "NAME";
            }
            if ((tables.Columns.Contains(columnName) == true)) {
                System.Collections.IEnumerator rows = tables.Rows.GetEnumerator();
                try {
                    while (rows.MoveNext()) {
                        row = ((System.Data.DataRow)(rows.Current));
                        names.Add(row[columnName].ToString());
                    }
                }
                finally {
                    System.IDisposable disposable = (rows as System.IDisposable);
                    if ((disposable != null)) {
                        disposable.Dispose();
                    }
                }
            }
            result = names.ToArray();
            return result;
        }
        
        /// <summary>
        /// Opens the client if needed and scans the names in order, returning on the first one that
        /// TextHelper.W matches.
        /// </summary>
        public static bool TableExists(DatabaseClient client, string tableName) {
            string[] tableNames;
            if ((client.IsConnectionClosed() == true)) {
                client.OpenConnection();
            }
            tableNames = client.GetTableNames();
            foreach (string name in tableNames) {
                if ((TextHelper.W(name, tableName) == true)) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Builds the text without touching the connection. The where clause is appended verbatim
        /// after " WHERE "; null or "" adds nothing. For table Items and clause "Id = 1", the
        /// result is "SELECT * FROM " plus the quoted name plus " WHERE Id = 1".
        /// </summary>
        public static string BuildSelectQuery(DatabaseClient client, string tableName, string whereClause) {
            System.Text.StringBuilder query;
            query = new System.Text.StringBuilder();
            query.Append("SELECT * FROM ");
            query.Append(client.QuoteIdentifier(tableName));
            if ((((whereClause == null) 
                        || whereClause.Equals("")) == false)) {
                query.Append(" WHERE ");
                query.Append(whereClause);
            }
            return query.ToString();
        }
        
        /// <summary>
        /// Returns silently when the table is not listed, so dropping a missing table is not an
        /// error.
        /// </summary>
        public static void DropTable(DatabaseClient client, string tableName) {
            string sql;
            if ((client.IsConnectionClosed() == true)) {
                client.OpenConnection();
            }
            if ((TableExists(client, tableName) == false)) {
                return;
            }
            sql = ("DROP TABLE " + client.QuoteIdentifier(tableName));
            client.PrepareCommand(sql, false);
            client.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Opens the client if it is closed, then runs the SQL as a non-query with no parameters.
        /// </summary>
        public static void ExecuteStatement(DatabaseClient client, string sql) {
            if ((client.IsConnectionClosed() == true)) {
                client.OpenConnection();
            }
            client.PrepareCommand(sql, false);
            client.ExecuteNonQuery();
        }
        
        /// <summary>
        /// Parameters must be added after PrepareCommand, because preparing clears the queue. Every
        /// value is bound with the string DbType, which the constructor leaves unconverted, and
        /// gets a positional name: three values bind as prefix+"p1" through prefix+"p3".
        /// </summary>
        public static void ExecuteWithValues(DatabaseClient client, string sql, LineItemList values) {
            int index;
            if ((client.IsConnectionClosed() == true)) {
                client.OpenConnection();
            }
            client.PrepareCommand(sql, false);
            for (index = 0; (index < values.U()); index++) {
                client.AddParameter(DatabaseClient.StringType, values.t(index));
            }
            client.ExecuteNonQuery();
        }
    }
}
