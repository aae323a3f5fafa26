/*
 * Holds one parsed SELECT-style statement together with the routines that parse it from a
 * SqlTokenizer and write it back as SQL. ParseColumns reads the select list through ParseColumn,
 * ParseColumnName and ParseFunction, and it gives each column it parses an alias that is unique
 * within that list. ParseWhere builds WhereCondition as a tree of BinaryExpression and
 * ComparisonExpression nodes using an operator-stack parser, and any NOT is pushed down into the
 * comparisons it covers. Each ? in the criteria is renamed @1, @2 and so on from the shared
 * NextParameterIndex counter, so numbering continues across every predicate this instance parses.
 * WriteColumnList and WriteColumns render Columns for a ReplicationMode, and WriteColumns can cut
 * names to a length limit. Clone and rendering go through the virtual CreateEmpty and RenderSql.
 */
using System;
using System.Data.SqlTypes;
using System.Linq;

namespace QuickBooksRequests
{
    /// <summary>
    /// The Parse methods fill the public fields in place, so callers read them after parsing and
    /// before rendering.
    /// </summary>
    internal class SelectQuery
    {
        /// <summary>
        /// This value is passed into column parsing and copied onto the TableAlias of each column
        /// that ParseColumn returns.
        /// </summary>
        private string tableAlias;
        /// <summary>
        /// ParseColumns sets these two fields when the select list contains INTO target, optionally
        /// followed by IN database. Clone does not copy them.
        /// </summary>
        protected internal string InDatabaseName = null;
        protected internal string IntoTableName = null;

        /// <summary>
        /// Clone copies ParameterValues, Defaults and Expressions key by key into new collections,
        /// so adding a key to a clone leaves the source unchanged. The values are stored as they
        /// are, not cloned.
        /// </summary>
        public KeyedCollection<string, string> ParameterValues = new KeyedCollection<string, string>();
        public KeyedCollection<string, string> Defaults = new KeyedCollection<string, string>();
        public KeyedCollection<string, SqlToken> Expressions = new KeyedCollection<string, SqlToken>();
        public ItemList<ColumnRef> Columns = new ItemList<ColumnRef>();
        public SqlToken Keyword = SqlToken.Empty;
        public string Prefix = "", Suffix = "";
        /// <summary>
        /// This is the root of the criteria tree built by ParseWhereKeyword. It is set to null when
        /// the statement ends where WHERE could appear, and WriteWhere uses it without a null
        /// check.
        /// </summary>
        public Binding WhereCondition = null;
        public Binding ExtraCondition = null;
        public ItemList<ColumnBinding> OrderItems = new ItemList<ColumnBinding>();
        public ItemList<SqlToken> Modifiers = new ItemList<SqlToken>();
        public ItemList<SchemaEntry> Joins = new ItemList<SchemaEntry>();
        public bool IsAllColumns = false;
        public bool IsOrdered = false;
        /// <summary>
        /// ParseColumns sets this once any select-list entry parses as a FunctionCall2, and nothing
        /// in this class resets it.
        /// </summary>
        public bool HasExpression = false; //indicates whether functioncolumns exist or not!
        /// <summary>
        /// Limit and Top both start at -1, and Clone copies both.
        /// </summary>
        public int Limit=-1;
        public int Top = -1;
        protected internal int NextParameterIndex = 1;
        /// <summary>
        /// ParseSelectNames and ParseColumnName add label-kind tokens here. This list is separate
        /// from what GetColumnNames returns, which is read from Columns.
        /// </summary>
        public ItemList<string> ColumnNames = new ItemList<string>();

        /// <summary>The table of the statement (Prefix).</summary>
        public string adx
        {
            // adx reads and writes Prefix directly, so a change through either name shows in both.
            get { return this.Prefix; }
            set { this.Prefix = value; }
        }

        /// <summary>The columns of the statement (Columns).</summary>
        public ItemList<ColumnRef> adv
        {
            // Setting adv replaces the Columns list object itself, so any reference to the old
            // list no longer follows this query.
            get { return this.Columns; }
            set { this.Columns = value; }
        }

        protected internal  SelectQuery()
        {
        }

        /// <summary>
        /// Builds a new list on each call, in select-list order, from each column's Name rather
        /// than its Alias. For example, Amount AS Total contributes Amount.
        /// </summary>
        public ItemList<string> GetColumnNames()
        {
            ItemList<string> names = new ItemList<string>();

            foreach (ColumnRef column in this.Columns)
            {
                names.Add(column.Name);
            }

            return names;
        }


        /// <summary>
        /// Gathers placeholder tokens in a fixed order: first the Value of each select-list column,
        /// then the WHERE tree. Only the right operands of comparisons are examined.
        /// </summary>
        public ItemList<SqlToken> GetColumnsUsed()
        {
            ItemList<SqlToken> tokens = new ItemList<SqlToken>();

            foreach (ColumnRef column in this.Columns)
            {
                if (column.Value != null && column.Value.IsPlaceholder())
                    tokens.Add(column.Value);
            }

            CollectPlaceholders(tokens, this.WhereCondition);

            return tokens;
        }

        /// <summary>
        /// Walks the tree depth first, left subtree before right. Any binding that is not a
        /// ComparisonExpression is cast to BinaryExpression and both sides are visited. A null
        /// condition or subtree ends that branch.
        /// </summary>
        private void CollectPlaceholders(ItemList<SqlToken> tokens, Binding condition)
        {
            if (condition == null)
                return;

            if (condition is ComparisonExpression)
            {
                ComparisonExpression comparison = (ComparisonExpression)condition;

                if (comparison.RightOperand != null && comparison.RightOperand.IsPlaceholder())
                    tokens.Add(comparison.RightOperand);
                else if (comparison.RightOperand is ExpressionList)
                {
                    // An IN list is stored as an ExpressionList right operand, so each item is
                    // tested separately.
                    ExpressionList list = (ExpressionList)comparison.RightOperand;
                    for (int index = 0; index < list.Count(); index++)
                    {
                        SqlToken item = list.Get(index);
                        if (item.IsPlaceholder())
                            tokens.Add(item);
                    }
                }
            }
            else
            {
                BinaryExpression binary = (BinaryExpression)condition;
                CollectPlaceholders(tokens, binary.Left);
                CollectPlaceholders(tokens, binary.Right);
            }
        }

