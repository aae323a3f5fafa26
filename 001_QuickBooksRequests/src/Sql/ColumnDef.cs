namespace QuickBooksRequests
{
	/// <summary>
	/// A column of a CREATE TABLE statement.
	/// </summary>
	internal class ColumnDef
	{
		/// <summary>Column name.</summary>
		public string C;
		/// <summary>Data type as written.</summary>
		public string i;
		/// <summary>Column size (and scale), or null.</summary>
		public string d;
		/// <summary>Part of the primary key.</summary>
		public bool Y;
		/// <summary>Nullable.</summary>
		public bool V = true;
		/// <summary>Default value, or null.</summary>
		public string e;
		/// <summary>"true" for an auto-increment column, or null.</summary>
		public string Q;

		/// <summary>The provider data type name of the column (string, int, long, ...).</summary>
		public string n()
		{
			string type = this.i == null ? "" : this.i.ToLower();
			if (type.Contains("char") || type.Contains("text") || type.Contains("string"))
			{
				return "string";
			}
			if (type.Contains("bigint") || type.Contains("long") || type.Contains("int64"))
			{
				return "long";
			}
			if (type.Contains("int"))
			{
				return "int";
			}
			if (type.StartsWith("bit") || type.StartsWith("bool"))
			{
				return "boolean";
			}
			if (type.Contains("decimal") || type.Contains("numeric") || type.Contains("money"))
			{
				return "decimal";
			}
			if (type.Contains("float") || type.Contains("double") || type.Contains("real"))
			{
				return "double";
			}
			if (type.Contains("date") || type.Contains("timestamp"))
			{
				return "datetime";
			}
			return type.Contains("time") ? "time" : "string";
		}
	}
}
