/*
 * Evaluates the ATAN scalar function. Exactly one argument is passed with a one-element double
 * array to FunctionArgumentHelper.R, Math.Atan of values[0] is returned as text, and GetText
 * supplies the function's metadata markup.
 */
using System;

namespace QuickBooksRequests
{
	internal class AtanFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw ErrorFactory.i("ATAN", "You must set one parameter.");
			}
			double[] values = new double[1];
			if (!FunctionArgumentHelper.R(args[0], values))
			{
				FunctionArgumentHelper.K("ATAN", args[0]);
			}
			// Math.Atan stays between minus and plus pi over two; an argument of 1 gives about
			// 0.7854.
			var result = string.Concat(Math.Atan(values[0]));
			return result;
		}
	}
}