        /// <summary>
        /// Copies columns through ColumnRef.Clone, the WHERE tree through its Clone, and order
        /// items by rebuilding them. It rebuilds the three keyed collections and copies the flags,
        /// Limit and Top. Modifiers, Joins and Expressions values are added as the same objects.
        /// Keyword, ExtraCondition, HasExpression, ColumnNames, the INTO fields and
        /// NextParameterIndex are not copied, so they keep whatever the new instance holds.
        /// </summary>
        public SelectQuery Clone()
        {
            // The new instance comes from the virtual CreateEmpty, so the clone has whatever
            // runtime type that method produces.
            SelectQuery copy = CreateEmpty();

            copy.Columns = new ItemList<ColumnRef>();
            foreach (ColumnRef column in this.Columns)
            {
                copy.Columns.Add(column.Clone());
            }

            copy.Prefix = this.Prefix;
            copy.Suffix = this.Suffix;

            if (WhereCondition != null)
                copy.WhereCondition = WhereCondition.Clone();

            copy.OrderItems = new ItemList<ColumnBinding>();
            foreach (ColumnBinding item in this.OrderItems)
            {
                // Each order item is rebuilt from only its Token and ValueType.
                copy.OrderItems.Add(new ColumnBinding(item.Token, item.ValueType));
            }

            foreach (SqlToken modifier in this.Modifiers)
            {
                copy.Modifiers.Add(modifier);
            }

            foreach (SchemaEntry join in this.Joins)
            {
                copy.Joins.Add(join);
            }

            if (this.ParameterValues != null)
            {
                copy.ParameterValues = new KeyedCollection<string, string>();
                KeyIterator keys = this.ParameterValues.Keys();

                while (keys.MoveNext())
                {
                    string key = (string)keys.Current();
                    copy.ParameterValues.Set(key, this.ParameterValues.Get(key));
                }
            }

            if (this.Defaults != null)
            {
                copy.Defaults = new KeyedCollection<string, string>();
                KeyIterator keys = this.Defaults.Keys();
                while (keys.MoveNext())
                {
                    string key = (string)keys.Current();
                    copy.Defaults.Set(key, this.Defaults.Get(key));
                }
            }

            if (Expressions!=null)
            {
                copy.Expressions = new KeyedCollection<string, SqlToken>();
                KeyIterator keys = Expressions.Keys();
                while (keys.MoveNext())
                {
                    string key = (string)keys.Current();
                    copy.Expressions.Set(key, Expressions.Get(key));
                }
            }

            copy.IsAllColumns = this.IsAllColumns;
            copy.IsOrdered = this.IsOrdered;
            copy.Limit = this.Limit;
            copy.Top = this.Top;

            return copy;
        }

        /// <summary>
        /// Renders with ReplicationMode.Default through the virtual RenderSql.
        /// </summary>
        public string ToSql()
        {
            return this.RenderSql(ReplicationMode.Default);
        }

        /// <summary>
        /// The base version ignores dialect and returns an empty string.
        /// </summary>
        public virtual string RenderSql(ReplicationMode dialect)
        {
            string sql = "";
            return sql;
        }

        /// <summary>
        /// The base version returns null, and Clone uses the result without checking it. A type
        /// that is cloned must therefore return a fresh instance here.
        /// </summary>
        protected internal virtual SelectQuery CreateEmpty()
        {
            SelectQuery query = null;
            return query;
        }

        /// <summary>
        /// Writes the select list with the dialect's quoting. A plain column named * is written
        /// bare, and it gets AS alias only when the alias is non-empty and differs from the name;
        /// the comparison is case-sensitive, so an alias that differs only in case is still
        /// written. A function gets AS alias whenever the alias is non-empty. An expression column
        /// always gets AS alias, so a literal 5 parsed as the third column renders as 5 AS followed
        /// by the quoted Column2.
        /// </summary>
        protected internal void WriteColumnList(TextBuilder builder, ReplicationMode dialect)
        {
            // The separator is written before every column except the first.
            bool needComma = false;

            foreach (ColumnRef column in this.Columns)
            {
                if (needComma)
                    builder.Append(", ");

                if (column.Kind == ColumnKind.Column)
                {
                    if (column.Name.Equals("*"))
                    {
                        builder.Append(column.Name);
                    }
                    else
                    {
                        builder.Append(dialect.QuoteName(column.Name));
                    }

                    if (column.Alias != null && !column.Alias.Equals("") && !column.Alias.Equals(column.Name))
                    {
                        builder.Append(" AS ").Append(dialect.QuoteName(column.Alias));
                    }
                }
                else if (column.Kind == ColumnKind.Function)
                {
                    builder.Append(((FunctionCall2)column).ToSql(dialect));

                    if (column.Alias != null && !column.Alias.Equals(""))
                    {
                        builder.Append(" AS ").Append(dialect.QuoteName(column.Alias));
                    }
                }
                else if (column.Kind == ColumnKind.Expression)
                {
                    builder.Append(SqlTokenizer.FormatToken(column.Value, dialect)).Append(" AS ").Append(dialect.QuoteName(column.Alias));
                }

                needComma = true;
            }
        }

