/*
 * Parses a CREATE TABLE statement into a table name and a list of column definitions, and writes
 * it back as SQL for a given dialect. The constructor reads the table clause, then comma-separated
 * items until the closing parenthesis. Each item is either a column, handled by ParseColumn, or a
 * table-level PRIMARY KEY list. ParseColumn returns the token that ends its definition, so the
 * caller's loop decides whether another item follows. RenderSql and T produce the same text from
 * the parsed state.
 */
namespace QuickBooksRequests
{
	/// <summary>
	/// The parsed CREATE TABLE statement:
	/// CREATE TABLE [IF NOT EXISTS] table (column type[(size[, scale])] [PRIMARY KEY]
	/// [NOT NULL | NULL] [DEFAULT value] [AUTOINCREMENT | AUTO_INCREMENT | IDENTITY], ...
	/// [, PRIMARY KEY (column, ...)]). Prefix (adx) is the table, V the columns.
	/// </summary>
	internal class CreateTableSpec : SelectQuery
	{
		public ItemList<ColumnDef> V = new ItemList<ColumnDef>();
		/// <summary>IF NOT EXISTS: no error when the table exists.</summary>
		public bool aen;

		public CreateTableSpec()
		{
		}

		/// <summary>Parses the statement after its CREATE keyword.</summary>
		public CreateTableSpec(SqlTokenizer t)
		{
			t.ExpectWord("TABLE");
			SqlToken table = t.ReadToken();
			// IF NOT EXISTS sits between TABLE and the name, so after it the name is read again.
			if (table.MatchesWord("IF"))
			{
				t.ExpectWord("NOT");
				t.ExpectWord("EXISTS");
				this.aen = true;
				table = t.ReadToken();
			}
			if (table.IsEmpty())
			{
				throw t.Fail(MessageFormatter.n("Expected table name but statement ended prematurely."));
			}
			this.Keyword = table;
			this.Prefix = table.Text;
			t.ExpectToken("(");
			SqlToken token;
			do
			{
				token = t.ReadToken();
				if (token.MatchesWord("PRIMARY"))
				{
					t.ExpectWord("KEY");
					t.ExpectToken("(");
					// Each listed name sets the key flag on matching columns defined so far, as
					// tested with TextHelper.W; columns defined after this clause are not reached,
					// and the loop also stops at the end of input.
					for (token = t.ReadToken(); !token.Equals(")") && !token.IsEmpty(); token = t.ReadToken())
					{
						foreach (ColumnDef column in this.V)
						{
							column.Y = column.Y || TextHelper.W(column.C, token.Text);
						}
					}
					// Reads past the inner ')' so the loop test sees the separator after the
					// clause.
					token = t.ReadToken();
				}
				else
				{
					token = this.ParseColumn(t, token);
				}
			}
			while (token.Equals(","));
			// A loop that ended on anything other than ',' must have ended on ')', else the
			// statement is rejected; an empty token from a statement that ended early lands here
			// too.
			if (!token.Equals(")"))
			{
				throw t.Fail(MessageFormatter.n("Expected ')'. Found '{0}'.", token.Text));
			}
		}

		/// <summary>Reads one column definition; returns the token after it.</summary>
		private SqlToken ParseColumn(SqlTokenizer t, SqlToken name)
		{
			if (name.IsEmpty())
			{
				throw t.Fail(MessageFormatter.n("Expected column name but statement ended prematurely."));
			}
			ColumnDef column = new ColumnDef();
			column.C = name.Text;
			column.i = t.ExpectIdentifier().Text;
			SqlToken token = t.ReadToken();
			// A size may carry a scale: decimal(10, 2) stores d as "10,2".
			if (token.Equals("("))
			{
				column.d = t.ReadToken().Text;
				token = t.ReadToken();
				if (token.Equals(","))
				{
					column.d += "," + t.ReadToken().Text;
					token = t.ReadToken();
				}
				if (!token.Equals(")"))
				{
					throw t.Fail(MessageFormatter.n("Expected ')'. Found '{0}'.", token.Text));
				}
				token = t.ReadToken();
			}
			while (!token.IsEmpty() && !token.Equals(",") && !token.Equals(")"))
			{
				if (token.MatchesWord("PRIMARY"))
				{
					t.ExpectWord("KEY");
					column.Y = true;
				}
				else if (token.MatchesWord("NOT"))
				{
					if (t.ReadToken().Kind != ArgumentKind.Null)
					{
						throw t.Fail(MessageFormatter.n("Expected NULL after NOT."));
					}
					column.V = false;
				}
				else if (token.Kind == ArgumentKind.Null)
				{
					column.V = true;
				}
				else if (token.MatchesWord("DEFAULT"))
				{
					SqlToken value = t.ReadToken();
					column.e = value.Kind == ArgumentKind.Null ? null : value.Text;
				}
				else if (token.MatchesWord("AUTOINCREMENT") || token.MatchesWord("AUTO_INCREMENT") || token.MatchesWord("IDENTITY"))
				{
					column.Q = "true";
					// A parenthesized seed and step, as in IDENTITY(1, 1), is skipped token by
					// token up to ')', and the read at the end of the loop body moves past it.
					if (t.PeekToken().Equals("("))
					{
						while (!token.Equals(")") && !token.IsEmpty())
						{
							token = t.ReadToken();
						}
					}
				}
				else
				{
					throw t.Fail(MessageFormatter.n("Unexpected '{0}' in the definition of column {1}.", token.Text, column.C));
				}
				token = t.ReadToken();
			}
			this.V.Add(column);
			return token;
		}

		/// <summary>The CREATE TABLE statement in the given dialect.</summary>
		public string T(ReplicationMode mode)
		{
			return this.RenderSql(mode);
		}

		public override string RenderSql(ReplicationMode mode)
		{
			TextBuilder sb = new TextBuilder();
			sb.PL("CREATE TABLE ").PL(this.aen ? "IF NOT EXISTS " : "").PL(mode.E(this.Prefix)).PL(" (");
			for (int index = 0; index < this.V.Count; index++)
			{
				ColumnDef column = this.V[index];
				sb.PL(index > 0 ? ", " : "").PL(mode.E(column.C)).PL(" ").PL(column.i ?? "varchar");
				if (!string.IsNullOrEmpty(column.d))
				{
					sb.PL("(").PL(column.d).PL(")");
				}
				if (column.Y)
				{
					sb.PL(" PRIMARY KEY");
				}
				if (!column.V)
				{
					sb.PL(" NOT NULL");
				}
				if (column.e != null)
				{
					sb.PL(" DEFAULT ").PL(SqlTokenizer.FormatToken(new SqlToken(column.e, ArgumentKind.Literal), mode));
				}
				if (column.Q != null)
				{
					// Every auto-increment spelling is written back as AUTOINCREMENT; any seed and
					// step were not kept.
					sb.PL(" AUTOINCREMENT");
				}
			}
			return sb.PL(")").ToString();
		}
	}
}
