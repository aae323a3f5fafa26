/*
 * Compiles an expression string into a tree of nodes and evaluates it against positional variable
 * values, with every value carried as a string. Compiling is recursive descent with one level per
 * precedence: ParseComparison allows at most one comparison, ParseSum and ParseProduct fold left
 * to right, and ParseOperand reads literals, variables, parentheses and unary minus. All parse
 * methods share a one-element array as the read position. A node with no operator is a leaf
 * holding either a constant or a variable index.
 */
using System.Globalization;

namespace QuickBooksRequests
{
	/// <summary>
	/// A compiled EXPR() expression: numbers, 'strings', variables $1..$n (the further
	/// arguments of EXPR), parentheses, unary minus and the operators * / + - == != &gt; &lt;
	/// &gt;= &lt;=. + joins strings that are not numbers; comparisons give true or false.
	/// </summary>
	internal class Expression
	{
		private string op;
		private Expression left;
		private Expression right;
		private string constant;
		/// <summary>
		/// -1 marks a constant leaf; otherwise it is the zero-based variable index, so $1 is 0.
		/// </summary>
		private int variable = -1;

		private Expression()
		{
		}

		/// <summary>Compiles the expression text.</summary>
		public static Expression a(string text)
		{
			int[] position = new int[] { 0 };
			Expression result = ParseComparison(text, position);
			SkipBlanks(text, position);
			// Text left after the top-level comparison is an error, which is also how a second
			// comparison such as 1 < 2 < 3 is rejected.
			if (position[0] < text.Length)
			{
				throw new ExpressionEvalException("Unexpected '" + text[position[0]] + "' at position " + position[0] + ".");
			}
			return result;
		}

		/// <summary>Evaluates the expression with the given variable values.</summary>
		public string l(string[] variables)
		{
			if (this.op == null)
			{
				if (this.variable < 0)
				{
					return this.constant;
				}
				if (this.variable >= variables.Length)
				{
					throw new ExpressionEvalException("The variable $" + (this.variable + 1) + " has no value.");
				}
				return variables[this.variable];
			}
			if (this.op == "neg")
			{
				return Format(-Number(this.left.l(variables)));
			}
			string x = this.left.l(variables);
			string y = this.right.l(variables);
			double a;
			double b;
			// The non-short-circuit & runs both parses, so a and b are both assigned before use.
			bool numbers = TryNumber(x, out a) & TryNumber(y, out b);
			switch (this.op)
			{
				case "+":
					// + adds only when both sides are numbers; otherwise it joins text: 2 + 3
					// gives "5", 'a' + 1 gives "a1".
					return numbers ? Format(a + b) : x + y;
				case "-":
					return Format(Number(x) - Number(y));
				case "*":
					return Format(Number(x) * Number(y));
				case "/":
					if (Number(y) == 0)
					{
						throw new ExpressionEvalException("Division by zero.");
					}
					return Format(Number(x) / Number(y));
			}
			// Comparison is numeric when both sides are numbers, else ordinal on the text: 'b' >
			// 'a' is true by ordinal order, and '10' > '9' is also true because quoted digits
			// still parse as numbers.
			int compared = numbers ? a.CompareTo(b) : string.CompareOrdinal(x, y);
			bool result;
			switch (this.op)
			{
				case "==":
					result = compared == 0;
					break;
				case "!=":
					result = compared != 0;
					break;
				case ">":
					result = compared > 0;
					break;
				case "<":
					result = compared < 0;
					break;
				case ">=":
					result = compared >= 0;
					break;
				default:
					result = compared <= 0;
					break;
			}
			// Results are the words true and false, which are not numbers, so (1 < 2) + 1 gives
			// "true1".
			return result ? "true" : "false";
		}

		private static Expression ParseComparison(string text, int[] position)
		{
			Expression result = ParseSum(text, position);
			// Two-character operators are listed before > and < so >= is not read as > followed by
			// =.
			string op = ReadOperator(text, position, new string[] { "==", "!=", ">=", "<=", ">", "<" });
			return op == null ? result : Node(op, result, ParseSum(text, position));
		}

