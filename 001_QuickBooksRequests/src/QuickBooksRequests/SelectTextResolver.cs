/*
 * Produces SQL text fragments from the parsed statement held by a TableResolver. Describe passes a
 * key name to Resolve, which matches it without regard to case and builds the string from
 * b.Command, b.Parameters, b.TableRecords, b.Context and b.ResultIndex. WHERE trees are rendered
 * recursively by AppendCriteria for the plain form, or by AppendTempDbCriteria and its operand
 * helpers for SQLite syntax. AppendFunctionCall and AppendFunctionColumns render function columns.
 * An unmatched key, or any exception raised while resolving, gives an empty string.
 */
namespace QuickBooksRequests
{
	using System;
	using Microsoft.VisualBasic.CompilerServices;
	internal class SelectTextResolver : ExpressionVisitor
	{
		// Methods
		public override ItemList<string> GetColumns()
		{
            // This list gives the keys in a fixed order. Resolve also answers "MSQuery" and
            // "JoinTable", which this list does not include.
            ItemList<string> list = new ItemList<string>();
            list.Add("Table");
            list.Add("TempSelectTable");
            list.Add("Query");
            list.Add("InsertSelect");
            list.Add("UpsertSelect");
            list.Add("UpdateSelect");
            list.Add("DeleteSelect");
            list.Add("AliasedQuery");
            list.Add("Criteria");
            list.Add("Criteriaq");
            list.Add("CriteriaTempDB");
            list.Add("OrderBy");
            list.Add("OrderByq");
            list.Add("GroupBy");
            list.Add("GroupByq");
            list.Add("Limit");
            list.Add("Offset");
            list.Add("SelectColumns");
            list.Add("ParameterNames");
            list.Add("ParameterValues");
            list.Add("ParameterDataTypes");
            list.Add("IsJoin");
            list.Add("IsSchemaOnly");
            list.Add("NullUpdates");
            list.Add("BulkOperationColumns");
            list.Add("TempTableColumns");
            return list;
		}
		
		public override string Describe(string a, TableResolver b)
		{
            string obj2 = this.Resolve(a, b);
            return obj2;
		}
		
