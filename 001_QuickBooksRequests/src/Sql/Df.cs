namespace QuickBooksRequests
{
	/// <summary>
	/// Runs a SELECT ... INTO table IN 'target' statement: copies the selected rows into the
	/// target file.
	/// </summary>
	internal class Df
	{
		private DataExporter exporter;

		public Df(MetadataCacheConnection connection, SqlStatement statement, ItemList<NamedValue> parameters, int executionFlags)
		{
			this.exporter = new DataExporter(connection, statement, parameters, executionFlags);
		}

		public DataReaderBase K()
		{
			return this.exporter.Execute();
		}
	}
}
