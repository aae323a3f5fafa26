using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data.CData.QuickBooks;

namespace System.Data.CData.QuickBooks {
/// <summary>
/// Reads a forward-only stream of rows from a QuickBooks Service.
/// </summary>
public class QuickBooksDataReader : DbDataReader {
#region Private Members
  private StringComparer comparer = StringComparer.CurrentCultureIgnoreCase;
  private bool hasAtLeastOneRow = false;
  private bool eofReached = false;
  private QuickBooksRequests.SqlStatement[] queries = null;
  private QuickBooksRequests.CacheQueryExecutor context = null;
#pragma warning disable 0414
  private int recordsAffected = 0;
#pragma warning restore 0414
  private bool foundQuery = false;
  private QuickBooksRequests.QueryCache cache = null;
  private int currentResultSet;
#endregion

  internal QuickBooksDataReader(QuickBooksRequests.SqlStatement[] statements, QuickBooksRequests.CacheQueryExecutor context) {
    this.context = context;
    this.queries = statements;
    this.currentResultSet = -1;

    // Cleared before any statement executes, so a flag left set on the shared context does not
    // apply to this run.
    this.context.context.Cancelled = false;
    // Only a pre-statement followed by at least one more statement is split off. It runs once here
    // and its result is discarded. With 3 statements, queries keeps statements[1] and
    // statements[2]. A pre-statement that stands alone is handled as the sole statement by
    // ProcessNextQuery. statements must hold at least one element, because index 0 is read
    // unconditionally.
    if (queries[0].GetPreStatement() != null && queries.Length > 1) {
      queries = new QuickBooksRequests.SqlStatement[queries.Length - 1];
      for (int i = 0; i < queries.Length; i++) {
        queries[i] = statements[i + 1];
      }
      // The pre-statement has to run before ProcessNextQuery executes the first remaining
      // statement.
      context.Execute(statements[0]);
    }

    ProcessNextQuery();
  }

  /// <summary>
  /// Closes the reader when it is collected without an explicit Close.
  /// </summary>
  ~QuickBooksDataReader() {
    this.Close();
  }

#region Closed event
  public event EventHandler Closed {
    add {
      EventHandler prior;
      EventHandler handler = this.closedHandlers;

      // A lock-free update. If another thread replaced closedHandlers between the read and the
      // exchange, CompareExchange returns the newer delegate and the combine is retried against
      // it.
      do {
        prior = handler;
        EventHandler newEvt = (EventHandler)Delegate.Combine(prior, value);
        handler = System.Threading.Interlocked.CompareExchange(ref this.closedHandlers, newEvt, prior);
      } while (handler != prior);
    }
    remove {
      EventHandler prior;
      EventHandler handler = this.closedHandlers;

      // Uses the same retry loop as add. Removing a handler that was never added leaves the list
      // unchanged.
      do {
        prior = handler;
        EventHandler newEvt = (EventHandler)Delegate.Remove(prior, value);
        handler = System.Threading.Interlocked.CompareExchange(ref this.closedHandlers, newEvt, prior);
      } while (handler != prior);
    }
  }
  private EventHandler closedHandlers;
#endregion

#region Properties
  public override int Depth {
    get { return GetDepth(); }
  }

  public override int FieldCount {
    get { return GetFieldCount(); }
  }

  public override bool HasRows {
    get { return GetHasRows(); }
  }

  public override bool IsClosed {
    get { return GetIsClosed(); }
  }
  
  public override int RecordsAffected {
    get { return GetRecordsAffected(); }
  }
  
  /// <summary>
  /// Resolves the name through GetOrdinal, so an unknown name throws rather than returning null.
  /// </summary>
  public override object this[string name] {
    get {
      int ordinal = GetOrdinal(name);
      return this[ordinal];
    }
  }

