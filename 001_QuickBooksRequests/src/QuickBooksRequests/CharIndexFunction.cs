/*
 * Evaluates CHARINDEX by checking for two or three arguments and delegating to a shared
 * StringPositionFinder. The string to search goes first, and the string to find, plus any start
 * position, go in the extra array.
 */
namespace QuickBooksRequests
{
	internal class CharIndexFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 2)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "You must set at least two parameters.");
			}
			if (args.Length > 3)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "You can set at most three parameters.");
			}
			// The arguments are reordered: args[1] is the searched text, and the array holds
			// args[0] and, when there are three arguments, args[2].
			return (args.Length != 2) ? CharIndexFunction.positionFinder.b(args[1], new string[] { args[0], args[2] }) : CharIndexFunction.positionFinder.b(args[1], new string[] { args[0] });
		}

		/// <summary>
		/// One finder instance serves every call through this static field.
		/// </summary>
		private static StringPositionFinder positionFinder = new StringPositionFinder();
	}
}
