/*
 * Implements SQL-style scalar functions, each a ScalarFunction subclass with two entry points.
 * GetText returns a mirorel:info XML descriptor of the function's title, inputs and output.
 * Evaluate takes the call's arguments as strings and returns the result as a string. Every
 * Evaluate checks the argument count first, then parses what it needs, and mostly reports bad
 * input by throwing the exception MessageFormatter.i builds, tagged with the function name. Date
 * work goes through DateFormatHelper and numeric work through FunctionArgs, and several functions
 * hand the call to a static helper instance. The only tables filled here are DATEPART's static
 * name map and EXPR's per-instance expression cache.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
namespace QuickBooksRequests
{
	internal  class DatePartFunction: ScalarFunction, ITextBuilder
	{
		/// <summary>
		/// Maps each accepted date-part name and abbreviation to a part id from 0 to 14 that
		/// Evaluate switches on; aliases share an id, so "year", "yy" and "yyyy" all give 0. Keys
		/// are lowercase because Evaluate lowercases the datepart before the lookup.
		/// </summary>
		private static IKeyReference datePartIds = new IKeyReference();
		/// <summary>
		/// Runs once per type, so the table is filled before any DATEPART call and shared by every
		/// instance.
		/// </summary>
		static DatePartFunction()
		{
			datePartIds.l((object)"year", (object)0);
			datePartIds.l((object)"yy", (object)0);
			datePartIds.l((object)"yyyy", (object)0);
			datePartIds.l((object)"quarter", (object)1);
			datePartIds.l((object)"qq", (object)1);
			datePartIds.l((object)"q", (object)1);
			datePartIds.l((object)"month", (object)2);
			datePartIds.l((object)"mm", (object)2);
			datePartIds.l((object)"m", (object)2);
			datePartIds.l((object)"dayofyear", (object)3);
			datePartIds.l((object)"dy", (object)3);
			datePartIds.l((object)"y", (object)3);
			datePartIds.l((object)"day", (object)4);
			datePartIds.l((object)"dd", (object)4);
			datePartIds.l((object)"d", (object)4);
			datePartIds.l((object)"week", (object)5);
			datePartIds.l((object)"wk", (object)5);
			datePartIds.l((object)"ww", (object)5);
			datePartIds.l((object)"weekday", (object)6);
			datePartIds.l((object)"dw", (object)6);
			datePartIds.l((object)"hour", (object)7);
			datePartIds.l((object)"hh", (object)7);
			datePartIds.l((object)"minute", (object)8);
			datePartIds.l((object)"mi", (object)8);
			datePartIds.l((object)"n", (object)8);
			datePartIds.l((object)"second", (object)9);
			datePartIds.l((object)"ss", (object)9);
			datePartIds.l((object)"s", (object)9);
			datePartIds.l((object)"millisecond", (object)10);
			datePartIds.l((object)"ms", (object)10);
			datePartIds.l((object)"microsecond", (object)11);
			datePartIds.l((object)"mcs", (object)11);
			datePartIds.l((object)"nanosecond", (object)12);
			datePartIds.l((object)"ns", (object)12);
			datePartIds.l((object)"tzoffset", (object)13);
			datePartIds.l((object)"tz", (object)13);
			datePartIds.l((object)"iso_week", (object)14);
			datePartIds.l((object)"isowk", (object)14);
			datePartIds.l((object)"isoww", (object)14);
		}

		public string GetText()
		{
			string info = "<mirorel:info title='DATEPART(datepart, date [,integer_datefirst])' desc='Returns a character string that represents the specified date part of the specified date.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='datepart' desc='The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), TZoffset (tz), and ISO_WEEK (isowk,isoww).' req=true/><input name='date' desc='The datetime string.' req=true/><input name='datefirst' desc='The optional integer representing the first day of the week. The default is 7, Sunday.' /><output desc='The string that represents the specified date part of the specified date. '/></mirorel:info>";
			return info;	
		}
		/// <summary>
		/// Takes datepart, date and an optional datefirst; a wrong count, empty datepart,
		/// unparseable date or datefirst outside 1–7 each throw before any part is computed.
		/// </summary>
		public override string Evaluate(string[] args)
		{
			bool check = args.Length >= 2;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "You must set at least two parameters.", new object[0]);
			check = args.Length <= 3;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "You can set at most three parameters.", new object[0]);
			check = args[0] != null && args[0].Length > 0;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "The date part cannot be null.", new object[0]);
			string dateText = args[1];
			string dateFirstText = "";
			// Lowercasing makes the lookup case-insensitive, so "YEAR" and "Year" find the same
			// entry; ToLower here follows the current culture.
			string datePart = args[0].ToLower();
			check = args.Length <= 2;
			if(!check)
				dateFirstText = args[2];
			DateFormatHelper date;
			try
			{
					date = DateFormatHelper.R(dateText);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Invalid date-time string.", new object[0]);
			}
			// datefirst is 7 when the third argument is missing or empty; a value int.Parse
			// rejects and one outside 1–7 both leave valid false and give the same error.
			int dateFirst = 7;
			bool valid = false;;
			try
			{
				check = dateFirstText != null && dateFirstText.Length > 0;
				if(check)
					dateFirst = int.Parse(dateFirstText);
				check = dateFirst >= 1 && dateFirst <= 7;
				if(check)
					valid = true;;
			}
			catch(Exception ex)
			{
				valid = false;
			}
			check = valid;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "The datefirst parameter must be an integer from 1 to 7.", new object[0]);;
			// Turns the input into a 1-based number where 1 stands for Sunday: 7 becomes 1, 1
			// becomes 2, 6 becomes 7, so dateFirst - 1 is a DayOfWeek value with Sunday as 0.
			dateFirst = dateFirst % 7 + 1;
			// An unknown name keeps partId at -1 and falls to the default case, which throws a
			// QbxmlException instead of the MessageFormatter error used elsewhere.
			int partId = -1;
			check = DatePartFunction.datePartIds.ContainsKey((object)datePart);
			if(check)
				partId = (int) DatePartFunction.datePartIds.a((object)datePart);;
			string result;
			switch (partId)
			{
				case 0:
					result = (date.B().ToString((IFormatProvider)CultureInfo.CurrentCulture));
					break;
				case 1:
					// Integer division groups the values of date.M() in threes: 1–3 give 1, 10–12
					// give 4; e.g. 11 gives (10 / 3) + 1 = 4.
					result = (((date.M() - 1) / 3 + 1).ToString((IFormatProvider)CultureInfo.CurrentCulture));
					break;
				case 2:
					result = (date.M().ToString((IFormatProvider)CultureInfo.CurrentCulture));
					break;
				case 3:
					result = (date.S().ToString((IFormatProvider)CultureInfo.CurrentCulture));
					break;
				case 4:
					result = (date.I().ToString((IFormatProvider)CultureInfo.CurrentCulture));
					break;
				case 5:
					// Uses the current culture's calendar with CalendarWeekRule.FirstDay and the
					// converted dateFirst as the first weekday; datefirst 1 passes
					// DayOfWeek.Monday, the default 7 passes DayOfWeek.Sunday.
					result = (CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.v(), CalendarWeekRule.FirstDay, (DayOfWeek) (dateFirst - 1)).ToString((IFormatProvider)CultureInfo.CurrentCulture));
					break;
				case 6:
					// Shifts date.t() + 1 relative to dateFirst and wraps it into 1–7: with
					// dateFirst 2, a weekday of 2 gives 1 and a weekday of 1 gives 1 - 2 + 8 = 7.
					int weekday = date.t() + 1;
					check = weekday < dateFirst;
					if(check)
						result = ((weekday - dateFirst + 8).ToString((IFormatProvider)CultureInfo.CurrentCulture));
					else
						result = ((weekday - dateFirst + 1).ToString((IFormatProvider)CultureInfo.CurrentCulture));;
					break;
				case 7:
					result = (date.c().ToString((IFormatProvider)CultureInfo.CurrentCulture));
					break;
				case 8:
					result = (date.x().ToString((IFormatProvider)CultureInfo.CurrentCulture));
					break;
				case 9:
					result = (date.p().ToString((IFormatProvider)CultureInfo.CurrentCulture));
					break;
				case 10:
					result = (date.J().ToString((IFormatProvider)CultureInfo.CurrentCulture));
					break;
				case 11:
					result = date.Rg("");
					break;
				case 12:
					result = date.Rg("");
					break;
				case 13:
					// A tz or tzoffset name is recognised by the table but always rejected here.
					throw MessageFormatter.i((object)StringUtil.mL(this), "TZoffset is not yet supported.", new object[0]);
				// (DayOfWeek + 6) % 7 renumbers days so Monday is 0 and Sunday 6, and adding 3
				// minus that lands on the Thursday of the same Monday-based week; e.g. a Sunday
				// moves back 3 days.
				case 14:
					// ISO 8601: weeks start on Monday, and a week is in the year that holds its Thursday
					result = (CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.v().AddDays(3 - ((int)date.v().DayOfWeek + 6) % 7), CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday).ToString((IFormatProvider)CultureInfo.CurrentCulture));
					break;
				default:
					throw new QbxmlException(MessageFormatter.n("Invalid date-part string.", new object[0]));
			}
			return result;;
		}
		
	}
	internal  class DateTime2FromPartsFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='DATETIME2FROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the datetime value for the specified date parts.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req=true/><input name='month' desc='The integer expression specifying the month.' req=true/><input name='day' desc='The integer expression specifying the day.' req=true/><input name='hour' desc='The integer expression specifying the hour.' req=true/><input name='minute' desc='The integer expression specifying the minute.' req=true/><input name='seconds' desc='The integer expression specifying the seconds.' req=true/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req=true/><input name='precision' desc='The integer expression specifying the precision of the fraction.' req=true/><output desc='The datetime value for the specified date and time and with the specified precision.' xs:type='datetime'/></mirorel:info>";
			return info;	
		}
		/// <summary>
		/// Needs exactly eight integers, each parsed on its own so the error names the bad part; a
		/// part int.Parse accepts but the date cannot hold, such as month 13, is not checked here
		/// and whatever DateFormatHelper's constructor does with it reaches the caller.
		/// </summary>
		public override string Evaluate(string[] args)
		{
			bool check = args.Length == 8;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "Eight parameters are required.", new object[0]);
			int year = 0;
			try
			{
				year = int.Parse(args[0]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Year is not a valid value.", new object[0]);
			}
			int month = 0;
			try
			{
				month = int.Parse(args[1]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Month is not a valid value.", new object[0]);
			}
			int day = 0;
			try
			{
				day = int.Parse(args[2]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Day is not a valid value.", new object[0]);
			}
			int hour = 0;
			try
			{
				hour = int.Parse(args[3]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Hour is not a valid value.", new object[0]);
			}
			int minute = 0;
			try
			{
				minute = int.Parse(args[4]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Minutes is not a valid value.", new object[0]);
			}
			int second = 0;
			try
			{
				second = int.Parse(args[5]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Seconds is not a valid value.", new object[0]);
			}
			int fraction = 0;
			try
			{
				fraction = int.Parse(args[6]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Fraction is not valid.", new object[0]);
			}
			int precision = 0;
			try
			{
				precision = int.Parse(args[7]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Precision parameter is not valid.", new object[0]);
			}
			// The date is formatted to whole seconds, and the fraction is appended afterwards as
			// text, so fraction and precision never pass through DateFormatHelper.
			string result;result = new DateFormatHelper(year, month, day, hour, minute, second).Rg("yyyy-MM-dd HH:mm:ss");
			string fractionText = fraction.ToString();
			// When precision exceeds the digit count of fraction, zeros are added on the left:
			// fraction 5 with precision 3 gives "005", so the output ends in ".005".
			check = precision <= fractionText.Length;
			if(!check){
				for (int padding = precision - fractionText.Length; padding > 0; --padding)
				fractionText = "0" + fractionText;
			}
			else
			{
				// A precision of 0 or less drops the fraction and its dot; otherwise TextHelper.K
				// is given the fraction text, 0 and precision.
				check = precision <= 0;
				if(check)
					fractionText = "";
				else
					fractionText=TextHelper.K(fractionText, 0, precision);
			}
			// The dot is added only when fraction text remains, so precision 0 yields a plain
			// seconds value.
			check = fractionText.Length > 0;
			if(check)
				result = result + "." + fractionText;
			return result;	
		}
		
	}
	internal  class DateTimeFromPartsFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='DATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_milliseconds)' desc='Returns the datetime value for the specified date parts.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req=true/><input name='month' desc='The integer expression specifying the month.' req=true/><input name='day' desc='The integer expression specifying the day.' req=true/><input name='hour' desc='The integer expression specifying the hour.' req=true/><input name='minute' desc='The integer expression specifying the minute.' req=true/><input name='seconds' desc='The integer expression specifying the seconds.' req=true/><input name='milliseconds' desc='The integer expression specifying the milliseconds.' req=true/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></mirorel:info>";
			return info;	
		}
		/// <summary>
		/// Needs exactly seven integers; milliseconds go into the DateFormatHelper constructor and
		/// the output uses one fixed pattern, with no precision argument unlike DATETIME2FROMPARTS.
		/// </summary>
		public override string Evaluate(string[] args)
		{
			bool check = args.Length == 7;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "You must set seven parameters.", new object[0]);
			int year = 0;
			try
			{
				year = int.Parse(args[0]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Year is not a valid value.", new object[0]);
			}
			int month = 0;
			try
			{
				month = int.Parse(args[1]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Month is not a valid value.", new object[0]);
			}
			int day = 0;
			try
			{
				day = int.Parse(args[2]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Day is not a valid value.", new object[0]);
			}
			int hour = 0;
			try
			{
				hour = int.Parse(args[3]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Hour is not a valid value.", new object[0]);
			}
			int minute = 0;
			try
			{
				minute = int.Parse(args[4]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Minutes is not a valid value.", new object[0]);
			}
			int second = 0;
			try
			{
				second = int.Parse(args[5]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Seconds is not a valid value.", new object[0]);
			}
			int millisecond = 0;
			try
			{
				millisecond = int.Parse(args[6]);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "Milliseconds are not a valid value.", new object[0]);
			}
			string result;result = new DateFormatHelper(year, month, day, hour, minute, second, millisecond).Rg("yyyy-MM-dd HH:mm:ss.fff");
			return result;	
		}
		
	}
	internal  class DayFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='DAY(date)' desc='Returns the integer that specifies the day component of the specified date.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='date' desc='The datetime string that specifies the date.' req=true/><output desc='The integer that specifies the day of the specified date.' xs:type='int'/></mirorel:info>";
			return info;	
		}
		/// <summary>
		/// One helper instance is shared by all DayFunction objects; Evaluate passes it the date
		/// text and an empty list of extra arguments.
		/// </summary>
		private static StringFunctionHelper dayHelper = new StringFunctionHelper();
		public override string Evaluate(string[] args)
		{
			bool check = args.Length == 1;
			if(!check)
				throw MessageFormatter.i((object)"DAY", "You must set one parameter.", new object[0]);
			string result;result = DayFunction.dayHelper.b(args[0], new string[0]);
			return result;	
		}
		
	}
	internal  class DegreesFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='DEGREES ( numeric_expression )' desc='Returns the angle in degrees for the angle specified in radians.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The angle in radians, an expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The angle in degrees for the angle specified in radians.' xs:type='double'/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			bool check = args.Length == 1;
			if(!check)
				throw MessageFormatter.i((object)"DEGREES", "You must set one parameter.", new object[0]);
			// FunctionArgs.R fills numArray[0] from the text; when it reports false,
			// FunctionArgs.K is called with the function name and the raw argument before the
			// result line runs.
			double[] numArray = new double[1];
			check = FunctionArgs.R(args[0], numArray);
			if(!check)
				FunctionArgs.K("DEGREES", args[0]);
			// The input is passed to FunctionArgs.S and its result is formatted with the current
			// culture, so the decimal separator depends on that culture.
			string result;result = FunctionArgs.S(numArray[0]).ToString((IFormatProvider)CultureInfo.CurrentCulture);
			return result;	
		}
		
	}
	internal  class EndsWithFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='ENDSWITH(character_expression, character_suffix)' desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_suffix' desc='The character suffix to search for.' req='true'/><output desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.' xs:type='int'/></mirorel:info>";
			return info;	
		}
		/// <summary>
		/// One runner instance is shared by all EndsWithFunction objects.
		/// </summary>
		private static StringFunctionRunner endsWithRunner = new StringFunctionRunner();
		public override string Evaluate(string[] args)
		{
			bool check = args.Length == 2;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "Two parameters are required.", new object[0]);
			// The suffix is followed by "1" and "0", the two results the descriptor lists.
			string result;result = EndsWithFunction.endsWithRunner.b(args[0], new string[3]{args[1], "1", "0"});
			return result;	
		}
		
	}
	internal  class EomonthFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='EOMONTH(start_date [, integer_month_to_add ])' desc='Returns the last day of the month that contains the specified date with an optional offset.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='start_date' desc='The datetime expression specifying the date for which to return the last day of the month.' req=true /><input name='month_to_add' desc='The optional integer expression specifying the number of months to add to start_date.' /><output desc='The date of the last day of the month.' xs:type='date'/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			// Accepts one or two arguments; an empty or unparseable start_date gives the same
			// error, and month_to_add defaults to 0 but must parse as an integer when given.
			bool check = args.Length >= 1;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "At least one parameter is required.", new object[0]);
			check = args.Length <= 2;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "You must set two parameters.", new object[0]);
			string startText = args[0];
			string monthsText = "";
			check = args.Length <= 1;
			if(!check)
				monthsText = args[1];
			int months = 0;
			check = !(startText == null || startText.Length <= 0);
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "The value for start_date is not a valid date.", new object[0]);
			DateFormatHelper date;
			try
			{
					date = DateFormatHelper.R(startText);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "The value for start_date is not a valid date.", new object[0]);
			}
			try
			{
				check = monthsText != null && monthsText.Length > 0;
				if(check)
					months = int.Parse(monthsText);
			}
			catch(Exception ex)
			{
					throw MessageFormatter.i((object)StringUtil.mL(this), "The value for month_to_add must be an integer.", new object[0]);
			}
			// date.e receives months + 1, one more than the requested offset, and U(-1) is applied
			// to a value rebuilt with 1 as its last argument; these two offsets work as a pair, so
			// changing one alone shifts the returned day.
			date.e(months + 1);
			DateFormatHelper lastDay=new DateFormatHelper(date.B(), date.M(), 1);
			lastDay.U(-1);
			string result;result = lastDay.Rg("yyyy-MM-dd");
			return result;	
		}
		
	}
	internal  class ExpFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='EXP ( float_expression )' desc='Returns the exponential value of the specified float expression. For example, EXP(LOG(20)) is 20.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression.' req=true /><output desc='The exponent of the float expression.' xs:type='float''/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			bool check = args.Length == 1;
			if(!check)
				throw MessageFormatter.i((object)"EXP", "You must set one parameter.", new object[0]);
			// The argument is parsed as a float, so it keeps only float precision before widening
			// to double; "0.1" becomes about 0.10000000149 before the power is taken.
			float[] numArray = new float[1];
			check = FunctionArgs.I(args[0], numArray);
			if(!check)
				FunctionArgs.U("EXP", args[0]);
			// Raises Euler's number to the argument, formatted with the current culture.
			string result;result = System.Math.Pow(2.718281828459045, (double) numArray[0]).ToString((IFormatProvider)CultureInfo.CurrentCulture);
			return result;	
		}
		
	}
	internal  class ExprFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='EXPR ( expression )' desc='Evaluates the expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='expression' desc='The expression. Operators allowed are +, -, *, /, ==, !=, >, <, >=, and <=.' required='true' /><output desc='The value of the expression.' xs:type='string'/></mirorel:info>";
			return info;	
		}
		/// <summary>
		/// Per-instance cache keyed by the exact expression text, so repeat calls reuse the parsed
		/// Expression; entries are added only after a successful parse and nothing here removes
		/// them.
		/// </summary>
		private KeyedCollection<string, Expression> expressionCache = new KeyedCollection<string, Expression>();
		public override string Evaluate(string[] args)
		{
			bool check = args.Length >= 1;
			if(!check)
				throw MessageFormatter.i((object)"EXPR", "You must set one parameter.", new object[0]);
			string text = args[0];
			Expression expression = (Expression) null;
			// Only a text not yet in the cache is parsed; a parse failure is rethrown as a
			// FileReadException tagged "EXPR" and leaves the cache unchanged.
			check = this.expressionCache.ContainsKey((object)text);
			if(check)
			{
				expression = this.expressionCache.c(text);
			}
			else
			{
				try
				{
					expression = Expression.a(text);
					this.expressionCache.e(text, expression);
				}
				catch(Exception ex)
				{
					throw new FileReadException("EXPR", StringUtil.my(ex));
				}
			}
			// Holds every argument after the expression text; a call with three arguments gives
			// two slots, and a call with only the expression gives an empty array.
			string[] variables=new string[args.Length - 1];
			Clock.y(args, 1, variables, 0, args.Length - 1);
			string result;
			try
			{
				// Only ExpressionEvalException is rewrapped as a FileReadException; any other
				// exception from expression.l passes through unchanged.
				result = expression.l(variables);
			}
			catch(ExpressionEvalException ex)
			{
				throw new FileReadException("EXPR", StringUtil.my(ex));
			}
			return result;	
		}
		
	}
	internal  class FloorFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='FLOOR ( numeric_expression )' desc='Returns the largest integer less than or equal to the numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The largest integer less than or equal to the specified number.' xs:type='int'/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			bool check = args.Length == 1;
			if(!check)
				throw MessageFormatter.i((object)"FLOOR", "You must set one parameter.", new object[0]);
			double[] numArray = new double[1];
			check = FunctionArgs.R(args[0], numArray);
			if(!check)
				FunctionArgs.K("FLOOR", args[0]);
			// Math.Floor rounds toward negative infinity, so -2.5 becomes -3 and 2.5 becomes 2
			// before FunctionArgs.x is applied.
			string result;result = FunctionArgs.x(System.Math.Floor(numArray[0])).ToString((IFormatProvider)CultureInfo.CurrentCulture);
			return result;	
		}
		
	}
	internal  class FormatFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='FORMAT(value, format)' desc='Returns the value formatted with the specified format.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='value' desc='The string to format.' req='true' /><input name='format' desc='The string specifying the syntax of the date or numeric format.' req='true'/><output desc='The formatted string.'/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			// A null argument array is rejected with the same message as a wrong count.
			bool check = args != null && args.Length == 2;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "Two parameters are required.", new object[0]);
			string value = args[0];
			string format = args[1];
			string result;
			// The value is tried as a date first; anything the date path throws leads to the
			// numeric attempt instead.
			try
			{
					result = DateFormatHelper.R(value).Rg(format);
			}
			catch(Exception ex1)
			{
				decimal number;
				// NumberStyles.Any with the invariant culture reads "1,234.5" as 1234.5, but the
				// result is formatted with the current culture; text that is neither date nor
				// number comes back unchanged, and a format decimal.ToString rejects throws a
				// FormatException out of this catch.
				check = decimal.TryParse(value, NumberStyles.Any, (IFormatProvider) CultureInfo.InvariantCulture, out number);
				result = check ? number.ToString(format) : value;
			}
			return result;	
		}
		
	}
	internal  class FromUnixTimeFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='FROM_UNIXTIME(time, format, issecond)' desc='Returns a representation of the unix_timestamp argument as a value in YYYY-MM-DD HH:MM:SS or YYYYMMDDHHMMSS format.  The default format value is expressed in the current time zone.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='time' desc='The time stamp value from epoch time. Milliseconds are accepted.' required='true'/><input name='format' desc='The format of the output.'/><input name='issecond' desc='Indicates the time stamp value is milliseconds to epoch time.'/><output desc='Returns a representation of the unix_timestamp argument as a value in YYYY-MM-DD HH:MM:SS or YYYYMMDDHHMMSS format.' xsi:type='string'/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			// Takes time, an optional format and an optional flag; args[0] goes through
			// StringUtil.U with -1 as its second argument.
			bool check = args.Length >= 1;
			if(!check)
				throw MessageFormatter.i((object)"FROM_UNIXTIME", "You must set at least one parameter.", new object[0]);
			long time = StringUtil.U(args[0], -1L);
			string format = "";
			check = args.Length <= 1;
			if(!check)
				format = args[1];
			// The value is treated as seconds unless a third argument is given: it goes through
			// StringUtil.kO with true as default, and only a false result skips the multiply by
			// 1000. E.g. 86400 becomes 86400000 milliseconds, one day after the epoch.
			bool inSeconds = true;
			check = args.Length <= 2;
			if(!check)
				inSeconds = StringUtil.kO(args[2], true);
			check = inSeconds;
			if(check)
				time *= 1000L;
			DateFormatHelper date=this.FromUnixMilliseconds(time);
			// A format for which StringUtil.wG is true gets the fixed "yyyy-MM-dd HH:mm:ss"
			// layout; any other text is passed to Rg as is.
			string result;result = StringUtil.wG(format) ? date.Rg("yyyy-MM-dd HH:mm:ss") : date.Rg(format);
			return result;	
		}
		/// <summary>
		/// Counts from the epoch built with DateTimeKind.Utc; a value outside the range DateTime
		/// can hold makes AddMilliseconds throw ArgumentOutOfRangeException, which is rewrapped as
		/// a QbxmlException.
		/// </summary>
		public DateFormatHelper FromUnixMilliseconds(long milliseconds)
		{
			try
			{
				return new DateFormatHelper(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((double) milliseconds));
			}
			catch (Exception x)
			{
				throw new QbxmlException(x);
			}
		}

	}
	/// <summary>
	/// Only the descriptor is replaced; evaluation is inherited from CurrentTimestampFunction.
	/// </summary>
	internal  class GetDateFunction: CurrentTimestampFunction, ITextBuilder
	{
		public override string GetText()
		{
			string info = "<mirorel:info title='GETDATE()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to CURRENT_TIMESTAMP and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='Returns current time stamp of the database system.' xs:type='datetime'/></mirorel:info>";
			return info;	
		}
		
	}
	internal  class SysUtcDateTimeFunction: ScalarFunction, ITextBuilder
	{

		/// <summary>
		/// Virtual so GetUtcDateFunction can supply its own descriptor while inheriting Evaluate.
		/// </summary>
		public virtual string GetText()
		{
			string info = "<mirorel:info title='SYSUTCDATETIME()' desc='Returns the current system date and time as a UTC datetime value. It is equal to GETUTCDATE.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='The current system date formatted as specified.' xs:type='datetime'/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			bool check = args.Length == 0;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "No parameters are accepted.", new object[0]);
			// DateTime.ToString() with no format uses the current culture's general pattern, so
			// unlike the fixed patterns elsewhere the layout varies by culture.
			string result;result = DateTime.UtcNow.ToString();
			return result;	
		}
		
	}
	internal  class GetUtcDateFunction: SysUtcDateTimeFunction, ITextBuilder
	{

		public override string GetText()
		{
			string info = "<mirorel:info title='GETUTCDATE()' desc='Returns the current time stamp of the database system formatted as a UTC datetime value. This value is equal to SYSUTCDATETIME.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='The current time stamp of the database system formatted as a UTC datetime value.' xs:type='datetime'/></mirorel:info>";
			return info;	
		}
		
	}
	internal  class IndexOfFunction: ScalarFunction, ITextBuilder
	{
		/// <summary>
		/// One finder instance is shared by all IndexOfFunction objects.
		/// </summary>
		private static StringPositionFinder positionFinder = new StringPositionFinder();
		public string GetText()
		{
			string info = "<mirorel:info title='INDEXOF(expressionToSearch, expressionToFind [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			bool check = args.Length >= 2;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "You must set at least two parameters.", new object[0]);
			check = args.Length <= 3;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "You can set at most three parameters.", new object[0]);
			// With two arguments only the text to find is passed; with three, the start location
			// follows it as raw text and is not converted here.
			check = args.Length == 2;
			string result;
			if(!check)
			{
				result = IndexOfFunction.positionFinder.b(args[0], new string[2]{args[1], args[2]});
			}
			else
			{
				StringPositionFinder finder = IndexOfFunction.positionFinder;
				string text = args[0];
				string[] findArgs = new string[1];
				findArgs[0] = args[1];
				result = finder.b(text, findArgs);
				
			}
			return result;	
		}
		
	}
	internal  class IsDateFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='ISDATE(date, [date_format])' desc='Returns 1 if the value is a valid date, time, or datetime value; otherwise, 0.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='date' desc='The datetime string.' req='true'/><input name='date_format' desc='The optional datetime format.' /><output desc='Returns 1 if the value is a valid date. Otherwise, 0.' xs:type='int'/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			bool check = args.Length >= 1;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "At least one parameter is required.", new object[0]);
			check = args.Length <= 2;
			if(!check)
				throw MessageFormatter.i((object)StringUtil.mL(this), "You must set two parameters.", new object[0]);
			string dateText = args[0];
			string format = "";
			check = args.Length <= 1;
			if(!check)
				format = args[1];
			// A null or empty date gives "0" without any parsing.
			check = !(dateText == null || dateText.Length <= 0);
			string result;
			if(!check)
			{
				result = "0";
			}
			else
			{
				string isDate = "0";
				// Success means the parse did not throw; the parsed value is discarded. With a
				// format DateFormatHelper.l is used, otherwise DateFormatHelper.R, and any
				// exception yields "0", so a bad date never makes this function throw.
				try
				{
					check = format != null && format.Length > 0;
					if(check)
						DateFormatHelper.l(dateText, format);
					else
						DateFormatHelper.R(dateText);
					isDate = "1";
				}
				catch(Exception ex)
				{
					isDate = "0";
				}
				result = isDate;
				
			}
			return result;	
		}
		
	}
	internal  class IsNullFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='ISNULL ( check_expression , replacement_value )' desc='Replaces null with the specified replacement value.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='check_expression' desc='The expression to be checked for null.' required='true' /><input name='replacement_value' desc='The expression to be returned if check_expression is null.' required='true' /><output desc='Returns the value of check_expression if it is not null; otherwise, replacement_value is returned.'/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			bool check = args.Length == 2;
			if(!check)
				throw MessageFormatter.i((object)"isnull", "Two parameters are required.", new object[0]);
			// An empty string counts as null too: ("", "x") gives "x", and ("a", "x") gives "a".
			check = args[0] != null && args[0].Length > 0;
			string result;
			if(!check)
			{
				result = args[1];
			}
			else
			{
				result = args[0];
				
			}
			return result;	
		}
		
	}
	internal  class JsonAvgFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='JSON_AVG(json, jsonpath)' desc='Computes the average value of a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8], or [1..12] are accepted. [x] selects all nodes.'/><output desc='Computes the average value of a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			bool check = args.Length >= 1;
			if(!check)
				throw MessageFormatter.i((object)"JSON_AVG", "You must set at least one parameter.", new object[0]);
			// A null json argument returns null without calling the path helper; an empty string
			// does not take this branch.
			check = args[0] == null;
			string result;
			if(!check)
			{
				// JsonPathHelper.n receives the whole argument array, jsonpath included.
				LineItemList values = JsonPathHelper.n(args);
				double sum = 0.0;
				int count = 0;
				IEnumerator enumerator = values.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						object current = enumerator.Current;
						// Null entries are skipped and not counted, so values 2, null and 4 give 6
						// over a count of 2, averaging 3, when StringUtil.B reads them as 2 and 4.
						check = current == null;
						if(!check)
						{
							++count;
							string text = (string) current;
							try
							{
								sum += StringUtil.B(text, 0.0);
							}
							catch (Exception ex)
							{
								// Any failure from StringUtil.B becomes a QbxmlException naming
								// the offending value.
								throw new QbxmlException("The value " + current + " is not a numeric.");
							}
						}
					}
				}
				finally
				{
					// Disposes the enumerator when it supports IDisposable, as a foreach loop
					// would.
					IDisposable disposable = enumerator as IDisposable;
					check = disposable == null;
					if(!check)
						disposable.Dispose();
				}
				
				// With no non-null values, the sum is formatted as is, so the result is
				// StringUtil.wa(0.0) and no division by zero happens.
				check = count == 0;
				if(!check)
				{
					result = StringUtil.wa(sum / (double) count);
				}
				else
				{
					result = StringUtil.wa(sum);
				}
				
			}
			else
			{
				result = (string) null;
			}
			return result;	
		}
		
	}
	internal  class JsonCountFunction: ScalarFunction, ITextBuilder
	{

		public string GetText()
		{
			string info = "<mirorel:info title='JSON_COUNT(json, jsonpath)' desc='Returns the number of elements in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8], or [1..12] are accepted. [x] selects all nodes.'/><output desc='Returns the number of elements in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
			return info;	
		}
		public override string Evaluate(string[] args)
		{
			bool check = args.Length >= 1;
			if(!check)
				throw MessageFormatter.i((object)"JSON_COUNT", "You must set at least one parameter.", new object[0]);
			// As with JSON_AVG, only a null json argument returns null.
			check = args[0] == null;
			string result;
			if(!check)
			{
				LineItemList values = JsonPathHelper.n(args);
				int count = 0;
				IEnumerator enumerator = values.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
						{
							object current = enumerator.Current;
							// Only non-null entries count, so values 1, null and 3 give a count of
							// 2.
							check = current != null;
							if(check)
								++count;
						}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					check = disposable == null;
					if(!check)
						disposable.Dispose();
				}
				
				// The count is formatted through StringUtil.wX, and an empty selection yields the
				// formatted 0.
				result = StringUtil.wX(count);
			}
			else
			{
				result = (string) null;
			}
			return result;	
		}
		
	}
}