  public override object this[int ordinal] {
    get { return GetValue(ordinal); }
  }
#endregion

#region DataReader member implementation
  /// <summary>
  /// Closes the DataReader object.
  /// </summary>
  public override void Close() {
    // Handlers are raised once and then dropped, so a later Close, including one from the
    // finalizer, does not raise Closed again.
    if (closedHandlers != null) {
      closedHandlers(this, EventArgs.Empty);
      closedHandlers = null;
    }
    if (cache != null) {
      cache.ReleaseConnection();
    }
    // IsClosed is derived from results being null, so nulling it here is what marks the reader
    // closed.
    if (results != null) {
      results.Reset();
      results = null;
    }
  }

  /// <summary>
  /// Advances the <c>DataReader</c> to the next result, when reading the
  /// results of batch SQL statements.
  /// </summary>
  /// <returns>
  /// true if there are more rows; otherwise, false.
  /// </returns>
  public override bool NextResult() {
    return ProcessNextQuery();
  }

  /// <summary>
  /// Advances the <c>DataReader</c> to the next record.
  /// </summary>
  /// <returns>True if the reader was advanced, otherwise false.</returns>
  public override bool Read() {
    // Close sets results to null, so this reports a closed reader as error 300.
    if (results == null) throw QuickBooksRequests.ErrorFactory.Create(300);
    if (eofReached) return false;
    // eofReached latches the first time HasRows is false. Later calls return false without
    // touching results again.
    return (eofReached = !results.HasRows()) == false;
  }

  /// <summary>
  /// Returns an enumerator that iterates through a collection.
  /// </summary>
  /// <returns>
  /// An <see cref="IEnumerator"/> object that can be used to iterate through the collection.
  /// </returns>
  public override IEnumerator GetEnumerator() {
    IEnumerator enumerator = new DbEnumerator(this);
    return enumerator;
  }

  /// <summary>
  /// Gets the name of the colummn, given the zero-based column ordinal
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The name of the specified column.</returns>
  public override string GetName(int ordinal) {
    string name = null;
    // When schemaTable is null, the plain DataTable from CreateSchemaTable describes the columns.
    if (schemaTable != null) {
      DataRow row = schemaTable.GetRowAt(ordinal);
      name = (string) row[QuickBooksRequests.ResultSchema.ColumnNameColumn];
    }
    else {
      if (ordinal < 0 || ordinal > scriptSchema.Rows.Count) {
        throw new IndexOutOfRangeException();
      }
      else {
        DataRow row = scriptSchema.Rows[ordinal];
        name = row["ColumnName"] as string;
      }
    }
    return name;
  }

  /// <summary>
  /// Gets the column ordinal given the name of the column.
  /// </summary>
  /// <param name="name">The name of the column.</param>
  /// <returns>The zero-based column ordinal.</returns>
  /// <exception cref="IndexOutOfRangeException">The name specified is not a valid column name.</exception>
  public override int GetOrdinal(string name) {
    int columnOrdinal = -1;
    if (schemaTable != null) {
      columnOrdinal = schemaTable.FindOrdinal(name);
    }
    else {
      // DataRowCollection.Find searches by the table's primary key. A name lookup here therefore
      // depends on scriptSchema being keyed by column name.
      DataRow row = scriptSchema.Rows.Find(name);
      if (row == null) {
        columnOrdinal = -1;
      }
      else {
        columnOrdinal = (int)row["ColumnOrdinal"];
      }
    }
    // Both lookup paths report an unknown name as -1, and both end in the same exception.
    if (columnOrdinal < 0) {
      throw QuickBooksRequests.MessageFormatter.CreateException("DataException", "The column [{0}] does not exist", new object[]{name});
    }
    return columnOrdinal;
  }

