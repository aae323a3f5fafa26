/*
 * Evaluates DATEADD over three or four arguments: a date-part name, an integer amount, a datetime
 * string and an optional output format. The static constructor fills a LookupTable that maps each
 * accepted part name and abbreviation to an index from 0 to 12. Evaluate parses the amount with
 * int.Parse and hands the date text to DateFormatHelper.R. It then finds the index for the
 * lower-cased part name and calls the member that the switch pairs with that index on the returned
 * value. Finally it renders the value with ToString, or with Rg when a format was given.
 */
using System;
using DateParser = QuickBooksRequests.DateFormatHelper;

namespace QuickBooksRequests
{
	internal class DateAddFunction : ScalarFunction, ITextBuilder
	{
		/// <summary>
		/// Runs once, before the class is first used. Several names share an index, so "yy", "yyyy"
		/// and "year" all select case 0.
		/// </summary>
		static DateAddFunction()
		{
			DateAddFunction.datePartIndexes = new LookupTable();
			DateAddFunction.datePartIndexes.l("year", 0);
			DateAddFunction.datePartIndexes.l("yy", 0);
			DateAddFunction.datePartIndexes.l("yyyy", 0);
			DateAddFunction.datePartIndexes.l("quarter", 1);
			DateAddFunction.datePartIndexes.l("qq", 1);
			DateAddFunction.datePartIndexes.l("q", 1);
			DateAddFunction.datePartIndexes.l("month", 2);
			DateAddFunction.datePartIndexes.l("mm", 2);
			DateAddFunction.datePartIndexes.l("m", 2);
			DateAddFunction.datePartIndexes.l("dayofyear", 3);
			DateAddFunction.datePartIndexes.l("dy", 3);
			DateAddFunction.datePartIndexes.l("y", 3);
			DateAddFunction.datePartIndexes.l("day", 4);
			DateAddFunction.datePartIndexes.l("dd", 4);
			DateAddFunction.datePartIndexes.l("d", 4);
			DateAddFunction.datePartIndexes.l("week", 5);
			DateAddFunction.datePartIndexes.l("wk", 5);
			DateAddFunction.datePartIndexes.l("ww", 5);
			DateAddFunction.datePartIndexes.l("weekday", 6);
			DateAddFunction.datePartIndexes.l("dw", 6);
			DateAddFunction.datePartIndexes.l("hour", 7);
			DateAddFunction.datePartIndexes.l("hh", 7);
			DateAddFunction.datePartIndexes.l("minute", 8);
			DateAddFunction.datePartIndexes.l("mi", 8);
			DateAddFunction.datePartIndexes.l("n", 8);
			DateAddFunction.datePartIndexes.l("second", 9);
			DateAddFunction.datePartIndexes.l("ss", 9);
			DateAddFunction.datePartIndexes.l("s", 9);
			DateAddFunction.datePartIndexes.l("millisecond", 10);
			DateAddFunction.datePartIndexes.l("ms", 10);
			DateAddFunction.datePartIndexes.l("microsecond", 11);
			DateAddFunction.datePartIndexes.l("mcs", 11);
			DateAddFunction.datePartIndexes.l("nanosecond", 12);
			DateAddFunction.datePartIndexes.l("ns", 12);
		}

		public string GetText()
		{
			var text = "<mirorel:info title='DATEADD (datepart , integer_number , date [, dateformat])' desc='Returns the datetime value that results from adding the specified number (a signed integer) to the specified date part of the date.'><ns prefix=SqlDate         name=http://www.formatlib.example/formatters/string /><input name='datepart' desc='The part of the date to add the specified number to. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='number' desc='The number to be added.' req=true/><input name='date' desc='The expression of the datetime data type.' /><input name='dateformat' desc='The optional output date format.' /><output desc='The new date.' xs:type='date'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length < 3)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "You must set one parameter.");
			}
			if (args.Length > 4)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "You must set one parameter.");
			}
			var amount = 0;
			try
			{
				// A non-integer or out-of-range amount, such as "1.5", is reported together with
				// the offending text.
				amount = int.Parse(args[1]);
			}
			catch (Exception)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "You must provide an integer. Provided [{0}].", args[1]);
			}
			DateParser dateTime;
			try
			{
				dateTime = DateParser.R(args[2]);
			}
			catch (Exception)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "The value is not a valid datetime. Provided [{0}].", args[2]);
			}
			var format = (args.Length <= 3) ? null : args[3];
			// The table is keyed by lower-case names, so "YEAR" works; a null part name becomes an
			// empty string and falls to the default case.
			var datePartName = (args[0] == null) ? "" : args[0].ToLower();
			var datePart = -1;
			if (DateAddFunction.datePartIndexes.ContainsKey(datePartName))
			{
				datePart = (int)DateAddFunction.datePartIndexes.a(datePartName);
			}
			switch (datePart)
			{
			case 0:
				dateTime.S(amount);
				break;
			case 1:
				// A quarter goes through the same member as month with the count tripled, so 2
				// quarters pass 6.
				dateTime.e(amount * 3);
				break;
			case 2:
				dateTime.e(amount);
				break;
			// dayofyear, day and weekday all call U with the amount unchanged.
			case 3:
				dateTime.U(amount);
				break;
			case 4:
				dateTime.U(amount);
				break;
			case 5:
				// Weeks reuse U at seven days per week, so 3 weeks pass 21.
				dateTime.U(7 * amount);
				break;
			case 6:
				dateTime.U(amount);
				break;
			case 7:
				dateTime.a(amount);
				break;
			case 8:
				dateTime.D(amount);
				break;
			case 9:
				dateTime.c(amount);
				break;
			case 10:
				dateTime.K(amount);
				break;
			case 11:
				throw ErrorFactory.i("dateadd", "Microsecond is not yet supported.");
			case 12:
				throw ErrorFactory.i("dateadd", "Nanosecond is not yet supported.");
			default:
				throw ErrorFactory.i("dateadd", "Invalid date part string [{0}].", datePartName);
			}
			// Without a format, the value's own ToString decides the output text.
			return (format == null) ? dateTime.ToString() : dateTime.Rg(format);
		}

		/// <summary>
		/// Shared by all instances and filled only by the static constructor; Evaluate only reads
		/// it.
		/// </summary>
		private static LookupTable datePartIndexes;
	}
}
