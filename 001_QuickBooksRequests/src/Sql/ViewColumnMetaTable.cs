using System.Data;

namespace QuickBooksRequests
{
	/// <summary>
	/// The table of the ViewColumns metadata collection: the schema table columns and VIEW_NAME.
	/// </summary>
	internal class ViewColumnMetaTable : DataTable
	{
		public ViewColumnMetaTable()
			: base("ViewColumns")
		{
			ResultSchema.AddColumns(this);
			this.Columns.Add("VIEW_NAME", typeof(string));
		}
	}
}
