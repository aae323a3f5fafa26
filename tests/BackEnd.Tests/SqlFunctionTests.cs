/*
 * Evaluates single SQL function calls the way the data reader does and checks the text each one
 * returns or the FileReadException message it raises. Eval parses a one-term SELECT, binds the
 * call through the shared function registry and evaluates it against a fixed row, and AssertFails
 * wraps Eval for the failing cases. The tests cover string, math, date, JSON and XML functions,
 * including NULL arguments and calls with too few or too many arguments.
 */
using System;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests
{
    public class SqlFunctionTests
    {
        // The first select-list term, evaluated as the data reader evaluates it for a row (FunctionCall over the
        // connection's FunctionRegistry). The row holds Name; Missing is a NULL column.
        private static string Eval(string term)
        {
            // Only the first column of the parsed statement is used, and it must be a function
            // call for the cast to succeed.
            FunctionCall2 call = (FunctionCall2)SqlParserTests.Parse("SELECT " + term + " FROM T")[0].e().Columns[0];
            IPropertyMap row = RowFactory.N();
            // The value is padded with two spaces on each side, so the trimming and length results
            // below show how each function treats that padding.
            row.Po("name", "  Bob  ");
            return FunctionCall.Create(call, SqlExpressionTests.Registry, "T", null).Evaluate(row);
        }

        private static void AssertFails(string message, string term)
        {
            Assert.Contains(message, Assert.Throws<FileReadException>(() => Eval(term)).Message);
        }

        [Fact]
        public void StringFunctions()
        {
            Assert.Equal("  BOB  ", Eval("UPPER(Name)"));
            // The two trailing spaces are not counted, while the two leading ones are: 2 + 3 = 5.
            Assert.Equal("5", Eval("LEN(Name)"));
            Assert.Equal("Bob  ", Eval("LTRIM(Name)"));
            // Positions start at 1, so starting at 2 with length 3 takes "bcd", and STUFF removes
            // those same three characters before inserting "XY".
            Assert.Equal("bcd", Eval("SUBSTRING('abcdef', 2, 3)"));
            Assert.Equal("aXYef", Eval("STUFF('abcdef', 2, 3, 'XY')"));
            Assert.Equal("a+b+c", Eval("REPLACE('a-b-c', '-', '+')"));
            Assert.Equal("2", Eval("CHARINDEX('c', 'abcd')"));
            Assert.Equal("2", Eval("PATINDEX('%b_d%', 'abcde')"));
            // The closing bracket inside the name is doubled, and the whole name is wrapped in
            // brackets.
            Assert.Equal("[a]]b]", Eval("QUOTENAME('a]b')"));
            // "123.46" is six characters, so two spaces pad it on the left to the width of 8.
            Assert.Equal("  123.46", Eval("STR(123.456, 8, 2)"));
            // A NULL argument gives a NULL result here, while ABS below rejects the same NULL as
            // an invalid number.
            Assert.Null(Eval("UPPER(Missing)"));
            Assert.Equal("x", Eval("ISNULL(Missing, 'x')"));
            AssertFails("Function 'UPPER' accepts at most 1 arguments.", "UPPER('a', 'b')");
            AssertFails("Function 'LEFT' accepts at least 2 arguments.", "LEFT('a')");
            // An argument that must be an integer is checked when the call is evaluated, not when
            // it is parsed.
            AssertFails("The value [x] is not a valid integer.", "LEFT('abc', 'x')");
            AssertFails("Unknown function: NOSUCH", "NOSUCH(1)");
        }

        [Fact]
        public void AsciiOfEmptyTextAndStrWithSixteenDecimalsGiveValues()
        {
            Assert.Equal("0", Eval("ASCII('')"));
            // With width 18, the sixteen decimals plus "1." fill the field exactly, so no padding
            // is added.
            Assert.Equal("1.5000000000000000", Eval("STR(1.5, 18, 16)"));
        }

        [Fact]
        public void MathFunctions()
        {
            Assert.Equal("2.35", Eval("ROUND(2.345, 2)"));
            // A non-zero third argument truncates instead of rounding, giving 2.34 instead of
            // 2.35.
            Assert.Equal("2.34", Eval("ROUND(2.345, 2, 1)"));
            Assert.Equal("1024", Eval("POWER(2, 10)"));
            Assert.Equal("3", Eval("LOG10(1000)"));
            Assert.Equal("-1", Eval("SIGN(-3)"));
            // The expression follows operator precedence: 2 * 3 is computed first, then 1 is
            // added, giving 7.
            Assert.Equal("7", Eval("EXPR('1 + 2 * 3')"));
            // The expected text comes from Math.Atan2's own ToString, so both sides use the same
            // number formatting.
            Assert.Equal(Math.Atan2(-1, -1).ToString(), Eval("ATN2(-1, -1)"));
            AssertFails("The value [-1] is out of range.", "SQRT(-1)");
            AssertFails("The value [0] is out of range.", "LOG(0)");
            AssertFails("The value [] is not a valid number.", "ABS(Missing)");
            AssertFails("Function 'PI' accepts at most 0 arguments.", "PI(1)");
            AssertFails("Division by zero.", "EXPR('1 / 0')");
        }

        [Fact]
        public void DateFunctions()
        {
            Assert.Equal("2024", Eval("YEAR('2024-03-15')"));
            Assert.Equal("3", Eval("MONTH('03/15/2024')"));
            // Dates are accepted in ISO form, month-first form, and ISO form with a time.
            Assert.Equal("15", Eval("DAY('2024-03-15T13:45:00')"));
            Assert.Equal("14", Eval("DATEDIFF('day', '2024-03-01', '2024-03-15')"));
            Assert.Equal("2024-02-29", Eval("EOMONTH('2024-02-10')"));
            // Friday 1 January 2021 falls in ISO week 53 of 2020, and Monday 30 December 2024
            // starts week 1 of 2025.
            Assert.Equal("53", Eval("DATEPART('iso_week', '2021-01-01')"));
            Assert.Equal("1", Eval("DATEPART('iso_week', '2024-12-30')"));
            Assert.Equal("2024-03-15 13:05:00", Eval("SMALLDATETIMEFROMPARTS(2024, 3, 15, 13, 5)"));
            // The fourth argument is a fraction at the precision given by the last argument: 5 at
            // precision 2 is .05, and 5 at precision 3 below is .005.
            Assert.Equal("13:05:07.05", Eval("TIMEFROMPARTS(13, 5, 7, 5, 2)"));
            Assert.Equal("2024-03-15 13:05:07.005", Eval("DATETIME2FROMPARTS(2024, 3, 15, 13, 5, 7, 5, 3)"));
            // February has no 30th, so ISDATE returns 0 instead of raising an error.
            Assert.Equal("0", Eval("ISDATE('2024-02-30')"));
            Assert.Null(Eval("YEAR(Missing)"));
            AssertFails("Invalid date-time string.", "MONTH('notadate')");
            AssertFails("The time parts do not make a valid time.", "TIMEFROMPARTS(24, 0, 0, 0, 0)");
            AssertFails("Function 'MONTH' accepts at least 1 arguments.", "MONTH()");
        }

        [Fact]
        public void JsonFunctions()
        {
            const string json = "'{\"a\":{\"b\":[4,2,3]}}'";
            // Array indexes start at 0, so b[1] selects the second element, 2.
            Assert.Equal("2", Eval("JSON_EXTRACT(" + json + ", '$.a.b[1]')"));
            Assert.Equal("{\"b\":[4,2,3]}", Eval("JSON_EXTRACT(" + json + ", '$.a')"));
            Assert.Equal("9", Eval("JSON_SUM(" + json + ", '$.a.b')"));
            // The range 1..2 includes both ends: 2 + 3 = 5, while the whole array sums to 9.
            Assert.Equal("5", Eval("JSON_SUM(" + json + ", '$.a.b[1..2]')"));
            Assert.Equal("3", Eval("JSON_AVG(" + json + ", '$.a.b')"));
            Assert.Equal("2", Eval("JSON_MIN(" + json + ", '$.a.b')"));
            Assert.Equal("4", Eval("JSON_MAX(" + json + ", '$.a.b')"));
            // The [x] selector counts every element of the array, giving 3.
            Assert.Equal("3", Eval("JSON_COUNT(" + json + ", '$.a.b[x]')"));
            Assert.Equal("1", Eval("XML_EXTRACT('<a><b>1</b></a>', '/a/b')"));
            Assert.Null(Eval("JSON_EXTRACT(Missing, '$.a')"));
            // An empty array has no minimum, so the result is NULL rather than an error.
            Assert.Null(Eval("JSON_MIN('{\"a\":[]}', '$.a')"));
            AssertFails("Function 'JSON_EXTRACT' accepts at least 2 arguments.", "JSON_EXTRACT('{}')");
        }
    }
}
