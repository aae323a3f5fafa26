/*
 * Abstract QueryCache subclass that keeps a MetadataCacheConnection session in g and returns
 * schema tables. ReadSchema returns the reader's own schema table, ignoring the statement and
 * field list; ExecuteQuery gets one from GetConnectionManager. E, O and D just forward to
 * SetSession, ReadSchema and ExecuteQuery, so subclass overrides also apply through them.
 */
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
		
		// The names the connection (td) calls.
		internal void E(MetadataCacheConnection service){
			SetSession(service);
		}
		
		internal DataTable O(SqlStatement c, IDataReader r, ItemList<NamedValue> fieldsWithAllowNull){
			return ReadSchema(c, r, fieldsWithAllowNull);
		}
		
		public DataTable D(string table, string[] columns){
			return ExecuteQuery(table, columns);
		}
	}
	#pragma warning restore
}