		private static Expression ParseSum(string text, int[] position)
		{
			Expression result = ParseProduct(text, position);
			for (string op = ReadOperator(text, position, new string[] { "+", "-" }); op != null; op = ReadOperator(text, position, new string[] { "+", "-" }))
			{
				result = Node(op, result, ParseProduct(text, position));
			}
			return result;
		}

		private static Expression ParseProduct(string text, int[] position)
		{
			Expression result = ParseOperand(text, position);
			for (string op = ReadOperator(text, position, new string[] { "*", "/" }); op != null; op = ReadOperator(text, position, new string[] { "*", "/" }))
			{
				result = Node(op, result, ParseOperand(text, position));
			}
			return result;
		}

		private static Expression ParseOperand(string text, int[] position)
		{
			SkipBlanks(text, position);
			int start = position[0];
			if (start >= text.Length)
			{
				throw new ExpressionEvalException("The expression ended prematurely.");
			}
			char c = text[start];
			Expression result = new Expression();
			if (c == '-')
			{
				position[0]++;
				// Unary minus applies to the next operand only, so -2 * 3 is (-2) * 3 and --2 is
				// 2.
				return Node("neg", ParseOperand(text, position), null);
			}
			if (c == '(')
			{
				position[0]++;
				result = ParseComparison(text, position);
				if (ReadOperator(text, position, new string[] { ")" }) == null)
				{
					throw new ExpressionEvalException("Missing ')'.");
				}
			}
			else if (c == '\'' || c == '"')
			{
				// The closing quote is the next occurrence of the opening one; there is no escape,
				// so a quote of the same kind cannot appear inside.
				int end = text.IndexOf(c, start + 1);
				if (end < 0)
				{
					throw new ExpressionEvalException("Missing closing quote.");
				}
				result.constant = text.Substring(start + 1, end - start - 1);
				position[0] = end + 1;
			}
			else if (c == '$')
			{
				position[0]++;
				result.variable = int.Parse(ReadWhile(text, position, false)) - 1;
			}
			else if (char.IsDigit(c) || c == '.')
			{
				result.constant = ReadWhile(text, position, true);
				// Parsing the digits now rejects text such as 1.2.3 at compile time rather than at
				// evaluation.
				Number(result.constant);
			}
			else
			{
				throw new ExpressionEvalException("Unexpected '" + c + "' at position " + start + ".");
			}
			return result;
		}

		private static string ReadWhile(string text, int[] position, bool allowDot)
		{
			int start = position[0];
			while (position[0] < text.Length && (char.IsDigit(text[position[0]]) || allowDot && text[position[0]] == '.'))
			{
				position[0]++;
			}
			return text.Substring(start, position[0] - start);
		}

		private static string ReadOperator(string text, int[] position, string[] operators)
		{
			SkipBlanks(text, position);
			foreach (string op in operators)
			{
				if (string.CompareOrdinal(text, position[0], op, 0, op.Length) == 0)
				{
					position[0] += op.Length;
					return op;
				}
			}
			return null;
		}

		private static void SkipBlanks(string text, int[] position)
		{
			while (position[0] < text.Length && char.IsWhiteSpace(text[position[0]]))
			{
				position[0]++;
			}
		}

		private static Expression Node(string op, Expression left, Expression right)
		{
			Expression node = new Expression();
			node.op = op;
			node.left = left;
			node.right = right;
			return node;
		}

		private static bool TryNumber(string value, out double number)
		{
			return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}

		private static double Number(string value)
		{
			double number;
			if (!TryNumber(value, out number))
			{
				throw new ExpressionEvalException("The value '" + value + "' is not a number.");
			}
			return number;
		}

		private static string Format(double value)
		{
			// Invariant culture keeps the decimal point a dot, so 7 / 2 gives "3.5" whatever the
			// system settings, matching how TryNumber reads values back.
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