		/// <summary>
		/// A chain of case-insensitive key comparisons, in which each branch returns its own
		/// string. Every branch runs inside one try block, so a failure anywhere, including a null
		/// Command, ends in the empty string returned at the bottom.
		/// </summary>
		private string Resolve(string a, TableResolver b)
		{
			SqlStatement obj;
			try
			{
				ItemList<IPropertyMap> columnMetaData = b.TableRecords;
                // When the statement wraps an inner query, b.Command is replaced by a fresh parse
                // of that inner query's SQL. This change stays on the resolver, so the keys
                // resolved afterwards work on the inner statement.
                if (b.Command.GetInnerQuery() != null)
                {
                    b.Command = SqlStatement.FromText(b.Command.GetInnerQuery().ToSql());
                }  
                if (TextHelper.EqualsIgnoreCase(a, "Query"))
                {
                    return b.Command.GetText();
                }
                else if (TextHelper.EqualsIgnoreCase(a, "InsertSelect"))
                {
                    // The Insert, Upsert, Update and Delete "Select" keys return the SELECT that
                    // feeds the statement. When there is none, control falls through to the final
                    // empty string.
                    if ((b.Command.GetInsert() != null) && (b.Command.GetInsert().GetSelectPart() != null))
                    {
                        return b.Command.GetInsert().GetSelectPart().ToSql();
                    }
                }
                else if (TextHelper.EqualsIgnoreCase(a, "UpsertSelect"))
                {
                    if ((b.Command.GetUpsert() != null) && (b.Command.GetUpsert().GetSelectPart() != null))
                    {
                        return b.Command.GetUpsert().GetSelectPart().ToSql();
                    }
                }
				else if (TextHelper.EqualsIgnoreCase(a, "UpdateSelect"))
                {
                    if ((b.Command.GetUpdate() != null) && (b.Command.GetUpdate().GetSelectPart() != null))
                    {
                        return b.Command.GetUpdate().GetSelectPart().ToSql();
                    }
                }
                else if (TextHelper.EqualsIgnoreCase(a, "DeleteSelect"))
                {
                    if ((b.Command.GetDelete() != null) && (b.Command.GetDelete().GetSelectPart() != null))
                    {
                        return b.Command.GetDelete().GetSelectPart().ToSql();
                    }
                }
                else if (TextHelper.EqualsIgnoreCase(a, "TempSelectTable"))
                {
                    // Checks are made in the order insert, delete, update, upsert, and the first
                    // statement with a select part supplies its Prefix. When none has one, the
                    // result is "".
                    string str = "";
                    if ((b.Command.GetInsert() != null) && (b.Command.GetInsert().GetSelectPart() != null))
                    {
                        str = b.Command.GetInsert().GetSelectPart().Prefix;
                    }
                    else if ((b.Command.GetDelete() != null) && (b.Command.GetDelete().GetSelectPart() != null))
                    {
                        str = b.Command.GetDelete().GetSelectPart().Prefix;
                    }
                    else if ((b.Command.GetUpdate() != null) && (b.Command.GetUpdate().GetSelectPart() != null))
                    {
                        str = b.Command.GetUpdate().GetSelectPart().Prefix;
                    }
                    else if ((b.Command.GetUpsert() != null) && (b.Command.GetUpsert().GetSelectPart() != null))
                    {
                        str = b.Command.GetUpsert().GetSelectPart().Prefix;
                    }
                    return str;
                }
				else if (TextHelper.EqualsIgnoreCase(a, "AliasedQuery"))
                {
                    return b.Command.GetAliasedText();
                }
				else if (TextHelper.EqualsIgnoreCase(a, "MSQuery"))
                {
                    // Re-parses the text and renders it with the SQL Server provider. If parsing
                    // or rendering throws, the unconverted text is returned instead.
                    try
                    {
                        obj = SqlStatement.Create(b.Command.GetText(), true);
                        return DbProviderBase.SqlServer.RenderStatement(obj);
                    }
                    catch (Exception)
                    {
                        return b.Command.GetText();
                    }
                }
				else if (TextHelper.EqualsIgnoreCase(a, "SelectColumns"))
                {
                    // Builds a comma-separated list of the referenced columns, using columnHash to
                    // skip names already added. For example, with columns a, b, a, 5 and an
                    // unregistered UPPER(c), the result is "a,b,c". An empty list becomes "*".
                    TextBuilder column = new TextBuilder();
                    {
                        if ((b.Command != null) && (b.Command.GetSelect() != null) && (b.Command.GetSelect().Columns != null))
                        {
                            NodeList columnHash = new NodeList();
                            using (ItemEnumerator<ColumnRef> columnItems = b.Command.GetSelect().Columns.Enumerate())
                            {
                                while (columnItems.MoveNext())
                                {
                                    ColumnRef column2 = columnItems.Current;
                                    ColumnRef term = column2;
                                    // Literal columns contribute nothing to the list.
                                    if (term.Kind == ColumnKind.Literal)
                                    {
                                        continue;
                                    }
                                    if (term.Kind == ColumnKind.Function)
                                    {
                                        FunctionCall2 function = (FunctionCall2)term;
                                        // A registered function is written as a full call, and its
                                        // name is not recorded in columnHash. For an unregistered
                                        // function, only the column names in its arguments are
                                        // added, with duplicates removed.
                                        if (b.Context.functionRegistry.IsRegistered(function))
                                        {
                                            this.AppendFunctionCall(function, column);
                                        }
                                        else
                                        { 
                                            this.AppendFunctionColumns((FunctionCall2)term, column, columnHash); 
                                        }

                                        continue;
                                    }
                                    if (columnHash.Contains((object)term.Name))
                                    {
                                        continue;
                                    }
                                    columnHash.Add((object)term.Name);
                                    if (column.GetLength() > 0)
                                    {
                                        column.Append(",");
                                    }
                                    column.Append(term.Name);
                                }
                            }
                        }
                        if (column.GetLength() == 0)
                        {
                            column.Append("*");
                        }
                        return column.ToString();
                    }
                }
                else if (TextHelper.EqualsIgnoreCase(a, "Criteria") || TextHelper.EqualsIgnoreCase(a, "Criteriaq"))
                {
                    // The "q" variants wrap each column name in square brackets.
                    bool flag = TextHelper.EqualsIgnoreCase(a, "Criteriaq");
                    TextBuilder str = new TextBuilder();
                    if ((b.Command != null) && (b.Command.GetSelect() != null) && (b.Command.GetSelect().WhereCondition != null))
                    {
                        this.AppendCriteria(b.Command.GetSelect().WhereCondition, str, b.Parameters, columnMetaData, b.Command.GetSelect().Columns, flag);
                    }
                    string text = str.ToString();
                    // AppendCriteria always wraps its whole output in parentheses. The slice
                    // bounds 1 and Length - 1 address the text inside that outer pair. For
                    // example, "(x = 1)" has length 7, so slicing is applied.
                    if (text.Length > 2)
                    {
                        text = TextHelper.Slice(text, 1, text.Length - 1);
                    }
                    return text;
                }
				else if (TextHelper.EqualsIgnoreCase(a, "CriteriaTempDB"))
                {
                    TextBuilder str = new TextBuilder();
                    if ((b.Command != null) && (b.Command.GetSelect() != null) && (b.Command.GetSelect().WhereCondition != null))
                    {
                        // Uses the SQLite connection's syntax, so operands are formatted for the
                        // temporary database rather than the source dialect.
                        this.AppendTempDbCriteria(b.Command.GetSelect().WhereCondition, str, DbProviderBase.SqliteConnection.GetSyntax(), b.Command.GetSelect().Columns, columnMetaData);
                    }
                    return str.ToString();
                }
				
				else if (TextHelper.EqualsIgnoreCase(a, "OrderBy") || TextHelper.EqualsIgnoreCase(a, "OrderByq"))
				{
					bool flag = TextHelper.EqualsIgnoreCase(a, "OrderByq");
					TextBuilder result = new TextBuilder();
					// Order items come from OuterSelect, not from GetSelect(). For example, items
					// p and q with ValueType 0 and 1 produce "p ASC, q DESC", or "[p] ASC, [q]
					// DESC" for OrderByq.
					if (b.Command.OuterSelect != null  &&  b.Command.OuterSelect.OrderItems != null)
					{
						ItemList<ColumnBinding> orderItems = b.Command.OuterSelect.OrderItems;
						int index = 0;
                        using (ItemEnumerator<ColumnBinding> orderEnumerator = orderItems.Enumerate())
                        {
                            while (orderEnumerator.MoveNext())
                            {
                                ColumnBinding orderItem = orderEnumerator.Current;
                                if (index++ > 0)
                                {
                                    result.Append(", ");
                                }
                                if (flag)
                                {
                                    result.Append("[" + orderItem.Text + "]");
                                }
                                else
                                {
                                    result.Append(orderItem.Text);
                                }
                                // A ValueType of zero means ascending, and any other value means
                                // descending.
                                result.Append(" " + ((int)orderItem.ValueType == 0 ? "ASC" : "DESC"));
                            }
                        }
					}
					
					return result.ToString();
				}
				else if (TextHelper.EqualsIgnoreCase(a, "GroupBy") || TextHelper.EqualsIgnoreCase(a, "GroupByq"))
				{
					bool flag = TextHelper.EqualsIgnoreCase(a, "GroupByq");
					TextBuilder result = new TextBuilder();
					if (b.Command.OuterSelect != null  &&  b.Command.OuterSelect.Modifiers != null)
					{
						// The Modifiers tokens of the outer select supply the grouping items. They
						// are comma-joined with no sort direction.
						ItemList<SqlToken> groupItems = b.Command.OuterSelect.Modifiers;
						int index = 0;
                        using (ItemEnumerator<SqlToken> groupEnumerator = groupItems.Enumerate())
                        {
                            while (groupEnumerator.MoveNext())
                            {
                                SqlToken groupItem = groupEnumerator.Current;
                                if (index++ > 0)
                                {
                                    result.Append(", ");
                                }
                                if (flag)
                                {
                                    result.Append("[" + groupItem.Text + "]");
                                }
                                else
                                {
                                    result.Append(groupItem.Text);
                                }
                            }
                        }
					}
					return result.ToString();
				}
				else if (TextHelper.EqualsIgnoreCase(a, "Limit"))
				{
					string str = "";
					// A negative Limit means no limit was set and gives "".
					if (b.Command != null  &&  b.Command.GetSelect() != null  &&  b.Command.GetSelect().Limit >= 0)
					{
						str = Conversions.ToString(b.Command.GetSelect().Limit);
					}
					return str;
				}
				else if (TextHelper.EqualsIgnoreCase(a, "Offset"))
				{
					string str = "";
					// The "Offset" key reads the select's Top value. A negative value gives "".
					if (b.Command != null  &&  b.Command.GetSelect() != null  &&  b.Command.GetSelect().Top >= 0)
					{
						str = Conversions.ToString(b.Command.GetSelect().Top);
					}
					return str;
				}
				else if (TextHelper.EqualsIgnoreCase(a, "ParameterNames"))
				{
	                string result = "";
	                // With no parameter list, this key and the other two parameter keys return "".
	                if (b.Parameters == null)
	                {
	                    return result;
	                }
					int index = 0;
					while (index < b.Parameters.GetCount())
					{
	                    if (index > 0)
						{
							result += ",";
						}
	                    NamedValue parameter = b.Parameters.GetAt(index);
	                    result += parameter.Name;
						index++;
					}
					return result;
				}
				else if (TextHelper.EqualsIgnoreCase(a, "ParameterValues"))
				{
							string result = "";
							if (b.Parameters == null)
					        {
					            return result;
					        }
							int count = b.Parameters.GetCount();
							string[] array = new string[count];
							int index = 0;
							while (index < count)
							{
								NamedValue parameter = b.Parameters.GetAt(index);
								// A null parameter value is stored as a null array entry, so it
								// still takes its place in the joined list.
								array[index] = (parameter.Value == null ? null : parameter.Value.ToString());
								index++;
							}
							result = StringUtil.Join(",", array, true);
							return result;
				}
				else if (TextHelper.EqualsIgnoreCase(a, "ParameterDataTypes"))
				{
					string result = "";
					if (b.Parameters == null)
				    {
				        return result;
				    }
					int index = 0;
					while (index < b.Parameters.GetCount())
					{
	                    if (index > 0)
						{
							result += ",";
						}
						NamedValue parameter = b.Parameters.GetAt(index);
						result += parameter.TypeName;
						index++;
					}
					return result;
				}
				else if (TextHelper.EqualsIgnoreCase(a, "Table"))
				{
					// Statement kinds are tried in the order select, insert, upsert, delete,
					// update, merge. The first one present supplies its Prefix.
					if (b != null)
					{
						if (b.Command.GetSelect() != null)
						{
							return b.Command.GetSelect().Prefix;
						}
						if (b.Command.GetInsert() != null)
						{
							return b.Command.GetInsert().Prefix;
						}
						if (b.Command.GetUpsert() != null)
						{
							return b.Command.GetUpsert().Prefix;
						}
						if (b.Command.GetDelete() != null)
						{
							return b.Command.GetDelete().Prefix;
						}
						if (b.Command.GetUpdate() != null)
						{
							return b.Command.GetUpdate().Prefix;
						}
                        if (b.Command.GetMerge() != null)
                        {
                            return b.Command.GetMerge().Prefix;
                        }                        
                    }
					return "";
				}
				else if (TextHelper.EqualsIgnoreCase(a, "IsJoin"))
				{
					if (b != null)
					{
					    string result = "false";
					    // Returns the strings "true" or "false" depending on whether the select
					    // has at least one join.
					    if ((b.Command.GetSelect() != null) && (b.Command.GetSelect().Joins != null) && (b.Command.GetSelect().Joins.GetCount() > 0))
					    {
					        result = "true";
					    }
					    return result;
					}
					return "";
				}
				else if (TextHelper.EqualsIgnoreCase(a, "JoinTable"))
				{
					if (b != null)
					{
					    // Each join assigns its Label to result, replacing the previous value. The
					    // returned text is therefore the label of the last join, or "false" when
					    // there are no joins.
					    string result = "false";
					    if ((b.Command.GetSelect() != null) && (b.Command.GetSelect().Joins != null) && (b.Command.GetSelect().Joins.GetCount() > 0))
					    {
					        using (ItemEnumerator<SchemaEntry> joinEnumerator = b.Command.GetSelect().Joins.Enumerate())
					        {
	                            while (joinEnumerator.MoveNext())
	                            {
	                                SchemaEntry join = joinEnumerator.Current;
	                                if (result.Length > 0)
	                                {
	                                    result += ",";
	                                }
	                                result = join.Label;
	                            }
					        }
					    }
					    return result;
					}
					return "";
				}
				else if (TextHelper.EqualsIgnoreCase(a, "IsSchemaOnly"))
				{
					// A ResultIndex of 2 is reported as "true", and any other value as "false".
					if ((b.ResultIndex == 2))
					{
						return "true";
					}
					else
					{
						return "false";
					}
				}
				else if (TextHelper.EqualsIgnoreCase(a, "NullUpdates"))
				{
					TextBuilder result = new TextBuilder(200);
					if (b.Command.GetUpdate() != null)
					{
	                	UpdateStatement update = b.Command.GetUpdate();
						using (ItemEnumerator<ColumnRef> columnItems = update.Columns.Enumerate())
						{
							while (columnItems.MoveNext())
							{
								ColumnRef column = columnItems.Current;
								bool flag3 = false;
								// A column is listed when its value is missing or is the NULL
								// token. It is also listed when its value is a placeholder whose
								// parameter cannot be found or holds a null value. The names are
								// comma-joined.
								if (((column.Value == null) || column.Value.Equals(SqlToken.Null)))
								{
									flag3 = true;
								}
								else if (column.Value.IsPlaceholder())
								{
									NamedValue parameter = DataHelper.FindParameter(b.Parameters, column.Value.Text);
									if ((parameter == null) || (parameter.Value == null))
									{
										flag3 = true;
									}
								}
								if (flag3)
								{
									if (result.GetLength() > 0)
									{
										result.Append(",");
									}
									result.Append(column.Name);
								}
							}
						}
					}
					return result.ToString();
				}
				else if (TextHelper.EqualsIgnoreCase(a, "BulkOperationColumns"))
				{
					// Insert, update and upsert take their column names from the statement itself.
					// Delete takes them from its select part. The first statement kind with a
					// select part is used.
					ItemList<string> columnNames = null;
					if (b.Command.GetInsert() != null  &&  b.Command.GetInsert().GetSelectPart() != null)
					{
						columnNames = b.Command.GetInsert().GetColumnNames();
					}
					else if (b.Command.GetUpdate() != null  &&  b.Command.GetUpdate().GetSelectPart() != null)
					{
						columnNames = b.Command.GetUpdate().GetColumnNames();
					}
					else if (b.Command.GetUpsert() != null  &&  b.Command.GetUpsert().GetSelectPart() != null)
					{
						columnNames = b.Command.GetUpsert().GetColumnNames();
					}
					else if (b.Command.GetDelete() != null  &&  b.Command.GetDelete().GetSelectPart() != null)
					{
						columnNames = b.Command.GetDelete().GetSelectPart().GetColumnNames();
					}					
					
					if (columnNames != null)
					{
						TextBuilder result = new TextBuilder();
						using (ItemEnumerator<string> nameEnumerator = columnNames.Enumerate())
						{
							while (nameEnumerator.MoveNext())
							{
								string column = nameEnumerator.Current;
								if (result.GetLength() > 0)
								{
									result.Append(",");
								}
								result.Append("[" + column + "]");
							}
						}
						return result.ToString();
					}
					return ""; 
				}
				else if (TextHelper.EqualsIgnoreCase(a, "TempTableColumns"))
				{
					// Unlike BulkOperationColumns, every branch here reads the column names from
					// the select part.
					ItemList<string> columnNames = null;
					if (b.Command.GetInsert() != null  &&  b.Command.GetInsert().GetSelectPart() != null)
					{
						columnNames = b.Command.GetInsert().GetSelectPart().GetColumnNames();
					}
					else if (b.Command.GetUpdate() != null  &&  b.Command.GetUpdate().GetSelectPart() != null)
					{
						columnNames = b.Command.GetUpdate().GetSelectPart().GetColumnNames();
					}
					else if (b.Command.GetUpsert() != null  &&  b.Command.GetUpsert().GetSelectPart() != null)
					{
						columnNames = b.Command.GetUpsert().GetSelectPart().GetColumnNames();
					}
					else if (b.Command.GetDelete() != null  &&  b.Command.GetDelete().GetSelectPart() != null)
					{
						columnNames = b.Command.GetDelete().GetSelectPart().GetColumnNames();
					}
					
					// When no statement has a select part, columnNames stays null and control
					// falls through to the final "".
					if (columnNames != null)
					{
						TextBuilder result = new TextBuilder();
						using (ItemEnumerator<string> nameEnumerator = columnNames.Enumerate())
						{
							while (nameEnumerator.MoveNext())
							{
								string column = nameEnumerator.Current;
								if (result.GetLength() > 0)
								{
									result.Append(",");
								}
								result.Append("[" + column + "]");
							}
						}
						return result.ToString();
					}					
				}
			}
			catch (Exception)
			{
            }
			return "";
		}

