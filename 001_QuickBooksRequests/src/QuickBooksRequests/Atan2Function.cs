/*
 * Evaluates the ATN2 scalar function over two arguments, y first and x second. Each argument in
 * turn goes through FunctionArgumentHelper.R using one shared one-element double array, and
 * Math.Atan2(y, x) is returned as text.
 */
using System;

namespace QuickBooksRequests
{
	internal class Atan2Function : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw ErrorFactory.i("ATN2", "Two parameters are required.");
			}
			var values = new double[1];
			if (!FunctionArgumentHelper.R(args[0], values))
			{
				FunctionArgumentHelper.K("ATN2", args[0]);
			}
			// values[0] is copied out here because the same array is reused for the second
			// argument, which would otherwise overwrite y.
			var y = values[0];
			if (!FunctionArgumentHelper.R(args[1], values))
			{
				FunctionArgumentHelper.K("ATN2", args[1]);
			}
			var x = values[0];
			// Argument order matters: y of 1 and x of 0 give about 1.5708, half of pi, while the
			// reverse gives 0.
			var result = string.Concat(Math.Atan2(y, x));
			return result;
		}
	}
}
