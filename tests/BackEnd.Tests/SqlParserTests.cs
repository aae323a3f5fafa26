/*
 * Statements are parsed through Parse, which applies the connection settings'
 * PreserveNameHierarchy flag. Each is then checked by its shape and by the SQL text it renders
 * back to. The tests cover SELECT columns and ordering, a two-line journal entry insert bound to
 * named parameters, UPDATE, DELETE and procedure calls, and how WHERE trees are built and
 * rendered. They also cover the messages malformed text keeps, and splitting at semicolons with
 * table aliases.
 */
using System.Data.CData.QuickBooks;
using System.Linq;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    public class SqlParserTests
    {
        // The command text parsed as QuickBooksCommand.EnsureCommand parses it.
        internal static SqlStatement[] Parse(string sql)
        {
            // The flag comes from shared settings, so results follow whatever those hold; one
            // alias check passes true explicitly instead.
            return SqlStatement.Parse(sql, OperationRegistry.ConnectionSettings.GetBoolean("PreserveNameHierarchy"));
        }

        private static string Names(SelectQuery body)
        {
            return string.Join(",", body.GetColumnNames());
        }

        [Theory]
        [InlineData("SELECT * FROM CompanyInfo", "CompanyInfo", "*", "")]
        [InlineData("SELECT ID,Name FROM Customers", "Customers", "Customers.ID,Customers.Name", "")]
        [InlineData("SELECT ID,Name,Type,Number FROM Accounts ORDER BY Number", "Accounts", "Accounts.ID,Accounts.Name,Accounts.Type,Accounts.Number", "Number")]
        public void ProgramSelectsGiveTableColumnsAndOrder(string sql, string table, string columns, string orderBy)
        {
            SqlStatement statement = Parse(sql).Single();
            QueryDescriptor query = statement.e();
            Assert.Null(statement.t());
            Assert.Equal(SqlStatement.StatementKind.Select, statement.B());
            Assert.Equal(table, query.Prefix);
            // Named columns come back prefixed with the table, as in Customers.ID, while "*" stays
            // bare and sets IsAllColumns.
            Assert.Equal(columns, Names(query));
            Assert.Equal(columns == "*", query.IsAllColumns);
            Assert.Equal(orderBy, string.Join(",", query.OrderItems.Select(item => item.Text)));
            Assert.Null(query.WhereCondition);
        }

        [Fact]
        public void JournalEntryInsertBindsLineColumnsToCommandParameters()
        {
            // BatchView's statement and parameters, named as QuickBooksCommand.DeriveParameters names them
            const string values = "@Date,@ReferenceNumber,'Debit',@DebitAccountID,@DebitAmount,@DebitEntityID,@DebitClass,@DebitMemo,'Credit',@CreditAccountID,@CreditAmount,@CreditEntityID,@CreditClass,@CreditMemo";
            DefaultInsertStatement insert = Parse("Insert Into JournalEntryLines (Date,ReferenceNumber,LineType#1, LineAccountID#1, LineAmount#1,LineEntityID#1,LineClass#1,LineMemo#1,LineType#2, LineAccountID#2, LineAmount#2,LineEntityID#2,LineClass#2,LineMemo#2) Values (" + values + ")")[0].D();
            ItemList<NamedValue> parameters = new ItemList<NamedValue>();
            // Only the 12 values starting with @ become parameters; 'Debit' and 'Credit' are
            // literals.
            foreach (string name in values.Split(',').Where(value => value.StartsWith("@")))
            {
                // Each parameter's value is its own prefixed name, so a looked-up value can be
                // compared with the values text as written.
                QuickBooksParameter parameter = new QuickBooksParameter(name, name);
                parameters.Add(new NamedValue(parameter.GetUnprefixedName(), parameter.Value));
            }

            Assert.Equal("JournalEntryLines", insert.Prefix);
            Assert.Equal("Date,ReferenceNumber,LineType#1,LineAccountID#1,LineAmount#1,LineEntityID#1,LineClass#1,LineMemo#1,LineType#2,LineAccountID#2,LineAmount#2,LineEntityID#2,LineClass#2,LineMemo#2", Names(insert));
            // Placeholders resolve through the parameter list and literals give their text without
            // quotes, so the joined result equals values with the quotes stripped.
            Assert.Equal(values.Replace("'", ""), string.Join(",", insert.Columns.Select(column => column.w.IsPlaceholder() ? DataHelper.FindParameter(parameters, column.w.Text).Value : column.w.Text)));
            // 12 is the number of @ placeholders, two fewer than the 14 listed columns.
            Assert.Equal(12, insert.GetColumnsUsed().Count);
        }

        [Theory]
        [InlineData("UPDATE Customers SET Name = @Name, Phone = '555' WHERE ID = ?", "l", "UPDATE [Customers]  SET [Name] = @Name, [Phone] = '555' WHERE ([ID] = @1)")]
        [InlineData("DELETE FROM Customers WHERE ID = '80000001-1234'", "I", "DELETE FROM [Customers] WHERE ([ID] = '80000001-1234')")]
        [InlineData("EXEC GetReport @Name = 'x', @Count = ?", "Yn", "EXEC [GetReport] [@Name] = 'x', [@Count] = @1")]
        [InlineData("{call GetReport(?, 'x')}", "YY", "EXEC [GetReport] [@1] = @1, [@2] = 'x'")]
        public void WriteAndProcedureStatementsKeepTheirParts(string sql, string accessor, string rendered)
        {
            SqlStatement statement = Parse(sql).Single();
            object body = accessor == "l" ? statement.l() : accessor == "I" ? statement.I() : accessor == "Yn" ? statement.Yn() : (object)statement.YY();
            Assert.Null(statement.t());
            Assert.Same(statement.A, body);
            // Each ? becomes a numbered parameter, @1 then @2. The {call} form is rendered as EXEC
            // with the positional names [@1] and [@2].
            Assert.Equal(rendered, statement.Yg());
        }

        [Fact]
        public void WhereColumnsAndRewrittenValuesHaveTheKindsTheExecutorsBindBy()
        {
            // CommandExecutor takes the UPDATE/DELETE key inputs from comparisons on a Column operand
            ComparisonExpression key = (ComparisonExpression)Parse("UPDATE Customers SET Name = 'x' WHERE ID = @ID")[0].l().WhereCondition;
            Assert.Equal(ArgumentKind.Column, key.LeftOperand.Kind);
            // Key columns are found by a Column-kind left operand with a placeholder on the right,
            // as in ID = @ID.
            Assert.True(key.RightOperand.IsPlaceholder());

            // CacheQueryExecutor.ConvertValuesToParameters turns the values it writes to the cache into Parameter tokens
            DefaultInsertStatement insert = Parse("INSERT INTO Customers (Name) VALUES ('x')")[0].D();
            insert.Columns[0].w.p = "@param0";
            insert.Columns[0].w.aew = ArgumentKind.Parameter;
            // Once the value is turned into a Parameter token, ToSql prints @param0 bare where 'x'
            // was quoted.
            Assert.Equal("INSERT INTO [Customers] ([Name]) VALUES (@param0)", insert.ToSql());
        }

        [Theory]
        [InlineData("A = 1 OR B = 2 AND C = 3", "(([A] = 1) OR (([B] = 2) AND ([C] = 3)))")]
        [InlineData("(A = 1 OR B = 2) AND C = 3", "((([A] = 1) OR ([B] = 2)) AND ([C] = 3))")]
        [InlineData("NOT (A = 1 AND B < 2)", "(([A] != 1) OR ([B] >= 2))")]
        [InlineData("Name NOT IN (?, ?) AND Memo IS NOT NULL", "(([Name] NOT IN (@1,@2)) AND ([Memo] IS NOT NULL))")]
        [InlineData("Name <> 'it''s' OR Name NOT LIKE 'a%'", "(([Name] != 'it''s') OR ([Name] NOT LIKE 'a%'))")]
        [InlineData("Name = CONCAT('it''s', Memo)", "([Name] = CONCAT('it''s',[Memo]))")]
        public void WhereClauseHonoursPrecedenceParenthesesAndNot(string where, string rendered)
        {
            // AND binds tighter than OR unless parentheses say otherwise. NOT is pushed inward, so
            // NOT (A = 1 AND B < 2) renders as A != 1 OR B >= 2. <> prints as !=, and doubled
            // quotes survive in literals.
            Assert.Equal("SELECT * FROM [T] WHERE " + rendered, Parse("SELECT * FROM T WHERE " + where)[0].Yg());
        }

        [Theory]
        [InlineData("SELECT * FROM T WHERE (A = 1", "Found '(' with no matching ')'.")]
        [InlineData("SELECT * FROM T WHERE A = 1)", "Found ')' with no matching '('.")]
        [InlineData("SELECT * FROM T WHERE A =", "Unexpected end of statement while parsing criteria.")]
        [InlineData("INSERT INTO T (A, B) VALUES (1)", "VALUE clause has more values than the column list.")]
        [InlineData("UPDATE T SET A = 1 B = 2", "Expected ',', found 'B'")]
        [InlineData("DELETE FROM T WHERE A = 'x", "Could not find expected closing quote character '")]
        [InlineData("FOO BAR", "Unknown statement FOO.")]
        public void MalformedStatementKeepsItsErrorAndThrowsWhenParsedStrictly(string sql, string message)
        {
            // Parse keeps a malformed statement with null A and its error message prefixed by
            // "Malformed SQL Statement: ". The one-argument SqlStatement.Parse throws
            // FileReadException with the same text.
            SqlStatement statement = Parse(sql).Single();
            Assert.Null(statement.A);
            Assert.Contains("Malformed SQL Statement: " + message, statement.t().Message);
            Assert.Contains(message, Assert.Throws<FileReadException>(() => SqlStatement.Parse(sql)).Message);
        }

        [Fact]
        public void CommandTextSplitsAtSemicolonsAndResolvesTableAliases()
        {
            // The semicolon inside 'a;b' is quoted, so the text splits into exactly two
            // statements.
            SqlStatement[] statements = Parse("SELECT c.Name FROM Customers c WHERE c.Memo = 'a;b'; DELETE FROM Customers WHERE ID = '1'");
            QueryDescriptor query = statements[0].e();

            Assert.Equal(2, statements.Length);
            Assert.Equal("Customers", statements[1].I().Prefix);
            Assert.Equal("SELECT [c.Name] AS [Name] FROM [Customers] AS [c] WHERE ([c.Memo] = 'a;b')", statements[0].Yg());
            // The alias lookup ignores case, so C resolves to Customers, while a name that is no
            // alias comes back unchanged.
            Assert.Equal("Customers", DataHelper.ResolveColumnName(query, "C"));
            Assert.Equal("Other", DataHelper.ResolveColumnName(query, "Other"));
            Assert.Null(query.Defaults.c("Customers"));
            // Parsed with the flag true, the first column keeps its text as c.Name.
            Assert.Equal("c.Name", SqlStatement.Parse("SELECT c.Name FROM Customers c", true)[0].e().Columns[0].f);
        }
    }
}
