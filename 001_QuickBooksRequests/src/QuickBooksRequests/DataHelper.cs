/*
 * Converts between type names, CLR types, DbType values and schema type names, and turns string
 * column values into typed objects. ResolveType looks names up in the lowercase TypeMap before
 * trying Type.GetType, and ConvertColumnValue and ConvertValue build on it to parse text with a
 * chosen culture. ToDbType, DbTypeToSchemaName and TypeToSchemaName map types the other way. Other
 * helpers parse booleans, integers and connection strings, search expression trees and parameter
 * lists, build short names for function-call expressions, and compute application data folders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;

namespace QuickBooksRequests
{
	internal class DataHelper
	{

        /// <summary>
        /// Keys are lowercase, both bare and "xs:"-prefixed, because ResolveType lowercases its
        /// input before lookup; a mixed-case key added here would never match.
        /// </summary>
        private static Dictionary<string, Type> TypeMap;

		/// <summary>
		/// Runs once before the first use of DataHelper, so TypeMap is filled before any lookup.
		/// </summary>
		static DataHelper()
		{
            TypeMap = new Dictionary<string, Type>();
            TypeMap["string"] = typeof(string);
            TypeMap["int"] = typeof(int);
            TypeMap["int16"] = typeof(int);
            TypeMap["xs:int"] = typeof(int);
            TypeMap["integer"] = typeof(int);
            TypeMap["xs:integer"] = typeof(int);
            TypeMap["int32"] = typeof(int);
            TypeMap["long"] = typeof(long);
            TypeMap["xs:long"] = typeof(long);
            TypeMap["int64"] = typeof(long);
            TypeMap["bool"] = typeof(bool);
            TypeMap["xs:bool"] = typeof(bool);
            TypeMap["boolean"] = typeof(bool);
            TypeMap["xs:boolean"] = typeof(bool);
            TypeMap["datetime"] = typeof(DateTime);
            TypeMap["xs:datetime"] = typeof(DateTime);
            TypeMap["date"] = typeof(DateTime);
            TypeMap["xs:date"] = typeof(DateTime);
            TypeMap["decimal"] = typeof(decimal);
            TypeMap["xs:decimal"] = typeof(decimal);
            TypeMap["time"] = typeof(TimeSpan);
            TypeMap["xs:time"] = typeof(TimeSpan);
            TypeMap["double"] = typeof(double);
            TypeMap["xs:double"] = typeof(double);
            TypeMap["object"] = typeof(object);
            TypeMap["type"] = typeof(Type);
		}

		/// <summary>
		/// TimeSpan is tested first because its TypeCode is Object and would otherwise fall to
		/// DbType.Object. A null type gives TypeCode.Empty and, like Char or any code not listed,
		/// reaches the throw.
		/// </summary>
		public static DbType ToDbType(Type type)
		{
			DbType dbType;
			if (type == typeof(TimeSpan))
			{
				dbType = DbType.Time;
			}
			else
			{
				switch (Type.GetTypeCode(type))
				{
				case TypeCode.SByte:
					dbType = DbType.SByte;
					break;
				case TypeCode.UInt16:
					dbType = DbType.UInt16;
					break;
				case TypeCode.UInt32:
					dbType = DbType.UInt32;
					break;
				case TypeCode.UInt64:
					dbType = DbType.UInt64;
					break;
				case TypeCode.Object:
					dbType = DbType.Object;
					break;
				case TypeCode.DBNull:
					dbType = DbType.Object;
					break;
				case TypeCode.Boolean:
					dbType = DbType.Boolean;
					break;
				case TypeCode.Byte:
					dbType = DbType.Byte;
					break;
				case TypeCode.Int16:
					dbType = DbType.Int16;
					break;
				case TypeCode.Int32:
					dbType = DbType.Int32;
					break;
				case TypeCode.Int64:
					dbType = DbType.Int64;
					break;
				case TypeCode.Single:
					dbType = DbType.Single;
					break;
				case TypeCode.Double:
					dbType = DbType.Double;
					break;
				case TypeCode.Decimal:
					dbType = DbType.Decimal;
					break;
				case TypeCode.DateTime:
					dbType = DbType.DateTime;
					break;
				case TypeCode.String:
					dbType = DbType.String;
					break;
				case TypeCode.Empty:
				default:
					throw new System.SystemException(MessageFormatter.n("Invalid data type"));
				}
			}
			return dbType;
		}

		/// <summary>
		/// Unknown names fall back to typeof(string) rather than null, since nullIfUnknown is
		/// passed as false.
		/// </summary>
		public static Type GetTypeByName(string typeName)
		{
			Type type = ResolveType(typeName, false);
			return type;
		}

		/// <summary>
		/// Resolution order: null or empty gives string; then TypeMap with the lowercased name,
		/// e.g. "XS:Int" becomes "xs:int" and yields int; then Type.GetType with the name as given,
		/// whose exceptions are swallowed; only then the nullIfUnknown fallback.
		/// </summary>
		public static Type ResolveType(string typeName, bool nullIfUnknown)
		{
			Type result;
			if (string.IsNullOrEmpty(typeName))
			{
				result = typeof(string);
			}
			else
			{
				string key = typeName.ToLower();
				Type type = TypeMap.ContainsKey(key) ? TypeMap[key] : null;
				if (type != null)
				{
					result = type;
				}
				else
				{
					try
					{
						// Uses the original casing, since Type.GetType matches case-sensitively by
						// default.
						type = Type.GetType(typeName);
						if (type != null)
						{
							return type;
						}
					}
					catch
					{
					}
					result = ((!nullIfUnknown) ? typeof(string) : null);
				}
			}
			return result;
		}

		/// <summary>
		/// Unsigned and byte types are named "uint" or "ulong", SByte and Int16 share "int", and
		/// any DbType not listed, such as Object or Guid, becomes "string".
		/// </summary>
		public static string DbTypeToSchemaName(DbType dbType)
		{
			string schemaName;
			switch (dbType)
			{
			case DbType.SByte:
				schemaName = "int";
				break;
			case DbType.UInt16:
				schemaName = "uint";
				break;
			case DbType.UInt32:
				schemaName = "uint";
				break;
			case DbType.UInt64:
				schemaName = "ulong";
				break;
			case DbType.Boolean:
				schemaName = "boolean";
				break;
			case DbType.Byte:
				schemaName = "uint";
				break;
			case DbType.Int16:
				schemaName = "int";
				break;
			case DbType.Int32:
				schemaName = "int";
				break;
			case DbType.Int64:
				schemaName = "long";
				break;
			case DbType.Single:
				schemaName = "float";
				break;
			case DbType.Double:
				schemaName = "double";
				break;
			case DbType.Decimal:
				schemaName = "decimal";
				break;
			case DbType.DateTime:
				schemaName = "datetime";
				break;
			case DbType.Time:
				schemaName = "time";
				break;
			default:
				schemaName = "string";
				break;
			}
			return schemaName;
		}

		/// <summary>
		/// Resolves with nullIfUnknown true so an unknown name can be detected; it then yields null
		/// when ignoreInvalidType is set, or throws what MessageFormatter.i returns. An empty
		/// typeName resolves to string, so the value comes back unchanged.
		/// </summary>
		public static object ConvertColumnValue(string value, string typeName, string culture, bool ignoreInvalidType, bool dateFlag)
		{
			Type type = ResolveType(typeName, true);
			object result;
			if (type == null)
			{
				if (ignoreInvalidType)
				{
					result = null;
				}
				else
				{
					string errorCode = "GetDataException";
					string message = "Invalid column data type [{0}].";
					object[] arguments = new object[1] { typeName };
					throw MessageFormatter.i(errorCode, message, arguments);
				}
			}
			else
			{
				result = ConvertValue(value, type, culture, dateFlag);
			}
			return result;
		}

		internal static object ConvertValue(string value, Type type, string culture, bool dateFlag)
		{
			object result;
			// Null input always returns null, and string targets get the text back untouched,
			// before any culture is resolved.
			if (value == null)
			{
				result = null;
			}
			else if (type == typeof(string))
			{
				result = value;
			}
			else
			{
				if (type == typeof(Type))
				{
					// A Type target resolves the text as a type name, with unknown names giving
					// typeof(string).
					result = GetTypeByName(value);
				}
				else
				{
					// Null, empty or "invariant" in any case keep the invariant culture; any other
					// name must be known to GetCultureInfo or the method throws. For example
					// "1.234,5" with "de-DE" and a decimal target yields 1234.5.
					System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.InvariantCulture;
					if (!string.IsNullOrEmpty(culture) && !culture.ToLowerInvariant().Equals("invariant"))
					{
						try
						{
							cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(culture);
						}
						catch (Exception)
						{
							string errorCode = "GetRealException";
							string message = "The culture setting [{0}] is not supported.";
							object[] arguments = new object[1] { culture };
							throw MessageFormatter.i(errorCode, message, arguments);
						}
					}
					switch (Type.GetTypeCode(type))
					{
					case TypeCode.Int32:
						// Empty text becomes null rather than a parse error for the numeric, date
						// and time targets; Boolean has no such check, and ParseBoolean turns ""
						// into false.
						if (value == "")
						{
							result = null;
							break;
						}
						result = Convert.ToInt32(value, cultureInfo);
						break;
					case TypeCode.Int64:
						if (value == "")
						{
							result = null;
							break;
						}
						result = Convert.ToInt64(value, cultureInfo);
						break;
					case TypeCode.Decimal:
						if (value == "")
						{
							result = null;
							break;
						}
						result = Convert.ToDecimal(value, cultureInfo);
						break;
					case TypeCode.Double:
						if (value == "")
						{
							result = null;
							break;
						}
						result = Convert.ToDouble(value, cultureInfo);
						break;
					case TypeCode.DateTime:
					{
						if (value == "")
						{
							result = null;
							break;
						}
						// The pattern argument holds two formats joined by ';', a full timestamp
						// with offset and a date-only form; how dateFlag is used is up to
						// DateFormatHelper.C.
						DateTime dateTime = DateFormatHelper.C(value, "yyyy-MM-dd'T'HH:mm:sszzz;yyyy-MM-dd", dateFlag, false, false, cultureInfo).v();
						// Results without a kind are marked Local so later conversions treat them
						// as local time; the clock value itself is not shifted.
						if (dateTime.Kind == DateTimeKind.Unspecified)
						{
							dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
						}
						result = dateTime;
						break;
					}
					case TypeCode.Boolean:
						result = ParseBoolean(value);
						break;
					case TypeCode.UInt32:
					case TypeCode.UInt64:
					case TypeCode.Single:
					// UInt32, UInt64, Single and other types not handled above come back as the
					// raw string; only TimeSpan is parsed here, and TimeSpan.Parse uses the
					// current culture rather than cultureInfo.
					default:
						if (type == typeof(TimeSpan))
						{
							if (value == "")
							{
								result = null;
								break;
							}
							result = TimeSpan.Parse(value);
							break;
						}
						result = value;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same as ConvertValue with dateFlag fixed to false.
		/// </summary>
		internal static object ConvertValueWithCulture(string value, Type type, string culture)
		{
			object result = ConvertValue(value, type, culture, false);
			return result;
		}

		/// <summary>
		/// Type and TimeSpan are tested first because both have TypeCode Object, which would
		/// otherwise give "object". Unsigned types share the signed names, and Char, String and
		/// DBNull end in "string".
		/// </summary>
		public static string TypeToSchemaName(Type type)
		{
			string schemaName;
			if (type.Equals(typeof(Type)))
			{
				schemaName = "Type";
			}
			else if (type.Equals(typeof(TimeSpan)))
			{
				schemaName = "time";
			}
			else
			{
				switch (Type.GetTypeCode(type))
				{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
					schemaName = "int";
					break;
				case TypeCode.Int64:
				case TypeCode.UInt64:
					schemaName = "long";
					break;
				case TypeCode.Boolean:
					schemaName = "boolean";
					break;
				case TypeCode.Single:
					schemaName = "float";
					break;
				case TypeCode.Double:
					schemaName = "double";
					break;
				case TypeCode.Decimal:
					schemaName = "decimal";
					break;
				case TypeCode.DateTime:
					schemaName = "datetime";
					break;
				case TypeCode.Object:
					schemaName = "object";
					break;
				default:
					schemaName = "string";
					break;
				}
			}
			return schemaName;
		}

		/// <summary>
		/// The results equal the underlying values of the three CommandType members; any other
		/// value cast to CommandType gives -1.
		/// </summary>
		public static int CommandTypeToInt(CommandType commandType)
		{
			int result;
			switch (commandType)
			{
			case CommandType.Text:
				result = 1;
				break;
			case CommandType.StoredProcedure:
				result = 4;
				break;
			case CommandType.TableDirect:
				result = 512;
				break;
			default:
				result = -1;
				break;
			}
			return result;
		}

		/// <summary>
		/// A plain cast with no range check, so combined flags and undefined values pass through;
		/// CommandBehaviorToInt reverses it exactly.
		/// </summary>
		public static CommandBehavior IntToCommandBehavior(int value)
		{
			CommandBehavior behavior = (CommandBehavior)value;
			CommandBehavior result = behavior;
			return result;
		}

		public static int CommandBehaviorToInt(CommandBehavior behavior)
		{
			int value = (int)behavior;
			int result = value;
			return result;
		}

		/// <summary>
		/// Matching ignores case and surrounding spaces, so " Yes " gives true; null, empty and
		/// unrecognized text all give false, so the result cannot tell "no" from unrecognized
		/// input.
		/// </summary>
		public static bool ParseBoolean(string value)
		{
			bool result;
			if (value == null || value.Length <= 0)
			{
				result = false;
			}
			else
			{
				value = value.Trim().ToLower();
				if (value.Equals("1") || value.Equals("y") || value.Equals("yes") || value.Equals("true"))
				{
					result = true;
				}
				else
				{
					if (value.Equals("0") || value.Equals("n") || value.Equals("no") || value.Equals("false"))
					{
						result = false;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// When a name repeats, the ContainsKey check keeps the first pair's value and skips later
		/// ones; a null H is stored as "". Parsing stops when ParseNextPair returns null.
		/// </summary>
		public static IKeyReference ParseConnectionString(string connectionString)
		{
			IKeyReference properties = new IKeyReference();
			ConnectionStringParser parser = new ConnectionStringParser(connectionString);
			NameValuePair pair;
			while ((pair = parser.ParseNextPair()) != null)
			{
				if (!properties.ContainsKey(pair.name))
				{
					properties.l(pair.name, (pair.H == null) ? "" : pair.H);
				}
			}
			return properties;
		}

		/// <summary>
		/// Walks the tree with a work list seeded with root: a ComparisonExpression whose left
		/// operand text matches name under StringUtil.kh returns its right operand, and any other
		/// node is cast to BinaryExpression with both V and Y added. A node of neither kind throws
		/// InvalidCastException; a null root returns null.
		/// </summary>
		internal static SqlToken FindNodeByParentName(Binding root, string name)
		{
			SqlToken result;
			if (root == null)
			{
				result = null;
			}
			else
			{
				FieldSet<Binding> pending = new FieldSet<Binding>();
				pending.Add(root);
				while (pending.B() > 0)
				{
					Binding node = pending.e(0);
					if (node is ComparisonExpression)
					{
						ComparisonExpression comparison = (ComparisonExpression)node;
						if (StringUtil.kh(comparison.LeftOperand.Text, name))
						{
							return comparison.RightOperand;
						}
						// The children of a non-matching comparison are not queued, so comparisons
						// act as leaves.
						continue;
					}
					BinaryExpression binary = (BinaryExpression)node;
					pending.Add(binary.V);
					pending.Add(binary.Y);
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns the first parameter whose Name matches under StringUtil.kh, or null. A name
		/// starting with "@" is passed through TextHelper.t(name, 1) before comparing; a null name
		/// throws at StartsWith.
		/// </summary>
		internal static NamedValue FindParameter(ItemList<NamedValue> parameters, string name)
		{
			for (int index = 0; index < parameters.I(); index++)
			{
				NamedValue parameter = parameters.W(index);
				if (StringUtil.kh(name.StartsWith("@") ? TextHelper.t(name, 1) : name, parameter.Name))
				{
					NamedValue found = parameter;
					NamedValue result = found;
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds the character codes into a long, so the result depends only on which characters
		/// occur and how often: "ab" and "ba" both give 97 + 98 = "195".
		/// </summary>
		public static string ComputeNameChecksum(string text)
		{
			long sum = 0L;
			for (int index = 0; index < text.Length; index++)
			{
				char character = text[index];
				sum += character;
			}
			string result = sum.ToString();
			return result;
		}

		/// <summary>
		/// Names longer than 15 characters are replaced by "rsbexpr" followed by the character-code
		/// sum to keep the result short; names of 15 or fewer come back as built.
		/// </summary>
		public static string BuildSafeName(FunctionCall2 function)
		{
			TextBuilder builder = new TextBuilder();
			AppendFlatName(function, builder);
			string name = builder.ToString();
			if (name.Length > 15)
			{
				name = "rsbexpr" + ComputeNameChecksum(name);
			}
			string result = name;
			return result;
		}

		/// <summary>
		/// Recurses into nested function calls with the same builder, so one flat name covers the
		/// whole call tree. Each non-call argument except "*" is added with a leading "_" after
		/// EscapeName; the "_" before a function's own x is added only when K() is positive.
		/// </summary>
		private static void AppendFlatName(FunctionCall2 function, TextBuilder builder)
		{
			if (builder.K() > 0)
			{
				builder.PL("_");
			}
			builder.PL(function.x);
			using (ItemEnumerator<ColumnRef> arguments = function.GetArgumentNodes().D())
			{
				while (arguments.MoveNext())
				{
					ColumnRef argument = arguments.Current;
					if (argument is FunctionCall2)
					{
						AppendFlatName((FunctionCall2)argument, builder);
					}
					else if (!"*".Equals(argument.x))
					{
						builder.PL("_" + EscapeName(argument.x));
					}
				}
			}
		}

		private static string EscapeName(string name)
		{
			string result = StringUtil.wV(name);
			return result;
		}

		/// <summary>
		/// True only for boxed numeric primitives; null, bool, char and numeric strings such as "5"
		/// give false.
		/// </summary>
		public static bool IsNumericValue(object value)
		{
			bool result = value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal;
			return result;
		}

		/// <summary>
		/// Returns the value from query.Defaults for the first key that TextHelper.W accepts
		/// against name, or name itself when none does.
		/// </summary>
		public static string ResolveColumnName(SelectQuery query, string name)
		{
			KeyIterator keys = query.Defaults.W();
			while (keys.Pr())
			{
				string key = (string)keys.Ph();
				if (TextHelper.W(key, name))
				{
					string value = query.Defaults.c(key);
					string found = value;
					return found;
				}
			}
			string result = name;
			return result;
		}

		/// <summary>
		/// int.Parse uses the current culture; null, badly formed or out-of-range input such as
		/// "2147483648" all become a FileReadException that carries the text.
		/// </summary>
		public static int ParseInt(string value)
		{
			try
			{
				return int.Parse(value);
			}
			catch (Exception)
			{
				throw new FileReadException("mirorel:parseint", "Not a valid integer [" + value + "].");
			}
		}

		/// <summary>
		/// The product name comes from the first AssemblyProductAttribute, or the assembly's simple
		/// name when there is none. It is joined under the roaming ApplicationData folder below a
		/// fixed subfolder, and the folder is not created here.
		/// </summary>
		public static string GetProductDataFolder()
		{
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			object[] attributes = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
			string product = null;
			if (attributes.Length > 0)
			{
				System.Reflection.AssemblyProductAttribute productAttribute = attributes[0] as System.Reflection.AssemblyProductAttribute;
				if (productAttribute != null)
				{
					product = productAttribute.Product;
				}
			}
			if (product == null)
			{
				product = assembly.GetName().Name;
			}
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen\\" + product);
			return folder;
		}

		/// <summary>
		/// Returns the bare ApplicationData path, without the product subfolder that
		/// GetProductDataFolder adds.
		/// </summary>
		public static string GetAppDataFolder()
		{
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			return folder;
		}
	}
}
