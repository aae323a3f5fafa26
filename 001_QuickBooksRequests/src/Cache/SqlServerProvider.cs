/*
 * Changes the generic dialect's types and statements for SQL Server, using bracket quoting. Render
 * turns a LIMIT into TOP: it renders the query with its limit cleared and then inserts TOP after
 * the leading SELECT keyword.
 */
namespace QuickBooksRequests
{
	/// <summary>
	/// SQL Server dialect (System.Data.SqlClient): TOP instead of LIMIT, sp_rename, Unicode strings.
	/// </summary>
	internal class SqlServerProvider : DbProviderBase
	{
		public SqlServerProvider(string providerName) : base(providerName, new ReplicationMode("[", "]"))
		{
		}

		/// <summary>A SELECT with LIMIT (and no OFFSET) is written with TOP.</summary>
		protected override string Render(SelectQuery body)
		{
			QueryDescriptor query = body as QueryDescriptor;
			// Only a QueryDescriptor that has a limit and no TOP of its own is rewritten.
			if (query == null || query.Limit < 0 || query.Top >= 0)
			{
				return base.Render(body);
			}
			int limit = query.Limit;
			string sql;
			// The limit is cleared so the base renderer writes no LIMIT clause. The finally block
			// restores it, even on a throw, so the caller's query stays unchanged.
			query.Limit = -1;
			try
			{
				sql = base.Render(body);
			}
			finally
			{
				query.Limit = limit;
			}
			// 16 and 7 are the lengths of "SELECT DISTINCT " and "SELECT ". With a limit of 5,
			// "SELECT a FROM t" becomes "SELECT TOP 5 a FROM t".
			int start = sql.StartsWith("SELECT DISTINCT ") ? 16 : 7;
			return sql.Substring(0, start) + "TOP " + limit + " " + sql.Substring(start);
		}

		public override string RenameTable(string oldName, string newName)
		{
			// The names are passed as string literals with their single quotes doubled, not as
			// bracketed identifiers.
			return "EXEC sp_rename '" + oldName.Replace("'", "''") + "', '" + newName.Replace("'", "''") + "'";
		}

		public override bool SupportsLimitOffset()
		{
			return false;
		}

		public override string TinyIntType()
		{
			return "TINYINT";
		}

		public override string BitType()
		{
			return "BIT";
		}

		public override string IntType()
		{
			return "INT";
		}

		public override string FloatType()
		{
			return "FLOAT";
		}

		public override string DateTimeType()
		{
			return "DATETIME";
		}

		public override string VarcharType(int size)
		{
			// A size of 4000 gives NVARCHAR(4000); anything larger becomes NVARCHAR(MAX).
			return size > 4000 ? this.TextType() : "NVARCHAR(" + size + ")";
		}

		public override string TextType()
		{
			return "NVARCHAR(MAX)";
		}
	}
}
