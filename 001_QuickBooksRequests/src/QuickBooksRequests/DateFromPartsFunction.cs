/*
 * Evaluates DATEFROMPARTS by parsing year, month and day with int.Parse. It builds a
 * DateFormatHelper from the three integers and returns the result of that object's U member.
 */
using System;
using DateParser = QuickBooksRequests.DateFormatHelper;

namespace QuickBooksRequests
{
	internal class DateFromPartsFunction : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			var text = "<mirorel:info title='DATEFROMPARTS(integer_year, integer_month, integer_day)' desc='Returns the datetime value for the specified year, month, and day.'><ns prefix=SqlDate         name=http://www.formatlib.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><output desc='The datetime expression for the specified year, month, and day.' xs:type='datetime'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length == 0 || args.Length > 3)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "You must set three parameters.");
			}
			int year;
			// Each part is parsed in its own try block so the error names the part that failed;
			// for example, "June" as the month gives "Month is not a valid value."
			try
			{
				year = int.Parse(args[0]);
			}
			catch (Exception)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "Year is not a valid value.");
			}
			int month;
			try
			{
				month = int.Parse(args[1]);
			}
			catch (Exception)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "Month is not a valid value.");
			}
			int day;
			try
			{
				day = int.Parse(args[2]);
			}
			catch (Exception)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "Day is not a valid value.");
			}
			// The integers go to the DateFormatHelper constructor in year, month, day order, with
			// no range checks here, so a month of 13 reaches the constructor as is.
			return new DateParser(year, month, day).U();
		}
	}
}
