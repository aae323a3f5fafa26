/*
 * Output contract taking blobs, text, keys, names, titles, sources, string pairs, mappings, lists
 * with string arrays and version-indexed values. WriteRecord and WriteEntry share a schema, table,
 * table-type and schema-only signature.
 */
namespace QuickBooksRequests{
	internal interface IDataSink{
		
		void WriteBlob(byte[] value);
		
		void WriteText(string value);
		
		void WriteRecord(string schemaName, string tableName, string tableType, bool isSchemaOnly);
		
		void WriteKey(string value);
		
		void WriteIndexed(int version, string value);
		
		void WriteList(string value, string[] value0);
		
		void WriteName(string value);
		
		void WriteTitle(string value);
		
		void WriteSource(string value);
		
		void WritePair(string value, string value0);
		
		void WriteEntry(string schemaName, string tableName, string tableType, bool isSchemaOnly);
		
		void WriteMapping(string value, string value0);
	}
	#pragma warning restore
}
