/*
 * Evaluates the CHAR scalar function, which turns an integer code into a one-character string.
 */
using System;

namespace QuickBooksRequests
{
	internal class CharFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw new FileReadException("CHAR", MessageFormatter.n("You must set one parameter."));
			}
			// A null argument gives a string holding the NUL character, not null.
			if (args[0] == null)
			{
				return '\0'.ToString();
			}
			var code = -1;
			try
			{
				// If int.Parse rejects the text, code stays at -1, so the range test below yields
				// null instead of an error.
				code = int.Parse(args[0]);
			}
			catch (Exception)
			{
			}
			// Codes 0 to 255 map straight to a char, so 65 gives "A".
			return (code >= 0 && code <= 255) ? ((char)code).ToString() : null;
		}
	}
}
