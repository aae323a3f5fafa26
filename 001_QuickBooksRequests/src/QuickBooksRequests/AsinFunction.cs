/*
 * Evaluates the ASIN scalar function. GetText returns its fixed metadata markup. Evaluate takes
 * exactly one argument, passes it with a one-element double array to FunctionArgumentHelper.R, and
 * returns Math.Asin of values[0] as text.
 */
using System;

namespace QuickBooksRequests
{
	internal class AsinFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw ErrorFactory.i("ASIN", "You must set one parameter.");
			}
			double[] values = new double[1];
			if (!FunctionArgumentHelper.R(args[0], values))
			{
				FunctionArgumentHelper.K("ASIN", args[0]);
			}
			// Math.Asin gives NaN outside -1 to 1; an argument of 0.5 gives about 0.5236.
			var result = string.Concat(Math.Asin(values[0]));
			return result;
		}
	}
}
