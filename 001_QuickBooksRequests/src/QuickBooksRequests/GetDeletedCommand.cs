/*
 * Runs the "getdeleted" query with the document's parameters and writes the returned rows into the
 * document. It uses the command's own connection when the connection string is null or empty, and
 * otherwise builds, attaches and opens a new one. It closes that connection only if it opened it,
 * and it resets the row reader in every case. Errors are rethrown as FileReadException tagged
 * "getdeleted".
 */
namespace QuickBooksRequests
{
	using System;
	internal class GetDeletedCommand
	{
		public static void Execute(ConnectionHost a, IDocumentModel b, string c)
		{
			MetadataCacheConnection connection = null;
			string tableName = "";
			bool flag = false;
			DataReaderBase rowStore = null;
			Exception exception3 = null;
			try
			{
				if ((c == null) || (c.Length <= 0))
				{
					connection = ProviderHelpers.GetConnectionFromCommand(b);
				}
				else
				{
					connection = ProviderHelpers.ParseConnectionString(c);
					a.Attach(connection);
					connection.OpenConnection();
					// Marks the connection as opened here, so the finally block closes it; a
					// borrowed connection stays open.
					flag = true;
				}
				ItemList<NamedValue> parameters = ProviderHelpers.GetParameters(b);
				rowStore = ProviderHelpers.ExecuteQuery(connection, "getdeleted", parameters, 4);
				tableName = b.GetInput("param:table");
				ProviderHelpers.WriteRows(rowStore, b);
			}
			catch (Exception exception2)
			{
				Exception exception1 = exception2;
				if (connection != null)
				{
					// tableName is still empty if the failure came before it was read.
					connection.EndChangeSet(tableName, false);
				}
				throw new FileReadException("getdeleted", exception1.Message);
			}
			finally
			{
				try
				{
					if (rowStore != null)
					{
						rowStore.Reset();
					}
				}
				catch (Exception exception4)
				{
					Exception exception = exception4;
					exception3 = exception;
				}
				try
				{
					if (flag  &&  (connection != null))
					{
						connection.Close();
					}
				}
				catch (Exception exception6)
				{
					Exception exception = exception6;
					exception3 = exception;
				}
			}
			// Cleanup errors surface only when the main path succeeded, and the later one wins.
			if (exception3 != null)
			{
				throw new FileReadException("getdeleted", exception3.Message);
			}
		}
		
	}
}
