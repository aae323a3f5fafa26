/*
 * Builds an empty DataTable named ProcedureParameters with seven typed columns whose order fixes
 * each column's index; the constructor adds no rows.
 */
using System.Data;

namespace QuickBooksRequests
{
	/// <summary>
	/// The table of the ProcedureParameters metadata collection.
	/// </summary>
	internal class ProcedureParameterTable : DataTable
	{
		public ProcedureParameterTable()
			: base("ProcedureParameters")
		{
			this.Columns.Add("ProcedureName", typeof(string));
			this.Columns.Add("ParameterName", typeof(string));
			this.Columns.Add("Ordinal", typeof(int));
			this.Columns.Add("Mode", typeof(string));
			// Typed as object so the column can hold any value, for example a Type.
			this.Columns.Add("DataType", typeof(object));
			this.Columns.Add("ProviderType", typeof(string));
			this.Columns.Add("Description", typeof(string));
		}
	}
}
