/*
 * Maps SQL function names to FunctionDefinition objects that render a call's value as a string. A
 * static builtInFunctions table is shared by every registry and filled once by the static
 * constructor, while each instance keeps its own funcMap for aggregates, custom functions and
 * functions resolved from a RequestContext. FindFunction is the central lookup: CAST gets a fresh
 * CastFunction built from its type tokens, and any other name is offered to AddConnFunction first,
 * then looked up uppercased in builtInFunctions before funcMap. FunctionCall.Create uses this
 * lookup before validating argument counts against MinArguments and MaxArguments, and Render is
 * called during evaluation. ExpressionVisitor walks a condition tree and rejects operators that a
 * column's data type does not permit.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;

#pragma warning disable 109

namespace QuickBooksRequests
{
    /// <exclude/>
    internal class FunctionRegistry : IEntityLookup
    {
        /// <summary>
        /// Per-instance definitions, consulted only after builtInFunctions. They come from
        /// RegisterAggregates, AddCustomFunction and AddConnFunction.
        /// </summary>
        private KeyedCollection<string, FunctionDefinition> funcMap = new KeyedCollection<string, FunctionDefinition>();
        /// <summary>
        /// Created lazily by the first AddConnFunction call that needs it, then reused for the rest
        /// of this registry's life.
        /// </summary>
        private RequestContext context;
        /// <summary>
        /// The connection passed to the constructor, where its "allowcustomfunctions" property is
        /// read.
        /// </summary>
        public MetadataCacheConnection Settings;
        /// <summary>
        /// The names RegisterAggregates walks. Each one has a matching branch there.
        /// </summary>
        private static string[] aggregateFunctions = new string[] { "SUM", "COUNT", "AVG", "MIN", "MAX", "TOTAL" };
        /// <summary>
        /// Static, so every FunctionRegistry sees the same entries. Its initializer runs before the
        /// static constructor body, which fills it, and RegisterGlobal can add to it later.
        /// </summary>
        private static KeyedCollection<string, FunctionDefinition> builtInFunctions = new KeyedCollection<string, FunctionDefinition>();

        /// <summary>
        /// Gates AddConnFunction. While it is false, names found in neither table are never
        /// resolved through the RequestContext.
        /// </summary>
        private bool allowCustomFunctions = false;
        
        /// <summary>
        /// funcMap starts empty here. Aggregate names resolve only after RegisterAggregates runs,
        /// or through built-ins taken from OperationRegistry.AggregateFunctions.
        /// </summary>
        public FunctionRegistry(MetadataCacheConnection conn)
        {
            this.Settings = conn;
            // A missing property counts as false, so custom resolution is opt-in per connection.
            allowCustomFunctions = conn.GetBoolProperty("allowcustomfunctions", false);
        }

        /// <summary>	Construct a collection of aggregate functions
        ///
        ///
        /// </summary>
        public void RegisterAggregates()
        {
            // Walks the fixed name list and passes each name with its AggregateFunction to
            // funcMap.e. The argument order is (maximum, minimum), so SUM gets at most 1 and at
            // least 1 argument.
            string[] sArray = aggregateFunctions;
            int i = 0;
            while (i < sArray.Length)
            {
                string function = sArray[i];
                if (function.Equals("SUM"))
                {
                    this.funcMap.e("SUM", new AggregateFunction("SUM", "double", 1, 1));
                }
                else if (function.Equals("AVG"))
                {
                    this.funcMap.e("AVG", new AggregateFunction("AVG", "double", 1, 1));
                }
                else if (function.Equals("MIN"))
                {
                    this.funcMap.e("MIN", new AggregateFunction("MIN", "double", 1, 1));
                }
                else if (function.Equals("MAX"))
                {
                    this.funcMap.e("MAX", new AggregateFunction("MAX", "double", 1, 1));
                }
                else if (function.Equals("COUNT"))
                {
                    // COUNT passes minimum 0, which the FunctionDefinition constructor ignores
                    // because it is not above 0. MinArguments then stays at its default 0, so
                    // COUNT() with no arguments passes FunctionCall's argument check.
                    this.funcMap.e("COUNT", new AggregateFunction("COUNT", "int", 1, 0));
                }
                else if (function.Equals("TOTAL"))
                {
                    // TOTAL appears only in this per-instance list, not in the static
                    // OperationRegistry branch.
                    this.funcMap.e("TOTAL", new AggregateFunction("TOTAL", "int", 1, 1));
                }
                i++;
            }
        }

        /// <summary>
        /// One shared instance per implementation. The static constructor wraps each one, so all
        /// registries render through these same objects.
        /// </summary>
        private static Bh exprFunction = new Bh();
        private static AsciiFunction asciiFunction = new AsciiFunction();
        private static CharFunction charFunction = new CharFunction();
        private static CharIndexFunction charIndexFunction = new CharIndexFunction();
        private static IndexOfFunction indexOfFunction = new IndexOfFunction();
        private static ContainsFunction containsFunction = new ContainsFunction();
        private static LenFormatter lenFunction = new LenFormatter();
        private static LTrimFormatter ltrimFunction = new LTrimFormatter();
        private static NCharFormatter ncharFunction = new NCharFormatter();
        private static RTrimFormatter rtrimFunction = new RTrimFormatter();
        private static TrimFormatter trimFunction = new TrimFormatter();
        private static SoundexFormatter soundexFunction = new SoundexFormatter();
        private static SpaceFormatter spaceFunction = new SpaceFormatter();
        private static UnicodeFormatter unicodeFunction = new UnicodeFormatter();
        private static ConcatFunction concatFunction = new ConcatFunction();
        private static PatIndexFormatter patIndexFunction = new PatIndexFormatter();
        private static StrFormatter strFunction = new StrFormatter();
        private static QuoteNameFormatter quoteNameFunction = new QuoteNameFormatter();
        private static StuffFormatter stuffFunction = new StuffFormatter();
        private static lRT replaceFunction = new lRT();
        private static lRK substringFunction = new lRK();
        private static FormatFunction formatFunction = new FormatFunction();
        private static ReplicateFormatter replicateFunction = new ReplicateFormatter();
        private static LeftFormatter leftFunction = new LeftFormatter();
        private static ReverseFormatter reverseFunction = new ReverseFormatter();
        private static UpperFormatter upperFunction = new UpperFormatter();
        private static RightFormatter rightFunction = new RightFormatter();
        private static LowerFormatter lowerFunction = new LowerFormatter();
        private static StartsWithFormatter startsWithFunction = new StartsWithFormatter();
        private static EndsWithFunction endsWithFunction = new EndsWithFunction();

        private static XmlExtractFormatter xmlExtractFunction = new XmlExtractFormatter();
        private static JsonExtractFormatter jsonExtractFunction = new JsonExtractFormatter();
        private static JsonPathHelper jsonSumFunction = new JsonPathHelper();
        private static JsonAvgFunction jsonAvgFunction = new JsonAvgFunction();
        private static JsonMinFormatter jsonMinFunction = new JsonMinFormatter();
        private static JsonMaxFormatter jsonMaxFunction = new JsonMaxFormatter();
        private static JsonCountFunction jsonCountFunction = new JsonCountFunction();
        private static IsNullFunction isNullFunction = new IsNullFunction();

        private static ToStringFormatter toStringFunction = new ToStringFormatter();

        // DATE/TIME FUNCTIONS
        private static CurrentTimestampFunction currentTimestampFunction = new CurrentTimestampFunction();

        private static DateFromPartsFunction dateFromPartsFunction = new DateFromPartsFunction();
        private static DateNameFunction dateNameFunction = new DateNameFunction();
        private static DatePartFunction datePartFunction = new DatePartFunction();
        private static DateTime2FromPartsFunction dateTime2FromPartsFunction = new DateTime2FromPartsFunction();
        private static DateTimeFromPartsFunction dateTimeFromPartsFunction = new DateTimeFromPartsFunction();
        private static EomonthFunction eomonthFunction = new EomonthFunction();
        private static GetDateFunction getDateFunction = new GetDateFunction();
        private static GetUtcDateFunction getUtcDateFunction = new GetUtcDateFunction();
        private static IsDateFunction isDateFunction = new IsDateFunction();
        private static SmallDateTimeFromPartsFormatter smallDateTimeFromPartsFunction = new SmallDateTimeFromPartsFormatter();
        private static SysDateTimeFormatter sysDateTimeFunction = new SysDateTimeFormatter();
        private static SysUtcDateTimeFunction sysUtcDateTimeFunction = new SysUtcDateTimeFunction();
        private static TimeFromPartsFormatter timeFromPartsFunction = new TimeFromPartsFormatter();
        private static YearFormatter yearFunction = new YearFormatter();
        private static MonthFormatter monthFunction = new MonthFormatter();
        private static DayFunction dayFunction = new DayFunction();
        private static DateDiffFunction dateDiffFunction = new DateDiffFunction();
        private static DateAddFunction dateAddFunction = new DateAddFunction();

        private static FromUnixTimeFunction fromUnixTimeFunction = new FromUnixTimeFunction();

        // MATH functions
        private static AbsFunction absFunction = new AbsFunction();

        private static AcosFunction acosFunction = new AcosFunction();
        private static AsinFunction asinFunction = new AsinFunction();
        private static AtanFunction atanFunction = new AtanFunction();
        private static Atan2Function atan2Function = new Atan2Function();
        private static CeilingFunction ceilingFunction = new CeilingFunction();
        private static CosFunction cosFunction = new CosFunction();
        private static CotFunction cotFunction = new CotFunction();
        private static DegreesFunction degreesFunction = new DegreesFunction();
        private static ExpFunction expFunction = new ExpFunction();
        private static FloorFunction floorFunction = new FloorFunction();
        private static LogFormatter logFunction = new LogFormatter();
        private static Log10Formatter log10Function = new Log10Formatter();
        private static PiFormatter piFunction = new PiFormatter();
        private static PowerFormatter powerFunction = new PowerFormatter();
        private static RadiansFormatter radiansFunction = new RadiansFormatter();
        private static RandFormatter randFunction = new RandFormatter();
        private static RoundFormatter roundFunction = new RoundFormatter();
        private static SignFormatter signFunction = new SignFormatter();
        private static SinFormatter sinFunction = new SinFormatter();
        private static SqrtFormatter sqrtFunction = new SqrtFormatter();
        private static SquareFormatter squareFunction = new SquareFormatter();
        private static TanFormatter tanFunction = new TanFormatter();

        private static CurrentDateFunction currentDateFunction = new CurrentDateFunction();

        /// <summary>
        /// Because C# runs static field initializers before the static constructor body, every
        /// implementation field above is already non-null here.
        /// </summary>
        static FunctionRegistry()
        {
            // The key is the name a query uses, after uppercasing in FindFunction. The name given
            // to WrappedFunction becomes its Name, which FunctionCall.Evaluate checks for "EXPR".
            builtInFunctions.e("ASCII", new WrappedFunction("ASCII", asciiFunction));
            builtInFunctions.e("CHAR", new WrappedFunction("CHAR", charFunction));
            builtInFunctions.e("CHARINDEX", new WrappedFunction("CHARINDEX", charIndexFunction));
            builtInFunctions.e("INDEXOF", new WrappedFunction("INDEXOF", indexOfFunction));
            builtInFunctions.e("CONTAINS", new WrappedFunction("CONTAINS", containsFunction));
            builtInFunctions.e("LEN", new WrappedFunction("LEN", lenFunction));
            // LENGTH is an alias. It shares lenFunction and its definition is named "LEN", so the
            // two keys render identically.
            builtInFunctions.e("LENGTH", new WrappedFunction("LEN", lenFunction));
            builtInFunctions.e("LTRIM", new WrappedFunction("LTRIM", ltrimFunction));
            builtInFunctions.e("NCHAR", new WrappedFunction("NCHAR", ncharFunction));
            builtInFunctions.e("RTRIM", new WrappedFunction("RTRIM", rtrimFunction));
            builtInFunctions.e("TRIM", new WrappedFunction("TRIM", trimFunction));
            builtInFunctions.e("SOUNDEX", new WrappedFunction("SOUNDEX", soundexFunction));
            builtInFunctions.e("SPACE", new WrappedFunction("SPACE", spaceFunction));
            builtInFunctions.e("UNICODE", new WrappedFunction("UNICODE", unicodeFunction));
            builtInFunctions.e("CONCATENATE", new WrappedFunction("CONCATENATE", concatFunction));
            // CONCAT and CONCATENATE share concatFunction but keep their own names.
            builtInFunctions.e("CONCAT", new WrappedFunction("CONCAT", concatFunction));
            builtInFunctions.e("PATINDEX", new WrappedFunction("PATINDEX", patIndexFunction));
            builtInFunctions.e("STR", new WrappedFunction("STR", strFunction));
            builtInFunctions.e("QUOTENAME", new WrappedFunction("QUOTENAME", quoteNameFunction));
            builtInFunctions.e("STUFF", new WrappedFunction("STUFF", stuffFunction));
            builtInFunctions.e("REPLACE", new WrappedFunction("REPLACE", replaceFunction));
            builtInFunctions.e("SUBSTRING", new WrappedFunction("SUBSTRING", substringFunction));
            builtInFunctions.e("FORMAT", new WrappedFunction("FORMAT", formatFunction));
            builtInFunctions.e("REPLICATE", new WrappedFunction("REPLICATE", replicateFunction));
            builtInFunctions.e("LEFT", new WrappedFunction("LEFT", leftFunction));
            builtInFunctions.e("REVERSE", new WrappedFunction("REVERSE", reverseFunction));
            builtInFunctions.e("UPPER", new WrappedFunction("UPPER", upperFunction));
            builtInFunctions.e("RIGHT", new WrappedFunction("RIGHT", rightFunction));
            builtInFunctions.e("LOWER", new WrappedFunction("LOWER", lowerFunction));
            builtInFunctions.e("STARTSWITH", new WrappedFunction("STARTSWITH", startsWithFunction));
            builtInFunctions.e("ENDSWITH", new WrappedFunction("ENDSWITH", endsWithFunction));

            builtInFunctions.e("XML_EXTRACT", new WrappedFunction("XML_EXTRACT", xmlExtractFunction));
            builtInFunctions.e("JSON_EXTRACT", new WrappedFunction("JSON_EXTRACT", jsonExtractFunction));
            builtInFunctions.e("JSON_SUM", new WrappedFunction("JSON_SUM", jsonSumFunction));
            builtInFunctions.e("JSON_AVG", new WrappedFunction("JSON_AVG", jsonAvgFunction));
            builtInFunctions.e("JSON_MIN", new WrappedFunction("JSON_MIN", jsonMinFunction));
            builtInFunctions.e("JSON_MAX", new WrappedFunction("JSON_MAX", jsonMaxFunction));
            builtInFunctions.e("JSON_COUNT", new WrappedFunction("JSON_COUNT", jsonCountFunction));

            builtInFunctions.e("ISNULL", new WrappedFunction("ISNULL", isNullFunction));

            //CONVERT FUNCTIONS
            builtInFunctions.e("TOSTRING", new WrappedFunction("TOSTRING", toStringFunction));

            //DATE/TIME FUNCTIONS
            builtInFunctions.e("CURRENT_TIMESTAMP", new WrappedFunction("CURRENT_TIMESTAMP", currentTimestampFunction));
            builtInFunctions.e("DATEFROMPARTS", new WrappedFunction("DATEFROMPARTS", dateFromPartsFunction));
            builtInFunctions.e("DATENAME", new WrappedFunction("DATENAME", dateNameFunction));
            builtInFunctions.e("DATEPART", new WrappedFunction("DATEPART", datePartFunction));
            builtInFunctions.e("DATETIME2FROMPARTS", new WrappedFunction("DATETIME2FROMPARTS", dateTime2FromPartsFunction));
            builtInFunctions.e("DATETIMEFROMPARTS", new WrappedFunction("DATETIMEFROMPARTS", dateTimeFromPartsFunction));
            builtInFunctions.e("EOMONTH", new WrappedFunction("EOMONTH", eomonthFunction));
            builtInFunctions.e("GETDATE", new WrappedFunction("GETDATE", getDateFunction));
            builtInFunctions.e("GETUTCDATE", new WrappedFunction("GETUTCDATE", getUtcDateFunction));
            builtInFunctions.e("ISDATE", new WrappedFunction("ISDATE", isDateFunction));
            builtInFunctions.e("SMALLDATETIMEFROMPARTS", new WrappedFunction("SMALLDATETIMEFROMPARTS", smallDateTimeFromPartsFunction));
            builtInFunctions.e("SYSDATETIME", new WrappedFunction("SYSDATETIME", sysDateTimeFunction));
            builtInFunctions.e("SYSUTCDATETIME", new WrappedFunction("SYSUTCDATETIME", sysUtcDateTimeFunction));
            builtInFunctions.e("TIMEFROMPARTS", new WrappedFunction("TIMEFROMPARTS", timeFromPartsFunction));
            builtInFunctions.e("YEAR", new WrappedFunction("YEAR", yearFunction));
            builtInFunctions.e("MONTH", new WrappedFunction("MONTH", monthFunction));
            builtInFunctions.e("DAY", new WrappedFunction("DAY", dayFunction));
            builtInFunctions.e("DATEDIFF", new WrappedFunction("DATEDIFF", dateDiffFunction));
            builtInFunctions.e("DATEADD", new WrappedFunction("DATEADD", dateAddFunction));
            builtInFunctions.e("FROM_UNIXTIME", new WrappedFunction("FROM_UNIXTIME", fromUnixTimeFunction));

            //MATH functions
            builtInFunctions.e("ABS", new WrappedFunction("ABS", absFunction));
            builtInFunctions.e("ACOS", new WrappedFunction("ACOS", acosFunction));
            builtInFunctions.e("ASIN", new WrappedFunction("ASIN", asinFunction));
            builtInFunctions.e("ATAN", new WrappedFunction("ATAN", atanFunction));
            // The query name is ATN2, even though the field is atan2Function.
            builtInFunctions.e("ATN2", new WrappedFunction("ATN2", atan2Function));
            builtInFunctions.e("CEILING", new WrappedFunction("CEILING", ceilingFunction));
            builtInFunctions.e("COS", new WrappedFunction("COS", cosFunction));
            builtInFunctions.e("COT", new WrappedFunction("COT", cotFunction));
            builtInFunctions.e("DEGREES", new WrappedFunction("DEGREES", degreesFunction));
            builtInFunctions.e("EXP", new WrappedFunction("EXP", expFunction));
            // FunctionCall.Evaluate tests fDef.Name for "EXPR" and hands this definition a null
            // args1 with all evaluated parameters as args2, unlike every other function.
            builtInFunctions.e("EXPR", new WrappedFunction("EXPR", exprFunction));
            builtInFunctions.e("FLOOR", new WrappedFunction("FLOOR", floorFunction));
            builtInFunctions.e("LOG", new WrappedFunction("LOG", logFunction));
            builtInFunctions.e("LOG10", new WrappedFunction("LOG10", log10Function));
            builtInFunctions.e("PI", new WrappedFunction("PI", piFunction));
            builtInFunctions.e("POWER", new WrappedFunction("POWER", powerFunction));
            builtInFunctions.e("RADIANS", new WrappedFunction("RADIANS", radiansFunction));
            builtInFunctions.e("RAND", new WrappedFunction("RAND", randFunction));
            builtInFunctions.e("ROUND", new WrappedFunction("ROUND", roundFunction));
            builtInFunctions.e("SIGN", new WrappedFunction("SIGN", signFunction));
            builtInFunctions.e("SIN", new WrappedFunction("SIN", sinFunction));
            builtInFunctions.e("SQRT", new WrappedFunction("SQRT", sqrtFunction));
            builtInFunctions.e("SQUARE", new WrappedFunction("SQUARE", squareFunction));
            builtInFunctions.e("TAN", new WrappedFunction("TAN", tanFunction));

            builtInFunctions.e("CURRENT_DATE", new WrappedFunction("CURRENT_DATE", currentDateFunction));

            // Aggregate names are optional here. When OperationRegistry.AggregateFunctions is
            // null, no aggregate is built in, and aggregates then resolve only through an
            // instance's funcMap.
            if (OperationRegistry.AggregateFunctions != null)
            {
                string function = null;
                int i = 0;
                while (i < OperationRegistry.AggregateFunctions.Length)
                {
                    // Names are uppercased before matching, so "sum" and "Sum" both select the SUM
                    // branch. Names with no branch are skipped without error.
                    function = OperationRegistry.AggregateFunctions[i].ToUpper();
                    if (function.Equals("SUM"))
                    {
                        builtInFunctions.e("SUM", new AggregateFunction("SUM", "double", 1, 1));
                    }
                    else if (function.Equals("AVG"))
                    {
                        builtInFunctions.e("AVG", new AggregateFunction("AVG", "double", 1, 1));
                    }
                    else if (function.Equals("MIN"))
                    {
                        builtInFunctions.e("MIN", new AggregateFunction("MIN", "double", 1, 1));
                    }
                    else if (function.Equals("MAX"))
                    {
                        builtInFunctions.e("MAX", new AggregateFunction("MAX", "double", 1, 1));
                    }
                    else if (function.Equals("COUNT"))
                    {
                        // COUNT again has maximum 1 and minimum 0, so zero arguments are accepted.
                        builtInFunctions.e("COUNT", new AggregateFunction("COUNT", "int", 1, 0));
                    }
                    else if (function.Equals("COUNT_DISTINCT"))
                    {
                        // COUNT_DISTINCT exists only on this static path and needs exactly one
                        // argument.
                        builtInFunctions.e("COUNT_DISTINCT", new AggregateFunction("COUNT_DISTINCT", "int", 1, 1));
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Adds to the table shared by all registries, so the definition applies to every
        /// connection from then on.
        /// </summary>
        public static void RegisterGlobal(FunctionDefinition _function)
        {
            lock (builtInFunctions)
            {
                // The key is _function.Name exactly as given, while FindFunction looks up the
                // uppercased call name. A definition named in lowercase is therefore keyed
                // differently from that lookup.
                builtInFunctions.e(_function.Name, _function);
            }
        }

        /// <summary>
        /// The key is uppercased to match FindFunction's lookup. A built-in with the same name
        /// still wins, because builtInFunctions is checked first.
        /// </summary>
        public void AddCustomFunction(string functionName, FunctionDefinition _function)
        {
            funcMap.e(functionName.ToUpper(), _function);
        }

        /// <summary>	Check whether the function given is deterministic.
        ///
        ///
        /// </summary>

        /// <returns> Value of IsDeterministic of the function definition.
        ///
        /// </returns>
        public bool IsDeterministic(FunctionCall2 f)
        {
            // Unknown names raise an error rather than returning false. Only AggregateFunction
            // overrides IsDeterministic to true; the base and WrappedFunction return false.
            FunctionDefinition fDef = FindFunction(f);
            if (fDef == null) throw MessageFormatter.i("mirorel:function", "Unknown function: {0}", new object[] { f.x });
            return fDef.IsDeterministic();
        }

        /// <summary>	Determine the function object corresponding to the function name.
        ///
        ///
        /// </summary>
        /// <param name="f">Represents the function for which the function object is to be determined.
        ///
        /// </param>
        public FunctionDefinition FindFunction(FunctionCall2 f)
        {
            // CAST is never looked up in a table. Its definition depends on the call's own type,
            // length and scale tokens, so a new CastFunction is built for every lookup.
            if (f.x.ToUpper().Equals("CAST"))
            {
                // A fresh instance is needed because ReturnType, Length and Scale are set per
                // call; a shared one would carry one call's values into another.
                CastFunction castFunction = new CastFunction();

                castFunction.ReturnType = ((SqlToken)f.Arguments.t(1)).Text;
                // Arguments.t(1) through t(3) must be SqlToken values, and int.Parse throws
                // FormatException if the length or scale text is not an integer.
                castFunction.Length = int.Parse(((SqlToken)f.Arguments.t(2)).Text);
                castFunction.Scale = int.Parse(((SqlToken)f.Arguments.t(3)).Text);

                // The type text is normalized to a small set. For example, "INT32" lowercases to
                // "int32", which starts with "int" and becomes "int", while "datetime2" starts
                // with "date" and becomes "datetime".
                string tstr = castFunction.ReturnType.ToLower();
                if (tstr.Equals("varchar") || tstr.Equals("string"))
                {
                    castFunction.ReturnType = "string";
                }
                else if (tstr.StartsWith("int"))
                {
                    // Any type beginning with "int", such as "integer" or "int64", maps to "int"
                    // rather than "long".
                    castFunction.ReturnType = "int";
                }
                else if (tstr.Equals("long"))
                {
                    castFunction.ReturnType = "long";
                }
                else if (tstr.Equals("double"))
                {
                    castFunction.ReturnType = "double";
                }
                else if (tstr.Equals("decimal"))
                {
                    castFunction.ReturnType = "decimal";
                }
                else if (tstr.Equals("bool") || tstr.Equals("boolean"))
                {
                    castFunction.ReturnType = "boolean";
                }
                else if (tstr.StartsWith("date") || tstr.Equals("timestamp"))
                {
                    // "date", "datetime" and "timestamp" all collapse to "datetime". Only an exact
                    // "time" maps to "time".
                    castFunction.ReturnType = "datetime";
                }
                else if (tstr.Equals("time"))
                {
                    castFunction.ReturnType = "time";
                }
                else
                {
                    // Any other type, such as "nvarchar", stops the lookup with an error, so
                    // IsRegistered and IsAggregate can throw for such a CAST.
                    throw MessageFormatter.i("sql:function", "Unknown datatype: {0}.", new object[] { castFunction.ReturnType });
                }
                return castFunction;
            }

            // Runs before the table lookups so that a name resolvable through the RequestContext
            // is already in funcMap when it is searched below.
            AddConnFunction(f.x);
            string name = f.x.ToUpper();
            // Built-ins take precedence. A custom or aggregate entry in funcMap with the same
            // uppercased name is never returned.
            if (builtInFunctions.ContainsKey(name) == true)
            {
                return builtInFunctions.c(name);
            }
            if (funcMap.ContainsKey(name) == true)
            {
                return funcMap.c(name);
            }
            // A null result makes FunctionCall.Create fail with "Unknown function".
            return null;
        }

        /// <summary>
        /// FindFunction may add a resolved function to funcMap, or throw on a CAST with an unknown
        /// type, so this check is not free of side effects.
        /// </summary>
        public bool IsRegistered(FunctionCall2 f)
        {
            return FindFunction(f) != null;
        }

        /// <summary>	Determine whether the function is an aggregate function.
        ///
        ///
        /// </summary>
        /// <returns> The function returns true or false depending on whether the function is an aggregate function.
        ///
        /// </returns>
        public bool IsAggregate(FunctionCall2 f)
        {
            // isAgg is true only for AggregateFunction, because the other constructors leave it
            // false.
            FunctionDefinition fDef = FindFunction(f);
            return ((fDef != null) ? fDef.isAgg : false);
        }

        public string EvaluateCall(FunctionCall2 f)
        {
            string retVal;
            // Passing null column metadata and an empty name means no internal-name mapping is
            // applied while arguments are evaluated.
            FunctionCall fb = FunctionCall.Create(f, this, "", null);
            if (fb == null)
            {
                retVal = null;
            }
            else
            {
                // With a null row, any column reference among the arguments throws "result
                // dependent", so only calls built from literals and nested calls can be evaluated
                // here.
                retVal = fb.Evaluate(null);

            }
            return retVal;
        }



        /// <summary>
        /// Resolves a name unknown to both tables through the RequestContext and caches the result
        /// in funcMap under the uppercased name.
        /// </summary>
        private void AddConnFunction(string fnName)
        {
            string upFnName = fnName.ToUpper();
            ITextBuilder _function = null;
            // Built-ins never need resolving and take precedence anyway.
            if (builtInFunctions.ContainsKey(upFnName) == true)
            {
                return;
            }
            // Skips resolution when custom functions are off, or when the name was already cached.
            if (!allowCustomFunctions || funcMap.ContainsKey(upFnName) == true)
            {
                return;
            }
            try
            {
                // The context is built on first use only, so later lookups reuse it.
                if (context == null)
                {
                    context = ((ProviderBridge)(object)new ProviderHost((string)null, (string)null).Session).B();
                }
                // The name is passed in its original case, while the cache key is uppercased.
                _function = context.ResolveFormat(fnName);
                if (_function != null)
                {
                    // Only successful resolutions are cached. A name that resolves to null is
                    // tried again on every lookup, and any exception is swallowed so the lookup
                    // simply finds nothing.
                    funcMap.e(upFnName, new WrappedFunction(upFnName, _function));
                }
            }
            catch (System.Exception)
            {
            }
        }
    }

    /// <exclude/>
    internal abstract class FunctionDefinition
    {
        /// <summary>
        /// Name is what FunctionCall.Evaluate compares with "EXPR". ReturnType is the declared
        /// result type, such as "string", "int" or "double".
        /// </summary>
        public string Name;
        public string ReturnType;
        /// <summary>
        /// Both default to 0. FunctionCall rejects calls whose argument count is above MaxArguments
        /// or below MinArguments.
        /// </summary>
        public int MaxArguments, MinArguments;
        /// <summary>
        /// Marks aggregate definitions, read by FunctionRegistry.IsAggregate.
        /// </summary>
        public bool isAgg;

        /// <summary>
        /// Produces the function's value as a string. FunctionCall.Evaluate decides how the
        /// evaluated arguments are split between args1 and args2.
        /// </summary>
        public abstract string Render(IPropertyMap c, FunctionCall2 f, string[] args1, string[] args2);

        protected internal FunctionDefinition(string name)
        {
            this.Name = name;
        }

        protected internal FunctionDefinition(string name, string datatype, int maximum, int minimum)
            : this(name, datatype, maximum, minimum, false)
        {
        }

        /// <summary>
        /// Limits are set only when they are above 0, so a maximum of 0 leaves MaxArguments at 0.
        /// ScopeIdentityFunction's (0, 0) therefore accepts only calls with no arguments.
        /// </summary>
        protected internal FunctionDefinition(string name, string datatype, int maximum, int minimum, bool _isAggregate)
        {
            this.Name = name;
            this.ReturnType = datatype;
            if (maximum > 0)
                this.MaxArguments = maximum;
            if (minimum > 0)
                this.MinArguments = minimum;
            this.isAgg = _isAggregate;
        }

        /// <summary>
        /// Base answer is false. Only AggregateFunction overrides it.
        /// </summary>
        public virtual bool IsScalar()
        {
            bool retval = false;
            return retval;
        }

        public virtual bool IsDeterministic()
        {
            bool retval = false;
            return retval;
        }

    }

    /// <exclude/>
    internal sealed class WrappedFunction : FunctionDefinition
    {
        /// <summary>
        /// The shared implementation from FunctionRegistry's static fields, or one resolved by
        /// AddConnFunction.
        /// </summary>
        protected internal ITextBuilder Implementation;

        public WrappedFunction(string name, ITextBuilder function) : base(name)
        {
            this.Implementation = function;
            Name = name;
            Prepare();
        }

        /// <summary>
        /// The row and the call are not used. Only the two argument arrays reach
        /// Implementation.Invoke.
        /// </summary>
        public override string Render(IPropertyMap c, FunctionCall2 f, string[] args1, string[] args2)
        {
            string retVal = Implementation.Invoke(args1, args2);
            return retVal;
        }

        /// <summary>
        /// Derives ReturnType and argument bounds from the implementation's own text, so nothing is
        /// hard-coded per function.
        /// </summary>
        private void Prepare()
        {
            IEntryHandle parser = new IEntryHandle(StringUtil.mL(Implementation));
            parser.PP(Implementation.GetText());

            // Default result type, kept when the parsed result gives no non-empty type.
            this.ReturnType = "string";

            // Only the first entry of parser.O() is read, and only its C value, when non-empty,
            // replaces the default type.
            LineItemList r = parser.O();
            if (r.U() > 0)
            {
                ColumnDefinition cmd = (ColumnDefinition)r.t(0);
                if (cmd.C != null && cmd.C.Length > 0)
                {
                    this.ReturnType = cmd.C;
                }
            }

            // One entry per declared parameter. Entries whose e is true raise the minimum.
            LineItemList p = parser.Q();

            // For example, three entries, two with e true, give MaxArguments 3 and MinArguments 2.
            MaxArguments = p.U();
            MinArguments = 0;
            bool hasStar = false;
            for (int i = 0; i < p.U(); i++)
            {
                ColumnDefinition c = (ColumnDefinition)p.t(i);
                if (c.e == true)
                {
                    MinArguments++;
                }
                // A "*" parameter anywhere lifts the maximum to 255 below, whatever the counts
                // were.
                if (c.k.Equals("*"))
                {
                    hasStar = true;
                }
            }
            // For an oV implementation the example above becomes at most 4 arguments and at least
            // 2.
            if (Implementation is oV)
            {
                MaxArguments++;
            }
            else if (Implementation is oP)
            {
                // For an oP implementation both bounds rise, giving at most 4 and at least 3 in
                // the same example.
                MaxArguments++;
                MinArguments++;
            }
            // Applied last, so it overrides the oV and oP adjustments to the maximum but leaves
            // the minimum as counted.
            if (hasStar)
            {
                MaxArguments = 255;
            }
        }
    }

    /// <exclude/>
    internal sealed class AggregateFunction : FunctionDefinition
    {
        /// <summary>
        /// The aggregate flag is always true here, and the (maximum, minimum) order matches
        /// FunctionDefinition's constructor.
        /// </summary>
        public AggregateFunction(string name, string datatype, int maximum, int minimum)
            : base(name, datatype, maximum, minimum, true)
        {
        }

        /// <summary>
        /// Does not compute the aggregate. It reads a value already present in the row under the
        /// key f.f, and otherwise falls back to the first evaluated argument.
        /// </summary>
        public override string Render(IPropertyMap c, FunctionCall2 f, string[] args1, string[] args2)
        {
            string retVal = "";
            // The key f.f is checked in its original case, but when c.PL() is true the value is
            // read with the lowercased key.
            if (f.f != null && c.PX(f.f) != null)
            {
                if (c.PL())
                {
                    retVal = c.PX(f.f.ToLower());
                }
                else
                {
                    retVal = c.PX(f.f);
                }
            }
            else if (args1 != null && args1.Length > 0)
            {
                // Used when f.f is null or has no value. If args1 is also null or empty, the
                // result is the empty string, not null.
                retVal = args1[0];
            }
            return retVal;
        }

        /// <summary>
        /// AggregateFunction reports true for both IsDeterministic and IsScalar, unlike the base
        /// class.
        /// </summary>
        public override bool IsDeterministic()
        {
            bool retval = true;
            return retval;
        }

        public override bool IsScalar()
        {
            bool retval = true;
            return retval;
        }
    }

    /// <exclude/>
    internal sealed class ScopeIdentityFunction : FunctionDefinition
    {
        private MetadataCacheConnection conn;

        /// <summary>
        /// Registered with no arguments allowed, since both limits stay 0.
        /// </summary>
        public ScopeIdentityFunction(MetadataCacheConnection conn) : base("SCOPE_IDENTITY", "String", 0, 0)
        {
            this.conn = conn;
        }

        /// <summary>
        /// Returns the value of the first key column, taken from the connection's cached results
        /// for its last query.
        /// </summary>
        public override string Render(IPropertyMap c, FunctionCall2 f, string[] args1, string[] args2)
        {
            string sql = conn.lastQueryName;

            // Without a recorded last query there is nothing to read, so the result is null.
            if (sql == null || sql.Length <= 0) return null;
            try
            {
                // Schema entries for the last query. Their IsKey and ColumnName values pick the
                // column to return.
                ItemList<IPropertyMap> metadata = conn.GetSchemaByKind(sql, 0);
                using (ItemEnumerator<IPropertyMap> it = metadata.D())
                {
                    while (it.MoveNext())
                    {
                        IPropertyMap m = it.Current;
                        // Non-key columns are skipped. If no entry is a key, the loop ends and
                        // null is returned.
                        bool isKey = BoolParser.I(m.PX("IsKey"));
                        if (isKey == true)
                        {
                            string columnName = m.PX("ColumnName");
                            // c is dereferenced here, so Render needs a non-null row once a key
                            // column is found. The column name is lowercased to match the row's
                            // casing when c.PL() is true.
                            if (c.PL())
                            {
                                columnName = columnName.ToLower();
                            }
                            // Fetched per key column. When the cached results are null or empty,
                            // the loop moves on to the next key column.
                            ItemList<IPropertyMap> cachedResultSet = conn.GetLastResults();
                            if (cachedResultSet != null && cachedResultSet.I() > 0)
                            {
                                // Reads the key column from cachedResultSet.W(0) and returns it at
                                // once, even if that value is null.
                                return cachedResultSet.W(0).PX(columnName);
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Reached when there is no key or no cached results, or when any step threw, since
            // exceptions are swallowed.
            return null;
        }
    }
	
    /// <exclude/>
    internal sealed class CastFunction : FunctionDefinition
    {
        public int Length;
        public int Scale;

        /// <summary>
        /// Allows 3 to 255 arguments. FindFunction reads the type, length and scale tokens from
        /// them.
        /// </summary>
        public CastFunction() : base("CAST", "string", 255, 3)
        {

        }

        /// <summary>
        /// The value passes through unchanged: the first entry of args1, or null when args1 is null
        /// or empty. Conversion to ReturnType is not done here.
        /// </summary>
        public override string Render(IPropertyMap c, FunctionCall2 f, string[] args1, string[] args2)
        {
            if (args1 != null && args1.Length >= 1)
            {
                return args1[0];
            }
            return null;
        }
    }
	
    /// <exclude/>
    internal abstract class ExpressionVisitor
    {

        /// <summary>
        /// Each subclass defines which columns it reports.
        /// </summary>
        public abstract ItemList<string> GetColumns();

        public abstract string Describe(string name, TableResolver param);

        protected internal ExpressionVisitor()
        {
        }

        /// <summary>
        /// Checks each comparison in a condition tree against the column's data type and throws on
        /// an operator that type does not allow. A null node ends that branch quietly.
        /// </summary>
        public virtual void Visit(Binding node, TableResolver param)
        {
            if (node == null) return;
            // Combined conditions are walked on both sides, n.V first and then n.Y.
            if (node is BinaryExpression)
            {
                BinaryExpression n = (BinaryExpression)node;
                Visit(n.V, param);
                Visit(n.Y, param);
            }
            else if (node is ComparisonExpression)
            {
                // Without column metadata no checking is possible, so the comparison is accepted.
                ItemList<IPropertyMap> columnMetadata = param.TableRecords;
                if (columnMetadata == null)
                {
                    return;
                }
                ComparisonExpression n = (ComparisonExpression)node;
                // The left operand's text is matched against ColumnName in each metadata row, and
                // the first match decides the type.
                string colName = n.LeftOperand.Text;
                string op = n.Operator;
                // A column with no matching row keeps this default, so an unknown column compared
                // with ">" is rejected as a string column.
                string datatype = "string";
                using (ItemEnumerator<IPropertyMap> it = columnMetadata.D())
                {
                    while (it.MoveNext())
                    {
                        IPropertyMap row = it.Current;
                        if (row.PX("ColumnName") != null 
                            && StringUtil.kh(row.PX("ColumnName"), colName))
                        {
                            // SystemDataType is lowercased, so "Decimal" is compared as "decimal".
                            datatype = row.PX("SystemDataType").ToLower();
                            break;
                        }
                    }
                }
				// String columns permit only "=" and "LIKE".
				if (TextHelper.W(datatype, "string"))
				{
					// For example, Name > 'A' on a string column throws here.
					if (!TextHelper.W(op, "=") && !TextHelper.W(op, "LIKE"))
					{
					    throw MessageFormatter.i("mirorel:query", "The operator '{0}' cannot be used on string columns. Column: [{1}].", new object[] { op, colName });
					}
				}
				else if (TextHelper.W(datatype, "int")
                    || TextHelper.W(datatype, "xs:int")
                    || TextHelper.W(datatype, "integer")
					|| TextHelper.W(datatype, "xs:integer")
					|| TextHelper.W(datatype, "int32")
					|| TextHelper.W(datatype, "long")
                    || TextHelper.W(datatype, "xs:long")
					|| TextHelper.W(datatype, "decimal")
					|| TextHelper.W(datatype, "xs:decimal")
					|| TextHelper.W(datatype, "double")
					|| TextHelper.W(datatype, "xs:double")
					|| TextHelper.W(datatype, "time")
					|| TextHelper.W(datatype, "xs:time")
					|| TextHelper.W(datatype, "datetime")
					|| TextHelper.W(datatype, "xs:datetime")
					|| TextHelper.W(datatype, "date")
					|| TextHelper.W(datatype, "xs:date"))
				{
					// The listed numeric and date types permit only =, >, <, >=, <= and !=, so
					// Amount LIKE '1%' on a decimal column throws. Types in neither list, such as
					// "boolean", are not checked.
					if (!TextHelper.W(op, "=") && !TextHelper.W(op, ">")
					    && !TextHelper.W(op, "<") && !TextHelper.W(op, ">=")
					    && !TextHelper.W(op, "<=") && !TextHelper.W(op, "!="))
					{
					    throw MessageFormatter.i("mirorel:query", "The operator '{0}' cannot be used on string columns. Column: [{1}].", new object[] { op, colName });
					}
				}
            }
        }
    }

}
