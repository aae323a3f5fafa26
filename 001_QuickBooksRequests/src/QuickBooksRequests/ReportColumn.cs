namespace QuickBooksRequests {
	/// <summary>
	/// One column of a report response (a ColDesc element), as ReportRequestBase reads it.
	/// </summary>
	internal sealed class ReportColumn {
		/// <summary>
		/// The dataType attribute of the column.
		/// </summary>
		public string E;

		/// <summary>
		/// The values of the column's ColTitle rows.
		/// </summary>
		public LineItemList e = new LineItemList();
	}
}
