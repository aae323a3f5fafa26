/*
 * Evaluates COS. The first argument goes with a one-element double array to
 * FunctionArgumentHelper.R, and Math.Cos of values[0], taken as radians, is returned as text.
 */
using System;

namespace QuickBooksRequests
{
	internal class CosFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the specified expression.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine of the angle.' xs:type='double'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			// Only an empty argument list is rejected; any extra arguments are ignored.
			if (args.Length < 1)
			{
				throw ErrorFactory.i("COS", "You must set one parameter.");
			}
			var values = new double[1];
			if (!FunctionArgumentHelper.R(args[0], values))
			{
				FunctionArgumentHelper.K("COS", args[0]);
			}
			// An argument of 0 yields "1", and pi yields -1.
			var result = string.Concat(Math.Cos(values[0]));
			return result;
		}
	}
}
