/*
 * Reads column metadata for the table named by "query:table" and pushes each column into the
 * document as an output record. Attach applies the settings string stored under
 * ConnectionObjectKey to a new connection and opens it if needed. It lists pseudo-columns when
 * "listpseudocolumns" parses true, and otherwise loads the exact-match column schema. The session
 * is released before any record is written. GetSessionId returns an empty string.
 */
namespace QuickBooksRequests
{
	using System;
	internal class TableColumnsCommand: ISessionContext
	{
		// Methods
		public string GetSessionId()
		{
            string obj2 = "";
            return obj2;
		}
		
		public void Attach(IDocumentModel a)
		{
			MetadataCacheConnection connection = new MetadataCacheConnection();
			ItemList<IPropertyMap> columnMetaData = null;
			bool flag5;
			try
			{
				flag5 = false;
				// sysresults defaults to true, so leaving it out still loads the schema.
				bool flag = true;
				string configFile = a.GetInput(MetadataCacheConnection.ConnectionObjectKey);
				string tableName = a.GetInput("query:table");
				if (configFile == null)
				{
					// These validation errors, like every error in this try, are rewrapped by the
					// catch below as "adoGetTableColumns".
					throw new Exception("Connection ID must be specified to get table columns.");
				}
				if (tableName == null)
				{
					throw new Exception("The table must be specified to get table columns.");
				}
				connection.ApplySettingsString(configFile);
				if (!connection.IsOpen())
				{
					connection.Open();
				}
				if (a.GetInput("listpseudocolumns") != null)
				{
					flag5 = BoolParser.Parse(a.GetInput("listpseudocolumns"));
				}
				if (flag5)
				{
					columnMetaData = connection.GetPseudoColumnsFor(tableName);
				}
				else
				{
					if (a.GetInput("sysresults") != null)
					{
						flag = BoolParser.Parse(a.GetInput("sysresults"));
					}
					if (flag)
					{
						columnMetaData = connection.LoadColumnSchema(tableName, MetadataSchemaProvider.SearchMode.Exact, true, false);
					}
					else
					{
						// A false sysresults reaches this throw, which the catch then rewraps.
						throw new FileReadException("getTableColumns", "The sysresults input is deprecated.");
					}
				}
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				throw MessageFormatter.CreateException("adoGetTableColumns", "Unable to get table columns. {0}", new object[] { ExceptionFormatter.B(exception) });
			}
			finally
			{
				try
				{
					connection.ReleaseSession();
				}
				catch (Exception exception3)
				{
					Exception exception2 = exception3;
					// Throwing here replaces any exception already propagating from the try or
					// catch.
					throw new FileReadException("adoGetTableColumns", exception2.Message);
				}
			}
			if (columnMetaData != null)
			{
                using (ItemEnumerator<IPropertyMap> metadataItems = columnMetaData.Enumerate())
                {
                    while (metadataItems.MoveNext())
                    {
                        IPropertyMap item = metadataItems.Current;
                        a.GetOutputRecord().CopyFrom(item);
                        a.PushRecord();
                    }
                }
			}
		}
	}
}
