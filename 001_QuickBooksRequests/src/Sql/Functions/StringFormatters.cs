/*
 * Implements SQL string functions as ScalarFunction subclasses that take every argument as a
 * string and return a string, with null standing for SQL NULL. Each class pairs GetText, which
 * returns a description of the function's signature, inputs and output, with Evaluate, which first
 * checks the argument count and throws the error built by MessageFormatter.i when the count is
 * wrong. Integer arguments go through the StringFormatters helpers: Integer accepts any int, and
 * Count accepts only values of 0 or more. Both throw on bad values. LEFT, RIGHT, REPLICATE, STUFF
 * and SUBSTRING check those integers before testing the string for null, so a bad count fails even
 * when the string is null.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace QuickBooksRequests
{
	internal class LenFormatter : ScalarFunction, ITextBuilder
	{
		/// <summary>
		/// Returns fixed description markup: the signature, each input with its meaning and whether
		/// it is required, and the output. The GetText methods of the other classes follow the same
		/// form.
		/// </summary>
		public string GetText()
		{
			return "<mirorel:info title='LEN(string_expression)' desc='Returns the number of characters of the specified string expression, excluding trailing spaces.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='string_expression' desc='The string expression to be evaluated.' req='true'/><output desc='The number of characters of the string.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("LEN", "You must set one parameter.", new object[0]);
			}
			// Only trailing spaces are dropped, so "abc  " gives "3" while leading spaces still
			// count. string.Concat turns the length into its decimal text.
			return args[0] == null ? null : string.Concat(args[0].TrimEnd(' ').Length);
		}
	}

	internal class LTrimFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='LTRIM(character_expression)' desc='Returns the character expression with its leading blanks removed.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression without leading blanks.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("LTRIM", "You must set one parameter.", new object[0]);
			}
			// Only the space character is removed; leading tabs and other whitespace stay.
			return args[0] == null ? null : args[0].TrimStart(' ');
		}
	}

	internal class RTrimFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='RTRIM(character_expression)' desc='Returns the character expression with its trailing blanks removed.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression without trailing blanks.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("RTRIM", "You must set one parameter.", new object[0]);
			}
			return args[0] == null ? null : args[0].TrimEnd(' ');
		}
	}

	internal class TrimFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='TRIM(character_expression)' desc='Returns the character expression with its leading and trailing blanks removed.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression without leading and trailing blanks.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("TRIM", "You must set one parameter.", new object[0]);
			}
			return args[0] == null ? null : args[0].Trim(' ');
		}
	}

	internal class LowerFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='LOWER(character_expression)' desc='Returns the character expression with the uppercase characters converted to lowercase.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression in lowercase.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("LOWER", "You must set one parameter.", new object[0]);
			}
			// ToLower without a culture argument uses the current culture, so some letters can map
			// differently under different culture settings.
			return args[0] == null ? null : args[0].ToLower();
		}
	}

	internal class UpperFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='UPPER(character_expression)' desc='Returns the character expression with the lowercase characters converted to uppercase.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression in uppercase.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("UPPER", "You must set one parameter.", new object[0]);
			}
			return args[0] == null ? null : args[0].ToUpper();
		}
	}

	internal class ReverseFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='REVERSE(string_expression)' desc='Returns the string expression with its characters in reverse order.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='string_expression' desc='The string expression.' req='true'/><output desc='The reversed string.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("REVERSE", "You must set one parameter.", new object[0]);
			}
			if (args[0] == null)
			{
				return null;
			}
			// Reverses the string one char (UTF-16 code unit) at a time.
			char[] characters = args[0].ToCharArray();
			Array.Reverse(characters);
			return new string(characters);
		}
	}

	internal class ToStringFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='TOSTRING(string_value)' desc='Converts the value to a string.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='string_value' desc='The value to convert.' req='true'/><output desc='The value as a string.' xs:type='string'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("TOSTRING", "You must set one parameter.", new object[0]);
			}
			// The argument is already a string, so it is returned as it is, and null stays null.
			return args[0];
		}
	}

	internal class LeftFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='LEFT(character_expression, integer_expression)' desc='Returns the specified number of characters from the start of the character expression.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='integer_expression' desc='The number of characters to return.' req='true'/><output desc='The leftmost characters of the character expression.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw MessageFormatter.i("LEFT", "Two parameters are required.", new object[0]);
			}
			// The count is checked before the null test, so LEFT with a null string and -1 still
			// throws. Math.Min keeps a count longer than the string in range: LEFT("abc", 5) gives
			// "abc".
			int count = StringFormatters.Count("LEFT", args[1]);
			return args[0] == null ? null : args[0].Substring(0, Math.Min(count, args[0].Length));
		}
	}

	internal class RightFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='RIGHT(character_expression, integer_expression)' desc='Returns the specified number of characters from the end of the character expression.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='integer_expression' desc='The number of characters to return.' req='true'/><output desc='The rightmost characters of the character expression.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw MessageFormatter.i("RIGHT", "Two parameters are required.", new object[0]);
			}
			int count = StringFormatters.Count("RIGHT", args[1]);
			// The start index is the length minus the clamped count. RIGHT("hello", 3) starts at 5
			// - 3 = 2 and gives "llo", and a count above the length gives the whole string.
			return args[0] == null ? null : args[0].Substring(args[0].Length - Math.Min(count, args[0].Length));
		}
	}

	internal class ReplicateFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='REPLICATE(string_expression, integer_expression)' desc='Repeats the string expression the specified number of times.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='string_expression' desc='The string to repeat.' req='true'/><input name='integer_expression' desc='The number of times to repeat the string.' req='true'/><output desc='The repeated string.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw MessageFormatter.i("REPLICATE", "Two parameters are required.", new object[0]);
			}
			// A count of 0 leaves the builder empty and gives "". A null string gives null, but
			// only after the count has passed validation.
			int count = StringFormatters.Count("REPLICATE", args[1]);
			if (args[0] == null)
			{
				return null;
			}
			StringBuilder result = new StringBuilder();
			for (int index = 0; index < count; index++)
			{
				result.Append(args[0]);
			}
			return result.ToString();
		}
	}

	internal class SpaceFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='SPACE(integer_expression)' desc='Returns a string of the specified number of spaces.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='integer_expression' desc='The number of spaces.' req='true'/><output desc='The string of spaces.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("SPACE", "You must set one parameter.", new object[0]);
			}
			// SPACE(0) gives an empty string. A negative or non-integer argument, including null,
			// throws inside Count.
			return new string(' ', StringFormatters.Count("SPACE", args[0]));
		}
	}

	internal class NCharFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='NCHAR(integer_expression)' desc='Returns the Unicode character with the specified integer code.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='integer_expression' desc='The integer from 0 through 65535.' req='true'/><output desc='The Unicode character. A value of null is returned if the integer is not in the range from 0 to 65535.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("NCHAR", "You must set one parameter.", new object[0]);
			}
			int code;
			// Unlike the other integer arguments here, a value that is not an integer or lies
			// outside 0 to 65535 gives null instead of an error.
			return int.TryParse(args[0], out code) && code >= 0 && code <= 65535 ? ((char)code).ToString() : null;
		}
	}

	internal class UnicodeFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='UNICODE(ncharacter_expression)' desc='Returns the integer code of the first character of the expression.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='ncharacter_expression' desc='The character expression.' req='true'/><output desc='The Unicode code of the first character.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("UNICODE", "You must set one parameter.", new object[0]);
			}
			// Both null and empty give null. Otherwise the result is the UTF-16 code of the first
			// char as decimal text, so "A" gives "65".
			return string.IsNullOrEmpty(args[0]) ? null : string.Concat((int)args[0][0]);
		}
	}

	internal class SoundexFormatter : ScalarFunction, ITextBuilder
	{
		/// <summary>
		/// One digit per letter A through Z, indexed by the letter minus 'A'. A '0' entry is never
		/// written after the first letter.
		/// </summary>
		private const string Codes = "01230120022455012623010202";

		public string GetText()
		{
			return "<mirorel:info title='SOUNDEX(character_expression)' desc='Returns the four-character code that represents how the character expression sounds.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The SOUNDEX code.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("SOUNDEX", "You must set one parameter.", new object[0]);
			}
			if (args[0] == null)
			{
				return null;
			}
			StringBuilder result = new StringBuilder();
			// Holds the code of the previous counted letter, so that adjacent letters with the
			// same code are written only once.
			char last = '0';
			foreach (char c in args[0].ToUpperInvariant())
			{
				// Characters outside A-Z are skipped before the first letter and end the scan
				// after it. "1a" gives "A000", and "a1b" stops at the '1' and also gives "A000".
				if (c < 'A' || c > 'Z')
				{
					if (result.Length > 0)
					{
						break;
					}
					continue;
				}
				char code = Codes[c - 'A'];
				// The first letter is kept as itself rather than as its digit. Its code still
				// becomes last, so a following letter with the same code is dropped.
				if (result.Length == 0)
				{
					result.Append(c);
				}
				else if (code != '0' && code != last)
				{
					result.Append(code);
				}
				// H and W leave last unchanged, so same-coded letters on both sides of them
				// collapse into one digit. Other '0'-coded letters do reset last, so a repeated
				// code after them is written again.
				if (c != 'H' && c != 'W')
				{
					last = code;
				}
				if (result.Length == 4)
				{
					break;
				}
			}
			// Shorter codes are padded with '0' to four characters. Input without any letter A-Z
			// gives an empty string, not null.
			return result.Length == 0 ? "" : result.ToString().PadRight(4, '0');
		}
	}

	internal class QuoteNameFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='QUOTENAME(character_string [, quote_character])' desc='Returns the string with delimiters added to make it a valid delimited identifier.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='character_string' desc='The string to quote.' req='true'/><input name='quote_character' desc='The optional delimiter: [ (the default), ], quote, double quote, (, ), &lt;, &gt;, {, } or backtick.'/><output desc='The delimited string.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 1 || args.Length > 2)
			{
				throw MessageFormatter.i("QUOTENAME", "You must set one or two parameters.", new object[0]);
			}
			// A missing or empty second argument falls back to "[", so quote is never empty when
			// quote[0] is read on the next line.
			string quote = args.Length > 1 && !string.IsNullOrEmpty(args[1]) ? args[1] : "[";
			// The position found here picks the matching pair from the two tables below. "[" and
			// "]" both give brackets, "(" and ")" both give parentheses, and "'" gives a quote on
			// each side.
			int index = "[]'\"()<>{}`".IndexOf(quote[0]);
			// A null string, a delimiter longer than one character, or a character not in the
			// table gives null.
			if (args[0] == null || quote.Length != 1 || index < 0)
			{
				return null;
			}
			string open = "[['\"((<<{{`"[index].ToString();
			string close = "]]'\"))>>}}`"[index].ToString();
			// Closing characters inside the string are doubled so the result can be read back
			// unambiguously: QUOTENAME("a]b") gives "[a]]b]".
			return open + args[0].Replace(close, close + close) + close;
		}
	}

	internal class PatIndexFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='PATINDEX(pattern, expression)' desc='Returns the starting position of the first occurrence of the LIKE pattern in the expression.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='pattern' desc='The pattern, with the wildcards %, _ and [].' req='true'/><input name='expression' desc='The expression to search.' req='true'/><output desc='The 1-based starting position of the pattern, or 0 if it is not found.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw MessageFormatter.i("PATINDEX", "Two parameters are required.", new object[0]);
			}
			if (args[0] == null || args[1] == null)
			{
				return null;
			}
			string pattern = args[0];
			// A leading or trailing % means that end is not anchored, and the % is cut from the
			// pattern. The length test keeps a lone "%" from counting as both a start and an end
			// wildcard.
			bool anyStart = pattern.StartsWith("%");
			bool anyEnd = pattern.EndsWith("%") && pattern.Length > (anyStart ? 1 : 0);
			pattern = pattern.Substring(anyStart ? 1 : 0, pattern.Length - (anyStart ? 1 : 0) - (anyEnd ? 1 : 0));
			StringBuilder regex = new StringBuilder(anyStart ? "" : "^");
			for (int index = 0; index < pattern.Length; index++)
			{
				char c = pattern[index];
				// A '[' with a later ']' becomes a regex character class. A '[' with no closing
				// ']' falls to the else branch and is escaped as a literal.
				int close = c == '[' ? pattern.IndexOf(']', index + 1) : -1;
				if (close > index)
				{
					string set = pattern.Substring(index + 1, close - index - 1);
					// The class contents are escaped with Regex.Escape, and a leading ^ is kept
					// unescaped so that it negates the class.
					regex.Append("[").Append(set.StartsWith("^") ? "^" + Regex.Escape(set.Substring(1)) : Regex.Escape(set)).Append("]");
					index = close;
				}
				else
				{
					// A % inside the pattern becomes the lazy ".*?", and _ matches any one
					// character. Every other character is escaped.
					regex.Append(c == '%' ? ".*?" : c == '_' ? "." : Regex.Escape(c.ToString()));
				}
			}
			// For PATINDEX("%ab_%", "xxabc") both ends are open and "ab_" becomes "ab.", which
			// matches at index 2, so the result is "3". "ab" against "xab" builds "^ab$" and gives
			// "0". Matching ignores case, and Singleline lets "." match newlines.
			Match match = Regex.Match(args[1], regex.Append(anyEnd ? "" : "$").ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
			return string.Concat(match.Success ? match.Index + 1 : 0);
		}
	}

	internal class StrFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='STR(float_expression [, integer_length [, integer_decimal]])' desc='Returns the number as a right-justified string of the specified length and number of decimals.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='float_expression' desc='The number.' req='true'/><input name='integer_length' desc='The total length of the string. The default is 10.'/><input name='integer_decimal' desc='The number of decimals. The default is 0.'/><output desc='The number as a string; asterisks if it does not fit the length.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 1 || args.Length > 3)
			{
				throw MessageFormatter.i("STR", "You must set from one to three parameters.", new object[0]);
			}
			if (args[0] == null)
			{
				return null;
			}
			double[] values = new double[1];
			// FunctionArgs.R tries the invariant culture, then the current one. A value that
			// parses under neither throws through FunctionArgs.K.
			if (!FunctionArgs.R(args[0], values))
			{
				FunctionArgs.K("STR", args[0]);
			}
			int length = args.Length > 1 ? StringFormatters.Count("STR", args[1]) : 10;
			// Decimals are capped at 16 for the format string, and the rounding digits at 15,
			// because Math.Round rejects more than 15.
			int decimals = Math.Min(args.Length > 2 ? StringFormatters.Count("STR", args[2]) : 0, 16);
			string text = Math.Round(values[0], Math.Min(decimals, 15), MidpointRounding.AwayFromZero).ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture);
			// STR("123.456", 8, 2) rounds to 123.46, formats "123.46" and pads it to "  123.46".
			// STR("12345", 3) needs five characters but has three, so it gives "***".
			return text.Length > length ? new string('*', length) : text.PadLeft(length);
		}
	}

	internal class StuffFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='STUFF(character_expression, integer_start, integer_length, replaceWith_expression)' desc='Deletes the specified number of characters from the start position and inserts the replacement string there.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='integer_start' desc='The 1-based position where the deletion starts.' req='true'/><input name='integer_length' desc='The number of characters to delete.' req='true'/><input name='replaceWith_expression' desc='The string to insert.' req='true'/><output desc='The changed string. A value of null is returned if the start position is not within the string.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 4)
			{
				throw MessageFormatter.i("STUFF", "Four parameters are required.", new object[0]);
			}
			// The start may be any integer, including a negative one, but Count rejects a negative
			// length.
			int start = StringFormatters.Integer("STUFF", args[1]);
			int length = StringFormatters.Count("STUFF", args[2]);
			// The start must point at an existing character, so STUFF on an empty string always
			// gives null.
			if (args[0] == null || start < 1 || start > args[0].Length)
			{
				return null;
			}
			// STUFF("abcdef", 2, 3, "XY") gives "a" + "XY" + "ef" = "aXYef". Math.Min stops a
			// deletion that runs past the end, and a null replacement is treated as empty by the
			// concatenation.
			return args[0].Substring(0, start - 1) + args[3] + args[0].Substring(Math.Min(args[0].Length, start - 1 + length));
		}
	}

	/// <summary>SUBSTRING(expression, start, length), start 1-based.</summary>
	internal class SubstringFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='SUBSTRING(expression, integer_start, integer_length)' desc='Returns the part of the string that starts at the specified position and has the specified length.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='expression' desc='The character expression.' req='true'/><input name='integer_start' desc='The 1-based position of the first character to return.' req='true'/><input name='integer_length' desc='The number of characters to return.' req='true'/><output desc='The part of the string.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 3)
			{
				throw MessageFormatter.i("SUBSTRING", "Three parameters are required.", new object[0]);
			}
			// Converts to a 0-based start. The end is computed from the unclamped start, so
			// positions before 1 use up part of the length: SUBSTRING("abcdef", 0, 3) has start -1
			// and end 2, and gives "ab".
			int start = StringFormatters.Integer("SUBSTRING", args[1]) - 1;
			int end = start + StringFormatters.Count("SUBSTRING", args[2]);
			if (args[0] == null)
			{
				return null;
			}
			// Clamping the start to the length and the count to at least 0 gives "" for a start
			// past the end instead of throwing.
			start = Math.Min(Math.Max(start, 0), args[0].Length);
			return args[0].Substring(start, Math.Max(Math.Min(end, args[0].Length) - start, 0));
		}
	}

	/// <summary>
	/// Adds no members, so it evaluates exactly as SubstringFormatter does.
	/// </summary>
	internal sealed class lRK : SubstringFormatter
	{
	}

	/// <summary>REPLACE(string_expression, pattern, replacement).</summary>
	internal class ReplaceFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='REPLACE(string_expression, string_pattern, string_replacement)' desc='Replaces all occurrences of the pattern in the string with the replacement.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='string_expression' desc='The string to search.' req='true'/><input name='string_pattern' desc='The substring to find.' req='true'/><input name='string_replacement' desc='The replacement string.' req='true'/><output desc='The string with the occurrences replaced.'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 3)
			{
				throw MessageFormatter.i("REPLACE", "Three parameters are required.", new object[0]);
			}
			if (args[0] == null || args[1] == null)
			{
				return null;
			}
			// string.Replace rejects an empty search string, so an empty pattern returns the input
			// unchanged. A null replacement removes every occurrence, and matching is
			// case-sensitive.
			return args[1].Length == 0 ? args[0] : args[0].Replace(args[1], args[2] ?? "");
		}
	}

	/// <summary>
	/// Adds no members, so it evaluates exactly as ReplaceFormatter does.
	/// </summary>
	internal sealed class lRT : ReplaceFormatter
	{
	}

	internal class StartsWithFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_prefix' desc='The character prefix to search for.' req='true'/><output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw MessageFormatter.i("STARTSWITH", "Two parameters are required.", new object[0]);
			}
			// The comparison is ordinal and case-sensitive. A null in either argument gives "0"
			// rather than null.
			return args[0] != null && args[1] != null && args[0].StartsWith(args[1], StringComparison.Ordinal) ? "1" : "0";
		}
	}

	/// <summary>Integer argument checks of the string functions.</summary>
	internal static class StringFormatters
	{
		/// <summary>The integer value of an argument; reports a value that is not one.</summary>
		internal static int Integer(string function, string value)
		{
			int result;
			// int.TryParse accepts a sign and surrounding whitespace. It fails on null, on
			// decimals such as "2.5" and on values beyond the int range such as "3000000000", and
			// each of these throws here with the value in the message.
			if (!int.TryParse(value, out result))
			{
				throw MessageFormatter.i(function, "The value [{0}] is not a valid integer.", new object[] { value });
			}
			return result;
		}

		/// <summary>A count argument: an integer not below 0.</summary>
		internal static int Count(string function, string value)
		{
			int result = Integer(function, value);
			if (result < 0)
			{
				// FunctionArgs.D always throws, so the return below is reached only for values of
				// 0 or more.
				FunctionArgs.D(function, value);
			}
			return result;
		}
	}
}
