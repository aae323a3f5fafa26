using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// A parsed SQL statement: its text, its kind and its body (A). A statement that does not
	/// parse keeps its text and the parse error (t()) and has no body. The accessors return the
	/// body as the statement class it is, or null: e() SELECT, D() INSERT, v() UPSERT,
	/// l() UPDATE, I() DELETE, Q() GETDELETED, W() CREATE TABLE, H() DROP TABLE, O() CACHE,
	/// x() REPLICATE, Yn() EXEC, YY() {call ...}, YB() METAQUERY, Yp() MEMORYQUERY,
	/// Ym() LOADMEMORYQUERY, Z() RESET/SET, Yf() updategram, J() comment only.
	/// </summary>
	internal class SqlStatement
	{
		/// <summary>
		/// Order matters: ParseBody reduces Prefix to the table name only for kinds before
		/// Updategram. MAX is the kind of every statement without one of its own, such as EXEC,
		/// CREATE or a comment-only text.
		/// </summary>
		internal enum StatementKind
		{
			Select,
			INSERT,
			UPDATE,
			DELETE,
			NEW,
			GETDELETED,
			SUBMIT,
			REMOVE,
			Updategram,
			MAX
		}

		/// <summary>
		/// This is per thread, so concurrent parses don't share it. NormalizeName reads it while a
		/// body is parsed, and Build sets and restores it around each parse.
		/// </summary>
		[ThreadStatic]
		private static bool preserveNames;

		public SelectQuery A;
		private string text;
		private StatementKind kind;
		private Exception error;
		private bool callEscape;

		public SqlStatement(string sql, SelectQuery body, StatementKind kind)
		{
			this.text = sql;
			this.A = body;
			this.kind = kind;
		}

		/// <summary>Parses one statement; a parse error is kept in t().</summary>
		public static SqlStatement E(string sql)
		{
			return Build(sql, false, false);
		}

		/// <summary>Parses one statement; throws on a parse error.</summary>
		public static SqlStatement Parse(string sql)
		{
			return Build(sql, true, false);
		}

		/// <summary>Parses the statements of a command text separated by ';'.</summary>
		public static SqlStatement[] Parse(string sql, bool preserveNameHierarchy)
		{
			ItemList<SqlStatement> result = new ItemList<SqlStatement>();
			foreach (string part in Split(sql))
			{
				result.Add(Build(part, false, preserveNameHierarchy));
			}
			// Text that splits into nothing, such as only blanks and ';', is still parsed once as
			// a whole, so the array always holds at least one statement.
			if (result.Count == 0)
			{
				result.Add(Build(sql, false, preserveNameHierarchy));
			}
			return result.ToArray();
		}

		public static SqlStatement Create(string sql, bool preserveNameHierarchy)
		{
			return Build(sql, true, preserveNameHierarchy);
		}

		public static SqlStatement B(string sql, bool preserveNameHierarchy)
		{
			return Build(sql, true, preserveNameHierarchy);
		}

		public static SqlStatement FromText(string sql)
		{
			return Build(sql, true, false);
		}

		/// <summary>Wraps a parsed body.</summary>
		public static SqlStatement N(SelectQuery body)
		{
			return new SqlStatement(body.ToSql(), body, KindOf(body));
		}

		/// <summary>Wraps a parsed body rendered in the given dialect.</summary>
		public static SqlStatement n(SelectQuery body, ReplicationMode mode)
		{
			return new SqlStatement(body.RenderSql(mode), body, KindOf(body));
		}

		/// <summary>Whether the SQL text is a query that returns rows.</summary>
		public static bool h(string sql)
		{
			SqlTokenizer tokenizer = new SqlTokenizer(sql);
			SqlToken first = tokenizer.ReadToken();
			while (first.Kind == ArgumentKind.Comment)
			{
				first = tokenizer.ReadToken();
			}
			return first.MatchesWord("SELECT");
		}

		/// <summary>The column alias used for an unquoted name: the name without its table
		/// qualifier, unless the name hierarchy is preserved.</summary>
		public static string NormalizeName(string name)
		{
			int dot = name.LastIndexOf('.');
			// A name without a dot, or ending in one, is kept whole. "Customers.Name" gives
			// "Name".
			if (preserveNames || dot < 0 || dot == name.Length - 1)
			{
				return name;
			}
			return name.Substring(dot + 1);
		}

		private static SqlStatement Build(string sql, bool strict, bool preserve)
		{
			// The kind stays MAX unless a branch of ParseBody sets it.
			SqlStatement statement = new SqlStatement(sql, null, StatementKind.MAX);
			bool saved = preserveNames;
			// The setting is restored in finally, so a nested parse or a failure leaves the
			// caller's setting in place.
			preserveNames = preserve;
			try
			{
				statement.ParseBody();
			}
			catch (Exception ex)
			{
				if (strict)
				{
					throw;
				}
				// A body half built before the error is dropped, so every accessor returns null.
				statement.A = null;
				statement.error = ex;
			}
			finally
			{
				preserveNames = saved;
			}
			return statement;
		}

		private void ParseBody()
		{
			// Text starting with '<' is an updategram and is kept raw, not tokenized.
			if (this.text.TrimStart().StartsWith("<"))
			{
				this.A = new RawSqlFragment(this.text);
				this.kind = StatementKind.Updategram;
				return;
			}
			SqlTokenizer t = new SqlTokenizer(this.text);
			SqlToken first = t.ReadToken();
			while (first.Kind == ArgumentKind.Comment)
			{
				first = t.ReadToken();
			}
			// Text of only comments, or nothing, becomes a raw fragment with kind MAX, which J()
			// returns.
			if (first.IsEmpty())
			{
				this.A = new RawSqlFragment(this.text);
			}
			else if (first.Equals(SqlToken.OpenBrace))
			{
				this.A = ParseCall(t);
				this.callEscape = true;
			}
			else if (first.MatchesWord("SELECT"))
			{
				this.A = new QueryDescriptor(t);
				this.kind = StatementKind.Select;
			}
			else if (first.MatchesWord("INSERT"))
			{
				this.A = new DefaultInsertStatement(t);
				this.kind = StatementKind.INSERT;
			}
			else if (first.MatchesWord("UPSERT"))
			{
				this.A = new UpsertStatement(t);
				this.kind = StatementKind.NEW;
			}
			else if (first.MatchesWord("UPDATE"))
			{
				this.A = new UpdateStatement(t);
				this.kind = StatementKind.UPDATE;
			}
			else if (first.MatchesWord("DELETE"))
			{
				this.A = new DeleteStatement(t);
				this.kind = StatementKind.DELETE;
			}
			else if (first.MatchesWord("GETDELETED"))
			{
				this.A = new GetDeletedStatement(t);
				this.kind = StatementKind.GETDELETED;
			}
			else if (first.MatchesWord("EXEC") || first.MatchesWord("EXECUTE"))
			{
				this.A = new ExecuteProcedureStatement(t);
			}
			else if (first.MatchesWord("CREATE"))
			{
				this.A = new CreateTableSpec(t);
			}
			else if (first.MatchesWord("DROP"))
			{
				this.A = new DropTableStatement(t);
			}
			else if (first.MatchesWord("CACHE") || first.MatchesWord("REPLICATE"))
			{
				// CACHE and REPLICATE share one class; the flag is what O() and x() tell apart.
				this.A = new TU(t, first.MatchesWord("REPLICATE"));
			}
			else if (first.MatchesWord("METAQUERY"))
			{
				this.A = new MetaQueryStatement(t);
			}
			else if (first.MatchesWord("MEMORYQUERY"))
			{
				this.A = new MemoryQueryStatement(t);
			}
			else if (first.MatchesWord("LOADMEMORYQUERY"))
			{
				this.A = new LoadMemoryQueryStatement(t);
			}
			else if (first.MatchesWord("RESET") || first.MatchesWord("SET"))
			{
				this.A = new xU(t, first.MatchesWord("RESET"));
			}
			else if (first.Kind != ArgumentKind.Identifier || !t.ReadToken().IsEmpty())
			{
				throw t.Fail(MessageFormatter.n("Unknown statement {0}.", first.Text));
			}
			// Only the six kinds set above are below Updategram, and each of those branches sets
			// A.
			if (this.kind < StatementKind.Updategram)
			{
				this.A.Prefix = TableName(this.A.Prefix);
			}
		}

		/// <summary>The table of a name qualified by its schema (QuickBooks.Customers, as GetSchemaTable reports it and
		/// QuickBooksCommandBuilder writes it): the part after the last dot.</summary>
		internal static string TableName(string name)
		{
			// "QuickBooks.Customers" gives "Customers". A name without a dot gives LastIndexOf -1
			// and is returned whole.
			return name.Substring(name.LastIndexOf('.') + 1);
		}

		/// <summary>Parses the ODBC escape {call name[(value, ...)]}.</summary>
		private static ExecuteProcedureStatement ParseCall(SqlTokenizer t)
		{
			t.ExpectWord("CALL");
			ExecuteProcedureStatement call = new ExecuteProcedureStatement();
			call.Keyword = t.ExpectIdentifier();
			call.Prefix = call.Keyword.Text;
			SqlToken token = t.ReadToken();
			// Each argument becomes a column named "@0", "@1", ... in order; commas are skipped.
			if (token.Equals("("))
			{
				token = t.ReadToken();
				while (!token.Equals(")"))
				{
					if (token.IsEmpty())
					{
						throw t.Fail(MessageFormatter.n("Expected ')' but statement ended prematurely."));
					}
					if (!token.Equals(","))
					{
						if (token.Equals(SqlToken.Placeholder))
						{
							// A '?' placeholder becomes an identifier with the same "@n" name as
							// its column, so {call P(?, 5)} gives @0 = @0 and @1 = 5.
							token = new SqlToken("@" + call.NextParameterIndex, ArgumentKind.Identifier);
						}
						call.Columns.Add(new ColumnRef("@" + call.NextParameterIndex++, "", token));
					}
					token = t.ReadToken();
				}
				token = t.ReadToken();
			}
			// A call without parentheses must be followed directly by the closing brace.
			if (!token.Equals(SqlToken.CloseBrace))
			{
				throw t.Fail(MessageFormatter.n("Expected the closing brace. Found: {0}", token.Text));
			}
			return call;
		}

		/// <summary>Splits a command text at the ';' that are outside quotes and comments.</summary>
		private static ItemList<string> Split(string sql)
		{
			ItemList<string> parts = new ItemList<string>();
			// An updategram is one statement, and its text is never split.
			if (sql.TrimStart().StartsWith("<"))
			{
				parts.Add(sql);
				return parts;
			}
			int start = 0;
			char quote = '\0';
			for (int i = 0; i < sql.Length; i++)
			{
				char c = sql[i];
				if (quote != '\0')
				{
					// Inside a quote, only the matching close ends it. A doubled quote closes and
					// reopens, which leaves the state right.
					if (c == quote)
					{
						quote = '\0';
					}
				}
				else if (c == '\'' || c == '"' || c == '`')
				{
					quote = c;
				}
				else if (c == '[')
				{
					// A bracketed name ends at ']'.
					quote = ']';
				}
				else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
				{
					int end = sql.IndexOf("*/", i + 2);
					i = end < 0 ? sql.Length : end + 1;
				}
				else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
				{
					int end = sql.IndexOf('\n', i + 2);
					// This stops on the '\n', which the increment then passes, so a ';' in a line
					// comment is ignored.
					i = end < 0 ? sql.Length : end;
				}
				else if (c == ';')
				{
					AddPart(parts, sql.Substring(start, i - start));
					start = i + 1;
				}
			}
			AddPart(parts, sql.Substring(start));
			return parts;
		}

		private static void AddPart(ItemList<string> parts, string part)
		{
			// Blank parts between ';' are dropped, and kept parts are trimmed.
			if (part.Trim().Length > 0)
			{
				parts.Add(part.Trim());
			}
		}

		private static StatementKind KindOf(SelectQuery body)
		{
			if (body is QueryDescriptor)
			{
				return StatementKind.Select;
			}
			// UpsertStatement is tested before InsertStatement, so a body of both types reports
			// NEW.
			if (body is UpsertStatement)
			{
				return StatementKind.NEW;
			}
			if (body is InsertStatement)
			{
				return StatementKind.INSERT;
			}
			if (body is UpdateStatement)
			{
				return StatementKind.UPDATE;
			}
			if (body is DeleteStatement)
			{
				return StatementKind.DELETE;
			}
			if (body is GetDeletedStatement)
			{
				return StatementKind.GETDELETED;
			}
			return StatementKind.MAX;
		}

		/// <summary>The statement text as written.</summary>
		public string n()
		{
			return this.text;
		}

		public string GetText()
		{
			return this.text;
		}

		public string GetQueryText()
		{
			return this.text;
		}

		/// <summary>The statement rendered from its (possibly changed) body.</summary>
		public string Yg()
		{
			string sql = this.A == null ? null : this.A.ToSql();
			// Falls back to the original text when there is no body or the body renders empty.
			return string.IsNullOrEmpty(sql) ? this.text : sql;
		}

		/// <summary>The statement rendered with its column aliases.</summary>
		public string GetAliasedText()
		{
			return this.Yg();
		}

		/// <summary>The statement as originally written, parsed again.</summary>
		public SqlStatement Yt()
		{
			// Parsed without throwing; a failure shows in the result's t().
			return E(this.text);
		}

		/// <summary>The parse error, if the statement did not parse.</summary>
		public Exception t()
		{
			return this.error;
		}

		public StatementKind B()
		{
			return this.kind;
		}

		public SelectQuery GetStatement()
		{
			return this.A;
		}

		public QueryDescriptor e()
		{
			return this.A as QueryDescriptor;
		}

		public QueryDescriptor GetSelect()
		{
			return this.e();
		}

		public QueryDescriptor GetSelectQuery()
		{
			return this.e();
		}

		public QueryDescriptor GetSelectStatement()
		{
			return this.e();
		}

		public QueryDescriptor GetDescriptor()
		{
			return this.e();
		}

		public QueryDescriptor OuterSelect
		{
			get { return this.e(); }
		}

		/// <summary>The sub-select of the FROM clause.</summary>
		public QueryDescriptor GetInnerQuery()
		{
			return this.e() == null ? null : this.e().u;
		}

		public DefaultInsertStatement D()
		{
			return this.A as DefaultInsertStatement;
		}

		public DefaultInsertStatement GetInsert()
		{
			return this.D();
		}

		public UpsertStatement v()
		{
			return this.A as UpsertStatement;
		}

		public UpsertStatement GetUpsert()
		{
			return this.v();
		}

		/// <summary>MERGE is the UPSERT statement.</summary>
		public UpsertStatement GetMerge()
		{
			return this.v();
		}

		public UpdateStatement l()
		{
			return this.A as UpdateStatement;
		}

		public UpdateStatement GetUpdate()
		{
			return this.l();
		}

		public DeleteStatement I()
		{
			return this.A as DeleteStatement;
		}

		public DeleteStatement GetDelete()
		{
			return this.I();
		}

		public GetDeletedStatement Q()
		{
			return this.A as GetDeletedStatement;
		}

		public GetDeletedStatement GetQuery()
		{
			return this.Q();
		}

		public CreateTableSpec W()
		{
			return this.A as CreateTableSpec;
		}

		public DropTableStatement H()
		{
			return this.A as DropTableStatement;
		}

		/// <summary>The CACHE statement.</summary>
		public TU O()
		{
			TU cache = this.A as TU;
			return cache != null && !cache.Replicate ? cache : null;
		}

		/// <summary>The REPLICATE statement.</summary>
		public TU x()
		{
			TU cache = this.A as TU;
			return cache != null && cache.Replicate ? cache : null;
		}

		public TU GetCacheClause()
		{
			return this.x();
		}

		public TU GetTable()
		{
			return this.x();
		}

		public TU Alias
		{
			get { return this.x(); }
		}

		/// <summary>EXEC procedure [@name =] value, ..., or {call procedure(value, ...)}: its arguments are bound alike.</summary>
		public ExecuteProcedureStatement Yn()
		{
			return this.A as ExecuteProcedureStatement;
		}

		/// <summary>{call procedure(value, ...)}</summary>
		public ExecuteProcedureStatement YY()
		{
			// Returns null for EXEC statements, which Yn() also returns.
			return this.callEscape ? this.A as ExecuteProcedureStatement : null;
		}

		/// <summary>Whether the statement calls a stored procedure.</summary>
		public bool p()
		{
			return this.A is ExecuteProcedureStatement;
		}

		public MetaQueryStatement YB()
		{
			return this.A as MetaQueryStatement;
		}

		public MemoryQueryStatement Yp()
		{
			return this.A as MemoryQueryStatement;
		}

		public LoadMemoryQueryStatement Ym()
		{
			return this.A as LoadMemoryQueryStatement;
		}

		/// <summary>The connection option statement (RESET, SET).</summary>
		public xU Z()
		{
			return this.A as xU;
		}

		/// <summary>A statement run before the others of the command.</summary>
		public xU GetPreStatement()
		{
			return this.Z();
		}

		/// <summary>The updategram.</summary>
		public RawSqlFragment Yf()
		{
			// A raw fragment is either an updategram or a comment-only statement; the kind tells
			// them apart.
			return this.kind == StatementKind.Updategram ? this.A as RawSqlFragment : null;
		}

		/// <summary>A statement without effect (only comments).</summary>
		public RawSqlFragment J()
		{
			return this.kind == StatementKind.Updategram ? null : this.A as RawSqlFragment;
		}
	}
}
