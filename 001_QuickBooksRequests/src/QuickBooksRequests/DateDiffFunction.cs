/*
 * Evaluates DATEDIFF for exactly three arguments: a date-part name, a start datetime and an end
 * datetime. A static LookupTable, built in the static constructor, maps part names and their
 * abbreviations to indexes 0 to 12. Both date strings go through DateFormatHelper.R, each wrapped
 * so that any exception becomes an error naming the rejected text. The lower-cased part name
 * selects a switch case. For day, hour, minute, second and millisecond, that case calls x on the
 * end date with the start date and a unit code from 0 to 4, and returns the result as text.
 */
using System;
using DateParser = QuickBooksRequests.DateFormatHelper;

namespace QuickBooksRequests
{
	internal class DateDiffFunction : ScalarFunction, ITextBuilder
	{
		/// <summary>
		/// Aliases share an index, so "d", "dd" and "day" all reach case 4. The table is filled
		/// once, before the class is first used.
		/// </summary>
		static DateDiffFunction()
		{
			DateDiffFunction.datePartIndexes = new LookupTable();
			DateDiffFunction.datePartIndexes.l("year", 0);
			DateDiffFunction.datePartIndexes.l("yy", 0);
			DateDiffFunction.datePartIndexes.l("yyyy", 0);
			DateDiffFunction.datePartIndexes.l("quarter", 1);
			DateDiffFunction.datePartIndexes.l("qq", 1);
			DateDiffFunction.datePartIndexes.l("q", 1);
			DateDiffFunction.datePartIndexes.l("month", 2);
			DateDiffFunction.datePartIndexes.l("mm", 2);
			DateDiffFunction.datePartIndexes.l("m", 2);
			DateDiffFunction.datePartIndexes.l("dayofyear", 3);
			DateDiffFunction.datePartIndexes.l("dy", 3);
			DateDiffFunction.datePartIndexes.l("y", 3);
			DateDiffFunction.datePartIndexes.l("day", 4);
			DateDiffFunction.datePartIndexes.l("dd", 4);
			DateDiffFunction.datePartIndexes.l("d", 4);
			DateDiffFunction.datePartIndexes.l("week", 5);
			DateDiffFunction.datePartIndexes.l("wk", 5);
			DateDiffFunction.datePartIndexes.l("ww", 5);
			DateDiffFunction.datePartIndexes.l("weekday", 6);
			DateDiffFunction.datePartIndexes.l("dw", 6);
			DateDiffFunction.datePartIndexes.l("hour", 7);
			DateDiffFunction.datePartIndexes.l("hh", 7);
			DateDiffFunction.datePartIndexes.l("minute", 8);
			DateDiffFunction.datePartIndexes.l("mi", 8);
			DateDiffFunction.datePartIndexes.l("n", 8);
			DateDiffFunction.datePartIndexes.l("second", 9);
			DateDiffFunction.datePartIndexes.l("ss", 9);
			DateDiffFunction.datePartIndexes.l("s", 9);
			DateDiffFunction.datePartIndexes.l("millisecond", 10);
			DateDiffFunction.datePartIndexes.l("ms", 10);
			DateDiffFunction.datePartIndexes.l("microsecond", 11);
			DateDiffFunction.datePartIndexes.l("mcs", 11);
			DateDiffFunction.datePartIndexes.l("nanosecond", 12);
			DateDiffFunction.datePartIndexes.l("ns", 12);
		}

		public string GetText()
		{
			var text = "<mirorel:info title='DATEDIFF ( datepart , startdate , enddate )' desc='Returns the difference (a signed integer) of the specified time interval between the specified start date and end date.'><ns prefix=SqlDate         name=http://www.formatlib.example/formatters/string /><input name='datepart' desc='The part of the date that is the time interval of the difference between the start date and end date. The valid values and abbreviations are day (dd, d), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='startdate' desc='The datetime expression of the start date.' req=true/><input name='enddate' desc='The datetime expression of the end date.' req=true/><output desc='The difference (integer).' xs:type='int'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 3)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "You must set three parameters.");
			}
			DateParser startDate;
			try
			{
				// The start date is parsed before the end date, so when both are invalid the error
				// names args[1].
				startDate = DateParser.R(args[1]);
			}
			catch (Exception)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "The value is not a valid datetime. Provided [{0}].", args[1]);
			}
			DateParser endDate;
			try
			{
				endDate = DateParser.R(args[2]);
			}
			catch (Exception)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "The value is not a valid datetime. Provided [{0}].", args[2]);
			}
			// A null part name becomes an empty string, which is not in the table and so reaches
			// the default case.
			var datePartName = (args[0] == null) ? "" : args[0].ToLower();
			var datePart = -1;
			// An unknown name skips this lookup and leaves datePart at -1, which no case matches.
			if (DateDiffFunction.datePartIndexes.ContainsKey(datePartName))
			{
				datePart = (int)DateDiffFunction.datePartIndexes.a(datePartName);
			}
			switch (datePart)
			{
			case 0:
				throw ErrorFactory.i("datediff", "Year is not yet supported.");
			case 1:
				throw ErrorFactory.i("datediff", "Quarter is not yet supported.");
			case 2:
				throw ErrorFactory.i("datediff", "Month is not yet supported.");
			case 3:
				throw ErrorFactory.i("datediff", "Dayofyear is not yet supported.");
			case 4:
				// x is called on the end date with the start date passed in; its second argument
				// is the unit code, 0 for days.
				return string.Concat(endDate.x(startDate, 0));
			case 5:
				throw ErrorFactory.i("datediff", "Week is not yet supported.");
			case 6:
				throw ErrorFactory.i("datediff", "Weekday is not yet supported.");
			case 7:
				// Hour, minute, second and millisecond use codes 1, 2, 3 and 4 in that order.
				return string.Concat(endDate.x(startDate, 1));
			case 8:
				return string.Concat(endDate.x(startDate, 2));
			case 9:
				return string.Concat(endDate.x(startDate, 3));
			case 10:
				return string.Concat(endDate.x(startDate, 4));
			case 11:
				throw ErrorFactory.i("datediff", "Microsecond is not yet supported.");
			case 12:
				throw ErrorFactory.i("datediff", "Nanosecond is not yet supported.");
			default:
				throw ErrorFactory.i("DataException", "Invalid date part string [{0}].", datePartName);
			}
		}

		/// <summary>
		/// Filled only by the static constructor and read by every Evaluate call.
		/// </summary>
		private static LookupTable datePartIndexes;
	}
}
