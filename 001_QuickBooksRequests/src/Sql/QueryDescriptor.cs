/*
 * Parses a SELECT statement from a SqlTokenizer into the fields of SelectQuery and renders it back
 * as SQL text for a ReplicationMode. The constructor reads DISTINCT, TOP, the column list, the
 * FROM source with its alias, the joins and WHERE in that order, then loops over GROUP BY, HAVING,
 * ORDER BY, LIMIT and OFFSET in any order. A parenthesised sub-select in FROM is parsed
 * recursively into u. The tokenizer's readCount marks that nesting, so the inner parse may stop at
 * a closing parenthesis. RenderSql writes the clauses back in standard order and quotes
 * identifiers through the mode.
 */
namespace QuickBooksRequests
{
	/// <summary>
	/// The parsed SELECT statement:
	/// SELECT [DISTINCT] [TOP n] columns [INTO table [IN 'target']] [FROM table [[AS] alias]
	/// | FROM (SELECT ...) [[AS] alias]] [[INNER|LEFT|RIGHT|FULL|CROSS] [OUTER] JOIN table
	/// [[AS] alias] [ON condition]]... [WHERE condition] [GROUP BY columns] [HAVING condition]
	/// [ORDER BY column [ASC|DESC], ...] [LIMIT n] [OFFSET n].
	/// Table aliases are kept in Defaults (alias to table) and ParameterValues (table to alias),
	/// GROUP BY columns in Modifiers, HAVING in ExtraCondition, LIMIT/TOP in Limit, OFFSET in Top.
	/// </summary>
	internal class QueryDescriptor : SelectQuery
	{
		/// <summary>
		/// Words that may follow a table reference, so ParseAlias does not take them as an alias:
		/// in "FROM Customers WHERE ...", WHERE stays for the WHERE parser.
		/// </summary>
		private static readonly string[] ClauseWords = new string[] { "WHERE", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "ON", "ORDER", "GROUP", "HAVING", "LIMIT", "OFFSET", "UNION" };

		/// <summary>The sub-select of the FROM clause.</summary>
		public QueryDescriptor u;
		/// <summary>
		/// Set only by the constructor, copied by CreateEmpty and written out by RenderSql.
		/// </summary>
		private bool distinct;
		/// <summary>
		/// Alias of the FROM table or sub-select; null when none was given.
		/// </summary>
		private string alias;

		public QueryDescriptor()
		{
		}

		/// <summary>Parses the statement after its SELECT keyword.</summary>
		public QueryDescriptor(SqlTokenizer t)
		{
			if (t.PeekToken().MatchesWord("DISTINCT"))
			{
				t.ReadToken();
				this.distinct = true;
			}
			// TOP and LIMIT share the Limit field, so a later LIMIT clause overwrites a TOP count.
			if (t.PeekToken().MatchesWord("TOP"))
			{
				t.ReadToken();
				this.Limit = ParseCount(t);
			}
			this.ParseColumns(t, "FROM");
			// True only for a single "*" column; a list such as "*, Name" leaves it false.
			this.IsAllColumns = this.Columns.Count == 1 && this.Columns[0].x.Equals("*");
			if (t.Current().Equals("FROM"))
			{
				this.ParseSource(t);
				this.ParseJoins(t);
				// the reader (TableDataReader) finds a single table's columns as "table.column" (its alias, if any)
				foreach (ColumnRef column in this.Columns)
				{
					// Only plain columns of an unjoined query are qualified. With "FROM Customers
					// AS c", Name becomes c.Name; without an alias it becomes Customers.Name. With
					// a sub-select, Prefix is the inner table. Columns already holding a dot, and
					// "*", are left as written.
					if (this.Joins.Count == 0 && column.W == ColumnKind.Column && column.x.IndexOf('.') < 0 && !column.x.Equals("*"))
					{
						column.x = (this.alias ?? this.Prefix) + "." + column.x;
					}
				}
			}
			this.ParseWhereKeyword(t, false, t.readCount > 0);
			SqlToken token = t.Current();
			// Each branch leaves token on the next unread word, and the loop ends when the
			// statement runs out.
			while (!token.IsEmpty())
			{
				if (token.MatchesWord("GROUP"))
				{
					t.ExpectWord("BY");
					// Each GROUP BY item is a single token; a comma continues the list, and any
					// other token ends it and becomes the next clause word.
					do
					{
						this.Modifiers.Add(t.ReadToken());
						token = t.ReadToken();
					}
					while (token.Equals(","));
				}
				else if (token.MatchesWord("HAVING"))
				{
					this.ExtraCondition = this.ParseCriteria(t);
					token = t.ReadToken();
				}
				else if (token.MatchesWord("ORDER"))
				{
					t.ExpectWord("BY");
					do
					{
						SqlToken column = t.ReadToken();
						if (column.IsEmpty())
						{
							throw t.Fail(MessageFormatter.n("Expected column name after ORDER BY."));
						}
						// Ascending unless DESC follows the column; an explicit ASC or DESC word
						// is consumed.
						System.Data.SqlClient.SortOrder order = System.Data.SqlClient.SortOrder.Ascending;
						token = t.ReadToken();
						if (token.MatchesWord("DESC") || token.MatchesWord("ASC"))
						{
							order = token.MatchesWord("DESC") ? System.Data.SqlClient.SortOrder.Descending : order;
							token = t.ReadToken();
						}
						this.OrderItems.Add(new ColumnBinding(column, order));
					}
					while (token.Equals(","));
				}
				else if (token.MatchesWord("LIMIT"))
				{
					this.Limit = ParseCount(t);
					token = t.ReadToken();
				}
				else if (token.MatchesWord("OFFSET"))
				{
					this.Top = ParseCount(t);
					token = t.ReadToken();
					// The optional ROWS or ROW word is skipped, so "OFFSET 10 ROWS" is accepted.
					if (token.MatchesWord("ROWS") || token.MatchesWord("ROW"))
					{
						token = t.ReadToken();
					}
				}
				else if (token.Equals(")") && t.readCount > 0)
				{
					break;
				}
				else
				{
					throw t.Fail(MessageFormatter.n("Unexpected '{0}'.", token.Text));
				}
			}
		}