  /// <summary>
  /// Returns a System.Data.DataTable that describes the column metadata of the DataReader.
  /// </summary>
  /// <returns>
  /// A System.Data.DataTable that describes the column metadata.
  /// </returns>
  /// <exception cref="InvalidOperationException">The DataReader is closed.</exception>
  /// <remarks>
  /// <para>
  /// 	<block subset="none" type="note">GetSchemaTable returns null if the data reader was returned from 
  /// 	one of the methods of QuickBooksCommand that is designed to return only XML data.</block>
  /// </para>
  /// <para>
  /// The following table describes the columns returned in the GetSchemaTable DataTable.
  /// </para>
  /// <list type="table">
  /// 	<listheader>
  /// 		<term>Column Name</term>
  /// 		<description>Description</description>
  /// 	</listheader>
  /// 	<item>
  /// 		<term>ColumnName</term>
  /// 		<description>The name of the column.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>ColumnOrdinal</term>
  /// 		<description>The zero-based column ordinal.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>ColumnSize</term>
  /// 		<description>The maximum possible length of a value in the column. For columns that use a fixed-length data type, this is the size of the data type.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>NumericPrecision</term>
  /// 		<description>If the column data type is a numeric data type, this is the maximum precision of the column.  Otherwise, the value depends on the data source.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>NumericScale</term>
  /// 		<description>If the column data type is <see cref="System.Decimal"/>, this is the number of decimal places the column supports.  Otherwise, the value depends on the data source.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>IsUnique</term>
  /// 		<description>If true, no two rows in the table can have the same value in this column. If false, this means that duplicate values can exist in this column unless some other limitation (such as a PRIMARY KEY or UNIQUE constraint) guarantees uniqueness.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>IsKey</term>
  /// 		<description>If true, this column, by itself, is a unique identifier for rows within the table.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>BaseServerName</term>
  /// 		<description>This returns the instance name of the SQL Server instance where the column exists.  For expressions and columns without an associated base server (such as columns based on local views calculations or aggregations), this can be a null string.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>BaseCatalogName</term>
  /// 		<description>The catalog that this column is based on.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>BaseColumnName</term>
  /// 		<description>The name of the base column.  If the base column name cannot be determined, this column contains a null.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>BaseSchemaName</term>
  /// 		<description>The schema that this column is based on in the data source.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>BaseTableName</term>
  /// 		<description>The table on the server that this column is based on. If the base table name cannot be determined, this column contains a null.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>DataType</term>
  /// 		<description>The .NET Framework type of the column.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>AllowDBNull</term>
  /// 		<description>Set to true if the consumer can set the column to a null value, or if the provider cannot definitively state that the column does not allow null values.  Returns false if the consumer cannot set the column to a null value.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>ProviderType</term>
  /// 		<description>The provider-specific data type of the column.  When the underlying provider is SQLOLEDB, for example, the provider type can be DBTYPE_STR, DBTYPE_WSTR, and so on.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>IsAliased</term>
  /// 		<description>If true, the column name is an alias. It returns false if the column name is not an alias.  If can be difficult for a client to determine whether a column has been aliased, because some SQL Servers automatically provide an alias for an unaliased column (such as "Expr1") and some providers will force an alias for an unaliased column.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>IsExpression</term>
  /// 		<description>If true, the column is an expression. Returns false if the value of the column is not an expression.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>IsIdentity</term>
  /// 		<description>If true, the column is an identity column.  Otherwise, it returns false.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>IsAutoIncrement</term>
  /// 		<description>If true, the column assigns values to new rows in fixed increments.  If the provider is SQL Server, then IsAutoIncrement returns true if the column is an IDENTITY column.  For SQL Server, a column is given the IDENTITY property when a user specifies IDENTITY instead of NULL or NOT NULL in a column definition.  The characteristics of the IDENTITY column can be determined by the IdentitySeed (not yet implemented) and IdentityIncrement (not yet implemented) columns of the returned DataTable.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>IsRowVersion</term>
  /// 		<description>If true, the column contains persistent row identifiers that cannot be written to, and have no meaningful value other than to identify the row (such as a column of type timestamp in SQL Server).</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>IsHidden</term>
  /// 		<description>If true, the column is hidden, which means a tool is displaying only a subset of the columns that is interested in displaying.  For example, the table on a control panel might display a subset of the columns available.  For example,  CData.QuickBooks.GetSchemaTable might allow a consumer to obtain a list of all columns available, and the consumer would then hide columns as appropriate.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>IsLong</term>
  /// 		<description>If true, the column contains a Binary Large OBject (BLOB).  This simply indicates that the provider will return true for IDataReader.IsChunked. How a client retrieves BLOB data varies according to the provider.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>IsReadOnly</term>
  /// 		<description>If true, the column cannot be modified. Returns false if the column can be modified.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>ProviderSpecificDataType</term>
  /// 		<description>If the consumer uses CData.QuickBooks.CData.QuickBooks.QuickBooksDataReader.GetSchemaTable, this column contains the .NET Framework type of the underlying data source.  For example, if the underlying provider is SQL Server, the type returned in this column might be SqlTypes.SqlInt32. If the consumer uses CData.QuickBooks.CData.QuickBooks.QuickBooksDataReader.GetProviderSpecificValue, CData.QuickBooks.CData.QuickBooks.QuickBooksDataReader.GetProviderSpecificValues, or CData.QuickBooks.CData.QuickBooks.QuickBooksDataReader.GetProviderSpecifiedValue on a column whose ProviderSpecificDataType returns SqlXml, ProviderSpecificDataType instead contains the type used by the data provider, but the value returned is an instance of a SqlXml type.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>DataTypeName</term>
  /// 		<description>The name of the column data type.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>XmlSchemaCollectionDatabase</term>
  /// 		<description>If the column represents a SqlXml type, this is the name of the database where the relational schema of the XML data is stored.  Otherwise, it is a null.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>XmlSchemaCollectionOwningSchema</term>
  /// 		<description>If the column represents a SqlXml type, this is the object schema for the XML schema collection that associated with the column values.  Otherwise, it is a null.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>XmlSchemaCollectionName</term>
  /// 		<description>If the column represents a SqlXml type, this is the name of the XML schema collection that is associated with the values in the column.  Otherwise, it is a null.</description>
  /// 	</item>
  /// 	<item>
  /// 		<term>UdtAssemblyQualifiedName</term>
  /// 		<description>If the column represents a user-defined type (UDT), this is the Microsoft .NET Framework type of the UDT. Otherwise, it is a null.</description>
  /// 	</item>
  /// </list>
  /// </remarks>
  public override DataTable GetSchemaTable() {
    // Returns whichever of the two schema forms CreateSchemaTable filled for the current result
    // set.
    if (schemaTable != null) {
      return schemaTable;
    }
    else {
      return scriptSchema;
    }
  }

