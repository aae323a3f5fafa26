/*
 * Reads column metadata from the schema table of an IResultSet2, where each row of the table
 * describes one result column. Every per-column method takes a 1-based column number and subtracts
 * one before indexing the schema rows or the current values. Column 1 therefore maps to schema row
 * 0, and a column number of 0 or below gives a negative row index. GetColumnCount returns the
 * number of schema rows, which is the highest valid column number.
 */
using System;
using System.Data;
using System.Data.Common;

namespace QuickBooksRequests
{
    internal sealed class SchemaColumnReader
    {
        #region Data Structure Type Checking

        /// <summary>
        /// The cache argument is not read. An IsKey cell that is DBNull or not a bool is read as
        /// false through the `as bool?` conversion.
        /// </summary>
        public static bool IsKeyColumn(QueryCache cache, IResultSet2 dataStructure, int index)
        {
            index--;
         
            System.Data.DataRow rowContainigInformation = dataStructure.GetTable().Rows[index];
            bool isParameter = rowContainigInformation[SchemaTableColumn.IsKey] as bool? ?? false;
            
            return isParameter;
        }

        #endregion

        #region Value Getter Methods

        /// <summary>
        /// Unlike the other getters, this one reads the data value at the zero-based position from
        /// the result set itself, not from the schema table.
        /// </summary>
        public static object GetValue(IResultSet2 dataStructure, int index)
        {
            index--; //Make 1 indexed to zero indexed.
            object cellValue = dataStructure.GetValue(index);
            return cellValue;
        }


        public static string GetColumnName(IResultSet2 dataStructure, int index)
        {
            index--; //Make 1 indexed to zero indexed.
            System.Data.DataRow rowContainigInformation = dataStructure.GetTable().Rows[index];
            string columnName = (string)rowContainigInformation[SchemaTableColumn.ColumnName];
            return columnName;
        }

        /// <summary>
        /// The count is the number of schema rows, so valid column numbers for the other methods
        /// run from 1 to this value.
        /// </summary>
        public static int GetColumnCount(IResultSet2 dataStructure)
        {
            int columnCount = dataStructure.GetTable().Rows.Count;
            return columnCount;
        }

        public static bool IsExpression(IResultSet2 dataStructure, int index)
        {
            index--;
            System.Data.DataRow rowContainigInformation = dataStructure.GetTable().Rows[index];
            // If the schema table has no IsExpression column, the result is false and the cell is
            // never read. Otherwise the cell is cast straight to bool.
            bool isExperession = rowContainigInformation.Table.Columns.Contains(SchemaTableColumn.IsExpression) && (bool) rowContainigInformation[SchemaTableColumn.IsExpression];
            return isExperession;
        }
        
        /// <summary>
        /// Returns DbType for the parameter.
        /// </summary>
        /// <param name="dataStructure"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static DbType GetDbType(IResultSet2 dataStructure, int index)
        {
            index--; //Make 1 indexed to zero indexed.
            DataRow rowContainigInformation = dataStructure.GetTable().Rows[index];
            Type type = (Type)rowContainigInformation[SchemaTableColumn.DataType];
            // DataHelper.ToDbType maps the column's CLR type taken from the DataType cell.
            DbType dbType = DataHelper.ToDbType(type);
            return dbType ;
        }
        
        /// <summary>
        /// Returns max size of data field
        /// </summary>
        /// <param name="dataStructure"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static int GetColumnSize(IResultSet2 dataStructure, int index)
        {
            index--; //Make 1 indexed to zero indexed.
            DataRow rowContainigInformation = dataStructure.GetTable().Rows[index];
            // The ColumnSize cell is unboxed directly as an int.
            int type = (int)rowContainigInformation[SchemaTableColumn.ColumnSize];
            return type;
        }

        #endregion
    }
}