		/// <summary>The WHERE condition.</summary>
		public Binding V
		{
			get { return this.WhereCondition; }
			set { this.WhereCondition = value; }
		}

		/// <summary>Whether the query copies its rows INTO a target (SELECT ... INTO).</summary>
		public bool K()
		{
			return this.IntoTableName != null;
		}

		/// <summary>The INTO table.</summary>
		public string N()
		{
			return this.IntoTableName;
		}

		/// <summary>The IN target of SELECT ... INTO.</summary>
		public string G()
		{
			return this.InDatabaseName;
		}

		public SelectQuery c()
		{
			return this.Clone();
		}

		/// <summary>
		/// Clauses come out in standard order whatever order they were parsed in. Because TOP
		/// shares Limit, "SELECT TOP 5 * FROM T" renders as "SELECT * FROM [T] LIMIT 5".
		/// </summary>
		public override string RenderSql(ReplicationMode mode)
		{
			TextBuilder sb = new TextBuilder();
			sb.PL("SELECT ");
			if (this.distinct)
			{
				sb.PL("DISTINCT ");
			}
			this.WriteColumnList(sb, mode);
			if (this.IntoTableName != null)
			{
				sb.PL(" INTO ").PL(mode.E(this.IntoTableName));
				if (this.InDatabaseName != null)
				{
					sb.PL(" IN ").PL(SqlTokenizer.FormatToken(new SqlToken(this.InDatabaseName, ArgumentKind.Literal), mode));
				}
			}
			// The sub-select takes precedence; ParseSource copies its Prefix too, so the bare
			// table is not written as well.
			if (this.u != null)
			{
				sb.PL(" FROM (").PL(this.u.RenderSql(mode)).PL(")");
			}
			else if (this.Prefix.Length > 0)
			{
				sb.PL(" FROM ").PL(mode.E(this.Prefix));
			}
			if (this.alias != null)
			{
				sb.PL(" AS ").PL(mode.E(this.alias));
			}
			foreach (SchemaEntry join in this.Joins)
			{
				sb.PL(" ").PL(join.Category).PL(" JOIN ").PL(mode.E(join.Label));
				// Name is an empty string, not null, for a join without an alias.
				if (join.Name.Length > 0)
				{
					sb.PL(" AS ").PL(mode.E(join.Name));
				}
				if (join.Source != null)
				{
					sb.PL(" ON ");
					join.Source.AppendSql(sb, mode);
				}
			}
			if (this.WhereCondition != null)
			{
				sb.PL(" WHERE ");
				this.WriteWhere(sb, mode);
			}
			for (int i = 0; i < this.Modifiers.Count; i++)
			{
				sb.PL(i == 0 ? " GROUP BY " : ", ").PL(SqlTokenizer.FormatToken(this.Modifiers[i], mode));
			}
			if (this.ExtraCondition != null)
			{
				sb.PL(" HAVING ");
				this.ExtraCondition.AppendSql(sb, mode);
			}
			for (int i = 0; i < this.OrderItems.Count; i++)
			{
				ColumnBinding item = this.OrderItems[i];
				sb.PL(i == 0 ? " ORDER BY " : ", ").PL(SqlTokenizer.FormatToken(item.Token, mode));
				sb.PL(item.ValueType == System.Data.SqlClient.SortOrder.Descending ? " DESC" : " ASC");
			}
			// Only non-negative values are written, so a negative Limit or Top means the clause is
			// absent.
			if (this.Limit >= 0)
			{
				sb.PL(" LIMIT ").PL(this.Limit.ToString());
			}
			if (this.Top >= 0)
			{
				sb.PL(" OFFSET ").PL(this.Top.ToString());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Copies the clause state held in this class and in Keyword, Prefix-related and INTO
		/// fields. Columns, joins, WHERE, GROUP BY, ORDER BY and the counts are not set here. The
		/// sub-select object in u is assigned, not duplicated, so the copy and the original share
		/// it.
		/// </summary>
		protected internal override SelectQuery CreateEmpty()
		{
			QueryDescriptor copy = new QueryDescriptor();
			copy.u = this.u;
			copy.distinct = this.distinct;
			copy.alias = this.alias;
			copy.Keyword = this.Keyword;
			copy.IntoTableName = this.IntoTableName;
			copy.InDatabaseName = this.InDatabaseName;
			copy.ExtraCondition = this.ExtraCondition;
			copy.HasExpression = this.HasExpression;
			return copy;
		}

		private void ParseSource(SqlTokenizer t)
		{
			SqlToken table = t.ReadToken();
			if (table.Equals("("))
			{
				t.ExpectWord("SELECT");
				// Raising readCount lets the nested constructor stop at ")" instead of failing. It
				// is lowered again once the sub-select is read.
				t.readCount++;
				this.u = new QueryDescriptor(t);
				t.readCount--;
				if (!t.Current().Equals(")"))
				{
					throw t.Fail(MessageFormatter.n("Expected ')' after the sub-select."));
				}
				// The outer query takes the inner table, so column qualification and the FROM
				// clause refer to it.
				this.Keyword = this.u.Keyword;
				this.Prefix = this.u.Prefix;
			}
			else
			{
				if (table.IsEmpty())
				{
					throw t.Fail(MessageFormatter.n("Expected table name but statement ended prematurely."));
				}
				this.Keyword = table;
				this.Prefix = SqlStatement.TableName(table.Text);
			}
			this.alias = this.ParseAlias(t, this.Prefix);
		}

		private void ParseJoins(SqlTokenizer t)
		{
			while (true)
			{
				string type = "";
				SqlToken next = t.PeekToken();
				// Join words are joined with spaces in the order written, so "left outer join"
				// gives Category "LEFT OUTER", and a bare JOIN gets "INNER".
				while (next.MatchesWord("INNER") || next.MatchesWord("LEFT") || next.MatchesWord("RIGHT") || next.MatchesWord("FULL") || next.MatchesWord("CROSS") || next.MatchesWord("OUTER"))
				{
					type += (type.Length > 0 ? " " : "") + next.Text.ToUpper();
					t.ReadToken();
					next = t.PeekToken();
				}
				// Join words without JOIN are an error. No join words and no JOIN ends the join
				// list.
				if (!next.MatchesWord("JOIN"))
				{
					if (type.Length > 0)
					{
						throw t.Fail(MessageFormatter.n("Expected JOIN. Found '{0}'.", next.Text));
					}
					return;
				}
				t.ReadToken();
				SqlToken table = t.ReadToken();
				if (table.IsEmpty())
				{
					throw t.Fail(MessageFormatter.n("Expected table name after JOIN."));
				}
				SchemaEntry join = new SchemaEntry();
				join.Category = type.Length > 0 ? type : "INNER";
				join.Label = table.Text;
				join.Name = this.ParseAlias(t, table.Text) ?? "";
				// ON is optional; without it Source stays null and RenderSql writes no ON clause.
				if (t.PeekToken().MatchesWord("ON"))
				{
					t.ReadToken();
					join.Source = this.ParseCriteria(t);
				}
				this.Joins.Add(join);
			}
		}

		/// <summary>Reads the optional alias of a table and records it.</summary>
		private string ParseAlias(SqlTokenizer t, string table)
		{
			SqlToken next = t.PeekToken();
			// After AS the next token is taken as the alias even if it is a clause word or not an
			// identifier.
			if (next.MatchesWord("AS"))
			{
				t.ReadToken();
				next = t.PeekToken();
			}
			else if (next.Kind != ArgumentKind.Identifier || next.IsEmpty() || IsClauseWord(next))
			{
				return null;
			}
			t.ReadToken();
			// The alias is recorded both ways: alias to table in Defaults, table to alias in
			// ParameterValues.
			this.Defaults.e(next.Text, table);
			this.ParameterValues.e(table, next.Text);
			return next.Text;
		}

		private static bool IsClauseWord(SqlToken token)
		{
			foreach (string word in ClauseWords)
			{
				if (token.MatchesWord(word))
				{
					return true;
				}
			}
			return false;
		}

		private static int ParseCount(SqlTokenizer t)
		{
			SqlToken count = t.ReadToken();
			if (count.Kind != ArgumentKind.Number)
			{
				throw t.Fail(MessageFormatter.n("Expected a number. Found '{0}'.", count.Text));
			}
			// int.Parse throws OverflowException for a number outside the int range, such as
			// 99999999999.
			return int.Parse(count.Text);
		}
	}
}