  /// <summary>
  /// Gets the value of the specified column in its native format given the column ordinal.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The value of the specified column in its native format.</returns>
  /// <exception cref="InvalidOperationException">There is no data or the reader is closed.</exception>
  public override object GetValue(int ordinal) {
    ValidateCanAccess();
    object value = results.GetValue(ordinal);
    // A null from the underlying reader is surfaced as DBNull.Value, which is what IsDBNull and
    // the typed getters test for.
    return ((value == null) ? DBNull.Value : value);
  }

  /// <summary>
  /// Gets an array of objects that are the column values of the current row.
  /// </summary>
  /// <param name="values">An array of <see cref="System.Object"/> into which to copy the attribute columns.</param>
  /// <returns>The number of values returned.</returns>
  public override int GetValues(object[] values) {
    if (values == null) throw new ArgumentNullException(QuickBooksRequests.MessageFormatter.Format("DataReader values are null."));
    ValidateCanAccess();
    // Copies only as many columns as both the array and the row allow. With 4 fields, an array of
    // 10 gets 4 values and keeps its other entries. An array of 2 gets the first 2 values.
    int copyLength = Math.Min(values.Length, FieldCount);

    for (int i = 0; i < copyLength; i++) {
      values[i] = GetValue(i);
    }

    return copyLength;
  }

