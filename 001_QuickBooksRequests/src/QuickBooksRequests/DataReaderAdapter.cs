/*
 * Adapts an IDataReader to DataReaderBase. Column maps come from a schema table, either the one
 * passed in or the reader's own. HasRows advances the reader. GetValue converts each value to its
 * column's SystemDataType, turning DBNull into null and the "__0_false__"/"__1_true__" markers
 * into bools. Reset closes the reader and releases the cache's connection.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using QuickBooksRequests;

namespace QuickBooksRequests {
	internal sealed class DataReaderAdapter : DataReaderBase {
		private IDataReader reader;

		private List<IPropertyMap> columns;

		private QueryCache cache;

		/// <summary>
		/// Only HasRows sets this, and MoveNext just returns it.
		/// </summary>
		private bool hasCurrentRow = false;

		/// <summary>
		/// When false, ConvertValue still maps DBNull and the two marker strings but returns other
		/// values unchanged.
		/// </summary>
		private bool convertValues = true;

		private DataTable schemaTable = new DataTable();

		internal DataReaderAdapter(QueryCache cache, IDataReader reader) : this(cache, reader, null)
		{
		}

		internal DataReaderAdapter(QueryCache cache, IDataReader reader, DataTable schema)
		{
			this.reader = reader;
			this.cache = cache;
			bool flag = schema == null;
			if (flag)
			{
				this.schemaTable = reader.GetSchemaTable();
			}
			else
			{
				this.schemaTable = schema;
			}
			// Columns are built only after the schema is chosen. A null schema yields no columns,
			// so GetFieldCount returns 0.
			this.columns = this.BuildColumns(this.schemaTable);
		}

		private List<IPropertyMap> BuildColumns(DataTable table)
		{
			bool flag = table == null;
			List<IPropertyMap> result;
			if (flag)
			{
				result = new List<IPropertyMap>();
			}
			else
			{
				List<IPropertyMap> list = new List<IPropertyMap>();
				foreach (DataRow row in table.Rows)
				{
					list.Add(this.CreateColumn(row));
				}
				result = list;
			}
			return result;
		}

		private IPropertyMap CreateColumn(DataRow a)
		{
			string columnName = (string)a["ColumnName"];
			// A DBNull base table name becomes empty, and a DBNull IsKey counts as false.
			string baseTableName = (a["BaseTableName"] == DBNull.Value) ? "" : ((string)a["BaseTableName"]);
			bool isKey = a["IsKey"] != DBNull.Value && (bool)a["IsKey"];
			int columnOrdinal = (int)a["ColumnOrdinal"];
			string dataType = DataHelper.TypeToSchemaName((Type)a["DataType"]);
			// IsReadOnly is optional and false when absent. Appending "" turns DBNull into an
			// empty string before lower-casing.
			bool isReadOnly = a.Table.Columns.Contains("IsReadOnly") && BoolParser.I(((string)(a["IsReadOnly"] + "")).ToLowerInvariant());
			string columnDescription = "";
			IPropertyMap column = SchemaInfo.CreateDescribedColumnRow("EvdeFen", "QuickBooks", baseTableName, columnName, columnOrdinal, dataType, isKey, isReadOnly, columnDescription);
			// Stored as a lower-case string, or "false" when the schema has no IsExpression
			// column.
			column.Po("IsExpression", (a.Table.Columns.Contains("IsExpression") ? ((string)(a["IsExpression"] + "")).ToLowerInvariant() : "false"));
			return column;
		}

		public override List<IPropertyMap> GetRows()
		{
			return columns;
		}

		public void SetConvertValues(bool value)
		{
            convertValues = value;
		}

		public override object GetValue(int index)
		{
			object obj = reader.GetValue(index);
			// The same index addresses the reader and the columns list, so schema row order must
			// match reader ordinals.
			IPropertyMap column = columns[index];
			object obj2 = ConvertValue(obj, column);
            
            return obj2;
		}

		public object GetBoolValue(int index)
		{
			object obj = null;
            
			// For StringValueReader, "1", "__1_true__" and "true" map to true, and "0",
			// "__0_false__" and "false" map to false. Other strings are returned unconverted.
			if (reader is StringValueReader) {
				obj = reader.GetValue(index);
				if (obj.Equals("1") || obj.Equals("__1_true__") || obj.Equals("true"))
				{
					obj = true;
				}
				else if (obj.Equals("0") || obj.Equals("__0_false__") || obj.Equals("false"))
				{
					obj = false;
				}
			} else {
				obj = GetValue(index);
			}
            object obj2 = obj;
			
            return obj2;
		}

		private object ConvertValue(object a, IPropertyMap column)
		{
            string text = a as string;
            // These checks come before the convertValues test, so they apply even with conversion
            // off.
            if (a == DBNull.Value)
			{
				return null;
			}
			if (text != null && text == "__0_false__")
			{
				return false;
			}
			if (text != null && text == "__1_true__")
			{
				return true;
			}
            if (!this.convertValues) {
            	return a;
			}
            if (a != null) {
				string dataType = column.PX("SystemDataType");
				// For a bool column, "1" becomes true but "yes" becomes false. Non-strings go
				// through Convert.ToBoolean, so 0 becomes false.
				if (typeof(bool) == DataHelper.GetTypeByName(dataType))
				{
					if (text != null)
					{
						if (text == "true" || text == "1" || text == "__1_true__")
						{
							a = true;
						}
						else
						{
							a = false;
						}
					}
					else
					{
						a = Convert.ToBoolean(a);
					}
				}
				else if (a is IConvertible)
				{
					// For example, "42" in an Int32 column becomes 42. Values that are not
					// IConvertible pass through unchanged.
					a = Convert.ChangeType(a, DataHelper.GetTypeByName(dataType));
				}
			}
			return a;
		}

    	public override bool MoveNext() {
            // Does not advance the reader; callers call HasRows once per row.
            bool result = hasCurrentRow;

            return result;
    	}

		public override bool HasRows()
		{
			hasCurrentRow = reader.Read();
			bool result = hasCurrentRow;
			return result;
		}

		public override void Reset()
		{
			this.reader.Close();
			this.cache.ReleaseConnection();
		}

		public override bool IsDbNull()
		{
			bool result;
			if (reader is System.Data.Common.DbDataReader)
			{
				// Reports the DbDataReader's HasRows and false for other readers.
				result = ((System.Data.Common.DbDataReader)reader).HasRows;
				return result;
			}
			result = false;
			return result;
		}

		public override DataTable GetTable()
		{
			return schemaTable;
		}

		public override int GetFieldCount()
		{
			int result = columns.Count;
			return result;
		}
	}
}
