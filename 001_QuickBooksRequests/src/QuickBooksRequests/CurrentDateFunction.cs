/*
 * Evaluates CURRENT_DATE with zero or one argument. It returns the result of
 * DateFormatHelper.F().Rg applied to the given format, or to "G" when no argument is supplied.
 */
using DateParser = QuickBooksRequests.DateFormatHelper;

namespace QuickBooksRequests
{
	internal class CurrentDateFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='CURRENT_DATE([outputformat])' desc='Returns the current datetime value.'><ns prefix=SqlDate         name=http://www.formatlib.example/formatters/string /><input name='outputformat' desc='The optional format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='Returns the current system time stamp.' xs:type='datetime'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length > 1)
			{
				throw ErrorFactory.i("current_date", "You must set one parameter.");
			}
			// The format string is forwarded as given: a single argument "d" forwards "d", and an
			// empty call forwards "G".
			return DateParser.F().Rg((args != null && args.Length != 0) ? args[0] : "G");
		}
	}
}
