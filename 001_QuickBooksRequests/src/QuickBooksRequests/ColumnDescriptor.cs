/*
 * Value type holding one result column's names, ordinal position, CLR type and default.
 */
namespace QuickBooksRequests{
	
	using System;
	
	internal struct ColumnDescriptor{
		
		public string ColumnName;
		
		public string TableName;
		
		public string BaseName;
		
		public int Ordinal;
		
		public Type ValueType;
		
		public string DefaultValue;
	}
	#pragma warning restore
}
