/*
 * Turns the column list and WHERE clause of a parsed SQL statement into text values for named
 * request keywords, such as date bounds, name and reference filters, match modes, balance bounds
 * and delete types. Describe hands each keyword to ProcessRequestFormattingKeywords, which finds
 * the WHERE tree through the resolver and passes it to a walker for that keyword; an empty result
 * makes the base resolver answer instead. Most walkers recurse through BinaryExpression nodes left
 * before right, treat every other node as a ComparisonExpression, and keep only the first match.
 * The table name is read once through the resolver and cached in an instance field, and
 * ResolveValue replaces placeholder operands with bound parameter values.
 */
using System;

namespace QuickBooksRequests
{
  /// <summary>
  /// The only per-statement state is tablename, so one instance that is reused across tables keeps
  /// the name of the first table it saw.
  /// </summary>
  internal class FilterQueryTranslator : SelectTextResolver 
  {
    /// <summary>
    /// An empty string means not yet loaded. The field is filled on the first keyword lookup and
    /// never reset. It is compared with "Templates" to turn off the modified-date and name
    /// keywords.
    /// </summary>
    private string tablename = "";

    /// <summary>
    /// Keyword names, matched case-insensitively in ProcessRequestFormattingKeywords; GetColumns
    /// adds every one of them to the base list except this one.
    /// </summary>
    private static string SELECTEDCOLUMNS = "QBSelectedColumns";
    private static string CONN_STARTMODIFIEDDATE = "QBStartModifiedDate";
    private static string CONN_ENDMODIFIEDDATE = "QBEndModifiedDate";
    private static string CONN_STARTTXNDATE = "QBStartTxnDate";
    private static string CONN_ENDTXNDATE = "QBEndTxnDate";
    private static string CONN_QBNAMEMATCHTYPE = "QBNameMatchType";
    private static string CONN_NAME = "QBName";
    private static string CONN_ENTITY = "QBEntity";
    private static string CONN_ITEM = "QBItem";
    private static string CONN_ACCOUNT = "QBAccount";
    private static string CONN_CLASS = "QBClass";
    private static string CONN_REFERENCENUMBERMATCHTYPE = "QBReferenceNumberMatchType";
    private static string CONN_REFERENCENUMBER = "QBReferenceNumber";
    private static string CONN_TOTALBALANCE = "QBTotalBalance";
    private static string CONN_MAXBALANCE = "QBMaxBalance";
    private static string CONN_MINBALANCE = "QBMinBalance";
    private static string CONN_ACCOUNTSMATCHTYPE = "QBAccountMatchType";
    private static string CONN_ENTITIESMATCHTYPE = "QBEntityMatchType";
    private static string CONN_ITEMSMATCHTYPE = "QBItemMatchType";
    private static string CONN_CLASSESMATCHTYPE = "QBClassMatchType";
    private static string SQL_VALIDATEQUERY = "QBValidateQuery";
    private static string CONN_DELTYPE = "QBDelType";

    /// <summary>
    /// Adds each keyword of this class except QBSelectedColumns, in declaration order, to the list
    /// returned by the base, and returns that same list.
    /// </summary>
    public override ItemList<string> GetColumns()
    {
      ItemList<string> stringProps = base.GetColumns();
      stringProps.Add(CONN_STARTMODIFIEDDATE);
      stringProps.Add(CONN_ENDMODIFIEDDATE);
      stringProps.Add(CONN_STARTTXNDATE);
      stringProps.Add(CONN_ENDTXNDATE);
      stringProps.Add(CONN_QBNAMEMATCHTYPE);
      stringProps.Add(CONN_NAME);
      stringProps.Add(CONN_ENTITY);
      stringProps.Add(CONN_ITEM);
      stringProps.Add(CONN_ACCOUNT);
      stringProps.Add(CONN_CLASS);
      stringProps.Add(CONN_REFERENCENUMBERMATCHTYPE);
      stringProps.Add(CONN_REFERENCENUMBER);
      stringProps.Add(CONN_TOTALBALANCE);
      stringProps.Add(CONN_MAXBALANCE);
      stringProps.Add(CONN_MINBALANCE);
      stringProps.Add(CONN_ACCOUNTSMATCHTYPE);
      stringProps.Add(CONN_ENTITIESMATCHTYPE);
      stringProps.Add(CONN_ITEMSMATCHTYPE);
      stringProps.Add(CONN_CLASSESMATCHTYPE);
      stringProps.Add(SQL_VALIDATEQUERY);      
      stringProps.Add(CONN_DELTYPE);
      return stringProps;
    }

