/*
 * Runs a query on either the document's command connection or one built from a non-empty
 * connection string, which this method opens and owns. It then reports a row count and the first
 * result's properties to the document. Failures are rethrown as FileReadException tagged
 * "executestatement". The finally block reports the connection string, resets the reader and
 * closes only an owned connection, and raises a cleanup error only after the main work succeeded.
 */
using System;
using System.Transactions;
using QuickBooksRequests;

namespace QuickBooksRequests {
	/**
	 * Executes ad-hoc statements against the data source.
	 */
	internal class StatementExecutor {
		/**
		 * Execute the ad-hoc statement given in the document's query.
		 */
		public static void ExecuteQuery(ConnectionHost host, IDocumentModel document, String connectionString) {
			// Passes the query and parameters read from the document to ExecuteQueryCore, which
			// can also be called directly with any query.
			ExecuteQueryCore(host, document, connectionString, document.Yh("query"), ProviderHelpers.GetParameters(document));
		}

		public static void ExecuteQueryCore(ConnectionHost host, IDocumentModel document, String connectionString, String query, ItemList<NamedValue> parameters) {
			MetadataCacheConnection connection = null;
			DataReaderBase reader = null;
			// This is set only after OpenConnection succeeds, so a connection that failed to open,
			// or was borrowed from the command, is never closed here.
			bool ownsConnection = false;
			// Holds the last cleanup failure so both cleanup steps still run; if both fail, the
			// close error wins.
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
					reader = ProviderHelpers.ExecuteQuery(connection, query, parameters, 1);
					int rows = 0;
					// The row count stays 0 unless the reader is an EmptyDataReader, in which case
					// its GetDepth value is used; for example, a depth of 3 is written as "3".
					bool isEmptyReader = ((Object)reader) is EmptyDataReader;
					if (isEmptyReader) {
						rows = ((EmptyDataReader)(reader)).GetDepth();
					}
					ItemList<IPropertyMap> results = connection.GetLastResults();
					IPropertyMap output = document.Po();
					output.Po("rows", Convert.ToString(rows));
					// A null or empty result list adds nothing beyond "rows".
					bool hasResults = (results != null) && (results.I() > 0);
					if (hasResults) {
						ProviderHelpers.CopyProperties(results.W(0), output);
					}
					document.Ps();
				} catch (Exception error) {
					// Only the message is kept, so the original exception type and stack are
					// dropped.
					throw new FileReadException("executestatement", error.Message);
				}
			} finally {
				if (connection != null) {
					document.Pu().Po("data:connection", connection.GetConnectionString(false));
				}
				try {
					if (reader != null) {
						reader.Reset();
					}
				} catch (Exception error) {
					closeError = error;
				}
				try {
					if (ownsConnection && (connection != null)) {
						connection.Close();
					}
				} catch (Exception error) {
					closeError = error;
				}
			}
			if (closeError != null) {
				throw new FileReadException("executestatement", closeError.Message);
			}
		}
	}
}