        /// <summary>
        /// Appends one select-list entry to builder: a comma if builder already has text, then the
        /// original name quoted with ReplicationMode.Default, then AS and the shortened name if
        /// shortening happened. It returns the name, shortened or not. When keepVowels is false,
        /// vowels are stripped if maxLength is -1 or the name is too long. For example, Description
        /// with limit 5 becomes Dscrptn and then Dscrp, written as the quoted Description AS the
        /// quoted Dscrp.
        /// </summary>
        public static string WriteName(TextBuilder builder, string name, int maxLength, bool keepVowels)
        {
            if (builder.Length() > 0)
                builder.Append(",");

            builder.Append(ReplicationMode.Default.QuoteName(name));

            bool shortened = false;
            if (!keepVowels)
            {
                if (maxLength == -1 || name.Length > maxLength)
                {
                    foreach (string vowel in Vowels)
                    {
                        name = name.Replace(vowel, "");
                    }

                    shortened = true;
                }
            }

            // Truncation applies whether or not vowels were removed. For example, CustomerName
            // with limit 8 and keepVowels true becomes Customer.
            if (maxLength != -1 && name.Length > maxLength)
            {
                name = TextHelper.Substring(name, 0, maxLength);
                shortened = true;
            }

            if (shortened)
                builder.Append(" AS ").Append(ReplicationMode.Default.QuoteName(name));

            return name;
        }

        /// <summary>
        /// Works like WriteColumnList except when keepVowels is true and maxLength is not -1. In
        /// that case names are fitted to the limit through WriteName, which is always called with
        /// keepVowels true, so names are only truncated and never lose vowels. Without both
        /// conditions the output matches WriteColumnList.
        /// </summary>
        protected internal void WriteColumns(TextBuilder builder, ReplicationMode dialect, ItemList<IPropertyMap> properties, int maxLength, bool keepVowels)
        {
            bool needComma = false;

            foreach (ColumnRef column in this.Columns)
            {
                if (needComma)
                    builder.Append(", ");

                if (column.Kind == ColumnKind.Column)
                {
                    if (column.Name.Equals("*"))
                    {
                        // With a length limit, * is expanded into the columnname of every
                        // property. Each one is written by WriteName into a separate builder, so
                        // only the first has no leading comma and each truncated name gets its own
                        // AS.
                        if (keepVowels && maxLength != -1)
                        {
                            TextBuilder starBuilder = new TextBuilder();
                            foreach(IPropertyMap property in properties)
                            {
                                string columnName = property.GetProperty("columnname");

                                WriteName(starBuilder, columnName, maxLength, keepVowels);
                            }
                            builder.Append(starBuilder);
                        }
                        else
                        {
                            builder.Append(column.Name);
                        }
                    }
                    else
                    {
                        // Only a column without a distinct alias goes through WriteName, which may
                        // add AS and the truncated name. A column that has its own alias is
                        // written in full here, and its truncated alias follows below.
                        if (keepVowels && maxLength != -1 && !(column.Alias != null && !column.Alias.Equals("") && !column.Alias.Equals(column.Name)))
                        {
                            TextBuilder nameBuilder = new TextBuilder();
                            WriteName(nameBuilder, column.Name, maxLength, keepVowels);
                            builder.Append(nameBuilder);
                        }
                        else
                        {
                            builder.Append(dialect.QuoteName(column.Name));
                        }
                    }

                    if (column.Alias != null && !column.Alias.Equals("") && !column.Alias.Equals(column.Name))
                    {
                        if (keepVowels && maxLength != -1)
                        {
                            // WriteName is used here only for its return value, and the temporary
                            // builder is discarded. For example, alias TotalAmountDue with limit
                            // 10 yields TotalAmoun.
                            string alias = WriteName(new TextBuilder(), column.Alias, maxLength, keepVowels);
                            builder.Append(" AS ").Append(dialect.QuoteName(alias));
                        }
                        else
                        {
                            builder.Append(" AS ").Append(dialect.QuoteName(column.Alias));
                        }
                    }
                }
                else if (column.Kind == ColumnKind.Function)
                {
                    builder.Append(((FunctionCall2)column).ToSql(dialect));

                    if (column.Alias != null && !column.Alias.Equals(""))
                    {
                        builder.Append(" AS ").Append(dialect.QuoteName(column.Alias));
                    }
                }
                else if (column.Kind == ColumnKind.Expression)
                {
                    builder.Append(SqlTokenizer.FormatToken(column.Value, dialect)).Append(" AS ").Append(dialect.QuoteName(column.Alias));
                }

                needComma = true;
            }

        }


        /// <summary>
        /// WhereCondition must be set before this is called.
        /// </summary>
        protected internal void WriteWhere(TextBuilder builder, ReplicationMode dialect)
        {
            WhereCondition.AppendSql(builder, dialect);
        }

        /// <summary>
        /// Starts at the current token, then consumes each following token of label kind and adds
        /// its text to ColumnNames. It stops at the first other token, which is only peeked at.
        /// </summary>
        protected internal void ParseSelectNames(SqlTokenizer tokenizer)
        {
            SqlToken token = tokenizer.Current();

            if (token.Kind == ArgumentKind.Label)
                ColumnNames.Add(token.Text);

            while (tokenizer.PeekToken().Kind == ArgumentKind.Label)
            {
                SqlToken next = tokenizer.ReadToken();
                ColumnNames.Add(next.Text);
            }
        }

