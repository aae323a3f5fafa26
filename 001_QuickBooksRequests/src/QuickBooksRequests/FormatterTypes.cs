/*
 * Maps formatter names used with QParser to the Type that implements each one. On its first call,
 * GetFormatterType fills a static KeyedCollection, pairing each uppercase key under the
 * MELMETRO.FORMATTERS prefix with a formatter type. Every later call is answered from that
 * collection. A name with no entry is passed to FallbackFormatter.a, and whatever that returns
 * becomes the result. The collection is the only state, and every caller in the process shares it.
 */
using System;
using System.Runtime.CompilerServices;


namespace QuickBooksRequests {
	/// <summary>
	/// Holds no instance state: the static method and the static field below are the whole lookup.
	/// </summary>
	internal class FormatterTypes {
		/// <summary>
		/// Gets the Type of a formatter to be used with QParser.
		/// </summary>
		/// <param name="name">The name of the formatter. This should be the uppercase version of the formatter's full name.</param>
		/// <returns>Returns the Type of the requested formatter.</returns>
		public static Type GetFormatterType(string name) {
			// The null check means the table is built once; later calls find it already filled and
			// go straight to the lookup. Nothing else writes to the collection, so a new formatter
			// means one more pair inside this block.
			if (formatters == null) {
				formatters = new KeyedCollection<string, Type>();
				// Keys are written exactly as here, uppercase with the full prefix, matching the
				// form the doc comment asks callers to pass. For example, MELMETRO.FORMATTERS.LEFT
				// is paired with LeftFormatter and MELMETRO.FORMATTERS.PI with PiFormatter.
				formatters.e("MELMETRO.FORMATTERS.ABS2", typeof(AbsFunction));
				formatters.e("MELMETRO.FORMATTERS.ACOS", typeof(AcosFunction));
				formatters.e("MELMETRO.FORMATTERS.ASCII", typeof(AsciiFunction));
				formatters.e("MELMETRO.FORMATTERS.ASIN", typeof(AsinFunction));
				formatters.e("MELMETRO.FORMATTERS.ATAN", typeof(AtanFunction));
				formatters.e("MELMETRO.FORMATTERS.ATN2", typeof(Atan2Function));
				formatters.e("MELMETRO.FORMATTERS.CEILING2", typeof(CeilingFunction));
				formatters.e("MELMETRO.FORMATTERS.CHAR2", typeof(CharFunction));
				formatters.e("MELMETRO.FORMATTERS.CHARINDEX", typeof(CharIndexFunction));
				formatters.e("MELMETRO.FORMATTERS.CONCAT", typeof(ConcatFunction));
				formatters.e("MELMETRO.FORMATTERS.CONTAINS2", typeof(ContainsFunction));
				formatters.e("MELMETRO.FORMATTERS.COS", typeof(CosFunction));
				formatters.e("MELMETRO.FORMATTERS.COT", typeof(CotFunction));
				formatters.e("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(CurrentDateFunction));
				formatters.e("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(CurrentTimestampFunction));
				formatters.e("MELMETRO.FORMATTERS.DATEADD2", typeof(DateAddFunction));
				formatters.e("MELMETRO.FORMATTERS.DATEDIFF2", typeof(DateDiffFunction));
				formatters.e("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(DateFromPartsFunction));
				formatters.e("MELMETRO.FORMATTERS.DATENAME", typeof(DateNameFunction));
				formatters.e("MELMETRO.FORMATTERS.DATEPART", typeof(DatePartFunction));
				formatters.e("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(DateTime2FromPartsFunction));
				formatters.e("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(DateTimeFromPartsFunction));
				formatters.e("MELMETRO.FORMATTERS.FROM_UNIXTIME", typeof(FromUnixTimeFunction));
				formatters.e("MELMETRO.FORMATTERS.DAY2", typeof(DayFunction));
				formatters.e("MELMETRO.FORMATTERS.DEGREES", typeof(DegreesFunction));
				formatters.e("MELMETRO.FORMATTERS.EOMONTH", typeof(EomonthFunction));
				formatters.e("MELMETRO.FORMATTERS.ENDSWITH2", typeof(EndsWithFunction));
				formatters.e("MELMETRO.FORMATTERS.EXP", typeof(ExpFunction));
				formatters.e("MELMETRO.FORMATTERS.EXPR2", typeof(ExprFunction));
				formatters.e("MELMETRO.FORMATTERS.FLOOR2", typeof(FloorFunction));
				formatters.e("MELMETRO.FORMATTERS.FORMAT", typeof(FormatFunction));
				formatters.e("MELMETRO.FORMATTERS.GETDATE", typeof(GetDateFunction));
				formatters.e("MELMETRO.FORMATTERS.GETUTCDATE", typeof(GetUtcDateFunction));
				formatters.e("MELMETRO.FORMATTERS.GETITEMCOUNT", typeof(ItemCountFormatter));
				formatters.e("MELMETRO.FORMATTERS.GETITEMNAME", typeof(ItemNameFormatter));
				formatters.e("MELMETRO.FORMATTERS.GETITEMQUANTITY", typeof(ItemQuantityFormatter));
				formatters.e("MELMETRO.FORMATTERS.INDEXOF", typeof(IndexOfFunction));
				formatters.e("MELMETRO.FORMATTERS.ISDATE", typeof(IsDateFunction));
				formatters.e("MELMETRO.FORMATTERS.ISNULL", typeof(IsNullFunction));
				formatters.e("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(JsonExtractFormatter));
				formatters.e("MELMETRO.FORMATTERS.JSON_SUM", typeof(JsonPathHelper));
				formatters.e("MELMETRO.FORMATTERS.JSON_AVG", typeof(JsonAvgFunction));
				formatters.e("MELMETRO.FORMATTERS.JSON_MIN", typeof(JsonMinFormatter));
				formatters.e("MELMETRO.FORMATTERS.JSON_MAX", typeof(JsonMaxFormatter));
				formatters.e("MELMETRO.FORMATTERS.JSON_COUNT", typeof(JsonCountFunction));
				formatters.e("MELMETRO.FORMATTERS.LEFT", typeof(LeftFormatter));
				formatters.e("MELMETRO.FORMATTERS.LEN", typeof(LenFormatter));
				formatters.e("MELMETRO.FORMATTERS.LOG", typeof(LogFormatter));
				formatters.e("MELMETRO.FORMATTERS.LOG10", typeof(Log10Formatter));
				formatters.e("MELMETRO.FORMATTERS.LOWER", typeof(LowerFormatter));
				formatters.e("MELMETRO.FORMATTERS.LTRIM", typeof(LTrimFormatter));
				formatters.e("MELMETRO.FORMATTERS.MONTH2", typeof(MonthFormatter));
				formatters.e("MELMETRO.FORMATTERS.NCHAR", typeof(NCharFormatter));
				formatters.e("MELMETRO.FORMATTERS.PATINDEX", typeof(PatIndexFormatter));
				formatters.e("MELMETRO.FORMATTERS.PI", typeof(PiFormatter));
				formatters.e("MELMETRO.FORMATTERS.POWER", typeof(PowerFormatter));
				formatters.e("MELMETRO.FORMATTERS.QUOTENAME", typeof(QuoteNameFormatter));
				formatters.e("MELMETRO.FORMATTERS.RADIANS", typeof(RadiansFormatter));
				formatters.e("MELMETRO.FORMATTERS.RAND2", typeof(RandFormatter));
				formatters.e("MELMETRO.FORMATTERS.REPLACE2", typeof(ReplaceFormatter));
				formatters.e("MELMETRO.FORMATTERS.REPLICATE", typeof(ReplicateFormatter));
				formatters.e("MELMETRO.FORMATTERS.REVERSE", typeof(ReverseFormatter));
				formatters.e("MELMETRO.FORMATTERS.RIGHT", typeof(RightFormatter));
				formatters.e("MELMETRO.FORMATTERS.ROUND2", typeof(RoundFormatter));
				formatters.e("MELMETRO.FORMATTERS.RTRIM", typeof(RTrimFormatter));
				formatters.e("MELMETRO.FORMATTERS.SIGN", typeof(SignFormatter));
				formatters.e("MELMETRO.FORMATTERS.SIN", typeof(SinFormatter));
				formatters.e("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(SmallDateTimeFromPartsFormatter));
				formatters.e("MELMETRO.FORMATTERS.SOUNDEX", typeof(SoundexFormatter));
				formatters.e("MELMETRO.FORMATTERS.SPACE", typeof(SpaceFormatter));
				formatters.e("MELMETRO.FORMATTERS.SQRT2", typeof(SqrtFormatter));
				formatters.e("MELMETRO.FORMATTERS.SQUARE", typeof(SquareFormatter));
				formatters.e("MELMETRO.FORMATTERS.STARTSWITH2", typeof(StartsWithFormatter));
				formatters.e("MELMETRO.FORMATTERS.STR", typeof(StrFormatter));
				formatters.e("MELMETRO.FORMATTERS.STUFF", typeof(StuffFormatter));
				formatters.e("MELMETRO.FORMATTERS.SUBSTRING2", typeof(SubstringFormatter));
				formatters.e("MELMETRO.FORMATTERS.SYSDATETIME", typeof(SysDateTimeFormatter));
				formatters.e("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(SysUtcDateTimeFunction));
				formatters.e("MELMETRO.FORMATTERS.TAN", typeof(TanFormatter));
				formatters.e("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(TimeFromPartsFormatter));
				formatters.e("MELMETRO.FORMATTERS.TRIM2", typeof(TrimFormatter));
				formatters.e("MELMETRO.FORMATTERS.TOSTRING", typeof(ToStringFormatter));
				formatters.e("MELMETRO.FORMATTERS.UNICODE", typeof(UnicodeFormatter));
				formatters.e("MELMETRO.FORMATTERS.UPPER", typeof(UpperFormatter));
				formatters.e("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(XmlExtractFormatter));
				formatters.e("MELMETRO.FORMATTERS.YEAR2", typeof(YearFormatter));
			}
			// Membership is tested with ContainsKey before the value is fetched through c, so a
			// name absent from the table never reaches c.
			if (formatters.ContainsKey(name)) {
				return formatters.c(name);
			}
			// Any name that misses the table goes to FallbackFormatter.a, and its result is
			// returned unchanged.
			return FallbackFormatter.a(name);
		}

		/// <summary>
		/// Starts null, so the table is only built when GetFormatterType first runs; being static,
		/// the one table serves every caller.
		/// </summary>
		static KeyedCollection<string, Type> formatters = null;
	}
}
