/*
 * Evaluates CONTAINS when given exactly two arguments. It delegates to a shared
 * StringContainmentChecker, passing the searched text first and then an array holding the text to
 * find followed by the strings "1" and "0".
 */
namespace QuickBooksRequests
{
	internal class ContainsFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "Two parameters are required.");
			}
			// The trailing "1" and "0" match the found and not-found outputs that GetText
			// documents.
			return ContainsFunction.containmentChecker.b(args[0], new string[] { args[1], "1", "0" });
		}

		private static StringContainmentChecker containmentChecker = new StringContainmentChecker();
	}
}
