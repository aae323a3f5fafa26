namespace QuickBooksRequests{
	using System.Data;
	
	internal abstract class DataSourceReader : QueryCache{
		
		protected internal MetadataCacheConnection g;
		
		protected DataSourceReader(string driver, string connectionString) : base(driver, connectionString){
		}
		
		protected internal void SetSession(MetadataCacheConnection service){
			g = service;
		}
		
		internal virtual DataTable ReadSchema(SqlStatement c, IDataReader r, ItemList<NamedValue> fieldsWithAllowNull){
			DataTable schema = r.GetSchemaTable();
			return schema;
		}
		
		public virtual DataTable ExecuteQuery(string table, string[] columns){
			DataTable schema = GetConnectionManager().GetSchemaTable(table, columns);
			return schema;
		}
	}
	#pragma warning restore
}
