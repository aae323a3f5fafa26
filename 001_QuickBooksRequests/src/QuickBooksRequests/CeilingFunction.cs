/*
 * Evaluates the CEILING scalar function. The first argument goes with a one-element double array
 * to FunctionArgumentHelper.R, the value read back from values[0] is passed to
 * FunctionArgumentHelper.l, and that result is returned as text.
 */
namespace QuickBooksRequests
{
	internal class CeilingFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.formatlib.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			// Only a missing argument is rejected here; any arguments after the first are never
			// read.
			if (args.Length < 1)
			{
				throw ErrorFactory.i("CEILING", "At least one parameter is required.");
			}
			var values = new double[1];
			if (!FunctionArgumentHelper.R(args[0], values))
			{
				FunctionArgumentHelper.K("CEILING", args[0]);
			}
			var result = string.Concat(FunctionArgumentHelper.l(values[0]));
			return result;
		}
	}
}