  public object GetBooleanValue(int ordinal) {
    ValidateCanAccess();
    object value = null;
    // The adapter has its own boolean getter. Other readers return whatever GetValue yields, and
    // Convert.ToBoolean then converts it.
    if (results is QuickBooksRequests.DataReaderAdapter) {
      value = ((QuickBooksRequests.DataReaderAdapter)results).GetBoolValue(ordinal);
      value = (value == null) ? DBNull.Value : value;
    } else {
      value = GetValue(ordinal);
    }
    return value;
  }

  /// <summary>
  /// Gets a value that indicates whether the column contains nonexistent or missing values. 
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>
  /// true if the specified column is equivalent to <see cref="System.DBNull"/>; otherwise false.
  /// </returns>
  public override bool IsDBNull(int ordinal) {
    return GetValue(ordinal) is DBNull;
  }

  /// <summary>
  /// Gets the data type of the specified column.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The data type of the specified column.</returns>
  public override Type GetFieldType(int ordinal) {
    Type type = null;
    if (schemaTable != null) {
      DataRow row = schemaTable.GetRowAt(ordinal);
      type = (Type)row[QuickBooksRequests.ResultSchema.DataTypeColumn];
    }
    else {
      if (ordinal < 0 || ordinal > scriptSchema.Rows.Count) {
        throw new IndexOutOfRangeException();
      }
      else {
        DataRow row = scriptSchema.Rows[ordinal];
        type = QuickBooksRequests.SchemaInfo.GetColumnSystemType(row);
      }
    }
    return type;
  }

  /// <summary>
  /// Gets the data type information for the specified field.
  /// This is the name of the .NET Framework type in C#.
  /// This is not the data type name in the data source.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The name of the data type.</returns>
  public override string GetDataTypeName(int ordinal) {
    Type type = GetFieldType(ordinal);
    if (type != null) {
      // Returns the .NET type's assembly-qualified name, not the data source's own type name.
      return type.AssemblyQualifiedName;
    }
    else {
      return null;
    }
  }

  /// <summary>
  /// Gets the value of the specified column as a Boolean.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns> The value of the specified column.</returns>
  public override bool GetBoolean(int ordinal) {
    // Checking for DBNull first makes a missing value raise error 401 instead of an
    // InvalidCastException from Convert.
    if (IsDBNull(ordinal)) ThrowIfNull();
    return Convert.ToBoolean(GetBooleanValue(ordinal));
  }

  /// <summary>
  /// Gets the 8-bit unsigned integer value of the specified column.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns> The value of the specified column.</returns>
  public override byte GetByte(int ordinal) {
    if (IsDBNull(ordinal)) ThrowIfNull();
    return Convert.ToByte(GetValue(ordinal));
  }

  /// <summary>
  /// Not supported.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <param name="dataOffset">The index into the field from which to begin the read operation.</param>
  /// <param name="buffer">The buffer into which to read the stream of bytes.</param>
  /// <param name="bufferOffset">The index for the buffer to which the data will be copied.</param>
  /// <param name="length">The maximum length to copy into the buffer.</param>
  /// <returns>The actual number of bytes read.</returns>
  public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) {
    throw new NotSupportedException();
  }

  /// <summary>
  /// Gets the character value of the specified column. 
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns> The character value of the specified column.</returns>
  public override char GetChar(int ordinal) {
    if (IsDBNull(ordinal)) ThrowIfNull();
    return Convert.ToChar(GetValue(ordinal));
  }