		/// <summary>
		/// Walks the arguments of a function recursively and appends each plain column name once.
		/// The NodeList c is shared with the caller, so names seen in earlier select columns are
		/// skipped here as well.
		/// </summary>
		private void AppendFunctionColumns(FunctionCall2 a, TextBuilder b, NodeList c)
		{
            using (ItemEnumerator<ColumnRef> argumentItems = a.GetArgumentNodes().Enumerate())
            {
                while (argumentItems.MoveNext())
                {
                    ColumnRef column = argumentItems.Current;
                    if (column is FunctionCall2)
                    {
                        this.AppendFunctionColumns((FunctionCall2)column, b, c);
                        continue;
                    }
                    if (c.Contains((object)column.Name))
                    {
                        continue;
                    }
                    c.Add((object)column.Name);
                    if (b.GetLength() > 0)
                    {
                        b.Append(",");
                    }
                    b.Append(column.Name);
                }
            }
		}

        /// <summary>
        /// Renders a function as name(arg,...), with nested calls rendered recursively. For
        /// example, f with arguments a and g(b) becomes "f(a,g(b))". A leading comma is added only
        /// when the builder already holds text.
        /// </summary>
        private void AppendFunctionCall(FunctionCall2 a, TextBuilder b)
        {
            if (b.GetLength() > 0)
            {
                b.Append(",");
            }
            bool flag = true;
            b.Append(a.Name + "(");
            using (ItemEnumerator<ColumnRef> argumentItems = a.GetArgumentNodes().Enumerate())
            {
                while (argumentItems.MoveNext())
                {
                    ColumnRef column = argumentItems.Current;
                    if (!flag)
                    {
                        b.Append(",");
                    }
                    else
                    {
                        flag = false;
                    }
                    if (column is FunctionCall2)
                    {
                        // A nested call is written into a fresh, empty builder, so the comma that
                        // AppendFunctionCall prepends is never emitted inside the argument list.
                        // Separators come only from the flag above.
                        TextBuilder nested = new TextBuilder();
                        this.AppendFunctionCall((FunctionCall2)column, nested);
                        b.Append(nested.ToString());
                        continue;
                    }
                    b.Append(column.Name);
                }
            }
            b.Append(")");
        }
		
