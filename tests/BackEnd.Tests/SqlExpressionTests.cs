/*
 * WHERE conditions parsed by SqlParserTests.Parse are evaluated against one shared
 * FunctionRegistry. The first test checks which conditions reduce to a constant; the second checks
 * that a constant function call is replaced inside the statement.
 */
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    public class SqlExpressionTests
    {
        internal static readonly FunctionRegistry Registry = new FunctionRegistry(new MetadataCacheConnection());

        // As the query path (MetadataCacheConnection) decides a WHERE before it runs: false gives no rows, true drops
        // the condition, anything else leaves it to the request.
        [Theory]
        [InlineData("1 = 1", true)]
        [InlineData("'a' = 'b'", false)]
        [InlineData("2 > 1.5", true)]
        [InlineData("Name = 'x' AND 1 = 0", false)]
        [InlineData("Name = 'x' OR 1 = 1", true)]
        [InlineData("Name = 'x' OR 1 = 0", null)]
        [InlineData("Name IS NULL", null)]
        public void ConstantConditionsDecideTheQueryBeforeItRuns(string where, bool? expected)
        {
            // Worked: in "Name = 'x' OR 1 = 0" the false side drops away and the Name comparison
            // remains, so a Binding comes back. With AND 1 = 0 the whole condition is false.
            Binding condition = SqlParserTests.Parse("SELECT * FROM T WHERE " + where)[0].e().V;
            object result = condition.b(Registry);
            if (expected == null)
            {
                Assert.IsAssignableFrom<Binding>(result);
            }
            else
            {
                Assert.Equal(expected, result);
            }
        }

        [Fact]
        public void ConstantFunctionInWhereIsReplacedByItsValue()
        {
            SqlStatement statement = SqlParserTests.Parse("SELECT * FROM T WHERE Name = UPPER('abc') AND Other = LOWER(Name)")[0];
            statement.e().V.d(Registry);
            // UPPER('abc') has only a constant argument and becomes 'ABC'; LOWER(Name) depends on
            // a column and stays as written.
            Assert.Equal("SELECT * FROM [T] WHERE (([Name] = 'ABC') AND ([Other] = LOWER([Name])))", statement.Yg());
        }
    }
}
