/*
 * Runs a stored procedure and hands the resulting reader to ProviderHelpers.WriteRows. A non-empty
 * connection string is parsed, attached, opened and later closed here. Otherwise the command's
 * connection is reused and left open. Errors are rethrown as FileReadException tagged "executesp".
 */
using System;
using System.Transactions;

using QuickBooksRequests;

namespace QuickBooksRequests {
	/**
	 * Executes stored procedures against the data source.
	 */
	internal class StoredProcedureExecutor {
		/**
		 * Execute a stored procedure and write the resulting rows to the document.
		 */
		public static void ExecuteProcedure(ConnectionHost host, IDocumentModel document, String connectionString) {
			MetadataCacheConnection connection = null;
			// This becomes true only after OpenConnection succeeds, so a failed open is never
			// followed by Close.
			bool ownsConnection = false;
			Exception closeError = null;
			try {
				try {
					bool hasConnectionString = (connectionString != null) && (connectionString.Length > 0);
					if (!hasConnectionString) {
						connection = ProviderHelpers.GetConnectionFromCommand(document);
					} else {
						connection = ProviderHelpers.ParseConnectionString(connectionString);
						host.Attach(connection);
						connection.OpenConnection();
						ownsConnection = true;
					}
					string procedure = document.Yh("procedure");
					ItemList<NamedValue> parameters = ProviderHelpers.GetParameters(document);
					DataReaderBase reader = ProviderHelpers.ExecuteQuery(connection, procedure, parameters, 4);
					ProviderHelpers.WriteRows(reader, document);
				} catch (Exception error) {
					throw new FileReadException("executesp", error.Message);
				}
			} finally {
				try {
					if (ownsConnection && (connection != null)) {
						connection.Close();
					}
				} catch (Exception error) {
					closeError = error;
				}
			}
			// This is reached only when the body succeeded; if the body threw, its exception
			// propagates and any close error is discarded.
			if (closeError != null) {
				throw new FileReadException("executesp", closeError.Message);
			}
		}
	}
}
