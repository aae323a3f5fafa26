/*
 * Result set exposed as IPropertyMap rows, indexed values and a DataTable.
 */
namespace QuickBooksRequests{
	using System.Collections.Generic;
	using System.Data;
	
	internal interface IResultSet2{
		
		List<IPropertyMap> GetRows();
		
		object GetValue(int index);
		
		DataTable GetTable();
	}
	#pragma warning restore
}
