/*
 * Evaluates DATENAME for exactly two arguments, a date-part name and a datetime string, and
 * returns the chosen part as text. A static LookupTable, built in the static constructor, maps
 * names and abbreviations to indexes 0 to 13. Evaluate rejects a null or empty part name, hands
 * the date text to DateFormatHelper.R and looks up the lower-cased part name. A switch then picks
 * how the part is rendered: some cases format with Rg using a pattern, and others return a number
 * from a member of the parsed value.
 */
using System;
using DateParser = QuickBooksRequests.DateFormatHelper;

namespace QuickBooksRequests
{
	internal class DateNameFunction : ScalarFunction, ITextBuilder
	{
		/// <summary>
		/// Runs once, before the class is first used. Unlike the DATEADD and DATEDIFF tables, this
		/// one also maps tzoffset and tz, to index 13.
		/// </summary>
		static DateNameFunction()
		{
			DateNameFunction.datePartIndexes = new LookupTable();
			DateNameFunction.datePartIndexes.l("year", 0);
			DateNameFunction.datePartIndexes.l("yy", 0);
			DateNameFunction.datePartIndexes.l("yyyy", 0);
			DateNameFunction.datePartIndexes.l("quarter", 1);
			DateNameFunction.datePartIndexes.l("qq", 1);
			DateNameFunction.datePartIndexes.l("q", 1);
			DateNameFunction.datePartIndexes.l("month", 2);
			DateNameFunction.datePartIndexes.l("mm", 2);
			DateNameFunction.datePartIndexes.l("m", 2);
			DateNameFunction.datePartIndexes.l("dayofyear", 3);
			DateNameFunction.datePartIndexes.l("dy", 3);
			DateNameFunction.datePartIndexes.l("y", 3);
			DateNameFunction.datePartIndexes.l("day", 4);
			DateNameFunction.datePartIndexes.l("dd", 4);
			DateNameFunction.datePartIndexes.l("d", 4);
			DateNameFunction.datePartIndexes.l("week", 5);
			DateNameFunction.datePartIndexes.l("wk", 5);
			DateNameFunction.datePartIndexes.l("ww", 5);
			DateNameFunction.datePartIndexes.l("weekday", 6);
			DateNameFunction.datePartIndexes.l("dw", 6);
			DateNameFunction.datePartIndexes.l("hour", 7);
			DateNameFunction.datePartIndexes.l("hh", 7);
			DateNameFunction.datePartIndexes.l("minute", 8);
			DateNameFunction.datePartIndexes.l("mi", 8);
			DateNameFunction.datePartIndexes.l("n", 8);
			DateNameFunction.datePartIndexes.l("second", 9);
			DateNameFunction.datePartIndexes.l("ss", 9);
			DateNameFunction.datePartIndexes.l("s", 9);
			DateNameFunction.datePartIndexes.l("millisecond", 10);
			DateNameFunction.datePartIndexes.l("ms", 10);
			DateNameFunction.datePartIndexes.l("microsecond", 11);
			DateNameFunction.datePartIndexes.l("mcs", 11);
			DateNameFunction.datePartIndexes.l("nanosecond", 12);
			DateNameFunction.datePartIndexes.l("ns", 12);
			DateNameFunction.datePartIndexes.l("tzoffset", 13);
			DateNameFunction.datePartIndexes.l("tz", 13);
		}

		public string GetText()
		{
			var text = "<mirorel:info title='DATENAME(datepart , date)' desc='Returns the character string that represents the specified date part of the specified date.'><ns prefix=SqlDate         name=http://www.formatlib.example/formatters/string /><input name='datepart' desc='The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), and TZoffset (tz).' req='true'/><input name='date' desc='The datetime expression.' req='true'/><output desc='The string that represents the specified date part of the specified date.' /></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "Two parameters are required.");
			}
			// The part name is checked before the date, so a missing name is reported even when
			// the date is also invalid.
			if (args[0] == null || args[0].Length <= 0)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "The date part cannot be null.");
			}
			var text = args[1];
			DateParser dateTime;
			try
			{
				dateTime = DateParser.R(text);
			}
			catch (Exception)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "Invalid date-time string.");
			}
			var datePart = -1;
			// ToLower makes the lookup case-insensitive; an unknown name leaves datePart at -1 and
			// reaches the default case.
			if (DateNameFunction.datePartIndexes.ContainsKey(args[0].ToLower()))
			{
				datePart = (int)DateNameFunction.datePartIndexes.a(args[0].ToLower());
			}
			switch (datePart)
			{
			case 0:
				return string.Concat(dateTime.B());
			case 1:
				// The quarter is derived from whatever M returns using integer division: 1 to 3
				// give 1, 4 to 6 give 2, and 11 gives (11 - 1) / 3 + 1 = 4.
				return string.Concat((dateTime.M() - 1) / 3 + 1);
			case 2:
				// "MMMM" here and "dddd" in the weekday case are the .NET custom format patterns
				// for the full month name and the full weekday name.
				return dateTime.Rg("MMMM");
			case 3:
				return string.Concat(dateTime.S());
			case 4:
				return string.Concat(dateTime.I());
			case 5:
				// With FirstDay and Sunday, week 1 runs from the first day of the year up to the
				// first Saturday, so a year that starts on a Saturday has a one-day first week.
				return string.Concat(new System.Globalization.GregorianCalendar().GetWeekOfYear(dateTime.v(), System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday));
			case 6:
				return dateTime.Rg("dddd");
			case 7:
				return string.Concat(dateTime.c());
			case 8:
				return string.Concat(dateTime.x());
			case 9:
				return string.Concat(dateTime.p());
			case 10:
				return string.Concat(dateTime.J());
			case 11:
				return dateTime.Rg("");
			case 12:
				return dateTime.Rg("");
			case 13:
				throw ErrorFactory.i(StringUtil3.mL(this), "TZoffset is not yet supported.");
			default:
				throw new QbxmlException(MessageFormatter.n("Invalid date-part string."));
			}
		}

		private static LookupTable datePartIndexes;
	}
}