  /// <summary>
  /// Reads a stream of characters from the specified column into a buffer. 
  /// </summary>
  /// <remarks>
  /// Call GetChars to read the chars of the column specified by the ordinal parameter. To determine the 
  /// length of the column, call GetSchemaTable.
  /// </remarks>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <param name="dataOffset">The index within the field from which to begin the read operation.</param>
  /// <param name="buffer">The buffer into which to read the stream of bytes.</param>
  /// <param name="bufferOffset">The index for the buffer to which the data will be copied.</param>
  /// <param name="length">The maximum length to copy into the buffer.</param>
  /// <returns>The actual number of characters read.</returns>
  public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) {
    if (buffer == null) throw new ArgumentNullException(QuickBooksRequests.MessageFormatter.Format("DataReader buffer is null."));
    string value = this.GetString(ordinal);

    // GetString has already rejected DBNull, so this covers an empty string, which copies nothing.
    if (string.IsNullOrEmpty(value)) {
      return 0;
    }

    long valueLength = value.Length;
    // Copies the smallest of three limits: characters left after dataOffset, room left after
    // bufferOffset, and length. With "abcdef", dataOffset 2, a buffer of 10, bufferOffset 7 and
    // length 5, the limits are 4, 3 and 5. Three characters, "cde", go to buffer[7..9].
    int realLength = Math.Min((int) (valueLength - dataOffset), (int) (buffer.Length - bufferOffset));
    realLength = Math.Min(realLength, (int) length);
    
    for (int i = 0; i < realLength; i++) {
      buffer[i + bufferOffset] = value[i + (int) dataOffset];
    }
    
    return realLength;
  }

  /// <summary>
  /// Gets the date and time data value of the specified field.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The date and time data value of the specified field.</returns>
  public override DateTime GetDateTime(int ordinal) {
    if (IsDBNull(ordinal)) ThrowIfNull();
    return Convert.ToDateTime(GetValue(ordinal));
  }

  /// <summary>
  /// Gets the fixed-position numeric value of the specified field.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The fixed-position numeric value of the specified field.</returns>
  public override decimal GetDecimal(int ordinal) {
    if (IsDBNull(ordinal)) ThrowIfNull();
    return Convert.ToDecimal(GetValue(ordinal));
  }

  /// <summary>
  /// Gets the double-precision floating point number of the specified field.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The double-precision floating point number of the specified field.</returns>
  public override double GetDouble(int ordinal) {
    if (IsDBNull(ordinal)) ThrowIfNull();
    return Convert.ToDouble(GetValue(ordinal));
  }

  /// <summary>
  /// Gets the single-precision floating point number of the specified field.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The single-precision floating point number of the specified field.</returns>
  public override float GetFloat(int ordinal) {
    if (IsDBNull(ordinal)) ThrowIfNull();
    return Convert.ToSingle(GetValue(ordinal));
  }

  /// <summary>
  /// Gets the globally-unique identifier (GUID) of the specified field.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The GUID value of the specified field.</returns>
  public override Guid GetGuid(int ordinal) {
    if (IsDBNull(ordinal)) ThrowIfNull();
    // This is a direct unbox, not a conversion, so the value must already be a Guid. A GUID held
    // as a string raises InvalidCastException.
    return (Guid) GetValue(ordinal);
  }

  /// <summary>
  /// Gets the 16-bit signed integer value of the specified field.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The 16-bit signed integer value of the specified field.</returns>
  public override short GetInt16(int ordinal) {
    if (IsDBNull(ordinal)) ThrowIfNull();
    return Convert.ToInt16(GetValue(ordinal));
  }

  /// <summary>
  /// Gets the 32-bit signed integer value of the specified field.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The 32-bit signed integer value of the specified field.</returns>
  public override int GetInt32(int ordinal) {
    if (IsDBNull(ordinal)) ThrowIfNull();
    return Convert.ToInt32(GetValue(ordinal));
  }

  /// <summary>
  /// Gets the 64-bit signed integer value of the specified field.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The 64-bit signed integer value of the specified field.</returns>
  public override long GetInt64(int ordinal) {
    if (IsDBNull(ordinal)) ThrowIfNull();
    return Convert.ToInt64(GetValue(ordinal));
  }

  /// <summary>
  /// Gets the string value of the specified field.
  /// </summary>
  /// <param name="ordinal">The zero-based column ordinal.</param>
  /// <returns>The string value of the specified field.</returns>
  public override string GetString(int ordinal) {
    if (IsDBNull(ordinal)) ThrowIfNull();
    // This is a cast, not a conversion, so a non-string value raises InvalidCastException.
    return (string) GetValue(ordinal);
  }
#endregion

