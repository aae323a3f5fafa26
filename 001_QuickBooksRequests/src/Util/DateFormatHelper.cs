using System;
using System.Globalization;
using System.Text;

namespace QuickBooksRequests
{
	// A mutable date-time value (like java.util.Calendar) with parsing and custom formatting. Patterns are .NET
	// custom formats; the Java SimpleDateFormat letters S (milliseconds) and a (AM/PM) are understood too.
	internal sealed class DateFormatHelper
	{
		private static readonly long[] UnitTicks = { TimeSpan.TicksPerDay, TimeSpan.TicksPerHour, TimeSpan.TicksPerMinute, TimeSpan.TicksPerSecond, TimeSpan.TicksPerMillisecond };
		private DateTime value;

		public DateFormatHelper() : this(DateTime.Now)
		{
		}

		public DateFormatHelper(DateTime value)
		{
			this.value = value;
		}

		public DateFormatHelper(int year, int month, int day) : this(new DateTime(year, month, day))
		{
		}

		public DateFormatHelper(int year, int month, int day, int hour, int minute, int second) : this(new DateTime(year, month, day, hour, minute, second))
		{
		}

		public DateFormatHelper(int year, int month, int day, int hour, int minute, int second, int millisecond) : this(new DateTime(year, month, day, hour, minute, second, millisecond))
		{
		}

		public static DateFormatHelper Now()
		{
			return new DateFormatHelper();
		}

		public static DateFormatHelper F()
		{
			return Now();
		}

		// Parses any date-time text the culture understands. With gmt the result is in UTC and text without an
		// offset is taken as UTC; otherwise the result is in local time.
		public static DateFormatHelper M(string text, bool gmt, CultureInfo culture)
		{
			DateTime result;
			if (text == null || !DateTime.TryParse(text.Trim(), culture, Styles(gmt), out result))
			{
				throw Invalid(text);
			}
			return new DateFormatHelper(result);
		}

		public static DateFormatHelper Q(string text, bool gmt, bool invariant)
		{
			return M(text, gmt, invariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture);
		}

		// Parses text as qbXML dates are written (invariant culture, local time).
		public DateFormatHelper Q(string text)
		{
			return Q(text, false, true);
		}

		public static DateFormatHelper R(string text, bool gmt)
		{
			return Q(text, gmt, true);
		}

		public static DateFormatHelper R(string text)
		{
			return R(text, false);
		}

		public static DateFormatHelper Parse(string text)
		{
			return R(text);
		}

		// Parses text in the given pattern only.
		public static DateFormatHelper l(string text, string format)
		{
			return C(text, format, false, true, false, CultureInfo.InvariantCulture);
		}

		// Parses text in one of the ';'-separated patterns; unless exact, other text is parsed as by M.
		// With ignoreZone an offset in the text is dropped and the clock time kept.
		public static DateFormatHelper C(string text, string formats, bool gmt, bool exact, bool ignoreZone, CultureInfo culture)
		{
			string[] patterns = formats.Split(';');
			for (int i = 0; i < patterns.Length; i++)
			{
				patterns[i] = ToNet(patterns[i]);
			}
			if (text != null)
			{
				DateTimeOffset offsetValue;
				DateTime result;
				if (ignoreZone && DateTimeOffset.TryParseExact(text.Trim(), patterns, culture, DateTimeStyles.AllowWhiteSpaces, out offsetValue))
				{
					return new DateFormatHelper(offsetValue.DateTime);
				}
				if (!ignoreZone && DateTime.TryParseExact(text.Trim(), patterns, culture, Styles(gmt), out result))
				{
					return new DateFormatHelper(result);
				}
			}
			if (exact)
			{
				throw Invalid(text);
			}
			return M(text, gmt, culture);
		}

		private static DateTimeStyles Styles(bool gmt)
		{
			return gmt ? DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.AllowWhiteSpaces;
		}

		private static FileReadException Invalid(string text)
		{
			return new FileReadException("datetime", "Invalid date-time string: [" + text + "].");
		}

		// Turns the Java-only pattern letters S and a into .NET's f and tt; quoted text stays as it is.
		private static string ToNet(string pattern)
		{
			StringBuilder result = new StringBuilder();
			bool quoted = false;
			foreach (char ch in pattern)
			{
				if (ch == '\'')
				{
					quoted = !quoted;
				}
				result.Append(quoted ? ch.ToString() : ch == 'S' ? "f" : ch == 'a' ? "tt" : ch.ToString());
			}
			return result.ToString();
		}

		// Formats the value; an empty pattern gives "yyyy-MM-dd HH:mm:ss" (with milliseconds when there are any).
		public string Rg(string format)
		{
			if (string.IsNullOrEmpty(format))
			{
				format = this.value.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff";
			}
			return this.value.ToString(ToNet(format), CultureInfo.InvariantCulture);
		}

		public string Format(string format)
		{
			return this.Rg(format);
		}

		// Formats the value, converted to UTC first when gmt is set.
		public string Format(string format, bool gmt)
		{
			return gmt ? new DateFormatHelper(this.value.ToUniversalTime()).Rg(format) : this.Rg(format);
		}

		public override string ToString()
		{
			return this.Rg("");
		}

		// The date as yyyy-MM-dd.
		public string U()
		{
			return this.Rg("yyyy-MM-dd");
		}

		public DateTime v()
		{
			return this.value;
		}

		public DateTime GetDateTime()
		{
			return this.v();
		}

		// The instant in UTC ticks.
		public long O()
		{
			return this.value.ToUniversalTime().Ticks;
		}

		public int CompareTo(DateFormatHelper other)
		{
			return this.value.ToUniversalTime().CompareTo(other.value.ToUniversalTime());
		}

		// Number of unit boundaries (0 day, 1 hour, 2 minute, 3 second, 4 millisecond) from start to this value.
		public long x(DateFormatHelper start, int unit)
		{
			return this.value.Ticks / UnitTicks[unit] - start.value.Ticks / UnitTicks[unit];
		}

		public int B()
		{
			return this.value.Year;
		}

		public int M()
		{
			return this.value.Month;
		}

		public int S()
		{
			return this.value.DayOfYear;
		}

		public int I()
		{
			return this.value.Day;
		}

		// Day of the week, 0 = Sunday.
		public int t()
		{
			return (int)this.value.DayOfWeek;
		}

		public int c()
		{
			return this.value.Hour;
		}

		public int x()
		{
			return this.value.Minute;
		}

		public int p()
		{
			return this.value.Second;
		}

		public int J()
		{
			return this.value.Millisecond;
		}

		public void S(int years)
		{
			this.value = this.value.AddYears(years);
		}

		public void e(int months)
		{
			this.value = this.value.AddMonths(months);
		}

		public void U(int days)
		{
			this.value = this.value.AddDays(days);
		}

		public void AddDays(int days)
		{
			this.U(days);
		}

		public void a(int hours)
		{
			this.value = this.value.AddHours(hours);
		}

		public void D(int minutes)
		{
			this.value = this.value.AddMinutes(minutes);
		}

		public void c(int seconds)
		{
			this.value = this.value.AddSeconds(seconds);
		}

		public void AddSeconds(int seconds)
		{
			this.c(seconds);
		}

		public void K(int milliseconds)
		{
			this.value = this.value.AddMilliseconds(milliseconds);
		}
	}
}
