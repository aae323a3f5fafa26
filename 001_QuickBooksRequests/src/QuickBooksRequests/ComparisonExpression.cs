/*
 * Turns tokens from a SqlTokenizer into statement objects and writes them back out as SQL text for
 * a given ReplicationMode. Each statement class reads its clauses in its constructor, in a fixed
 * token order, and stores the results in inherited SelectQuery state: Keyword, Prefix, Columns and
 * WhereCondition. RenderSql then passes that state to a TextBuilder. Each '?' placeholder becomes
 * "@" plus NextParameterIndex, which is incremented every time, so the numbers follow the order in
 * which placeholders are parsed. ComparisonExpression and FunctionCall2 describe conditions and
 * function calls, and can fold constant comparisons or calls into literal results.
 */
using System;
using System.Windows.Forms;

namespace QuickBooksRequests
{
	/// <summary>
	/// Each side is either a SqlToken or a FunctionCall2. When a function field is set, it is
	/// rendered in place of the token on that side.
	/// </summary>
	internal class ComparisonExpression: Binding
	{
    
    public FunctionCall2 LeftFunction = null;


    public FunctionCall2 RightFunction = null;

    
    public SqlToken LeftOperand = null;

    /// <summary>
    /// A null or empty Operator makes AppendSql write only the left operand inside the parentheses.
    /// </summary>
    public string Operator = null;

    public SqlToken RightOperand = null;

    /// <summary>
    /// Only rendered when Operator is LIKE or NOT LIKE in any letter case, and only when it is
    /// non-empty.
    /// </summary>
    public string EscapeChar = null;

    public ComparisonExpression()
        : base()
    {
      // Gives the left side an empty H token, so AppendLeftOperand and Evaluate have a token to
      // inspect. RightOperand is left null.
      this.LeftOperand = new SqlToken("", ArgumentKind.H);
    }

    /// <summary>
    /// Chains with an empty H token as RightOperand, which is the empty token ApplyRowValue looks
    /// for before folding RightFunction.
    /// </summary>
    public ComparisonExpression(SqlToken p_lhs, string p_operator, FunctionCall2 p_rhs)
        : this(p_lhs, p_operator, new SqlToken("", ArgumentKind.H))
    {
      this.RightFunction = p_rhs;
    }

    public ComparisonExpression(SqlToken p_lhs, string p_operator, SqlToken p_rhs)
        : base()
    {
      this.LeftOperand = p_lhs;
      this.Operator = p_operator;
      this.RightOperand = p_rhs;
    }

    public ComparisonExpression(SqlToken p_lhs, string p_operator, SqlToken p_rhs, string p_escape)
        : base()
    {
      this.LeftOperand = p_lhs;
      this.Operator = p_operator;
      this.RightOperand = p_rhs;
      this.EscapeChar = p_escape;
    }

    /// <summary>
    /// Passes through the (token, operator, function) constructor, so both operand tokens end up as
    /// empty H tokens and both function fields are set.
    /// </summary>
    public ComparisonExpression(FunctionCall2 p_fnLHS, string p_operator, FunctionCall2 p_fnRHS)
        : this(new SqlToken("", ArgumentKind.H), p_operator, p_fnRHS)
    {
      this.LeftFunction = p_fnLHS;
    }

    public ComparisonExpression(FunctionCall2 p_fnLHS, string p_operator, SqlToken p_rhs)
        : this(new SqlToken("", ArgumentKind.H), p_operator, p_rhs)
    {
      this.LeftFunction = p_fnLHS;
    }

    public override bool IsAlwaysTrue() {
			bool result = false;
      return result;
    }

    /// <summary>
    /// The 4-argument constructor stores the given references directly, so the clone and the
    /// original share the same SqlToken and FunctionCall2 objects. ApplyRowValue setting
    /// RightOperand.Text on one is therefore seen by the other.
    /// </summary>
    public override Binding Clone() {
      ComparisonExpression expr = new ComparisonExpression(this.LeftOperand, this.Operator, this.RightOperand, this.EscapeChar);
      expr.RightFunction = this.RightFunction;
      expr.LeftFunction = this.LeftFunction;
      Binding content = expr;
      return content;
    }

    /// <summary>
    /// The builder receives "(", the left operand, the operator padded with spaces, the right
    /// operand, an optional ESCAPE clause and ")". For example, operator "like" with EscapeChar "\"
    /// gives the pieces "(", left, " LIKE ", right, " ESCAPE '\'", ")".
    /// </summary>
    public override void AppendSql(TextBuilder sb, ReplicationMode mode)
    {
      sb.PL("(");
      this.AppendLeftOperand(sb, mode);
      if ((this.Operator != null && this.Operator.Length > 0))
      {
        if (this.Operator.Equals("<>"))
        {
          sb.PL(" ").PL("!=").PL(" ");
        }
        else
        {
          sb.PL(" ").PL(this.Operator.ToUpper()).PL(" ");
        }
        this.AppendRightOperand(sb, this.RightOperand, mode);
        // The ESCAPE clause comes after the right operand, because in SQL it follows the pattern.
        if ((this.Operator.ToUpper().Equals("LIKE") || this.Operator.ToUpper().Equals("NOT LIKE")))
        {
          if ((this.EscapeChar != null && !this.EscapeChar.Equals("")))
          {
            sb.PL(" ").PL("ESCAPE").PL(" '").PL(this.EscapeChar).PL("'");
          }
        }
      }
      sb.PL(")");
    }

