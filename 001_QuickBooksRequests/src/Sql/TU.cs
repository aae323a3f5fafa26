namespace QuickBooksRequests
{
	/// <summary>
	/// The parsed CACHE (or REPLICATE) statement:
	/// CACHE BEGIN|COMMIT|ROLLBACK [TRANSACTION] id, or
	/// CACHE|REPLICATE [table] [TRANSACTION id] [RENAME TO table] [[WITH] option [,] ...]
	/// [EXCLUDE [COLUMNS] (column, ...)] [SELECT ... | GETDELETED ...].
	/// Options: TRUNCATE (Y), SCHEMA ONLY (s), DROP EXISTING (N), AUTOCOMMIT (x),
	/// ALTER SCHEMA (k), CONTINUE ON ERROR (W), UPDATE ONLY, SKIP BACKFILL, SKIP DELETES.
	/// Prefix is the cache table (by default the table of the query r).
	/// </summary>
	internal class TU : SelectQuery
	{
		private static readonly string[] Options = new string[] { "TRUNCATE", "SCHEMAONLY", "DROPEXISTING", "AUTOCOMMIT", "ALTERSCHEMA", "CONTINUEONERROR", "UPDATEONLY", "SKIPBACKFILL", "SKIPDELETES" };

		/// <summary>The query whose rows are cached.</summary>
		public SelectQuery r;
		/// <summary>Transaction id.</summary>
		public string l;
		/// <summary>BEGIN, COMMIT, ROLLBACK of the transaction l.</summary>
		public bool B, P, V;
		/// <summary>New name of the cache table.</summary>
		public string ael;
		public bool Y, s, N, x, k, W;
		public bool UpdateOnly, SkipBackfill, SkipDeletes;
		internal bool Replicate;
		private ItemList<string> excluded = new ItemList<string>();

		public TU(SqlTokenizer t, bool replicate)
		{
			this.Replicate = replicate;
			SqlToken token = t.ReadToken();
			if (token.MatchesWord("BEGIN") || token.MatchesWord("COMMIT") || token.MatchesWord("ROLLBACK"))
			{
				this.B = token.MatchesWord("BEGIN");
				this.P = token.MatchesWord("COMMIT");
				this.V = token.MatchesWord("ROLLBACK");
				token = t.ReadToken();
				if (token.MatchesWord("TRANSACTION"))
				{
					token = t.ReadToken();
				}
				this.l = token.Text;
				return;
			}
			if (!token.IsEmpty() && token.Kind == ArgumentKind.Identifier && !IsKeyword(token) && !IsOptionWord(token))
			{
				this.Keyword = token;
				this.Prefix = token.Text;
				token = t.ReadToken();
			}
			while (!token.IsEmpty())
			{
				if (token.MatchesWord("TRANSACTION"))
				{
					this.l = t.ReadToken().Text;
					token = t.ReadToken();
				}
				else if (token.MatchesWord("RENAME"))
				{
					t.ExpectWord("TO");
					this.ael = t.ReadToken().Text;
					token = t.ReadToken();
				}
				else if (token.MatchesWord("WITH") || token.Equals(","))
				{
					token = t.ReadToken();
				}
				else if (token.MatchesWord("EXCLUDE"))
				{
					if (t.PeekToken().MatchesWord("COLUMNS"))
					{
						t.ReadToken();
					}
					t.ExpectToken("(");
					for (token = t.ReadToken(); !token.Equals(")"); token = t.ReadToken())
					{
						if (token.IsEmpty())
						{
							throw t.Fail(MessageFormatter.n("Expected ')' but statement ended prematurely."));
						}
						if (!token.Equals(","))
						{
							this.excluded.Add(token.Text);
						}
					}
					token = t.ReadToken();
				}
				else if (token.MatchesWord("SELECT"))
				{
					this.r = new QueryDescriptor(t);
					break;
				}
				else if (token.MatchesWord("GETDELETED"))
				{
					this.r = new GetDeletedStatement(t);
					break;
				}
				else
				{
					token = this.ParseOption(t, token);
				}
			}
			if (this.Prefix.Length == 0 && this.r != null)
			{
				this.Keyword = this.r.Keyword;
				this.Prefix = this.r.Prefix;
			}
		}

		/// <summary>Whether the statement is a transaction command.</summary>
		public bool Q()
		{
			return this.B || this.P || this.V;
		}

		/// <summary>Whether the statement renames the cache table.</summary>
		public bool I()
		{
			return !string.IsNullOrEmpty(this.ael);
		}

		public string TableName
		{
			get { return this.Prefix; }
		}

		public SelectQuery SourceQuery
		{
			get { return this.r; }
		}

		public bool AlterSchema
		{
			get { return this.k; }
		}

		/// <summary>The columns of the table not to cache.</summary>
		public FieldSet<string> GetExcludedColumns(string table)
		{
			FieldSet<string> result = new FieldSet<string>();
			foreach (string column in this.excluded)
			{
				int dot = column.LastIndexOf('.');
				if (dot < 0)
				{
					result.Add(column);
				}
				else if (TextHelper.W(column.Substring(0, dot), table))
				{
					result.Add(column.Substring(dot + 1));
				}
			}
			return result;
		}

		/// <summary>Reads the words of one option; returns the token after them.</summary>
		private SqlToken ParseOption(SqlTokenizer t, SqlToken token)
		{
			string option = token.Text.ToUpper();
			while (OptionStartingWith(option) != null && OptionStartingWith(option) != option && !t.PeekToken().IsEmpty())
			{
				token = t.ReadToken();
				option += token.Text.ToUpper();
			}
			switch (OptionStartingWith(option) == option ? option : "")
			{
				case "TRUNCATE":
					this.Y = true;
					break;
				case "SCHEMAONLY":
					this.s = true;
					break;
				case "DROPEXISTING":
					this.N = true;
					break;
				case "AUTOCOMMIT":
					this.x = true;
					break;
				case "ALTERSCHEMA":
					this.k = true;
					break;
				case "CONTINUEONERROR":
					this.W = true;
					break;
				case "UPDATEONLY":
					this.UpdateOnly = true;
					break;
				case "SKIPBACKFILL":
					this.SkipBackfill = true;
					break;
				case "SKIPDELETES":
					this.SkipDeletes = true;
					break;
				default:
					throw t.Fail(MessageFormatter.n("Unexpected '{0}'.", token.Text));
			}
			return t.ReadToken();
		}

		/// <summary>The option whose words (written together) start with the text, or null.</summary>
		private static string OptionStartingWith(string text)
		{
			foreach (string option in Options)
			{
				if (option.StartsWith(text.ToUpper()))
				{
					return option;
				}
			}
			return null;
		}

		private static bool IsOptionWord(SqlToken token)
		{
			foreach (string word in new string[] { "TRUNCATE", "SCHEMA", "DROP", "AUTOCOMMIT", "ALTER", "CONTINUE", "UPDATE", "SKIP" })
			{
				if (token.MatchesWord(word))
				{
					return true;
				}
			}
			return false;
		}

		private static bool IsKeyword(SqlToken token)
		{
			return token.MatchesWord("WITH") || token.MatchesWord("SELECT") || token.MatchesWord("GETDELETED") || token.MatchesWord("TRANSACTION") || token.MatchesWord("RENAME") || token.MatchesWord("EXCLUDE");
		}
	}
}