    /// <summary>
    /// An empty or null keyword result falls back to base.Describe, so an unknown keyword, or one
    /// whose condition is missing from the WHERE clause, is answered by the base resolver. For
    /// example, QBStartTxnDate with no date comparison yields "" here, and the base value is
    /// returned. Exceptions thrown by validation or by the name match types are not caught.
    /// </summary>
    public override String Describe(String keyword, TableResolver resolver)
    {
      // Runs first so that this class's keywords win over any same-named handling in the base.
      String returnVal = ProcessRequestFormattingKeywords(keyword, resolver);
      if (returnVal == null || returnVal.Length <= 0)
      {
        returnVal = base.Describe(keyword, resolver);
      }

      return returnVal;
    }

    #region Private Members

    /// <summary>
    /// Returns the text for one keyword. It returns an empty string when the keyword is unknown or
    /// when nothing in the WHERE tree matches. Keyword matching ignores case, and only the first
    /// matching branch runs. QBValidateQuery never produces text: it either passes silently or
    /// throws.
    /// </summary>
    private String ProcessRequestFormattingKeywords(String keyword, TableResolver resolver)
    {
      try {
        // The lookup runs lazily, so the table is resolved once per instance. Any failure is
        // rethrown as a FileReadException with code "500" that carries the original message.
        if (tablename.Equals("")) {
          tablename = resolver.FindTable(true).GetProperty("tablename");
        }
      } catch (Exception ex) {
        throw new FileReadException("500", StringUtil.GetMessage(ex));
      }      

      TextBuilder returnVal = new TextBuilder();
      // Computed for every keyword, including QBSelectedColumns and keywords that need no WHERE.
      // It is null when the command is not a SELECT.
      Binding where = GetSelectWhere(resolver);

      if (TextHelper.EqualsIgnoreCase(keyword, SELECTEDCOLUMNS))
      {
        // Collects plain column names from the SELECT list, descending into function arguments,
        // before they are mapped to request column names.
        LineItemList selectedColumns = new LineItemList();
        if (resolver.Command.GetSelectStatement() != null && resolver.Command.GetSelectStatement().Columns != null)
        {
          CollectColumnNames(selectedColumns, resolver.Command.GetSelectStatement().Columns);
        }

        AppendSelectedColumns(resolver, selectedColumns, returnVal);
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_STARTMODIFIEDDATE))
      {
        // The Templates table gets no modified-date bound. Only the two modified-date keywords
        // fall back to the general statement WHERE when there is no SELECT WHERE.
        if (!tablename.Equals("Templates"))
        {
          if (where != null)
          {
            AppendStartModifiedDate(where, returnVal, resolver.Parameters);
          }
          else if (GetStatementWhere(resolver) != null)
          {
            AppendStartModifiedDate(GetStatementWhere(resolver), returnVal, resolver.Parameters);
          }
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_ENDMODIFIEDDATE))
      {
        // Same Templates rule and fallback as the start date, but with the upper-bound walker.
        if (!tablename.Equals("Templates"))
        {
          if (where != null)
          {
            AppendEndModifiedDate(where, returnVal, resolver.Parameters);
          }
          else if (GetStatementWhere(resolver) != null)
          {
            AppendEndModifiedDate(GetStatementWhere(resolver), returnVal, resolver.Parameters);
          }
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_STARTTXNDATE))
      {
        // Transaction dates are read only from a SELECT WHERE; with no SELECT this yields "" and
        // the base answers.
        if (where != null)
        {
          AppendStartTxnDate(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_ENDTXNDATE))
      {
        if (where != null)
        {
          AppendEndTxnDate(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_QBNAMEMATCHTYPE))
      {
        // Templates also suppresses the name match type here and, further down, the name value, so
        // both stay empty together.
        if (!tablename.Equals("Templates") && where != null)
        {
          AppendNameMatchType(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_REFERENCENUMBERMATCHTYPE))
      {
        // Reference number match type and value come from the same comparison, so they agree on
        // which condition was used.
        if (where != null)
        {
          AppendReferenceNumberMatchType(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_TOTALBALANCE))
      {
        // Total, maximum and minimum balance each search the same tree for a different operator on
        // the balance column.
        if (where != null)
        {
          AppendTotalBalance(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_MAXBALANCE))
      {
        if (where != null)
        {
          AppendMaxBalance(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_MINBALANCE))
      {
        if (where != null)
        {
          AppendMinBalance(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_NAME))
      {
        // Paired with QBNameMatchType: this branch yields the stripped value, and that branch
        // yields how the value is to be matched.
        if (!tablename.Equals("Templates") && where != null)
        {
          AppendName(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_ENTITY))
      {
        // Entity, item, account and class values each have a matching match-type keyword further
        // down that reports which column and operator supplied them.
        if (where != null)
        {
          AppendEntity(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_ITEM))
      {
        if (where != null)
        {
          AppendItem(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_ACCOUNT))
      {
        if (where != null)
        {
          AppendAccount(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_CLASS))
      {
        if (where != null)
        {
          AppendClass(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_REFERENCENUMBER))
      {
        if (where != null)
        {
          AppendReferenceNumber(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_ACCOUNTSMATCHTYPE))
      {
        if (where != null)
        {
          AppendAccountMatchType(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_ENTITIESMATCHTYPE))
      {
        if (where != null)
        {
          AppendEntityMatchType(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_ITEMSMATCHTYPE))
      {
        if (where != null)
        {
          AppendItemMatchType(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_CLASSESMATCHTYPE))
      {
        if (where != null)
        {
          AppendClassMatchType(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, CONN_DELTYPE))
      {
        // The delete type walker collects every matching comparison, not just the first one.
        if (where != null)
        {
          AppendDelType(where, returnVal, resolver.Parameters);
        }
      }
      else if (TextHelper.EqualsIgnoreCase(keyword, SQL_VALIDATEQUERY))
      {
        // Validation appends nothing, so after the checks pass the empty result sends this keyword
        // to base.Describe.
        if (where != null)
        {
          ValidateCriteria(where, resolver.Parameters);
        }
      }
            
      return returnVal.ToString();
    }    

    /// <summary>
    /// Returns null when there is no command or the command is not a SELECT; otherwise it returns
    /// the SELECT's WHERE condition, which may itself be null.
    /// </summary>
    private static Binding GetSelectWhere(TableResolver resolver)
    {
      if (resolver.Command == null || resolver.Command.GetSelectStatement() == null)
      {
        return null;
      }
      return resolver.Command.GetSelectStatement().WhereCondition;
    }

    /// <summary>
    /// Uses the same null handling but reads the command's general statement. The modified-date
    /// keywords use this when GetSelectWhere gives null.
    /// </summary>
    private static Binding GetStatementWhere(TableResolver resolver)
    {
      if (resolver.Command == null || resolver.Command.GetStatement() == null)
      {
        return null;
      }
      return resolver.Command.GetStatement().WhereCondition;
    }

    /// <summary>
    /// Flattens a column list into distinct names in first-seen order. Function calls are unwrapped
    /// recursively, so COUNT(Name) contributes Name. Entries of any other kind are skipped.
    /// </summary>
    private static void CollectColumnNames(LineItemList names, ItemList<ColumnRef> columns)
    {
      foreach (ColumnRef column in columns)
      {
        if (column.Kind == ColumnKind.Function)
        {
          // The cast depends on ColumnKind.Function being set only on FunctionCall2 nodes.
          FunctionCall2 function = (FunctionCall2)column;
          CollectColumnNames(names, function.GetArgumentNodes());
        }
        else if (column.Kind == ColumnKind.Column)
        {
          if (!names.Contains(column.Name))
          {
            names.Add(column.Name);
          }
        }
      }
    }

    /// <summary>
    /// Writes the comma-separated request column names for the selected columns. The order follows
    /// resolver.TableRecords, not the SELECT order. Each record supplies "columnname", "ishidden"
    /// and "normalized", plus the "other:" properties that AddSelectColumn reads.
    /// </summary>
    private static void AppendSelectedColumns(TableResolver resolver, LineItemList selectedColumns, TextBuilder result)
    {
      LineItemList columns = new LineItemList();
      double version = GetVersion(resolver);
      // A missing or unparseable normalizeschema value counts as false.
      bool normalizeSchema = StringUtil.ToBoolean(resolver.Context.GetValue("normalizeschema"), false);
      string starSelectMode = resolver.Context.GetValue("starselectmode");
      // When starselectmode is not configured, only a SELECT whose prefix ends with
      // shippingaddresses gets individual-column mode. Every other table gets "", and then SELECT
      // * adds nothing in the loop below, so the result is empty.
      if (starSelectMode == null)
      {
        starSelectMode = "";
        if (resolver.Command.GetSelectStatement() != null)
        {
          string tableName = resolver.Command.GetSelectStatement().Prefix.ToLower();
          if (tableName.EndsWith("shippingaddresses"))
          {
            starSelectMode = "selectindividualcolumns";
          }
        }
      }

      ItemList<IPropertyMap> records = resolver.TableRecords;
      // Select-all is true only when the list holds exactly one entry, "*". A list such as "*,
      // Name" is handled as named columns.
      bool selectAll = selectedColumns.Size() == 1 && selectedColumns.Get(0).Equals("*");

      foreach (IPropertyMap record in records)
      {
        // In select-all mode the list has one entry, so this loop runs once per record. In that
        // mode columnName is not used.
        for (int i = 0; i < selectedColumns.Size(); i++)
        {
          string columnName = record.GetProperty("columnname");
          if (selectAll)
          {
            if (TextHelper.EqualsIgnoreCase(starSelectMode, "selectindividualcolumns"))
            {
              bool isHidden = StringUtil.ToBoolean(record.GetProperty("ishidden"), false);
              bool normalized = StringUtil.ToBoolean(record.GetProperty("normalized"), false);
              // A record is taken unless it is hidden. When normalizeschema is on, it must also be
              // marked normalized. For example, ishidden=false, normalized=false and
              // normalizeschema=true skips the record.
              if (!isHidden && (!normalizeSchema || normalized))
              {
                AddSelectColumn(record, version, columns);
                break;
              }
            }
          }
          else if (TextHelper.EqualsIgnoreCase(columnName, (string)selectedColumns.Get(i)))
          {
            AddSelectColumn(record, version, columns);
            // Removing the matched name stops a later record with the same columnname from adding
            // it again. The break is needed because the indexes shift after RemoveAt.
            selectedColumns.RemoveAt(i);
            break;
          }
        }
      }

      // Joins the collected names with commas and no spaces. For example, A, B and C give "A,B,C",
      // and an empty list writes nothing.
      for (int i = 0; i < columns.Size(); i++)
      {
        if (i > 0)
        {
          result.Append(",");
        }
        result.Append(columns.Get(i));
      }
    }

    /// <summary>
    /// Adds a record's "other:selectcolumnname" when the version is at least the record's minimum.
    /// That minimum is parsed from "other:columnname" and defaults to 1 when the property is empty
    /// or unparseable. A name that contains a comma after its first character is split, and each
    /// part is added once. For example, with version 8, minimum 3 and name "A,B" where A is already
    /// present, only B is added.
    /// </summary>
    private static void AddSelectColumn(IPropertyMap record, double version, LineItemList columns)
    {
      string selectColumnName = record.GetProperty("other:selectcolumnname");
      double minVersion = 1d;
      if (!StringUtil.IsNullOrEmpty(record.GetProperty("other:columnname")))
      {
        minVersion = StringUtil.ToDouble(record.GetProperty("other:columnname"), 1d);
      }

      // Empty names are skipped. The duplicate check on this line compares the whole, unsplit
      // text; each part is checked again after splitting.
      if (version >= minVersion && !StringUtil.IsNullOrEmpty(selectColumnName) && !columns.Contains(selectColumnName))
      {
        // IndexOf > 0 means a name that starts with a comma is not split and is added as one
        // entry.
        if (selectColumnName.IndexOf(",") > 0)
        {
          string[] names = TextHelper.Split(selectColumnName, ",");
          for (int i = 0; i < names.Length; i++)
          {
            if (!columns.Contains(names[i]))
            {
              columns.Add(names[i]);
            }
          }
        }
        else
        {
          columns.Add(selectColumnName);
        }
      }
    }

    private static double GetVersion(TableResolver resolver)
    {
      double version = 8d;
      string value = resolver.Context.GetValue("");
      value = value.ToLower();
      for (int i = 0; i < value.Length; i++)
      {
        if (value[0] >= '0' && value[0] <= '9')
        {
          break;
        }
        value = TextHelper.Substring(value, 0, value.Length - 1);
        // Decrementing i cancels the loop's increment, so the index stays at 0 while the string
        // shrinks. The loop therefore ends when the value becomes empty.
        i--;
      }

      if (value.Length > 0)
      {
        version = StringUtil.ToDouble(value, 8d);
      }
      return version;
    }

    /// <summary>
    /// Returns the comparison's right operand. When that operand is a placeholder with a matching,
    /// non-null parameter, the parameter value is returned instead, as a string token. An unmatched
    /// placeholder, or any placeholder when parameters is null, is returned unchanged, so its
    /// placeholder text reaches the output.
    /// </summary>
    private static SqlToken ResolveValue(ComparisonExpression comparison, ItemList<NamedValue> parameters)
    {
      SqlToken value = comparison.RightOperand;
      if (comparison.RightOperand.IsPlaceholder() && parameters != null)
      {
        NamedValue parameter = DataHelper.FindParameter(parameters, comparison.RightOperand.Text);
        if (parameter != null && parameter.Value != null)
        {
          // string.Concat turns the parameter value into text through its ToString, so a number or
          // date arrives in its default string form.
          value = new SqlToken(string.Concat(parameter.Value), ArgumentKind.String);
        }
      }
      return value;
    }

    /// <summary>
    /// Removes one trailing % and then one leading %, so a LIKE pattern becomes a plain value.
    /// Inner and repeated percent signs stay. For example, "%Acme%" becomes "Acme" and "%%x"
    /// becomes "%x".
    /// </summary>
    private static string TrimWildcards(string value)
    {
      if (value.EndsWith("%"))
      {
        value = TextHelper.Substring(value, 0, value.Length - 1);
      }
      if (value.StartsWith("%"))
      {
        value = TextHelper.Substring(value, 1, value.Length);
      }
      return value;
    }

    private static void AppendStartModifiedDate(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendStartModifiedDate(binary.Left, sb, parameters);
          AppendStartModifiedDate(binary.Right, sb, parameters);
        }
        else
        {
          // Any node that is not a BinaryExpression is cast to ComparisonExpression, so the
          // walkers expect the tree to contain only these two kinds.
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "timemodified")
            && (comparison.Operator.Equals(">") || comparison.Operator.Equals(">=")))
          {
            sb.Append(ResolveValue(comparison, parameters).Text);
          }
        }
      }
    }

    /// <summary>
    /// Looks for timemodified with &lt; or &lt;=. Unlike the other walkers, the empty-buffer check
    /// here guards only binary nodes, so a matching comparison leaf appends whenever it is reached.
    /// </summary>
    private static void AppendEndModifiedDate(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (where is BinaryExpression)
      {
        if (sb.GetLength() == 0)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendEndModifiedDate(binary.Left, sb, parameters);
          AppendEndModifiedDate(binary.Right, sb, parameters);
        }
      }
      else
      {
        ComparisonExpression comparison = (ComparisonExpression)where;
        if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "timemodified")
          && (comparison.Operator.Equals("<") || comparison.Operator.Equals("<=")))
        {
          sb.Append(ResolveValue(comparison, parameters).Text);
        }
      }
    }

    /// <summary>
    /// Both the date and txndate columns count as the transaction date. Only &gt; and &gt;= set the
    /// start bound, and the first match found left to right wins.
    /// </summary>
    private static void AppendStartTxnDate(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendStartTxnDate(binary.Left, sb, parameters);
          AppendStartTxnDate(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if ((ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "date") || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "txndate"))
            && (comparison.Operator.Equals(">") || comparison.Operator.Equals(">=")))
          {
            sb.Append(ResolveValue(comparison, parameters).Text);
          }
        }
      }
    }

    /// <summary>
    /// Mirrors AppendStartTxnDate for &lt; and &lt;=. An = on a date column sets neither bound.
    /// </summary>
    private static void AppendEndTxnDate(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendEndTxnDate(binary.Left, sb, parameters);
          AppendEndTxnDate(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if ((ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "date") || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "txndate"))
            && (comparison.Operator.Equals("<") || comparison.Operator.Equals("<=")))
          {
            sb.Append(ResolveValue(comparison, parameters).Text);
          }
        }
      }
    }

    /// <summary>
    /// Maps the first comparison on name, fullname or parentname to a match mode. parentname always
    /// gives STARTSWITH, and = gives EXACT. LIKE is decided by where % appears in the resolved
    /// value: "%ab%" gives CONTAINS, "%ab" gives ENDSWITH, "ab%" gives STARTSWITH, and no % gives
    /// EXACT.
    /// </summary>
    private static void AppendNameMatchType(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendNameMatchType(binary.Left, sb, parameters);
          AppendNameMatchType(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "name") || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "fullname")
            || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "parentname"))
          {
            if (comparison.Operator.Equals("=") || ByteConverter.EqualsIgnoreCase(comparison.Operator, "LIKE"))
            {
              // Wildcards are read from the resolved value before any trimming. AppendName strips
              // them separately, so the two keywords describe one condition.
              string value = ResolveValue(comparison, parameters).Text;
              if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "parentname"))
              {
                sb.Append("STARTSWITH");
              }
              else if (comparison.Operator.Equals("="))
              {
                sb.Append("EXACT");
              }
              else if (value.StartsWith("%") && value.EndsWith("%"))
              {
                sb.Append("CONTAINS");
              }
              else if (value.StartsWith("%"))
              {
                sb.Append("ENDSWITH");
              }
              else if (value.EndsWith("%"))
              {
                sb.Append("STARTSWITH");
              }
              else
              {
                sb.Append("EXACT");
              }
            }
            else
            {
              // Any other operator on these columns aborts the request. This happens only for a
              // comparison reached while sb is still empty; a later one after a match is never
              // examined.
              throw new FileReadException("QBQueryValidation", comparison.Operator + " is not supported for the Name column. Only = and LIKE may be used.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Uses the same mapping as the name match type, for referencenumber or refnumber, but has no
    /// parentname rule.
    /// </summary>
    private static void AppendReferenceNumberMatchType(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendReferenceNumberMatchType(binary.Left, sb, parameters);
          AppendReferenceNumberMatchType(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "referencenumber") || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "refnumber"))
          {
            if (comparison.Operator.Equals("=") || ByteConverter.EqualsIgnoreCase(comparison.Operator, "LIKE"))
            {
              string value = ResolveValue(comparison, parameters).Text;
              if (comparison.Operator.Equals("="))
              {
                sb.Append("EXACT");
              }
              else if (value.StartsWith("%") && value.EndsWith("%"))
              {
                sb.Append("CONTAINS");
              }
              else if (value.StartsWith("%"))
              {
                sb.Append("ENDSWITH");
              }
              else if (value.EndsWith("%"))
              {
                sb.Append("STARTSWITH");
              }
              else
              {
                sb.Append("EXACT");
              }
            }
            else
            {
              // Any operator other than = or LIKE on a reference number column stops the request
              // here. AppendReferenceNumber ignores such operators without an error.
              throw new FileReadException("QBQueryValidation", comparison.Operator + " is not supported for the ReferenceNumber column. Only = and LIKE may be used.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Only balance = sets the total balance. A &gt; or &gt;= comparison feeds AppendMinBalance,
    /// and &lt; or &lt;= feeds AppendMaxBalance, so one WHERE clause can give both ends of a range.
    /// </summary>
    private static void AppendTotalBalance(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendTotalBalance(binary.Left, sb, parameters);
          AppendTotalBalance(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "balance") && comparison.Operator.Equals("="))
          {
            sb.Append(ResolveValue(comparison, parameters).Text);
          }
        }
      }
    }

    /// <summary>
    /// Takes the first balance comparison with &gt; or &gt;= as the lower bound. Strict and
    /// non-strict operators give the same value.
    /// </summary>
    private static void AppendMinBalance(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendMinBalance(binary.Left, sb, parameters);
          AppendMinBalance(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "balance")
            && (comparison.Operator.Equals(">") || comparison.Operator.Equals(">=")))
          {
            sb.Append(ResolveValue(comparison, parameters).Text);
          }
        }
      }
    }

    /// <summary>
    /// Takes the first balance comparison with &lt; or &lt;= as the upper bound, with strict and
    /// non-strict treated alike.
    /// </summary>
    private static void AppendMaxBalance(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendMaxBalance(binary.Left, sb, parameters);
          AppendMaxBalance(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "balance")
            && (comparison.Operator.Equals("<") || comparison.Operator.Equals("<=")))
          {
            sb.Append(ResolveValue(comparison, parameters).Text);
          }
        }
      }
    }

    /// <summary>
    /// Emits the value from the same comparison that AppendNameMatchType classifies, with wildcards
    /// stripped, since the match type carries the pattern meaning. For parentname a trailing colon
    /// is ensured: parentname LIKE 'Parent%' becomes "Parent:". Operators other than = and LIKE are
    /// passed over here without an error.
    /// </summary>
    private static void AppendName(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendName(binary.Left, sb, parameters);
          AppendName(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "name") || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "fullname")
            || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "parentname"))
          {
            if (comparison.Operator.Equals("=") || ByteConverter.EqualsIgnoreCase(comparison.Operator, "LIKE"))
            {
              string value = TrimWildcards(ResolveValue(comparison, parameters).Text);
              if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "parentname") && !value.EndsWith(":"))
              {
                value += ":";
              }
              sb.Append(value);
            }
          }
        }
      }
    }

    /// <summary>
    /// Takes the first referencenumber or refnumber comparison using = or LIKE and emits its value
    /// without the surrounding percent signs.
    /// </summary>
    private static void AppendReferenceNumber(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendReferenceNumber(binary.Left, sb, parameters);
          AppendReferenceNumber(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "referencenumber") || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "refnumber"))
          {
            if (comparison.Operator.Equals("=") || ByteConverter.EqualsIgnoreCase(comparison.Operator, "LIKE"))
            {
              sb.Append(TrimWildcards(ResolveValue(comparison, parameters).Text));
            }
          }
        }
      }
    }

    /// <summary>
    /// Accepts entity or entityid with = or LIKE and emits the stripped value.
    /// AppendEntityMatchType reports which column and operator it came from.
    /// </summary>
    private static void AppendEntity(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendEntity(binary.Left, sb, parameters);
          AppendEntity(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "entity") || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "entityid"))
          {
            if (comparison.Operator.Equals("=") || ByteConverter.EqualsIgnoreCase(comparison.Operator, "LIKE"))
            {
              sb.Append(TrimWildcards(ResolveValue(comparison, parameters).Text));
            }
          }
        }
      }
    }

    /// <summary>
    /// The item filter is handled the same way, using the itemname or itemid column.
    /// </summary>
    private static void AppendItem(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendItem(binary.Left, sb, parameters);
          AppendItem(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "itemname") || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "itemid"))
          {
            if (comparison.Operator.Equals("=") || ByteConverter.EqualsIgnoreCase(comparison.Operator, "LIKE"))
            {
              sb.Append(TrimWildcards(ResolveValue(comparison, parameters).Text));
            }
          }
        }
      }
    }

    /// <summary>
    /// The account filter is handled the same way, using the accountname or accountid column.
    /// </summary>
    private static void AppendAccount(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendAccount(binary.Left, sb, parameters);
          AppendAccount(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "accountname") || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "accountid"))
          {
            if (comparison.Operator.Equals("=") || ByteConverter.EqualsIgnoreCase(comparison.Operator, "LIKE"))
            {
              sb.Append(TrimWildcards(ResolveValue(comparison, parameters).Text));
            }
          }
        }
      }
    }

    /// <summary>
    /// The class filter is handled the same way, using the classname or classid column.
    /// </summary>
    private static void AppendClass(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendClass(binary.Left, sb, parameters);
          AppendClass(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "classname") || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "classid"))
          {
            if (comparison.Operator.Equals("=") || ByteConverter.EqualsIgnoreCase(comparison.Operator, "LIKE"))
            {
              sb.Append(TrimWildcards(ResolveValue(comparison, parameters).Text));
            }
          }
        }
      }
    }

    /// <summary>
    /// The first comparison that AppendMatchType turns into text wins. Comparisons it ignores leave
    /// sb empty, so the walk moves on to the next node.
    /// </summary>
    private static void AppendEntityMatchType(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendEntityMatchType(binary.Left, sb, parameters);
          AppendEntityMatchType(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          AppendMatchType(comparison, sb, "entity", "entityid");
        }
      }
    }

    /// <summary>
    /// Account match type, using the column pair that AppendAccount reads.
    /// </summary>
    private static void AppendAccountMatchType(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendAccountMatchType(binary.Left, sb, parameters);
          AppendAccountMatchType(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          AppendMatchType(comparison, sb, "accountname", "accountid");
        }
      }
    }

    /// <summary>
    /// Item match type, using the column pair that AppendItem reads.
    /// </summary>
    private static void AppendItemMatchType(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendItemMatchType(binary.Left, sb, parameters);
          AppendItemMatchType(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          AppendMatchType(comparison, sb, "itemname", "itemid");
        }
      }
    }

    /// <summary>
    /// Class match type, using the column pair that AppendClass reads.
    /// </summary>
    private static void AppendClassMatchType(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (sb.GetLength() == 0)
      {
        if (where is BinaryExpression)
        {
          BinaryExpression binary = (BinaryExpression)where;
          AppendClassMatchType(binary.Left, sb, parameters);
          AppendClassMatchType(binary.Right, sb, parameters);
        }
        else
        {
          ComparisonExpression comparison = (ComparisonExpression)where;
          AppendMatchType(comparison, sb, "classname", "classid");
        }
      }
    }

    private static void AppendMatchType(ComparisonExpression comparison, TextBuilder sb, string nameColumn, string idColumn)
    {
      string column = comparison.LeftOperand.Text;
      if (ByteConverter.EqualsIgnoreCase(column, nameColumn) && comparison.Operator.Equals("="))
      {
        sb.Append("Name");
      }
      else if (ByteConverter.EqualsIgnoreCase(column, nameColumn) && ByteConverter.EqualsIgnoreCase(comparison.Operator, "LIKE"))
      {
        sb.Append("NameWithChildren");
      }
      else if (ByteConverter.EqualsIgnoreCase(column, idColumn) && comparison.Operator.Equals("="))
      {
        sb.Append("ID");
      }
      else if (ByteConverter.EqualsIgnoreCase(column, idColumn) && ByteConverter.EqualsIgnoreCase(comparison.Operator, "LIKE"))
      {
        sb.Append("IDWithChildren");
      }
    }

    /// <summary>
    /// Collects every TxnDelType or ListDelType value in the tree, left to right, joined with
    /// commas, with no first-match stop. For example, comparisons with values a and b give "a,b",
    /// and a tree without either column yields "".
    /// </summary>
    private static void AppendDelType(Binding where, TextBuilder sb, ItemList<NamedValue> parameters)
    {
      if (where is BinaryExpression)
      {
        BinaryExpression binary = (BinaryExpression)where;
        AppendDelType(binary.Left, sb, parameters);
        AppendDelType(binary.Right, sb, parameters);
      }
      else
      {
        ComparisonExpression comparison = (ComparisonExpression)where;
        if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "TxnDelType") || ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, "ListDelType"))
        {
          if (sb.GetLength() > 0)
          {
            sb.Append(",");
          }
          sb.Append(ResolveValue(comparison, parameters).Text);
        }
      }
    }

    /// <summary>
    /// Walks the whole tree and throws at the first comparison whose left column is not in the
    /// allowed list. Only the column name is checked, ignoring case; operators and values are not
    /// checked.
    /// </summary>
    private static void ValidateCriteria(Binding where, ItemList<NamedValue> parameters)
    {
      if (where is BinaryExpression)
      {
        BinaryExpression binary = (BinaryExpression)where;
        ValidateCriteria(binary.Left, parameters);
        ValidateCriteria(binary.Right, parameters);
      }
      else
      {
        ComparisonExpression comparison = (ComparisonExpression)where;
        // Any column that appears as the left side of a comparison must be listed here, or every
        // query that filters on it is rejected.
        string[] criteriaColumns = {
          "account", "accountid", "accountname", "accountspayable", "accountspayableid", "accountsreceivable",
          "accountsreceivableid", "activestatus", "balance", "billid", "billpaymentid", "buildassemblyid",
          "ccchargeid", "cccreditid", "checkid", "class", "classid", "classname", "creditmemoid", "customerid",
          "customername", "date", "depositid", "deposittoaccount", "deposittoaccountid", "deposittoaccountname",
          "employeename", "employeeid", "endmodifieddate", "endtxndate", "entity", "entityid", "estimateid",
          "fullname", "id", "includejobs", "inventoryadjustmentid", "invoiceid", "isactive", "ispaid", "itemid",
          "itemname", "itemreceiptid", "lineaccount", "lineaccountid", "lineentityname", "lineentityid",
          "listdeltype", "journalentryid", "totalbalance", "maxbalance", "minbalance", "name", "namematch",
          "namematchtype", "parentname", "payee", "payeeid", "payeename", "payeestatus", "postingstatus",
          "purchaseorderid", "receivepaymentid", "referencenumber", "refnumber", "salesorderid", "salesreceiptid",
          "startmodifieddate", "starttxndate", "timemodified", "transferinventoryid", "txndeltype", "type",
          "vendorcreditid", "vendorid", "vendorname"
        };

        bool isCriteria = false;
        foreach (string criteriaColumn in criteriaColumns)
        {
          if (ByteConverter.EqualsIgnoreCase(comparison.LeftOperand.Text, criteriaColumn))
          {
            isCriteria = true;
            break;
          }
        }

        if (!isCriteria)
        {
          // The message builds its text from the operand object, so it shows whatever that
          // object's string form is.
          throw new FileReadException("QueryValidation", "QuickBooks only allows certain columns to be used as criteria in a SELECT statement. " + comparison.LeftOperand + " is not recognized as a valid criteria column in QuickBooks.");
        }
      }
    }
    #endregion
  }
}