		/// <summary>
		/// Recursively renders a WHERE tree. Each AND/OR node becomes "(left AND right)". Each
		/// comparison leaf becomes "(column OP value)", with the column in brackets when f is set
		/// and parameter values substituted inline.
		/// </summary>
		private void AppendCriteria(Binding a, TextBuilder b, ItemList<NamedValue> c, ItemList<IPropertyMap> d, ItemList<ColumnRef> e, bool f)
		{
			if (a is BinaryExpression)
			{
	            BinaryExpression group = (BinaryExpression)a;
	            b.Append("(");
	            this.AppendCriteria(group.Left, b, c, d, e, f);
	            b.Append(" ");
	            // Any operator other than And or Or appends nothing between the two sides.
	            switch (group.Operator)
	            {
	                case BinaryOperator.And:
	                    b.Append("AND ");
	                break;
	                case BinaryOperator.Or:
	                    b.Append("OR ");
	                break;
	            }
	            this.AppendCriteria(group.Right, b, c, d, e, f);
	            b.Append(")");
			}
			else
			{
	            ComparisonExpression criteria = (ComparisonExpression)a;
	            string str = criteria.LeftOperand.Text;
	            // Maps a select alias back to its column name. Every non-function column is
	            // checked, so when several aliases match, the last one wins.
	            using (ItemEnumerator<ColumnRef> columnItems = e.Enumerate())
	            {
	                while (columnItems.MoveNext())
	                {
	                    ColumnRef column = columnItems.Current;
	                    if (column is FunctionCall2)
	                    {
	                        continue;
	                    }
	                    if (column.Alias.Equals(str))
	                    {
	                        str = column.Name;
	                    }
	                }
	            }
	            b.Append("(");
	            if (f)
	            {
	                b.Append("[" + str + "]");
	            }
	            else
	            {
	                b.Append(str);
	            }
	            b.Append(" ").Append((criteria).Operator.ToUpper()).Append(" ");
	            SqlToken param = criteria.RightOperand;
                // A placeholder whose parameter exists and has a non-null value is replaced by a
                // literal token. Otherwise the placeholder text is written unchanged.
                if (criteria.RightOperand.IsPlaceholder() && (c != null))
                {
                    NamedValue parameter = DataHelper.FindParameter(c, criteria.RightOperand.Text);
                    if ((parameter != null) && (parameter.Value != null))
                    {
                        ArgumentKind parameterType = ArgumentKind.String;
                        string dft = "string";
                        // Looks up the column in the table metadata by ColumnName. When it is
                        // found, its SystemDataType is used; an unknown column is treated as a
                        // string.
                        using (ItemEnumerator<IPropertyMap> metadataItems = d.Enumerate())
                        {
                            while (metadataItems.MoveNext())
                            {
                                IPropertyMap metadata = metadataItems.Current;
                                if ((metadata.GetProperty("ColumnName") != null) && ByteConverter.NamesEqual(metadata.GetProperty("ColumnName"), str))
                                {
                                    dft = metadata.GetProperty("SystemDataType").ToLower();
                                    break;
                                }
                            }
                        }
                        // Any type other than "string", after lower-casing, marks the literal as a
                        // number. For example, "Int32" becomes "int32" and gives
                        // ArgumentKind.Number.
                        if (!dft.Equals("string"))
                        {
                            parameterType = ArgumentKind.Number;
                        }
                        // The parameter value is cast to string. A non-string value throws here,
                        // and Resolve then returns "".
                        param = new SqlToken((string)parameter.Value, parameterType);
                    }
                }	            
                if (param.IsPlaceholder())
                {
                    b.Append(param.Text);
                }
                else
                {
                    b.Append(SqlTokenizer.ToSqlText(param));
                }
                b.Append(")");
            }
		}