#region private methods
  /// <summary>
  /// Runs before every value access, including each GetValue that GetValues makes. It raises error
  /// 300 after Close, error 302 once Read has reported the end, and error 301 when results.MoveNext
  /// returns false.
  /// </summary>
  private void ValidateCanAccess() {
    if (results == null) throw QuickBooksRequests.ErrorFactory.Create(300);
    if (eofReached) throw QuickBooksRequests.ErrorFactory.Create(302);
    if (!results.MoveNext()) throw QuickBooksRequests.ErrorFactory.Create(301);
  }

  /// <summary>
  /// Counts the rows of the active schema: one row per column of the current result set.
  /// </summary>
  private int GetFieldCount() {
    if (schemaTable != null) {
      return (int)schemaTable.Rows.Count;
    }
    else {
      return scriptSchema.Rows.Count;
    }
  }

  private int GetRecordsAffected() {
    return recordsAffected;
  }

  /// <summary>
  /// Nested result sets are not produced, so the depth is always 0.
  /// </summary>
  private int GetDepth() {
    return 0;
  }

  private bool GetHasRows() {
    return results.IsDbNull();
  }

  private bool GetIsClosed() {
    return (results == null);
  }

  private void ThrowIfNull() {
    throw QuickBooksRequests.ErrorFactory.Create(401);
  }

  private void CreateSchemaTable(QuickBooksRequests.QueryDescriptor stmt) {
    try {
      // Adapter and schema readers describe their columns as property maps, which are built into a
      // ResultSchema. Any other reader supplies a plain DataTable. In that case schemaTable is set
      // to null, so every column lookup falls back to scriptSchema. Whenever schemaTable is
      // non-null it takes priority over scriptSchema.
      if ((results is QuickBooksRequests.DataReaderAdapter) || (results is QuickBooksRequests.SchemaReaderResult)) {
        List<QuickBooksRequests.IPropertyMap> columns = this.results.GetRows();
        schemaTable = QuickBooksRequests.MetadataSchemaProvider.CreateTable(columns);
      }
      else {
        scriptSchema = results.GetTable();
        schemaTable = null;
      }
    } catch (Exception ex) {
      throw QuickBooksRequests.ErrorFactory.CreateException(400, ex.Message);
    }
  }

  /// <summary>
  /// Moves to the next statement that returns rows. currentResultSet starts at -1, so the first
  /// call reads index 0. Once it passes the last index it returns false and leaves the previous
  /// results in place.
  /// </summary>
  private bool ProcessNextQuery() {
    if (++currentResultSet >= queries.Length) return false;

    if (foundQuery) {
      recordsAffected = 0;
    }

    QuickBooksRequests.SqlStatement current = queries[currentResultSet];
    this.results = context.Execute(current);
    int result = results.GetDepth();

    // A negative value from GetDepth marks a row-returning statement. A non-negative value is
    // taken as a count of affected records, and that statement is skipped below.
    foundQuery = (result < 0);
    // A non-negative count always overwrites recordsAffected. A negative one overwrites it only
    // when a positive count from an earlier statement is still held. A lone SELECT therefore
    // leaves RecordsAffected at 0.
    if (!foundQuery || recordsAffected > 0) {
      recordsAffected = result;
    }
    else if (!foundQuery) {
      recordsAffected += result;
    }

    // Both flags are cleared so Read starts fresh on the new result set instead of reporting the
    // end reached on the previous one.
    hasAtLeastOneRow = false;
    eofReached = false;

    CreateSchemaTable(current.GetDescriptor());
    // Statements that return no rows are executed and described but never exposed. The call
    // recurses to the next one, so [INSERT, SELECT] lands on the SELECT, and [INSERT] alone
    // returns false. Each run of consecutive non-query statements adds one level of recursion.
    if (!foundQuery) {
      return ProcessNextQuery();
    }

    return true;
  }

  DataTable scriptSchema;
  QuickBooksRequests.ResultSchema schemaTable;
  QuickBooksRequests.DataReaderBase results;
#endregion
}
}
