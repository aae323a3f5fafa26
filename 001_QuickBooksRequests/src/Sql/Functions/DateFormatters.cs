/*
 * Implements date and time scalar functions as ScalarFunction subclasses that take string
 * arguments and return a string or null. Each Evaluate first checks the argument count, then
 * converts arguments through the shared DateFormatters helpers, which turn a conversion failure
 * into an error built by MessageFormatter.i with the function name. GetText returns a fixed
 * descriptor of the function's signature, inputs and output type.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// YEAR parses its single argument as a date-time and returns the text of B() on the parsed
	/// value.
	/// </summary>
	internal class YearFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'><ns prefix=SqlDate         name=http://www.formatlib.example/formatters/string /><input name='date' desc='The datetime string that specifies the date.' req='true'/><output desc='The integer that specifies the year of the specified date.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("YEAR", "You must set one parameter.", new object[0]);
			}
			// A null argument gives null instead of an error, so missing values pass through.
			return args[0] == null ? null : string.Concat(DateFormatters.Parse("YEAR", args[0]).B());
		}
	}

	/// <summary>
	/// MONTH follows YEAR but returns the text of M() on the parsed value.
	/// </summary>
	internal class MonthFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='MONTH(date)' desc='Returns the integer that specifies the month of the specified date.'><ns prefix=SqlDate         name=http://www.formatlib.example/formatters/string /><input name='date' desc='The datetime string that specifies the date.' req='true'/><output desc='The integer that specifies the month of the specified date.' xs:type='int'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw MessageFormatter.i("MONTH", "You must set one parameter.", new object[0]);
			}
			return args[0] == null ? null : string.Concat(DateFormatters.Parse("MONTH", args[0]).M());
		}
	}

	internal class SysDateTimeFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='SYSDATETIME()' desc='Returns the current system date and time as a datetime value. It is equal to GETDATE and CURRENT_TIMESTAMP.'><ns prefix=SqlDate         name=http://www.formatlib.example/formatters/string /><output desc='The current system date and time.' xs:type='datetime'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 0)
			{
				throw MessageFormatter.i("SYSDATETIME", "No parameters are accepted.", new object[0]);
			}
			// Reads the local clock on each call and formats it with the current culture's default
			// date-time pattern, so the text depends on system settings.
			return DateTime.Now.ToString();
		}
	}

	internal class SmallDateTimeFromPartsFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date parts.'><ns prefix=SqlDate         name=http://www.formatlib.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 5)
			{
				throw MessageFormatter.i("SMALLDATETIMEFROMPARTS", "You must set five parameters.", new object[0]);
			}
			// Every argument must be an integer; a null or non-numeric one is reported by its part
			// name, such as Day.
			int[] parts = DateFormatters.Parts("SMALLDATETIMEFROMPARTS", args, new string[] { "Year", "Month", "Day", "Hour", "Minutes" });
			try
			{
				// Seconds are always zero. Out-of-range parts, such as month 13 or day 31 in a
				// 30-day month, make the DateTime constructor throw an ArgumentException subclass,
				// which is reported as an invalid date.
				return new DateTime(parts[0], parts[1], parts[2], parts[3], parts[4], 0).ToString("yyyy-MM-dd HH:mm:ss");
			}
			catch (ArgumentException)
			{
				throw MessageFormatter.i("SMALLDATETIMEFROMPARTS", "The date parts do not make a valid date.", new object[0]);
			}
		}
	}

	internal class TimeFromPartsFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time parts.'><ns prefix=SqlDate         name=http://www.formatlib.example/formatters/string /><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><input name='seconds' desc='The integer expression specifying the seconds.' req='true'/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req='true'/><input name='precision' desc='The integer expression specifying the precision of the fraction.' req='true'/><output desc='The time value for the specified time and with the specified precision.' xs:type='time'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 5)
			{
				throw MessageFormatter.i("TIMEFROMPARTS", "You must set five parameters.", new object[0]);
			}
			int[] parts = DateFormatters.Parts("TIMEFROMPARTS", args, new string[] { "Hour", "Minutes", "Seconds", "Fraction", "Precision" });
			// Ranges: hour 0 to 23, minutes and seconds 0 to 59, fraction not negative, precision
			// 0 to 7.
			if (parts[0] < 0 || parts[0] > 23 || parts[1] < 0 || parts[1] > 59 || parts[2] < 0 || parts[2] > 59 || parts[3] < 0 || parts[4] < 0 || parts[4] > 7)
			{
				throw MessageFormatter.i("TIMEFROMPARTS", "The time parts do not make a valid time.", new object[0]);
			}
			string result = string.Format("{0:00}:{1:00}:{2:00}", parts[0], parts[1], parts[2]);
			// A zero fraction becomes empty text, so it always fits and is padded to zeros when a
			// precision is set.
			string fraction = parts[3] == 0 ? "" : parts[3].ToString();
			if (fraction.Length > parts[4])
			{
				throw MessageFormatter.i("TIMEFROMPARTS", "The fraction does not fit the precision.", new object[0]);
			}
			// The fraction is left-padded to the precision: TIMEFROMPARTS(14, 5, 9, 50, 2) gives
			// 14:05:09.50, (14, 5, 9, 5, 3) gives 14:05:09.005, and a non-zero fraction with
			// precision 0 is rejected above.
			return parts[4] == 0 ? result : result + "." + fraction.PadLeft(parts[4], '0');
		}
	}

	/// <summary>Argument checks of the date functions.</summary>
	internal static class DateFormatters
	{
		/// <summary>
		/// Wraps DateFormatHelper.R so any exception from it surfaces as an invalid date-time error
		/// naming the function.
		/// </summary>
		internal static DateFormatHelper Parse(string function, string value)
		{
			try
			{
				return DateFormatHelper.R(value);
			}
			catch (Exception)
			{
				throw MessageFormatter.i(function, "Invalid date-time string.", new object[0]);
			}
		}

		/// <summary>The integer values of the arguments; reports the first that is not one.</summary>
		internal static int[] Parts(string function, string[] args, string[] names)
		{
			// Callers check the argument count before calling, so names has an entry for each
			// argument; int.TryParse writes straight into the result array.
			int[] parts = new int[args.Length];
			for (int index = 0; index < args.Length; index++)
			{
				if (!int.TryParse(args[index], out parts[index]))
				{
					throw MessageFormatter.i(function, "{0} is not a valid value.", new object[] { names[index] });
				}
			}
			return parts;
		}
	}
}