		/// <summary>
		/// Does the same recursive AND/OR rendering as AppendCriteria, but for the SQLite syntax
		/// passed in c. Parameters are not substituted here. The column type is taken from the
		/// metadata "DataType" property, and it decides how the left and right operands are
		/// formatted.
		/// </summary>
		private void AppendTempDbCriteria(Binding a, TextBuilder b, ReplicationMode c, ItemList<ColumnRef> d, ItemList<IPropertyMap> e)
		{
			if (a is BinaryExpression)
			{
				BinaryExpression group = (BinaryExpression)a;
				b.Append("(");
				this.AppendTempDbCriteria(group.Left, b, c, d, e);
				b.Append(" ");
				switch (group.Operator)
				{
					case BinaryOperator.And:
						b.Append("AND ");
						break;
					case BinaryOperator.Or:
						b.Append("OR ");
						break;
				}
				this.AppendTempDbCriteria(group.Right, b, c, d, e);
				b.Append(")");
			}
			else
			{
				ComparisonExpression criteria = (ComparisonExpression)a;
				string str = criteria.LeftOperand.Text;
                using (ItemEnumerator<ColumnRef> columnItems = d.Enumerate())
                {
                    while (columnItems.MoveNext())
                    {
                        ColumnRef column = columnItems.Current;
                        if (column is FunctionCall2)
                        {
                            continue;
                        }
                        if (column.Alias.Equals(str))
                        {
                            str = column.Name;
                        }
                    }
                }
				string dt = "string";
                using (ItemEnumerator<IPropertyMap> metadataItems = e.Enumerate())
                {
                    while (metadataItems.MoveNext())
                    {
                        IPropertyMap metadata = metadataItems.Current;
                        if ((metadata.GetProperty("ColumnName") != null) && ByteConverter.NamesEqual(metadata.GetProperty("ColumnName"), str))
                        {
                            dt = metadata.GetProperty("DataType").ToLower();
                            break;
                        }
                    }
                }
				b.Append("(");
				this.AppendLeftOperand(criteria, b, c, dt);
				// A comparison without an operator is rendered as just the parenthesised left
				// operand.
				if (criteria.Operator != null  &&  criteria.Operator.Length > 0)
				{
					b.Append(" ").Append((criteria).Operator.ToUpper()).Append(" ");
					this.AppendRightOperand(criteria, b, criteria.RightOperand, c, dt);
						
				}
				b.Append(")");
			}
		}

