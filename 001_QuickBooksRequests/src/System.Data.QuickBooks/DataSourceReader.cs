namespace QuickBooksRequests{
	using System.Data;
	
	internal abstract class DataSourceReader : QueryCache{
		
		protected internal void SetSession(MetadataCacheConnection service){
			g = service;
		}
		
		internal virtual DataTable ReadSchema(SqlStatement c, IDataReader r, ItemList<NamedValue> fieldsWithAllowNull){
			DataTable schema = r.GetSchemaTable();
			return schema;
		}
		
		public virtual DataTable ExecuteQuery(string table, string[] columns){
			DataTable schema = GetConnectionManager().N(table, columns);
			return schema;
		}
	}
	#pragma warning restore
}
