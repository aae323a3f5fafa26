/*
 * Evaluates COT by passing the first argument through FunctionArgumentHelper.R into a one-element
 * double array and returning the cosine divided by the sine of that angle as text.
 */
using System;

namespace QuickBooksRequests
{
	internal class CotFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by float_expression.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent of the angle in radians.' xs:type='double'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.i("COT", "You must set one parameter.");
			}
			var values = new double[1];
			if (!FunctionArgumentHelper.R(args[0], values))
			{
				FunctionArgumentHelper.K("COT", args[0]);
			}
			// The division is done in doubles, so an angle of 0 gives infinity rather than an
			// exception, and pi over four gives about 1.
			var result = string.Concat(Math.Cos(values[0]) / Math.Sin(values[0]));
			return result;
		}
	}
}
