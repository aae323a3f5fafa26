/*
 * Evaluates CONCAT by passing all arguments to StringUtil3.kW together with an empty string,
 * without checking their number. GetText lists two required inputs and any number of optional
 * ones.
 */
namespace QuickBooksRequests
{
	internal class ConcatFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			return StringUtil3.kW("", args);
		}
	}
}
