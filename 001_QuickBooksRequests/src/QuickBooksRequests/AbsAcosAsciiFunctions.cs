/*
 * Three SQL-style scalar functions, ABS, ACOS and ASCII, each returning an XML descriptor of
 * itself from GetText and computing a string result from string arguments in Evaluate. ABS and
 * ACOS parse their single argument through FunctionArgs helpers into a one-element array and
 * report an unparsable value through them; ASCII does no parsing and reads the first character
 * directly.
 */
using System;

namespace QuickBooksRequests
{
	internal class AbsFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			// The descriptor gives the signature, description, input and output type as attributes
			// of one info element.
			string result = "<mirorel:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.functions.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				// Exactly one argument is accepted; zero or two both throw here before any
				// parsing.
				throw MessageFormatter.CreateException("ABS", "You must set one parameter.", new object[0]);
			}
			// TryParseDouble hands the parsed value back by writing it into element 0 of this
			// array.
			double[] array = new double[1];
			if (!FunctionArgs.TryParseDouble(args[0], array))
			{
				FunctionArgs.ReportInvalidNumber("ABS", args[0]);
			}
			// string.Concat turns the double into text, so an argument parsed as -2.5 yields
			// "2.5".
			string result = string.Concat(Math.Abs(array[0]));
			return result;
		}
	}
	internal class AcosFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			string result = "<mirorel:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.functions.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.CreateException("ACOS", "You must set one parameter.", new object[0]);
			}
			float[] array = new float[1];
			if (!FunctionArgs.TryParseFloat(args[0], array))
			{
				FunctionArgs.ReportInvalidFloat("ACOS", args[0]);
			}
			string result;
			// The bounds are inclusive: 1 gives Acos(1) = 0 and -1 gives pi, while 1.5 makes
			// Evaluate return null instead of NaN.
			if (-1f > array[0] || array[0] > 1f)
			{
				result = null;
			}
			else
			{
				// The float is widened to double, so 0.1 reaches Acos as the nearest float to 0.1,
				// not as 0.1 exactly.
				result = string.Concat(Math.Acos((double)array[0]));
			}
			return result;
		}
	}
	internal class AsciiFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			string result = "<mirorel:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.functions.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></mirorel:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			string result;
			// No arguments, or a null or empty first argument, all give "0"; arguments after the
			// first are ignored.
			if (args.Length <= 0 || string.IsNullOrEmpty(args[0]))
			{
				result = string.Concat(0);
			}
			else
			{
				char c = args[0][0];
				// The value is the UTF-16 code of the first char, so "A" gives "65" while "é"
				// gives "233", above the ASCII range.
				result = string.Concat((int)c);
			}
			return result;
		}
	}
}