    /// <summary>
    /// LeftFunction wins over LeftOperand. Placeholder tokens go through Render, and other tokens
    /// go through SqlTokenizer.FormatToken.
    /// </summary>
    private void AppendLeftOperand(TextBuilder sb, ReplicationMode mode)
    {
      if (this.LeftFunction != null)
      {
        sb.PL(this.LeftFunction.ToSql(mode));
      }
      else
      {
        if (this.LeftOperand.IsPlaceholder())
        {
          sb.PL(this.LeftOperand.Render(mode));
        }
        else
        {
          sb.PL(SqlTokenizer.FormatToken(this.LeftOperand, mode));
        }
      }
    }

    /// <summary>
    /// The token side uses the rhs argument, but the function check still reads this.RightFunction.
    /// </summary>
    private void AppendRightOperand(TextBuilder sb, SqlToken rhs, ReplicationMode mode)
    {
      if (this.RightFunction != null)
      {
        sb.PL(this.RightFunction.ToSql(mode));
      }
      else
      {
        if (rhs.IsPlaceholder())
        {
          sb.PL(rhs.Render(mode));
        }
        else
        {
          sb.PL(SqlTokenizer.FormatToken(rhs, mode));
        }
      }
    }

    /// <summary>
    /// Replaces a right-hand function call with its computed value when the call's arguments hold
    /// no ColumnRef at any depth. The lookup's EvaluateCall result becomes the text of a J-kind
    /// RightOperand. A null lookup, a null result or an exception leaves the expression unchanged.
    /// </summary>
    public override void ApplyRowValue(IEntityLookup dataReader)
    {
      string ret;
      if (dataReader != null)
      {
        // Folding needs both the empty right token set by the function-taking constructors and a
        // non-null RightFunction.
        if ((this.RightOperand.Equals("") && this.RightFunction != null))
        {
          if (this.RightFunction.W == ColumnKind.D)
          {
            if (HasOnlyConstantArguments(this.RightFunction))
            {
              // Exceptions from EvaluateCall are swallowed, so the call is kept and rendered as
              // SQL.
              try
              {
                ret = dataReader.EvaluateCall(this.RightFunction);
                if (ret != null)
                {
                  // Clearing RightFunction makes AppendRightOperand fall back to the token that
                  // now holds the result.
                  this.RightFunction = null;
                  this.RightOperand.Text = ret;
                  this.RightOperand.Kind = ArgumentKind.J;
                }
              }
              catch (System.Exception)
              {
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Folds a comparison of two literal tokens into a boxed bool, or returns this when it cannot.
    /// Kinds are checked in this order: A on either side gives a numeric comparison, then B a
    /// boolean one, then J a text one. For example, A "3" &lt; A "5" gives true. A "3" = J "x"
    /// turns the J side into NoValue, so the result is this. A double.Parse or bool.Parse failure
    /// is caught and also gives this.
    /// </summary>
    public override object Evaluate(IEntityLookup dataReader)
    {
      object disabledResult;
      if (this.IsLiteral(this.LeftOperand) && this.IsLiteral(this.RightOperand))
      {
        object lhs;
        object rhs;
        object ret = NoValue;
        try
        {
          if (this.LeftOperand.Kind == ArgumentKind.A || this.RightOperand.Kind == ArgumentKind.A)
          {
            lhs = ToNumber(this.LeftOperand);
            rhs = ToNumber(this.RightOperand);
            ret = this.CompareNumbers(lhs, rhs, this.Operator);
          }
          else
          {
            if (this.LeftOperand.Kind == ArgumentKind.B || this.RightOperand.Kind == ArgumentKind.B)
            {
              lhs = ToBoolean(this.LeftOperand);
              rhs = ToBoolean(this.RightOperand);
              ret = CompareBooleans(lhs, rhs, this.Operator);
            }
            else
            {
              if (this.LeftOperand.Kind == ArgumentKind.J || this.RightOperand.Kind == ArgumentKind.J)
              {
                lhs = ToText(this.LeftOperand);
                rhs = ToText(this.RightOperand);
                ret = this.CompareText(lhs, rhs, this.Operator);
              }
            }
          }
        }
        catch (System.Exception e)
        {
        }
        // NoValue is matched by reference, which keeps "could not decide" apart from a real false.
        if (ret != NoValue)
        {
          disabledResult = ret;
        }
        else
        {
          disabledResult = this;
        }
      }
      else
      {
        disabledResult = this;
      }
      return disabledResult;
    }

    /// <summary>
    /// Returns false for a null call and true for a call with no arguments. FunctionCall2 derives
    /// from ColumnRef, so it must be tested first. Otherwise every nested call would count as a
    /// column and reject the whole call.
    /// </summary>
    private static bool HasOnlyConstantArguments(FunctionCall2 fn)
    {
      if (fn != null)
      {
        for (int i = 0; i < fn.Arguments.U(); i++)
        {
          object p = fn.Arguments.t(i);
          if (p is FunctionCall2)
          {
            if (HasOnlyConstantArguments((FunctionCall2)p) == false)
            {
              return false;
            }
          }
          else
          {
            if (p is ColumnRef)
            {
              return false;
            }
          }
        }
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// double.Parse uses the current culture and throws on text that is not a number. The caller
    /// catches that.
    /// </summary>
    private object ToNumber(SqlToken token) {
			if (token.Kind == ArgumentKind.A)
      {
        return double.Parse(token.Text);
      }
      else
      {
        return NoValue;
      }
    }

    /// <summary>
    /// bool.Parse accepts "true" or "false" in any letter case and throws otherwise.
    /// </summary>
    private object ToBoolean(SqlToken token) {
			if (token.Kind == ArgumentKind.B)
      {
        return bool.Parse(token.Text);
      }
      else
      {
        return NoValue;
      }
    }

    private object ToText(SqlToken token) {
			if (token.Kind == ArgumentKind.J)
      {
        return token.Text;
      }
      else
      {
        return NoValue;
      }
    }

    /// <summary>
    /// M counts as a literal here, but the To* converters turn an M token into NoValue, so an M-M
    /// pair never folds.
    /// </summary>
    private bool IsLiteral(SqlToken p)
    {
			bool ret = ((p.Kind == ArgumentKind.A || p.Kind == ArgumentKind.B || p.Kind == ArgumentKind.J)
			             || p.Kind == ArgumentKind.M);
      return ret;
    }

    /// <summary>
    /// IS and IS NOT are decided before the NoValue check. When one side is NoValue, IS gives false
    /// and IS NOT gives true, because the sentinel equals only itself. Operators are matched
    /// exactly and case-sensitively. Any operator not listed gives NoValue.
    /// </summary>
    private object CompareNumbers(object lhs, object rhs, string op)
    {
      if (op.Equals("IS"))
      {
        return lhs.Equals(rhs);
      }
      else
      {
        if (op.Equals("IS NOT"))
        {
          return !lhs.Equals(rhs);
        }
        else
        {
          if ((lhs == NoValue || rhs == NoValue))
          {
            return NoValue;
          }
          double a = (double)lhs;
          double b = (double)rhs;
          // Equality compares the boxed doubles with Equals, so "3" and "3.0" are equal after
          // parsing.
          if (op.Equals("="))
          {
            return lhs.Equals(rhs);
          }
          else
          {
            if ((op.Equals("!=") || op.Equals("<>")))
            {
              return !lhs.Equals(rhs);
            }
            else
            {
              if (op.Equals(">"))
              {
                return a > b;
              }
              else
              {
                if (op.Equals("<"))
                {
                  return a < b;
                }
                else
                {
                  if (op.Equals(">="))
                  {
                    return a >= b;
                  }
                  else
                  {
                    if (op.Equals("<="))
                    {
                      return a <= b;
                    }
                    else
                    {
                      return NoValue;
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Only IS, IS NOT, =, != and &lt;&gt; are defined for booleans. Ordering operators give
    /// NoValue.
    /// </summary>
    private object CompareBooleans(object lhs, object rhs, string op)
    {
      if (op.Equals("IS"))
      {
        return lhs.Equals(rhs);
      }
      else
      {
        if (op.Equals("IS NOT"))
        {
          return !lhs.Equals(rhs);
        }
        else
        {
          if ((lhs == NoValue || rhs == NoValue))
          {
            return NoValue;
          }
          if (op.Equals("="))
          {
            return lhs.Equals(rhs);
          }
          else
          {
            if ((op.Equals("!=") || op.Equals("<>")))
            {
              return !lhs.Equals(rhs);
            }
            else
            {
              return NoValue;
            }
          }
        }
      }
    }

    /// <summary>
    /// A null side gives false for every operator. Equality uses string.Equals, which is ordinal
    /// and case-sensitive. Ordering uses string.CompareTo, which follows the current culture. For
    /// example, "apple" &lt; "banana" gives true.
    /// </summary>
    private object CompareText(object lhs, object rhs, string op)
    {
      if (lhs == null || rhs == null)
      {
        return false;
      }
      if (op.Equals("IS"))
      {
        return lhs.Equals(rhs);
      }
      else
      {
        if (op.Equals("IS NOT"))
        {
          return !lhs.Equals(rhs);
        }
        else
        {
          if ((lhs == NoValue || rhs == NoValue))
          {
            return NoValue;
          }
          string a = lhs.ToString();
          string b = rhs.ToString();
          if (op.Equals("="))
          {
            return lhs.Equals(rhs);
          }
          else
          {
            if ((op.Equals("!=") || op.Equals("<>")))
            {
              return !lhs.Equals(rhs);
            }
            else
            {
              if (op.Equals(">"))
              {
                return a.CompareTo(b) > 0;
              }
              else
              {
                if (op.Equals("<"))
                {
                  return a.CompareTo(b) < 0;
                }
                else
                {
                  if (op.Equals(">="))
                  {
                    return a.CompareTo(b) >= 0;
                  }
                  else
                  {
                    if (op.Equals("<="))
                    {
                      return a.CompareTo(b) <= 0;
                    }
                    else
                    {
                      return NoValue;
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

		/// <summary>
		/// A single shared object used as the "no result" sentinel. It is compared only by
		/// reference.
		/// </summary>
		private static object NoValue = new object();
	}


	/// <summary>
	/// Parses "FROM table" followed either by "WHERE EXISTS SELECT ..." or by an ordinary WHERE
	/// clause and select names.
	/// </summary>
	internal	class DeleteStatement: SelectQuery
	{
		private QueryDescriptor existsQuery = null;

		public DeleteStatement()
			: base()
		{
		}

		public DeleteStatement(SqlTokenizer tokenizer)
      : base()
		{
			this.ParseFromClause(tokenizer);
			// The EXISTS test reads up to two tokens. Restoring the position lets ParseWhere see
			// the WHERE again when the test fails.
			int position = tokenizer.Position();
			if ((tokenizer.ReadToken().Equals("WHERE") && tokenizer.ReadToken().Equals("EXISTS")))
			{
				// SELECT is consumed here, and QueryDescriptor parses the rest of the subquery.
				tokenizer.ExpectWord("SELECT");
				this.existsQuery = new QueryDescriptor(tokenizer);
			}
			else
			{
				tokenizer.RestorePosition(position);
				this.ParseWhere(tokenizer, true);
				this.ParseSelectNames(tokenizer);
			}
		}

		/// <summary>
		/// Returns a blank statement. The table name is not copied, unlike
		/// DropTableStatement.CreateEmpty.
		/// </summary>
		protected internal override SelectQuery CreateEmpty()
		{
			SelectQuery stmt = new DeleteStatement();
			return stmt;
		}

    /// <summary>
    /// The EXISTS subquery takes precedence over WhereCondition, and its rendered text follows "
    /// WHERE EXISTS " with nothing added around it.
    /// </summary>
    public override string RenderSql(ReplicationMode mode) {
			TextBuilder sb = new TextBuilder();
			sb.PL("DELETE FROM ").PL(mode.E(base.Prefix));
			if (this.existsQuery != null)
			{
				sb.PL(" WHERE EXISTS ").PL(this.existsQuery.RenderSql(mode));
			}
			else
			{
				if (this.WhereCondition != null)
				{
					sb.PL(" WHERE ");
					this.WriteWhere(sb, mode);
				}
			}
			string sql = sb.ToString();
      return sql;
    }

		public void ParseFromClause(SqlTokenizer p)
		{
			p.ExpectWord("FROM");
			SqlToken tbl = p.ReadToken();
			if (tbl.IsEmpty())
			{
				throw p.Fail(
          MessageFormatter.n("Expected table name but statement ended prematurely.")
					                        );
			}
			// Keyword keeps the whole token, and Prefix keeps its text, which RenderSql passes to
			// mode.E.
			base.Keyword = tbl;
			base.Prefix = tbl.Text;
		}

		public QueryDescriptor GetExistsSubquery()
		{
			QueryDescriptor expr = this.existsQuery;
			return expr;
		}

		/// <summary>
		/// Same result as GetExistsSubquery, and null when the ordinary WHERE form was parsed.
		/// </summary>
		public QueryDescriptor GetSelectPart()
		{
			return this.GetExistsSubquery();
		}
	}


  internal class DropTableStatement: SelectQuery
  {
		public bool IfExists = false;

		public DropTableStatement()
			: base()
		{
		}

		public DropTableStatement(SqlTokenizer p)
      : base()
		{
			p.ExpectWord("TABLE");
			// The table name, with an optional IF EXISTS, must follow TABLE.
			this.ParseTableName(p);
		}

		private void ParseTableName(SqlTokenizer p)
		{
			SqlToken table = p.ReadToken();
			// After IF, the word EXISTS is required, and the table name is the token after it.
			if (table.Equals("IF"))
			{
				p.ExpectWord("EXISTS");
				this.IfExists = true;
				table = p.ReadToken();
			}
			if (table.IsEmpty())
			{
				throw p.Fail(
				                MessageFormatter.n("Expected table name "
                                  + "but statement ended prematurely."
				                    )
				                  );
			}
			base.Prefix = table.Text;
			base.Keyword = table;
		}

		/// <summary>
		/// Unlike the other statements here, this copy keeps IfExists, Prefix and Keyword.
		/// </summary>
		protected internal override SelectQuery CreateEmpty()
		{
			DropTableStatement stmt = new DropTableStatement();
			stmt.IfExists = this.IfExists;
			stmt.Prefix = base.Prefix;
			stmt.Keyword = base.Keyword;
			SelectQuery copy = stmt;
			return copy;
		}

		/// <summary>
		/// The builder receives "DROP TABLE ", then " IF EXISTS " when IfExists is set, then the
		/// table name through mode.E.
		/// </summary>
		public override string RenderSql(ReplicationMode mode)
		{
      TextBuilder sb = new TextBuilder();
      sb.PL("DROP TABLE ");
			if (this.IfExists)
			{
				sb.PL(" IF EXISTS ");
			}
			sb.PL(mode.E(base.Prefix));
      string s = sb.ToString();
      return s;
    }
  }


  /// <summary>
  /// Parses a procedure name followed by comma-separated arguments. Each argument becomes one entry
  /// in Columns, holding a name and a value.
  /// </summary>
  internal class ExecuteProcedureStatement: SelectQuery
  {
		public ExecuteProcedureStatement() {
		}

		public ExecuteProcedureStatement(SqlTokenizer p)
      : base()
		{
			this.ParseProcedureName(p);
			this.ParseArguments(p);
		}

		private void ParseProcedureName(SqlTokenizer p)
		{
			SqlToken procName = p.ReadToken();
			if (procName.IsEmpty())
			{
				throw p.Fail(
				                MessageFormatter.n("Expected stored procedure name but statement ended prematurely.")
				                  );
			}
			base.Keyword = procName;
			base.Prefix = procName.Text;
		}

		/// <summary>
		/// An empty first token is consumed and no arguments are read. Otherwise each argument is
		/// either "name = value" or a single token, separated by commas.
		/// </summary>
		private void ParseArguments(SqlTokenizer p)
		{
			if (!p.AtEnd())
			{
				if (p.PeekToken().IsEmpty())
				{
					p.ReadToken();
				}
				else
				{
					while (true)
					{
						// argNameQ ends up as the entry's name and argName as its value.
						SqlToken argNameQ = p.ReadToken();
						SqlToken argName = argNameQ;
						if (argNameQ.IsEmpty())
						{
							throw p.Fail(
							                MessageFormatter.n("Expected parameter=value expression but statement ended prematurely.")
							                  );
						}
						SqlToken next = p.PeekToken();
						// A single token followed by the end or a comma is a positional argument.
						// An H token keeps its text as the name and gets an "@"-prefixed value,
						// unless it is already a placeholder. Any other token becomes the value
						// under the name "@" plus NextParameterIndex.
						if (p.AtEnd() || next.Equals(","))
						{
							if ((argNameQ.Kind == ArgumentKind.H))
							{
								argName = new SqlToken(
								                    argName.IsPlaceholder() ? argName.Text : "@" + argName.Text,
								                    ArgumentKind.H
								                  );
							}
							else
							{
							  argNameQ = new SqlToken(
							    "@" + Convert.ToString( this.NextParameterIndex++),
							    ArgumentKind.H
							  );
							}
						}
						else
						{
							// The named form reads '=' and then the value, and both must be
							// present.
							SqlToken rhs = p.ReadToken();
							argName = p.ReadToken();
							if ((rhs.IsEmpty() || argName.IsEmpty()))
							{
								throw p.Fail(
								                MessageFormatter.n("Expected parameter=value expression but statement ended prematurely.")
								                  );
							}
							if (rhs.Equals("=") == false)
							{
								throw p.Fail(
                  MessageFormatter.n("Expected '=' but found '{0}'.", rhs.Text)
                  );
							}
							// A '?' value gets the next numbered parameter. For example, "a = ?, b
							// = ?" gives @n and @n+1.
							if (argName.Equals(SqlToken.Placeholder))
							{
                argName = new SqlToken(
                  "@" + Convert.ToString(this.NextParameterIndex++),
                  ArgumentKind.H
                  );
							}
						}
						this.Columns.Add(new ColumnRef(argNameQ.Text, "", argName));
						next = p.PeekToken();
						if (next.IsEmpty())
						{
							break;
						}
						// After each argument, only the end of input or a comma may follow. The
						// comma is consumed before the loop repeats.
						if (next.Equals(",") == false)
						{
							throw p.Fail(
							                MessageFormatter.n("Expected ',', found '{0}'", next.Text)
							                  );
						}
						p.ReadToken();
						continue;
					}
				}
			}
		}

    /// <summary>
    /// The builder receives "EXEC ", the name, then each entry's x through mode.E, " = " and its
    /// value, with entries separated by ", ".
    /// </summary>
    public override string RenderSql(ReplicationMode mode)
    {
			TextBuilder sb = new TextBuilder();
			sb.PL("EXEC ").PL(mode.E(base.Prefix)).PL(" ");
			for (int i = 0; i < this.Columns.I(); i++)
			{
				if (i > 0)
				{
					sb.PL(", ");
				}
				sb.PL(mode.E(this.Columns.W(i).x)).PL(" = ");
				if (this.Columns.W(i).w.IsPlaceholder())
				{
					sb.PL(this.Columns.W(i).w.Render(mode));
				}
				else
				{
					sb.PL(SqlTokenizer.FormatToken(this.Columns.W(i).w, mode));
				}
			}
      string rs = sb.ToString();
      return rs;
    }
  }


  /// <summary>
  /// The constructor and Clone set W to ColumnKind.D, which is the kind ApplyRowValue requires
  /// before it folds a call.
  /// </summary>
  internal class FunctionCall2: ColumnRef
  {
		public LineItemList Arguments = new LineItemList();
		/// <summary>
		/// ToSql reuses this per-instance builder and calls I(0) on it before each use.
		/// </summary>
		private TextBuilder sqlBuilder = new TextBuilder();

		public FunctionCall2(string name)
      : base(name)
		{
			this.W = ColumnKind.D;
		}

		public override ColumnRef Clone()
		{
			FunctionCall2 tq = new FunctionCall2("");
			tq.K = this.K;
			tq.x = this.x;
			tq.f = this.f;
			tq.w = this.w;
			// The clone gets a new LineItemList built from this one, rather than the same list
			// object.
			tq.Arguments = new LineItemList(this.Arguments);
			tq.W = ColumnKind.D;
			ColumnRef rs = tq;
			return rs;
		}

		/// <summary>
		/// A CAST call is written as its first argument (a nested call, or a column's x through
		/// mode.E), then " AS ", then argument 1. Argument 2 is added in parentheses unless it is
		/// "-1". For example, arguments col, VARCHAR and 10 give the pieces col AS VARCHAR(10). All
		/// other calls write their arguments separated by "," with no space.
		/// </summary>
		public string ToSql(ReplicationMode mode)
		{
      this.sqlBuilder.I(0);
      this.sqlBuilder.PL(x);
      this.sqlBuilder.PL("(");
      if (TextHelper.W(this.x, "CAST"))
      {
        ColumnRef n = (ColumnRef) this.Arguments.t(0);
        if (n is FunctionCall2)
        {
          this.sqlBuilder.PL(
            ((FunctionCall2)n).ToSql(
              mode
            )
          );
        }
        else
        {
          this.sqlBuilder.PL(
            mode.E(
              n.x
            )
          );
        }
        this.sqlBuilder.PL(" AS ").PL(this.Arguments.t(1));
        if (this.Arguments.t(2).Equals("-1") == false)
        {
          this.sqlBuilder.PL("(").PL(
            this.Arguments.t(2)
          ).PL(")");
        }
      }
      else
      {
		  for (int i = 0; i < Arguments.U(); i++)
		  {
			if (i > 0)
			{
			  sqlBuilder.PL(",");
			}

		    object arg = Arguments.t(i);
			// FunctionCall2 is tested before ColumnRef because it derives from ColumnRef.
			if (arg is FunctionCall2)
			{
				FunctionCall2 call = (FunctionCall2) arg;
				sqlBuilder.PL(call.ToSql(mode));
				continue;
			}
			else
			{
				if (arg is ColumnRef)
				{
					ColumnRef input = (ColumnRef) arg;
					sqlBuilder.PL(mode.E(input.x));
				  continue;
				}
				else
				{
					// Anything that is neither a FunctionCall2 nor a ColumnRef must be a SqlToken,
					// or the cast throws.
					SqlToken token = (SqlToken) arg;
					if (token.Kind == ArgumentKind.J)
					{
					  // Embedded single quotes are doubled, so O'Brien becomes 'O''Brien'.
					  sqlBuilder.PL("'" + token.Text.Replace("'", "''") + "'");
						continue;
					}
					else
					{
						if (token.Kind == ArgumentKind.K)
						{
							sqlBuilder.PL(token.Text);
						  continue;
						}
            else
            {
              // Quoted tokens are wrapped in double quotes without changing their text.
              if (token.IsQuoted)
              {
                sqlBuilder.PL("\"" + token.Text + "\"");
              }
              else
              {
                sqlBuilder.PL(token.Text);
              }
            }
				  }
				}
			}
		 }
      }
			sqlBuilder.PL(")");

	  string sql = sqlBuilder.ToString();
      return sql;
	}

		public ItemList<ColumnRef> O()
		{
			return this.GetArgumentNodes();
		}

		/// <summary>
		/// Keeps ColumnRef arguments, nested calls included, in argument order. It does not descend
		/// into nested calls, and it drops SqlToken arguments.
		/// </summary>
		public ItemList<ColumnRef> GetArgumentNodes()
		{
			ItemList<ColumnRef> path = new ItemList<ColumnRef>();
			foreach (object i in this.Arguments)
			{
				if ((i is ColumnRef))
				{
					path.Add((ColumnRef)i);
				}
			}
      ItemList<ColumnRef> result = path;
			return result;
		}

		/// <summary>
		/// Joins x values with "_" depth-first. For example, f with arguments column a, g(b) and a
		/// token gives "f_a_g_b", because tokens are skipped.
		/// </summary>
		public static string ToFlatName(FunctionCall2 p)
		{
			TextBuilder rsBuilder = new TextBuilder();
			rsBuilder.PL(p.x);
			for (int i = 0; i < p.Arguments.U(); i++)
			{
				object curArg = p.Arguments.t(i);
				if ((curArg is FunctionCall2))
				{
					rsBuilder.PL("_" + ToFlatName((FunctionCall2)curArg));
				}
				else
				{
					if ((curArg is ColumnRef))
					{
						rsBuilder.PL("_" + ((ColumnRef)curArg).x);
					}
				}
			}
      string ret = rsBuilder.ToString();
			return ret;
		}
	}


	/// <summary>
	/// Parses "FROM table", optionally followed by "WHERE criteria".
	/// </summary>
	internal class GetDeletedStatement: SelectQuery
	{
		public GetDeletedStatement() {
		}

		public GetDeletedStatement(SqlTokenizer p)
      : base()
		{
			p.ExpectWord("FROM");
			this.ParseTableName(p);
			this.ParseWhereClause(p);
		}

		private void ParseWhereClause(SqlTokenizer p)
		{
			// An empty token ends the statement. Any other token must be WHERE, or ExpectWord
			// rejects it.
			SqlToken condWord = p.PeekToken();
			if (condWord.IsEmpty()) {
				return;
      }
			p.ExpectWord("WHERE");
			this.WhereCondition = this.ParseCriteria(p);
		}

		/// <summary>
		/// The name is peeked and checked before it is consumed, so "GETDELETED FROM WHERE ..."
		/// fails here.
		/// </summary>
		private void ParseTableName(SqlTokenizer p)
		{
			SqlToken table = p.PeekToken();
			if (table.IsEmpty())
			{
				throw p.Fail(MessageFormatter.n("Expected table name but statement ended prematurely.")
				                  );
			}
			if (table.Equals("WHERE"))
			{
				throw p.Fail(MessageFormatter.n("Expected table name before WHERE keyword.")
				                  );
			}
			base.Keyword = table;
			base.Prefix = table.Text;
			p.ReadToken();
		}

		protected internal override SelectQuery CreateEmpty()
		{
			SelectQuery stmt = new GetDeletedStatement();
			return stmt;
		}

		public override string RenderSql(ReplicationMode mode)
		{
			TextBuilder sb = new TextBuilder();
			sb.PL("GETDELETED FROM ").PL(mode.E(base.Prefix));
			if (this.WhereCondition != null)
			{
				sb.PL(" WHERE ");
				// The condition writes itself through its own AppendSql, rather than through
				// WriteWhere.
				this.WhereCondition.AppendSql(sb, mode);
			}
			string s = sb.ToString();
      return s;
    }
	}


	/// <summary>
	/// Parses "INTO table", then DEFAULT VALUES or a column list, then either a SELECT or a VALUES
	/// list.
	/// </summary>
	internal class InsertStatement: SelectQuery
	{
		private QueryDescriptor selectQuery = null;
		/// <summary>
		/// Keyword2 is the first word RenderSql writes.
		/// </summary>
		protected internal string Keyword2 = "INSERT";

		public InsertStatement() {
		}

		public InsertStatement(SqlTokenizer tokenizer)
      : base()
		{
			this.ParseIntoTable(tokenizer);
			if (this.ParseDefaultValues(tokenizer) == false)
			{
				this.ParseColumnList(tokenizer);
			}
			SqlToken next = tokenizer.PeekToken();
			if (next.Equals("SELECT"))
			{
				tokenizer.ReadToken();
				this.selectQuery = new QueryDescriptor(tokenizer);
				// The insert and select column lists must be the same length. Each insert column's
				// x is copied into the matching select column's f, and '*' on either side is
				// rejected.
				if (this.selectQuery.Columns.I() != this.Columns.I())
				{
					throw tokenizer.Fail(MessageFormatter.n("SQL column count does not match."));
				}
				for (int i = 0; i < this.Columns.I(); i++)
				{
					if (this.Columns.W(i).x.Equals("*") || this.selectQuery.Columns.W(i).x.Equals("*"))
          {
						// This error comes from MessageFormatter.i rather than tokenizer.Fail.
						throw MessageFormatter.i("QueryException", "Column name '*' cannot be used for INSERT-SELECT query.");
					}
					this.selectQuery.Columns.W(i).f = this.Columns.W(i).x;
				}
			}
			else
			{
				this.ParseValues(tokenizer);
				this.ParseSelectNames(tokenizer);
			}
		}

		protected internal override SelectQuery CreateEmpty()
		{
			SelectQuery stmt = new InsertStatement();
			return stmt;
		}

		/// <summary>
		/// A column list is written only when Columns has entries. Then comes the SELECT, or "
		/// DEFAULT VALUES" when IsAllColumns is set, or otherwise a VALUES list built from each
		/// column's w.
		/// </summary>
		public override string RenderSql(ReplicationMode mode)
		{
			TextBuilder sb = new TextBuilder();
			sb.PL(this.Keyword2).PL(" INTO ").PL(mode.E(base.Prefix));
			if (this.Columns.I() > 0)
			{
				sb.PL(" (");
				for (int i = 0; i < this.Columns.I(); i++)
				{
					if (i > 0)
					{
						sb.PL(", ");
					}
					sb.PL(mode.E(this.Columns.W(i).x));
				}
				sb.PL(")");
			}
			if (this.selectQuery != null)
			{
				sb.PL(" ").PL(this.selectQuery.RenderSql(mode));
			}
			else
			{
				if (this.IsAllColumns)
				{
					sb.PL(" DEFAULT VALUES");
				}
				else
				{
					if (this.Columns.I() > 0)
					{
						sb.PL(" VALUES (");
						for (int i = 0; i < this.Columns.I(); i++)
						{
							if (i > 0)
							{
								sb.PL(", ");
							}
							if (this.Columns.W(i).w.IsPlaceholder())
							{
								sb.PL(this.Columns.W(i).w.Render(mode));
							}
							else
							{
								sb.PL(SqlTokenizer.FormatToken(this.Columns.W(i).w, mode));
							}
						}
						sb.PL(")");
					}
				}
			}
			string rs = sb.ToString();
      return rs;
    }

		public void ParseIntoTable(SqlTokenizer p)
		{
			p.ExpectWord("INTO");
			SqlToken tbl = p.ReadToken();
			if (tbl.IsEmpty())
			{
				throw p.Fail(MessageFormatter.n("Expected table name but statement ended prematurely.")
				                  );
			}
			base.Keyword = tbl;
			base.Prefix = tbl.Text;
		}

		/// <summary>
		/// DEFAULT must be followed by VALUES. It sets IsAllColumns, and the column list is then
		/// skipped.
		/// </summary>
		public bool ParseDefaultValues(SqlTokenizer p)
		{
			SqlToken word = p.PeekToken();
			if (word.Equals("DEFAULT"))
			{
				p.ReadToken();
				p.ExpectWord("VALUES");
				this.IsAllColumns = true;
				return true;
			}
			else
			{
				return false;
			}
		}

		public void ParseColumnList(SqlTokenizer p)
		{
			if (p.ReadToken().Equals("(") == false)
			{
				throw p.Fail(
				                MessageFormatter.n("Expected '('. Found: {0}", p.Current())
				                  );
			}
			// ParseColumns fills Columns up to ")". ParseValues relies on that list.
			this.ParseColumns(p, ")");
		}

		public void ParseValues(SqlTokenizer p)
		{
			if (p.ReadToken().Equals("VALUES") == false)
			{
				throw p.Fail(
				                MessageFormatter.n("Expected 'VALUES'. Found: {0}", p.Current())
				                  );
			}
			if (p.ReadToken().Equals("(") == false)
			{
				throw p.Fail(
				                MessageFormatter.n("Expected '('. Found: {0}", p.Current())
				                  );
			}
			int i = 0;
			while (true)
			{
				SqlToken val = p.ReadToken();
				if (val.IsEmpty())
				{
					throw p.Fail(
					                MessageFormatter.n("Expected value but statement ended prematurely.")
					                  );
				}
				if (i >= this.Columns.I())
				{
					throw p.Fail(
					                MessageFormatter.n("VALUE clause has more values than the column list.")
					                  );
				}
				if (val.Equals(SqlToken.Placeholder))
				{
          val = new SqlToken(
            "@" + Convert.ToString(this.NextParameterIndex++),
            ArgumentKind.H
            );
				}
				else
				{
					// An N-kind "(" wraps a single value, so "(5)" is stored as 5 and the ")" is
					// required.
					if (val.Kind == ArgumentKind.N && val.Equals("("))
					{
						val = p.ReadToken();
						p.ExpectToken(")");
					}
				}
				this.Columns.W(i).w = val;
				i++;
				val = p.ReadToken();
				if (val == null)
        {
          throw p.Fail(
            MessageFormatter.n(
              "Expected ')' but statement ended prematurely."
              )
            );
				}
				// ")" ends the list. Anything other than a comma between values is an error.
				if (val.Equals(")"))
				{
					break;
				}
				if (val.Equals(",") == false)
				{
					throw p.Fail(
					                MessageFormatter.n("Expected ',', found '{0}'", val)
					                  );
				}
			}
			if (i < this.Columns.I())
			{
				throw p.Fail(
				                MessageFormatter.n("VALUE clause has more values than the column list.")
				                  );
			}
		}

		public QueryDescriptor GetSelectQuery()
		{
			QueryDescriptor expr = this.selectQuery;
			return expr;
		}

		public QueryDescriptor GetSelectPart()
		{
			return this.GetSelectQuery();
		}
	}


	/// <summary>
	/// Sets Keyword2 to "INSERT", and CreateEmpty returns this subclass, so copies keep the type.
	/// </summary>
	internal class DefaultInsertStatement: InsertStatement
	{
		public DefaultInsertStatement()
			: base()
		{
			this.Keyword2 = "INSERT";
		}

		public DefaultInsertStatement(SqlTokenizer p)
      : base(p)
		{
			this.Keyword2 = "INSERT";
		}

		protected internal override SelectQuery CreateEmpty()
		{
			SelectQuery stmt = new DefaultInsertStatement();
			return stmt;
		}
	}


	internal class SchemaEntry
	{
		public string Name = "";
		public string Label = "";
		public string Category = "";
		/// <summary>
		/// The default value starts as SqlToken.Null rather than null.
		/// </summary>
		public SqlToken DefaultValue = SqlToken.Null;
		public Binding Source = null;

		public SchemaEntry() {
		}
	}


  /// <summary>
  /// Takes the next token's text as a query name and writes it back as a J-kind token after
  /// LOADMEMORYQUERY.
  /// </summary>
  internal class LoadMemoryQueryStatement: SelectQuery
  {
		public string QueryName = null;

		public LoadMemoryQueryStatement() {
		}

		public LoadMemoryQueryStatement(SqlTokenizer p)
      : base()
		{
			this.QueryName = p.ReadTokenText();
			this.ParseSelectNames(p);
		}

		public override string RenderSql(ReplicationMode mode)
		{
			string sql = "LOADMEMORYQUERY " + SqlTokenizer.FormatToken(new SqlToken(this.QueryName, ArgumentKind.J), mode);
      return sql;
    }

		protected internal override SelectQuery CreateEmpty()
		{
			SelectQuery stmt = new LoadMemoryQueryStatement();
			return stmt;
		}
	}


	/// <summary>
	/// Holds a name and an alias. The name is written as an H token and the alias as a J token.
	/// </summary>
	internal class MemoryQueryStatement: SelectQuery
	{
		public string Alias = null;

		public MemoryQueryStatement() {
		}

		public MemoryQueryStatement(string name, string alias)
			: base()
		{
			base.Keyword = new SqlToken(name, false, ArgumentKind.H);
			base.Prefix = name;
			this.Alias = alias;
		}

		public MemoryQueryStatement(SqlTokenizer p)
			: base()
		{
			// The name must be an identifier, and Prefix copies its text for RenderSql and
			// CreateEmpty.
			base.Keyword = p.ExpectIdentifier();
			base.Prefix = base.Keyword.Text;
			this.Alias = p.ReadTokenText();
			this.ParseSelectNames(p);
		}

		public override string RenderSql(ReplicationMode mode)
		{
			string sql = "MEMORYQUERY " + SqlTokenizer.FormatToken(new SqlToken(base.Prefix, ArgumentKind.H), mode) + " " + SqlTokenizer.FormatToken(new SqlToken(this.Alias, ArgumentKind.J), mode);
      return sql;
    }

		protected internal override SelectQuery CreateEmpty()
		{
			// The copy keeps the name and alias, because both are passed to the constructor.
			SelectQuery stmt = new MemoryQueryStatement(base.Prefix, this.Alias);
			return stmt;
		}
	}


	/// <summary>
	/// Takes the next token's text as a name and writes it as a J-kind token after METAQUERY.
	/// </summary>
	internal class MetaQueryStatement: SelectQuery
	{
		public string Name = null;

		public MetaQueryStatement() {
		}

		public MetaQueryStatement(SqlTokenizer p)
      : base()
		{
			this.Name = p.ReadTokenText();
			this.ParseSelectNames(p);
		}

		public override string RenderSql(ReplicationMode mode)
		{
			string sql = "METAQUERY " + SqlTokenizer.FormatToken(new SqlToken(this.Name, ArgumentKind.J), mode);
      return sql;
    }

		protected internal override SelectQuery CreateEmpty()
		{
			SelectQuery stmt = new MetaQueryStatement();
			return stmt;
		}
	}


  /// <summary>
  /// Pairs a token with a SortOrder.
  /// </summary>
  internal class ColumnBinding
  {
		public SqlToken Token = null;
		public string Text = null;
		public System.Data.SqlClient.SortOrder ValueType = System.Data.SqlClient.SortOrder.Unspecified;

		public ColumnBinding(SqlToken p, System.Data.SqlClient.SortOrder con)
		{
			this.Token = p;
			// Text holds p.Text as it was at construction, so later changes to the token's Text
			// are not reflected here.
			this.Text = p.Text;
			this.ValueType = con;
		}
	}
}
