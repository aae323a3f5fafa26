/*
 * Defines the column layout of a result schema table, with one row per result column, and lookups
 * over its rows. AddColumns adds 24 typed columns in a fixed order. The constructor calls it on
 * this table, and the same call gives other tables, such as the ViewColumns table, the same names
 * and positions. FindOrdinal treats a row's position as the ordinal of the result column it
 * describes.
 */
using System;
using System.Data;

namespace QuickBooksRequests
{
	/// <summary>
	/// The schema table of a result (DbDataReader.GetSchemaTable): one row per result column.
	/// The column names follow System.Data.Common.SchemaTableColumn; U and I are the
	/// TABLE_NAME and COLUMN_NAME columns of the metadata collections.
	/// </summary>
	internal class ResultSchema : DataTable
	{
		public static readonly string ColumnNameColumn = "ColumnName";
		public static readonly string ColumnOrdinalColumn = "ColumnOrdinal";
		public static readonly string ColumnSizeColumn = "ColumnSize";
		public static readonly string NumericPrecisionColumn = "NumericPrecision";
		public static readonly string NumericScaleColumn = "NumericScale";
		public static readonly string DataTypeColumn = "DataType";
		public static readonly string ProviderTypeColumn = "ProviderType";
		public static readonly string NonVersionedProviderTypeColumn = "NonVersionedProviderType";
		public static readonly string IsLongColumn = "IsLong";
		public static readonly string AllowDBNullColumn = "AllowDBNull";
		public static readonly string IsReadOnlyColumn = "IsReadOnly";
		public static readonly string IsUniqueColumn = "IsUnique";
		public static readonly string IsKeyColumn = "IsKey";
		/// <summary>
		/// The field name differs from its value: IsGeneratedColumn names the IsAutoIncrement
		/// column.
		/// </summary>
		public static readonly string IsGeneratedColumn = "IsAutoIncrement";
		public static readonly string IsExpressionColumn = "IsExpression";
		public static readonly string BaseServerNameColumn = "BaseServerName";
		public static readonly string BaseCatalogNameColumn = "BaseCatalogName";
		public static readonly string BaseSchemaNameColumn = "BaseSchemaName";
		public static readonly string BaseTableNameColumn = "BaseTableName";
		public static readonly string BaseColumnNameColumn = "BaseColumnName";
		public static readonly string TableNameColumn = "TableName";
		public static readonly string DescriptionColumn = "Description";
		public static readonly string U = "TABLE_NAME";
		public static readonly string I = "COLUMN_NAME";

		public ResultSchema()
			: base("SchemaTable")
		{
			AddColumns(this);
		}

		/// <summary>Adds the columns of a schema table to the table.</summary>
		internal static void AddColumns(DataTable table)
		{
			// DataColumnCollection.Add throws DuplicateNameException if a column of the same name
			// exists. Calling this twice on one table, or on a table that already has one of these
			// names, therefore fails.
			table.Columns.Add(ColumnNameColumn, typeof(string));
			table.Columns.Add(ColumnOrdinalColumn, typeof(int));
			table.Columns.Add(ColumnSizeColumn, typeof(int));
			table.Columns.Add(NumericPrecisionColumn, typeof(int));
			table.Columns.Add(NumericScaleColumn, typeof(int));
			table.Columns.Add(DataTypeColumn, typeof(object));
			table.Columns.Add(ProviderTypeColumn, typeof(object));
			table.Columns.Add(NonVersionedProviderTypeColumn, typeof(object));
			table.Columns.Add(IsLongColumn, typeof(bool));
			table.Columns.Add(AllowDBNullColumn, typeof(bool));
			table.Columns.Add(IsReadOnlyColumn, typeof(bool));
			table.Columns.Add(IsUniqueColumn, typeof(bool));
			table.Columns.Add(IsKeyColumn, typeof(bool));
			table.Columns.Add(IsGeneratedColumn, typeof(bool));
			table.Columns.Add(IsExpressionColumn, typeof(bool));
			table.Columns.Add(BaseServerNameColumn, typeof(string));
			table.Columns.Add(BaseCatalogNameColumn, typeof(string));
			table.Columns.Add(BaseSchemaNameColumn, typeof(string));
			table.Columns.Add(BaseTableNameColumn, typeof(string));
			table.Columns.Add(BaseColumnNameColumn, typeof(string));
			table.Columns.Add(TableNameColumn, typeof(string));
			table.Columns.Add(DescriptionColumn, typeof(string));
			table.Columns.Add(U, typeof(string));
			table.Columns.Add(I, typeof(string));
		}

		public DataRow GetRowAt(int index)
		{
			// An index outside 0 to Rows.Count - 1 makes the row collection throw
			// IndexOutOfRangeException.
			return this.Rows[index];
		}

		/// <summary>The ordinal of the result column with the given name (ignoring case), or -1.</summary>
		public int FindOrdinal(string name)
		{
			// A linear scan in which the first matching row wins when names repeat. The comparison
			// ignores case, so "name" finds "Name". A null or DBNull ColumnName reads as null and
			// matches only a null name.
			for (int index = 0; index < this.Rows.Count; index++)
			{
				if (string.Equals(this.Rows[index][ColumnNameColumn] as string, name, StringComparison.OrdinalIgnoreCase))
				{
					return index;
				}
			}
			// Also returned for an empty table.
			return -1;
		}
	}
}
