/*
 * Implements SQL-style math scalar functions, each taking its arguments as strings and returning
 * the result as text. Each Evaluate checks the argument count first, then converts its arguments
 * through MathFormatters.Number or Positive. These parse with FunctionArgs.R (invariant culture,
 * then current culture) and report bad input through FunctionArgs.K and D, which throw. A null
 * argument therefore raises an error instead of giving null. Results become text through
 * string.Concat, which formats the double with the current culture.
 */
using System;

namespace QuickBooksRequests
{
	internal class LogFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='LOG ( float_expression [, base ] )' desc='Returns the natural logarithm of the float expression, or its logarithm to the specified base.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The float expression, greater than 0.' req='true' /><input name='base' desc='The optional base of the logarithm.' /><output desc='The logarithm of the float expression.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 1 || args.Length > 2)
			{
				throw MessageFormatter.i("LOG", "You must set one or two parameters.", new object[0]);
			}
			// A null or non-numeric value throws through FunctionArgs.K, and 0 or a negative value
			// through FunctionArgs.D.
			double value = MathFormatters.Positive("LOG", args[0]);
			// With one argument this is the natural log; with two, the second is the base and must
			// also be above 0, so LOG(100, 10) gives 2.
			return string.Concat(args.Length == 1 ? Math.Log(value) : Math.Log(value, MathFormatters.Positive("LOG", args[1])));
		}
	}

	internal class Log10Formatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='LOG10 ( float_expression )' desc='Returns the base-10 logarithm of the float expression.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The float expression, greater than 0.' req='true' /><output desc='The base-10 logarithm of the float expression.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("LOG10", "You must set one parameter.", new object[0]);
			}
			// The argument must be above 0; LOG10(1000) gives 3.
			return string.Concat(Math.Log10(MathFormatters.Positive("LOG10", args[0])));
		}
	}

	internal class PiFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='PI ( )' desc='Returns the constant value of pi.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><output desc='The value of pi.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 0)
			{
				throw MessageFormatter.i("PI", "No parameters are accepted.", new object[0]);
			}
			// string.Concat formats pi with the current culture, so the decimal separator follows
			// that culture.
			return string.Concat(Math.PI);
		}
	}

	internal class PowerFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='POWER ( float_expression , y )' desc='Returns the value of the float expression to the specified power.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The float expression.' req='true' /><input name='y' desc='The power to raise the float expression to.' req='true' /><output desc='The value of the float expression to the power y.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw MessageFormatter.i("POWER", "Two parameters are required.", new object[0]);
			}
			// Both arguments go through Number, so POWER(2, 10) gives 1024, POWER(2, -1) gives
			// 0.5, and null or non-numeric text throws.
			return string.Concat(Math.Pow(MathFormatters.Number("POWER", args[0]), MathFormatters.Number("POWER", args[1])));
		}
	}

	internal class RadiansFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='RADIANS ( numeric_expression )' desc='Returns the angle in radians for the angle specified in degrees.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='numeric_expression' desc='The angle in degrees.' req='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("RADIANS", "You must set one parameter.", new object[0]);
			}
			// Degrees times pi/180: RADIANS(180) gives pi and RADIANS(90) about 1.5708.
			return string.Concat(MathFormatters.Number("RADIANS", args[0]) * Math.PI / 180.0);
		}
	}

	internal class RandFormatter : ScalarFunction, ITextBuilder
	{
		/// <summary>
		/// A single generator is shared by all unseeded calls; Random is not thread-safe, which is
		/// why its use is locked below.
		/// </summary>
		private static Random random = new Random();

		public string GetText()
		{
			return "<mirorel:info title='RAND ( [ seed ] )' desc='Returns a pseudo-random float value from 0 through 1, exclusive.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='seed' desc='The optional integer seed value.' /><output desc='The pseudo-random value.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length > 1)
			{
				throw MessageFormatter.i("RAND", "You can set at most one parameter.", new object[0]);
			}
			// A seed builds a fresh Random, so a given seed gives the same value on each call; the
			// seed is cast to int, so 7.9 seeds as 7, and a null seed falls through to the shared
			// generator.
			if (args.Length == 1 && args[0] != null)
			{
				return string.Concat(new Random((int)MathFormatters.Number("RAND", args[0])).NextDouble());
			}
			lock (random)
			{
				return string.Concat(random.NextDouble());
			}
		}
	}

	internal class RoundFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='ROUND ( numeric_expression , length [ ,function ] )' desc='Returns the numeric expression rounded to the specified length or precision.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='numeric_expression' desc='The numeric expression.' req='true' /><input name='length' desc='The number of decimal places to round to; a negative number rounds to the left of the decimal point.' req='true' /><input name='function' desc='The optional type of operation: 0 (the default) rounds, any other value truncates.' /><output desc='The rounded value.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 2 || args.Length > 3)
			{
				throw MessageFormatter.i("ROUND", "You must set two or three parameters.", new object[0]);
			}
			double value = MathFormatters.Number("ROUND", args[0]);
			// length is cast to int and made a power of ten: length 2 gives a scale of 100 and
			// length -1 gives 0.1.
			double scale = Math.Pow(10, (int)MathFormatters.Number("ROUND", args[1]));
			// Any non-zero third argument truncates instead of rounding.
			bool truncate = args.Length == 3 && MathFormatters.Number("ROUND", args[2]) != 0;
			value *= scale;
			// ROUND(123.456, 2) scales to about 12345.6, rounds to 12346 and returns 123.46, or
			// 123.45 when truncating; ROUND(15, -1) scales to 1.5, which rounds away from zero to
			// 2, giving 20.
			value = truncate ? Math.Truncate(value) : Math.Round(value, MidpointRounding.AwayFromZero);
			return string.Concat(value / scale);
		}
	}

	internal class SignFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='SIGN ( numeric_expression )' desc='Returns the positive (+1), zero (0), or negative (-1) sign of the numeric expression.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='numeric_expression' desc='The numeric expression.' req='true' /><output desc='The sign of the numeric expression.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("SIGN", "You must set one parameter.", new object[0]);
			}
			// The result is the integer -1, 0 or 1, so it is written without decimals.
			return string.Concat(Math.Sign(MathFormatters.Number("SIGN", args[0])));
		}
	}

	internal class SinFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The float expression of the angle in radians.' req='true' /><output desc='The trigonometric sine of the angle.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("SIN", "You must set one parameter.", new object[0]);
			}
			// The angle is in radians; degrees must go through RADIANS first.
			return string.Concat(Math.Sin(MathFormatters.Number("SIN", args[0])));
		}
	}

	internal class TanFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='TAN ( float_expression )' desc='Returns the tangent of the angle in radians.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The float expression of the angle in radians.' req='true' /><output desc='The tangent of the angle.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("TAN", "You must set one parameter.", new object[0]);
			}
			// Also in radians; near odd multiples of pi/2 the result is a very large finite value
			// and not an error.
			return string.Concat(Math.Tan(MathFormatters.Number("TAN", args[0])));
		}
	}

	internal class SqrtFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='SQRT ( float_expression )' desc='Returns the square root of the float expression.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The float expression, not negative.' req='true' /><output desc='The square root of the float expression.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("SQRT", "You must set one parameter.", new object[0]);
			}
			double value = MathFormatters.Number("SQRT", args[0]);
			// Negative input is rejected through FunctionArgs.D before Math.Sqrt is reached; 0 is
			// allowed and gives 0.
			if (value < 0.0)
			{
				FunctionArgs.D("SQRT", args[0]);
			}
			return string.Concat(Math.Sqrt(value));
		}
	}

	internal class SquareFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='SQUARE ( float_expression )' desc='Returns the square of the float expression.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The float expression.' req='true' /><output desc='The square of the float expression.' xs:type='double'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("SQUARE", "You must set one parameter.", new object[0]);
			}
			// The argument is parsed once and multiplied by itself: SQUARE(-3) gives 9, and values
			// beyond about 1.3e154 overflow to infinity.
			double value = MathFormatters.Number("SQUARE", args[0]);
			return string.Concat(value * value);
		}
	}

	/// <summary>Numeric argument checks of the math functions.</summary>
	internal static class MathFormatters
	{
		/// <summary>The value of a numeric argument; reports one that is not a number.</summary>
		internal static double Number(string function, string value)
		{
			double[] values = new double[1];
			// FunctionArgs.R writes the parsed value into values[0] and accepts forms such as 1e3;
			// a null or unparseable argument goes to FunctionArgs.K, which throws, so values[0] is
			// returned only after a successful parse.
			if (!FunctionArgs.R(value, values))
			{
				FunctionArgs.K(function, value);
			}
			return values[0];
		}

		/// <summary>The value of an argument that must be greater than 0.</summary>
		internal static double Positive(string function, string value)
		{
			double result = Number(function, value);
			// Zero counts as out of range too: LOG(0) and LOG10(-5) both throw through
			// FunctionArgs.D with the original argument text.
			if (result <= 0.0)
			{
				FunctionArgs.D(function, value);
			}
			return result;
		}
	}
}