        /// <summary>
        /// Reads the select list up to terminator or the end of input. The first ReadToken moves
        /// onto the first column token, because ParseColumn starts from Current. After each column,
        /// Current is the token that followed it: INTO reads the target and an optional IN database
        /// and then advances, a comma advances onto the next column, and anything else throws. For
        /// example, a, b AS x FROM t with terminator FROM yields a and b with alias x, and stops
        /// with Current on FROM.
        /// </summary>
        protected internal void ParseColumns (SqlTokenizer tokenizer, string terminator)
        {
            // parse column names
            IKeyReference usedNames = new IKeyReference();
            ColumnRef column = null;
            SqlToken token = tokenizer.ReadToken();
            while(true)
            {
                column = this.ParseColumn(tokenizer);
                AssignUniqueAlias(usedNames, column);

                if (column is FunctionCall2)
                    HasExpression = true;

                this.Columns.Add(column);

                token = tokenizer.Current();

                if (token.Equals("INTO"))
                {
                    IntoTableName = tokenizer.ReadToken().Text;

                    SqlToken next = tokenizer.PeekToken();
                    if (next.Equals("IN"))
                    {
                        tokenizer.ReadToken();
                        InDatabaseName = tokenizer.ReadToken().Text;
                    }

                    token = tokenizer.ReadToken();
                }
                if (token.Equals(terminator) || token.IsEmpty())
                {
                    //it's expected, bail out!
                    break;
                }
                else if (token.Equals(","))
                {
                    //multiple columns can be expected, keep going
                    tokenizer.ReadToken();
                    continue;
                }
                else
                {
                    throw tokenizer.Fail(MessageFormatter.Format("Expected column name, ',', or '{0}'. Found '{1}'.", terminator, token));
                }
            }
        }


        /// <summary>
        /// Every column ends with a non-empty alias. An explicit alias is normalized and made
        /// unique. Otherwise the column name is used, and it is normalized unless its name token
        /// was quoted.
        /// </summary>
        private void AssignUniqueAlias(IKeyReference usedNames, ColumnRef column)
        {
            if (column.Alias != null && !column.Alias.Equals(""))
            {
                column.Alias = this.MakeUniqueName(usedNames, column.Alias, false);
            }
            else
            {
                column.Alias = this.MakeUniqueName(usedNames, column.Name, column.NameToken.IsQuoted);
            }
        }

        /// <summary>
        /// Appends 1, 2 and so on to the base name until no registered name matches it
        /// case-insensitively, then registers the result. For example, quoted names a, A, a, which
        /// skip normalization, become a, A1, a2. Suffixes are added to the base name, never
        /// stacked.
        /// </summary>
        private string MakeUniqueName(IKeyReference usedNames, string name, bool keepAsIs)
        {
            name = keepAsIs ? name : SqlStatement.NormalizeName(name);

            string baseName = name;
            int suffix = 1;

            while (this.ContainsName(usedNames, name))
            {
                //eliminates collisions
                name = baseName + suffix;
                suffix++;
            }

            usedNames.Set(name, name);

            return name;
        }

