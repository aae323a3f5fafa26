/*
 * Collects the records it consumes into a list that GetEntries hands back afterwards. With
 * convertBooleans off, each item is flagged through DataServiceAdapter and kept as it is. With it
 * on, the first item makes a fresh document record, exposed by GetRecord, and gathers the
 * attribute names whose type starts with "bool". Later items may add boolean columns from the
 * document's tables. Each item is then copied into a new document record, and its boolean columns
 * are rewritten to "1" or "0" before storing. Release drops the references to the document and the
 * list.
 */
using System;

namespace QuickBooksRequests
{
	sealed class CacheWriter : IRecordConsumer {
		IPropertyMap record;
		ItemList<IPropertyMap> entries = new ItemList<IPropertyMap>();
		LineItemList attributeNames = new LineItemList();
		LineItemList attributeTypes = new LineItemList();
		LineItemList booleanColumns = new LineItemList();
		int count = 0;
		bool skipSchemaColumns = false;
		bool convertBooleans = false;
		IDocumentModel document = null;
		public CacheWriter(IDocumentModel document, bool skipSchemaColumns) 
		{
			this.document = document;
			this.skipSchemaColumns = skipSchemaColumns;
		}
		public void Release()
		{
			document = null;
			entries = null;
		}

		public void Consume(IPropertyMap item)
		{
			DataRow2 schema;
			int index;
			IKeyReference tables;
			KeyIterator iterator;
			LineItemList columns;
			ColumnDefinition column;
			IPropertyMap copy;
			DataRow2 source, target;
			String columnName, value;
			if( !convertBooleans ) 
			{
				((DataServiceAdapter) item).t( true );
				entries.Add(item);
				count++;
			}
			else
			{
				if( document != null && entries != null )
				{
					// The column list is built from the first item only; names and types pair up
					// by index, so both lists must exist and have equal U() before any is used.
					if(  count == 0 )
					{
						record = document.Pi();
						record.Pu( document.Pu() );
						schema = ((DataServiceAdapter) record).x();
						this.attributeTypes = schema.Yj("info:attr@xs:type", false);
						this.attributeNames = schema.Yj("info:attr@name", false);
						this.booleanColumns = new LineItemList();
						if( this.attributeTypes != null && this.attributeNames != null && this.attributeTypes.U() == this.attributeNames.U() )
						{
							for( index = 0; index < this.attributeTypes.U(); index++ )
							{
								if( this.attributeTypes.J(index).ToString().ToLower().StartsWith("bool") )
								{
									this.booleanColumns.Add(this.attributeNames.J(index));
								}
							}
						}
					}
					else
					{
						// On later items, unless skipSchemaColumns is set, the boolean-typed
						// columns of every table in the document are appended to booleanColumns.
						if( !skipSchemaColumns )
						{
							tables = ((ProviderBridge) document).B().amf.ahh;
							for( iterator = tables.G(); iterator.Pr(); ) 
							{
								columns = ((IEntryHandle) tables.a(iterator.Ph())).alv;
								for( index = 0; index < columns.U(); index++ )
								{
									column = (ColumnDefinition) columns.J(index);
									if( column.C.ToString().ToLower().StartsWith("bool") )
									{
										this.booleanColumns.Add(column.k);
									}
								}
							}
						}
					}
				}
				copy = document.Pi();
				source = ((DataServiceAdapter) item).x();
				target = ((DataServiceAdapter) copy).x();
				target.Yd(source, false);
				for( index = 0; index < this.booleanColumns.U(); index++ )
				{
					columnName = (String) this.booleanColumns.J(index);
					value = target.S(columnName);
					// Only a value that TextHelper.W matches with "true" becomes "1"; null and
					// every other value become "0".
					if( value != null && TextHelper.W(value, "true") )
					{
						target.YZ(columnName, "1");
					}
					else
					{
						target.YZ(columnName, "0");
					}
				}
				entries.Add(copy);
				count++;
			}
		}
		internal ItemList<IPropertyMap> GetEntries()
		{
			ItemList<IPropertyMap> result = this.entries;
			return result;
		}
		internal IPropertyMap GetRecord()
		{
			IPropertyMap result = this.record;
			return result;
		}
	}
}