        /// <summary>
        /// Uses the first rule that applies: a function, then a placeholder, then a time column
        /// compared with a plain literal, which is wrapped as time(...), then ordinary token
        /// formatting.
        /// </summary>
        private void AppendLeftOperand(ComparisonExpression a, TextBuilder b, ReplicationMode c, string d)
        {
            if (a.LeftFunction != null)
            {
                b.Append(a.LeftFunction.ToSql(c));
            }
            else if (a.LeftOperand.IsPlaceholder())
            {
                b.Append(a.LeftOperand.Render(c));
            }
            else if (TextHelper.EqualsIgnoreCase(d, "time") && !a.RightOperand.IsPlaceholder() && (a.RightFunction == null))
            {
                b.Append("time(" + SqlTokenizer.FormatToken(a.LeftOperand, c) + ")");
            }
            else
            {
                b.Append(SqlTokenizer.FormatToken(a.LeftOperand, c));
            }
        }

        /// <summary>
        /// A function or placeholder on the right is rendered directly. A literal is formatted
        /// according to the column type d, through a temporary rewrite of the token's text.
        /// </summary>
        private void AppendRightOperand(ComparisonExpression a, TextBuilder b, SqlToken c, ReplicationMode d, string f)
        {
            if (a.RightFunction != null)
            {
                b.Append(a.RightFunction.ToSql(d));
            }
            else if (c.IsPlaceholder())
            {
                b.Append(c.Render(d));
            }
            else
            {
                // The original text is saved so the token in the parsed statement is unchanged
                // after rendering.
                string p = c.Text;
                if (TextHelper.EqualsIgnoreCase(f, "boolean") || TextHelper.EqualsIgnoreCase(f, "bool"))
                {
                    // Boolean columns are compared against the quoted strings 'true' or 'false'.
                    c.Text = (StringUtil.ToBoolean(c.Text, false) ? "'true'" : "'false'");
                    b.Append(c.Text);
                }
                else if (TextHelper.EqualsIgnoreCase(f, "datetime") || TextHelper.EqualsIgnoreCase(f, "date") || TextHelper.EqualsIgnoreCase(f, "time"))
                {
                    DateFormatHelper time = DateFormatHelper.Parse(c.Text);
                    if (TextHelper.EqualsIgnoreCase(f, "time"))
                    {
                        // For time columns, the literal is reformatted as a full date and time and
                        // wrapped in time('...'). This matches the time(...) wrapping of the left
                        // operand in AppendLeftOperand.
                        c.Text = time.Format("yyyy-MM-dd'T'HH:mm:ss");
                        b.Append("time('" + c.Text + "')");
                    } 
                    else
                    {
                        // For date and datetime columns, the parsed value is re-rendered with an
                        // empty format string and then formatted as a token.
                        c.Text = time.Format("");
                        b.Append(SqlTokenizer.FormatToken(c, d));
                    }
                }
                else
                {
                    b.Append(SqlTokenizer.FormatToken(c, d));
                }
                // Restores the text saved above.
                c.Text = p;
            }
        }		
	}
}