        /// <summary>
        /// Scans every registered key in turn with the case-insensitive Matches. A null key is
        /// compared as the empty string.
        /// </summary>
        private bool ContainsName(IKeyReference usedNames, string name)
        {
            bool found = false;
            KeyIterator keys = usedNames.Keys();

            while (keys.MoveNext())
            {
                object key = keys.Current();

                if (Matches(key == null ? "" : key.ToString(), name))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }


        /// <summary>
        /// Parses one select-list entry starting from Current. After the name, a comma, FROM, INTO,
        /// the end of input or any non-identifier token ends the entry and stays as Current for the
        /// caller. Otherwise an optional as is skipped and the next token becomes the alias, which
        /// covers both price AS p and price p. The final ReadToken moves Current past the alias.
        /// </summary>
        protected internal ColumnRef ParseColumn(SqlTokenizer tokenizer)
        {
            // The one-element array lets ParseColumnName return the ColumnRef it builds alongside
            // its token.
            ColumnRef[] holder = new ColumnRef[1];
            SqlToken first = ParseColumnName(tokenizer, true, this.tableAlias, holder);
            ColumnRef column = holder[0];
            column.TableAlias = this.tableAlias;

            SqlToken token = tokenizer.ReadToken();

            if (token.Equals(",")
                || token.Equals("FROM")
                || token.IsEmpty()
                || token.Equals("INTO")
                || token.Kind != ArgumentKind.Identifier)
            {
                return column;
            }
            else if (token.Equals("as"))
            {
                token = tokenizer.ReadToken();
            }

            column.Alias = token.Text;
            tokenizer.ReadToken();

            return column;
        }


        /// <summary>
        /// Builds the ColumnRef in column[0] and returns the token that named it. A leading label
        /// token is recorded in ColumnNames and skipped. A following dot drops the table part, so
        /// t.price gives price. A following ( hands off to ParseFunction.
        /// </summary>
        protected internal SqlToken ParseColumnName(SqlTokenizer tokenizer, bool useCurrent, string alias, ColumnRef[] column)
        {
            // ParseFunction reuses this same array for its own arguments, which overwrite
            // column[0]. That is why the finished function is stored back into it afterwards.
            column[0] = new ColumnRef("");

            SqlToken token = useCurrent ? tokenizer.Current() : tokenizer.ReadToken();

            if (token.Kind == ArgumentKind.Label)
            {
                ColumnNames.Add(token.Text);

                token = tokenizer.ReadToken();
            }

            if (token.IsEmpty())
            {
                throw tokenizer.Fail(MessageFormatter.Format("Unexpected end of statement while parsing column name."));
            }

            SqlToken next = tokenizer.PeekToken();
            if (next.Equals("."))
            {
                //There is a column prefix we need to strip off
                tokenizer.ReadToken();
                token = tokenizer.ReadToken();

                if (token.IsEmpty())
                {
                    throw tokenizer.Fail(MessageFormatter.Format("Expected column name after table name, but statement ended prematurely."));
                }
            }
            else if (next.Equals("("))
            {
                FunctionCall2 function = ParseFunction(tokenizer, alias, column);
                column[0] = function;
            }

            ColumnRef result = column[0];

            if (result is FunctionCall2)
            {
                // A function without an alias gets one from FunctionCall2.ToFlatName.
                if (result.Alias == null || result.Alias.Length <= 0)
                    result.Alias = FunctionCall2.ToFlatName((FunctionCall2)result);
            }
            else if (token.Kind != ArgumentKind.Identifier)
            {
                // A non-identifier token, such as a number or a quoted literal, becomes an
                // expression column named Column plus the current column count. With two columns
                // already parsed, a literal becomes Column2, and the literal is kept as its Value.
                result.NameToken = new SqlToken("Column" + this.Columns.Count(), ArgumentKind.Identifier);
                result.Name = result.Alias = result.NameToken.Text;
                result.Value = token;
                result.Kind = ColumnKind.Expression;
            }
            else
            {
                result.NameToken = token;
                result.Name = token.Text;
            }

            return token;
        }

        /// <summary>
        /// Parses a WHERE clause, passing false for allowUnmatchedParen.
        /// </summary>
        public void ParseWhere(SqlTokenizer tokenizer, bool required)
        {
            ParseWhereKeyword(tokenizer, required, false);
        }

        /// <summary>
        /// Reads one token. At the end of input, WhereCondition is cleared. A token other than
        /// WHERE throws when required is true; otherwise WhereCondition is left unchanged and the
        /// token stays consumed. After WHERE, the criteria are parsed and one more read makes the
        /// token that ended them Current.
        /// </summary>
        public void ParseWhereKeyword(SqlTokenizer tokenizer, bool required, bool allowUnmatchedParen)
        {
            SqlToken token = tokenizer.ReadToken();

            if (token.IsEmpty())
            {
                this.WhereCondition = null;
            }
            else if (!token.Equals("WHERE"))
            {
                //we found a nonWhere token
                if (required)
                {
                    throw tokenizer.Fail(MessageFormatter.Format("Expected WHERE. Found {0}", tokenizer.Current()));
                }
            }
            else
            {
                this.WhereCondition = ParseConditionExpression(tokenizer, allowUnmatchedParen);
                tokenizer.ReadToken();
            }
        }

        /// <summary>
        /// Parses criteria with no WHERE keyword in front, passing false for allowUnmatchedParen.
        /// </summary>
        protected internal Binding ParseCriteria(SqlTokenizer tokenizer)
        {
            Binding condition = ParseConditionExpression(tokenizer, false);
            return condition;
        }

        /// <summary>
        /// Parses criteria with two stacks: predicates go on operands, and AND, OR, NOT and
        /// parentheses go on operators, which ApplyOperator combines. Parsing stops at the end of
        /// input, when an operand directly follows an operand (such as ORDER after a predicate), at
        /// an unmatched ), or when a closing ) returns to depth 0 and the next token is not AND, OR
        /// or an operator.
        /// </summary>
        protected internal Binding ParseConditionExpression(SqlTokenizer tokenizer, bool allowUnmatchedParen)
        {
            SqlToken first = tokenizer.PeekToken();

            if (first.IsEmpty())
            {
                throw tokenizer.Fail(MessageFormatter.Format("Expected criteria after 'WHERE', but statement ended prematurely."));
            }

            OperandStack<Binding> operands = new OperandStack<Binding>();
            OperandStack<BinaryOperator> operators = new OperandStack<BinaryOperator>();

            bool lastWasOperand = false;
            // depth is held in an array so that ParsePredicate can decrement it when it consumes a
            // ) that closed a single predicate.
            int[] depth = new int[] { 0 };

            while (true)
            {
                SqlToken token = tokenizer.PeekToken();

                if (token.IsEmpty())
                    break;

                BinaryOperator op = GetOperatorKind(token.Text);

                if (op == BinaryOperator.None)
                {
                    // Two operands in a row mean the criteria have ended, and the peeked token is
                    // left for the caller.
                    if (lastWasOperand)
                        break;

                    operands.Push(this.ParsePredicate(tokenizer, operators, depth));
                    lastWasOperand = true;

                    continue;
                }

                lastWasOperand = false;
                tokenizer.ReadToken();

                if (op == BinaryOperator.OpenParen)
                {
                    depth[0]++;
                    operators.Push(op);
                }
                else if (op == BinaryOperator.Not)
                {
                    operators.Push(op);
                }
                else if (op == BinaryOperator.CloseParen)
                {
                    // Pops and applies operators back to the matching (. If none is found, the
                    // tokenizer is rewound and parsing stops when readCount is above zero or
                    // allowUnmatchedParen is true; otherwise it throws.
                    depth[0]--;
                    bool matched = false;

                    while (operators.Count() > 0)
                    {
                        BinaryOperator top = operators.Pop();
                        if (top == BinaryOperator.OpenParen)
                        {
                            matched = true;
                            break;
                        }

                        ApplyOperator(operands, top);
                    }

                    if (!matched)
                    {
                        if (tokenizer.readCount > 0 || allowUnmatchedParen)
                        {
                            tokenizer.Rewind();
                            break;
                        }

                        throw tokenizer.Fail(MessageFormatter.Format("Found ')' with no matching '('."));
                    }

                    if (depth[0] == 0)
                    {
                        // A NOT waiting in front of a completed group is applied by negating the
                        // group in place, so NOT (a = 1 AND b = 2) becomes a != 1 OR b != 2.
                        if (operators.Count() > 0 && operators.Peek() == BinaryOperator.Not)
                        {
                            operators.Pop();
                            NegateCondition(operands.Peek());
                        }

                        token = tokenizer.PeekToken();
                        if (!token.Equals("AND") && !token.Equals("OR") && token.Kind != ArgumentKind.Operator)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Pops while the stacked operator's enum value is at least the incoming one's,
                    // so precedence and left-to-right grouping follow the order of BinaryOperator.
                    while (operators.Count() > 0 && op <= operators.Peek())
                    {
                        BinaryOperator top = operators.Pop();
                        ApplyOperator(operands, top);
                    }

                    operators.Push(op);
                }
            }

            // Any remaining parenthesis on the stack means a ( was never closed.
            while (operators.Count() > 0)
            {
                BinaryOperator top = operators.Pop();

                if (top == BinaryOperator.CloseParen || top == BinaryOperator.OpenParen)
                {
                    throw tokenizer.Fail(MessageFormatter.Format("Found '(' with no matching ')'."));
                }

                ApplyOperator(operands, top);
            }

            // The single operand left is the root of the whole condition.
            return operands.Pop();
        }

        /// <summary>
        /// Negates in place instead of wrapping. AND and OR are swapped and both sides are negated,
        /// following De Morgan's laws, while other BinaryExpression operators are left as they are.
        /// A comparison takes its opposite operator, so &lt; becomes &gt;= and IN becomes NOT IN.
        /// Any operator not listed throws.
        /// </summary>
        protected internal void NegateCondition(Binding condition)
        {
            if (condition is BinaryExpression)
            {
                BinaryExpression binary = (BinaryExpression)condition;
                switch (binary.Operator)
                {
                    case BinaryOperator.And:
                        binary.Operator = BinaryOperator.Or;
                        NegateCondition(binary.Left);
                        NegateCondition(binary.Right);
                        break;
                    case BinaryOperator.Or:
                        binary.Operator = BinaryOperator.And;
                        NegateCondition(binary.Left);
                        NegateCondition(binary.Right);
                        break;
                }
                return;
            }

            ComparisonExpression comparison = (ComparisonExpression)condition;
            if (comparison.Operator.Equals("="))
            {
                comparison.Operator = "!=";
            }
            else if (comparison.Operator.Equals("!="))
            {
                comparison.Operator = "=";
            }
            else if (comparison.Operator.Equals("<"))
            {
                comparison.Operator = ">=";
            }
            else if (comparison.Operator.Equals(">"))
            {
                comparison.Operator = "<=";
            }
            else if (comparison.Operator.Equals(">="))
            {
                comparison.Operator = "<";
            }
            else if (comparison.Operator.Equals("<="))
            {
                comparison.Operator = ">";
            }
            else if (comparison.Operator.Equals("IS"))
            {
                comparison.Operator = "IS NOT";
            }
            else if (comparison.Operator.Equals("IS NOT"))
            {
                comparison.Operator = "IS";
            }
            else if (comparison.Operator.Equals("LIKE"))
            {
                comparison.Operator = "NOT LIKE";
            }
            else if (comparison.Operator.Equals("NOT LIKE"))
            {
                comparison.Operator = "LIKE";
            }
            else if (comparison.Operator.Equals("IN"))
            {
                comparison.Operator = "NOT IN";
            }
            else if (comparison.Operator.Equals("NOT IN"))
            {
                comparison.Operator = "IN";
            }
            else
            {
                throw MessageFormatter.CreateException("SqlException", "Unable to negate the operator {0}", comparison.Operator);
            }
        }

        /// <summary>
        /// NOT negates the top operand in place and pushes nothing. Other operators pop right and
        /// then left, so a OR b keeps a on the left.
        /// </summary>
        protected internal void ApplyOperator(OperandStack<Binding> operands, BinaryOperator op)
        {
            if (op == BinaryOperator.Not)
            {
                NegateCondition(operands.Peek());
                return;
            }
            
            Binding right = operands.Pop();
            Binding left = operands.Pop();

            BinaryExpression expression = new BinaryExpression(op, left, right);
            operands.Push(expression);
        }


        /// <summary>
        /// The word operators match case-insensitively and the parentheses match exactly. None
        /// means the token starts a predicate.
        /// </summary>
        protected internal BinaryOperator GetOperatorKind(string text)
        {
            if (TextHelper.EqualsIgnoreCase(text, "and"))
                return BinaryOperator.And;
            
            if (TextHelper.EqualsIgnoreCase(text, "not"))
                return BinaryOperator.Not;
            
            if (TextHelper.EqualsIgnoreCase(text, "or"))
                return BinaryOperator.Or;

            if (text.Equals("("))
                return BinaryOperator.OpenParen;

            if (text.Equals(")"))
                return BinaryOperator.CloseParen;

            return BinaryOperator.None;
        }


        protected internal Binding ParsePredicate(SqlTokenizer tokenizer, OperandStack<BinaryOperator> operators, int[] depth)
        {
            ColumnRef[] column = new ColumnRef[1];
            SqlToken left = ParseColumnName(tokenizer, false, this.tableAlias, column);
            SqlToken op = tokenizer.PeekToken();
            bool isFunction = column[0] is FunctionCall2;

             // A ) directly after the left side closes a parenthesis opened only for it. It is
             // consumed here and removed from the operator stack and from depth, so
             // ParseConditionExpression does not treat it as a group.
             if (op.Equals(")") && depth[0] > 0 && operators.Count() > 0 && operators.Peek() == BinaryOperator.OpenParen)
             {
                 //Toss the paren, we don't need it.
                 operators.Pop();
                 depth[0]--;
                 tokenizer.ReadToken();
                 op = tokenizer.PeekToken();
             }

             // A function followed directly by AND or OR is a whole predicate on its own, stored
             // with an empty operator and an empty expression token.
             if ((op.Equals("AND") || op.Equals("OR")) && isFunction)
             {
                 return new ComparisonExpression((FunctionCall2)column[0], "", new SqlToken("", ArgumentKind.Expression));
             }

            SqlToken isNext = null;
            SqlToken notNext = null;

            // Consumes the operator token that op peeked at.
            tokenizer.ReadToken();

            if (Matches("IS", op.Text))
            {
                isNext = tokenizer.PeekToken();

                if (Matches("NOT", isNext.Text))
                {
                    isNext = tokenizer.ReadToken();
                    op = new SqlToken("IS NOT", ArgumentKind.Operator);
                }
            }
            
            if (Matches("<>", op.Text))
            {
                op = new SqlToken("!=", ArgumentKind.Operator);
            }

            if (Matches("NOT", op.Text))
            {
                notNext = tokenizer.PeekToken();

                if (Matches("LIKE", notNext.Text))
                {
                    notNext = tokenizer.ReadToken();
                    op = new SqlToken("NOT LIKE", ArgumentKind.Operator);
                }
                else if (Matches("IN", notNext.Text))
                {
                    notNext = tokenizer.ReadToken();
                    op = new SqlToken("NOT IN", ArgumentKind.Operator);
                }
            }

            SqlToken right = tokenizer.ReadToken();

            if (Matches("IN", op.Text) || Matches("NOT IN", op.Text))
            {
                // IN and NOT IN must be followed by (, otherwise this throws. Inside, a list keeps
                // every item except commas, and ? items are numbered like other placeholders, so
                // IN (?, 5, ?) gives @1, 5, @2. A leading SELECT switches to gathering a subselect
                // as space-joined text, with quoted tokens wrapped again in single quotes, and the
                // result is one parenthesized expression token.
                if (right.Equals("("))
                {
                    // We now have subselect (contained by parens)
                    right = tokenizer.ReadToken();
                    TextBuilder subSelect = null;
                    ExpressionList items = null;

                    if (right.Equals("SELECT"))
                    {
                        subSelect = new TextBuilder();
                    }
                    else
                    {
                        items = new ExpressionList();
                    }

                    while (!right.IsEmpty() && !right.Equals(")"))
                    {
                        if (items != null)
                        {
                            if (right.Equals(SqlToken.Placeholder))
                            {
                                items.Add(new SqlToken("@" + NextParameterIndex++, ArgumentKind.Identifier));
                            }
                            else if (!right.Equals(","))
                            {
                                ((ExpressionList)items).Add(right);
                            }
                        }
                        else
                        {
                            if (subSelect.Length() > 0)
                                subSelect.Append(" ");

                            if (right.IsQuoted)
                            {
                                subSelect.Append("'").Append(right.Text).Append("'");
                            }
                            else
                            {
                                subSelect.Append(right.Text);
                            }
                        }

                        right = tokenizer.ReadToken();
                    }

                    if (items != null)
                    {
                        right = items;
                        right.Text = items.ToString();
                    }
                    else
                    {
                        right = new SqlToken("(" + subSelect.ToString() + ")", ArgumentKind.Expression);
                    }
                }
                else
                {
                    throw MessageFormatter.CreateException("SqlException", "The [{0}] must be followed by a list of items enclosed in a parenthesis.", op.Text);
                }
            }

            // A missing part is an error only when the left side is a plain column.
            if (left.IsEmpty() || op.IsEmpty() || right.IsEmpty())
            {
                if (!isFunction)
                {
                    throw tokenizer.Fail(MessageFormatter.Format("Unexpected end of statement while parsing criteria."));
                }
            }

            if (right.Equals(SqlToken.Placeholder))
            {
                right = new SqlToken("@" + NextParameterIndex++, ArgumentKind.Identifier);
            }
            else if (right.Kind == ArgumentKind.Operator && right.Equals("("))
            {
                right = tokenizer.ReadToken();
                tokenizer.ExpectToken(")");
            }

            SqlToken next = tokenizer.PeekToken();
            FunctionCall2 rightFunction = null;

            // A ( after the right-hand token means that token was a function name. ParseFunction
            // gets a fresh holder so the left column is untouched.
            if (next.Equals("("))  //read function for rhs
            {
                rightFunction = ParseFunction(tokenizer, null, new ColumnRef[1]);
            }

            string escape = null;

            // LIKE and NOT LIKE accept ESCAPE followed by a token, whose text is kept as the
            // escape.
            if (Matches("LIKE", op.Text) || Matches("NOT LIKE", op.Text))
            {
                if (Matches("ESCAPE", next.Text))
                {
                    tokenizer.ReadToken();
                    escape = tokenizer.ReadToken().Text;
                }
            }

            if (isFunction)
            {
                if (rightFunction != null)
                {
                    return new ComparisonExpression((FunctionCall2)column[0], op.Text, rightFunction);
                }

                return new ComparisonExpression((FunctionCall2)column[0], op.Text, right);
            }

            if (rightFunction != null)
            {
                return new ComparisonExpression(left, op.Text, rightFunction);
            }

            if (escape != null)
            { //LIKE...ESCAPE construct
                return new ComparisonExpression(left, op.Text, right, escape);
            }

            return new ComparisonExpression(left, op.Text, right);
        }

        /// <summary>
        /// Case-insensitive comparison used for keywords, operators and alias collisions.
        /// </summary>
        private static bool Matches(string first, string second)
        {
            bool result = TextHelper.EqualsIgnoreCase(first, second);
            return result;
        }


        /**
        * This routine reads the parameters of a function such as rtrim.
        */
        private FunctionCall2 ParseFunction(SqlTokenizer tokenizer, string alias, ColumnRef[] column)
        {
            FunctionCall2 function = new FunctionCall2("");

            SqlToken name = tokenizer.Current();
            ColumnRef prefix = null;

            // An unquoted dotted name such as t.rtrim is split at its last dot. The part before it
            // becomes a ColumnRef placed first among the arguments, and rtrim becomes the name.
            if (name.Kind == ArgumentKind.Identifier && name.IsQuoted == false)
            {
                string text = name.Text;
                int dot = text.LastIndexOf('.');

                if (dot > -1)
                {
                    string prefixText = TextHelper.Substring(text, 0, dot);
                    prefix = new ColumnRef(prefixText, prefixText, new SqlToken(prefixText, ArgumentKind.Identifier));
                    name = new SqlToken(TextHelper.Substring(text, dot + 1, text.Length), ArgumentKind.Identifier);
                }
            }

            function.NameToken = name;
            function.Name = function.NameToken.Text;

            bool expectParameter = false;
            // The first read consumes the ( after the name, and the second lands on the first
            // argument or on the ).
            tokenizer.ReadToken();
            SqlToken token = tokenizer.ReadToken();
            bool distinctParen = false;

            // DISTINCT right after ( is folded into the name, so COUNT(DISTINCT x) is named
            // COUNT_DISTINCT. For COUNT(DISTINCT(x)), the inner ( is skipped here and its ) is
            // consumed after the column is parsed.
            if  (function.Name  !=  null  &&  !token.IsQuoted  &&  token.Equals("DISTINCT"))  
            {
                function.Name  +=  "_DISTINCT";
                if  (tokenizer.PeekToken().Equals("("))  
                {
                    distinctParen  =  true;
                    tokenizer.ReadToken();
                    token  =  tokenizer.ReadToken();
                }
                else  
                {
                    token  =  tokenizer.ReadToken();
                }
            }

            // Each pass handles one token. expectParameter is true after a comma or an operator
            // token; it picks the error message if the input ends and rejects a second comma in a
            // row.
            while (!token.Equals(")"))
            {
                if (token.IsEmpty())
                {
                    if (expectParameter)
                    {
                        throw tokenizer.Fail(MessageFormatter.Format("Unexpected end of statement. Expected a parameter."));
                    }

                    throw tokenizer.Fail(MessageFormatter.Format("Unexpected end of statement. Expected end parenthesis."));
                }

                // FROM inside the parentheses means the ) was never written.
                if (token.MatchesWord("FROM"))
                {
                    throw tokenizer.Fail(MessageFormatter.Format("Expected end parenthesis. Found {0}.", token.Text));
                }
                else if ((token.Kind == ArgumentKind.Identifier || (token.Kind == ArgumentKind.Keyword && token.IsQuoted == false)) && !token.IsPlaceholder())
                {
                    // Identifiers and unquoted keywords that are not placeholders are parsed as
                    // columns. This can recurse into ParseFunction for nested calls, and the
                    // argument is left in column[0].
                    ParseColumnName(tokenizer, true, alias, column);

                    if (distinctParen)
                    {
                        //eat the end parenthesis for the 'count'
                        tokenizer.ReadToken();
                    }

                    function.Arguments.Add(column[0]);
                    expectParameter = false;

                    // CAST(x AS type) adds four arguments: the column, the type, the length and
                    // the scale, with -1 for any part left out. CAST(amount AS DECIMAL(10, 2))
                    // gives amount, DECIMAL, 10, 2, and CAST(name AS VARCHAR) gives name, VARCHAR,
                    // -1, -1.
                    if (function.Name.ToUpper().Equals("CAST"))
                    {
                        tokenizer.ExpectToken("AS");
                        SqlToken dataType = tokenizer.ReadToken();

                        if (dataType.Kind != ArgumentKind.Identifier)
                        {
                            throw tokenizer.Fail(MessageFormatter.Format("Syntax error near [{0}]. Expected datatype.", dataType));
                        }

                        SqlToken length = new SqlToken("-1", ArgumentKind.Number);
                        SqlToken scale = new SqlToken("-1", ArgumentKind.Number);

                        if (tokenizer.PeekToken().Equals("("))
                        {
                            tokenizer.ReadToken();
                            length = tokenizer.ReadToken();
                            if (length.Kind != ArgumentKind.Number)
                            {
                                throw tokenizer.Fail(MessageFormatter.Format("Syntax error near [{0}]. Expected length.", length));
                            }

                            if (tokenizer.PeekToken().Equals(","))
                            {
                                tokenizer.ReadToken();
                                scale = tokenizer.ReadToken();
                                if (scale.Kind != ArgumentKind.Number)
                                {
                                    throw tokenizer.Fail(MessageFormatter.Format("Syntax error near [{0}]. Expected scale.", scale));
                                }
                            }

                            tokenizer.ExpectToken(")");
                        }

                        function.Arguments.Add(dataType);
                        function.Arguments.Add(length);
                        function.Arguments.Add(scale);
                    }
                }
                else if (token.MatchesOperator(","))
                {
                    // A comma is accepted only after at least one argument and not straight after
                    // another comma.
                    if (function.Arguments.Size() == 0 || expectParameter)
                    {
                        throw tokenizer.Fail(MessageFormatter.Format("Unexpected delimiter '{0}'.", token.Text));
                    }

                    expectParameter = true;
                }
                else
                {
                    // Any other token, such as a literal, a placeholder or an operator, is added
                    // as an argument. Unless it is the first argument, it must follow a comma or
                    // an operator.
                    if (function.Arguments.Size() > 0 && !expectParameter)
                    {
                        throw tokenizer.Fail(MessageFormatter.Format("Expected ',', found '{0}'", token.Text));
                    }

                    function.Arguments.Add(token);
                    // An operator token lets the next token follow without a comma.
                    expectParameter = token.Kind == ArgumentKind.Operator;
                }

                token = tokenizer.ReadToken();
            }

            if (prefix != null)
            {
                // The dotted prefix is inserted last but at position 0, so it comes before the
                // parsed arguments.
                function.Arguments.Insert(0, prefix);
            }

            return function;
        }

        /// <summary>
        /// WriteName removes these strings one after another when keepVowels is false. Both cases
        /// are listed, and y counts as a vowel.
        /// </summary>
        private static string[] Vowels = new string[] { "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y" };
    }
}
