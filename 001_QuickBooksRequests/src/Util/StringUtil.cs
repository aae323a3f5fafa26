namespace QuickBooksRequests
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Net;
	using System.Security;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;

	// Static string, conversion, path and file helpers (ports of the Java utility class). Several callers use
	// their own name for the same helper: each such name calls the obfuscated original.
	internal class StringUtil
	{
		/// <summary>
		/// The platform line break: "\r\n" on Windows, "\n" elsewhere.
		/// </summary>
		public static readonly string bgs = Environment.NewLine;

		/// <summary>
		/// Only static members; the protected constructor still lets StringUtil3 derive from it.
		/// </summary>
		protected StringUtil() { }

		// --- null / empty

		public static bool wG(string text) { return text == null || text.Length == 0; }
		// Whether a completed HTTP response keeps the status of the one before it: the provider never asks for that.
		public static bool SuppressStatus() { return false; }

		/// <summary>
		/// The names down to isVoid all call wG: true for null or "".
		/// </summary>
		public static bool IsNullOrEmpty(string text) { return wG(text); }

		public static bool IsEmpty(string text) { return wG(text); }

		public static bool isNullOrEmpty(string text) { return wG(text); }

		public static bool isVoid(string text) { return wG(text); }

		public static bool IsNullOrWhiteSpace(string text) { return string.IsNullOrWhiteSpace(text); }

		/// <summary>
		/// Unlike wG, a text of only whitespace also counts.
		/// </summary>
		public static bool y(string text) { return IsNullOrWhiteSpace(text); }

		public static string kD(string text, string defaultValue) { return wG(text) ? defaultValue : text; }

		// --- names and messages

		public static string mL(object value) { return value.GetType().Name; }

		public static string GetClassName(object value) { return mL(value); }

		public static string getClassName(object value) { return mL(value); }

		public static string GetObjectName(object value) { return mL(value); }

		public static string GetRequestName(object value) { return mL(value); }

		public static string GetShortTypeName(object value) { return mL(value); }

		public static string GetTypeName(object value) { return mL(value); }

		public static string toString(object value) { return mL(value); }

		/// <summary>
		/// Falls back to the type name when the message is null or empty.
		/// </summary>
		public static string my(Exception error) { return wG(error.Message) ? mL(error) : error.Message; }

		public static string GetMessage(Exception error) { return my(error); }

		public static string GetErrorMessage(Exception error) { return my(error); }

		public static string GetExceptionText(Exception error) { return my(error); }

		public static string ComposeMessage(Exception error) { return my(error); }

		public static string ErrorString(Exception error) { return my(error); }

		// --- comparison

		public static bool EqualsIgnoreCase(string a, string b) { return TextHelper.W(a, b); }

		public static bool kh(string a, string b) { return EqualsIgnoreCase(a, b); }

		public static bool sX(string a, string b) { return EqualsIgnoreCase(a, b); }

		// --- replace / format / join

		public static string D(string text, string oldValue, string newValue) { return text.Replace(oldValue, newValue); }

		/// <summary>
		/// The pattern is a regular expression, unlike D, which replaces literally; Replace takes
		/// this regex path.
		/// </summary>
		public static string q(string text, string pattern, string replacement) { return Regex.Replace(text, pattern, replacement); }

		public static string Replace(string text, string pattern, string replacement) { return q(text, pattern, replacement); }

		public static string kt(string format, params object[] args) { return string.Format(format, args); }

		public static string Format(string format, params object[] args) { return kt(format, args); }

		public static string kW(string separator, string[] values) { return string.Join(separator, values); }

		public static string Join(string separator, string[] values, bool skipNulls)
		{
			// string.Join writes null as empty, so {"a", null, "b"} gives "a,,b"; skipping nulls
			// gives "a,b".
			return string.Join(separator, skipNulls ? Array.FindAll(values, v => v != null) : values);
		}

		// --- split (a null text gives no parts)

		private static string[] SplitCore(string text, bool trim, string[] separators, char[] chars)
		{
			// A null text gives an empty array rather than throwing.
			if (text == null) return new string[0];
			// Empty parts are kept: "a,,b" split on ',' gives three parts.
			string[] parts = separators != null ? text.Split(separators, StringSplitOptions.None) : text.Split(chars);
			for (int i = 0; trim && i < parts.Length; i++) parts[i] = parts[i].Trim();
			return parts;
		}

		public static string[] O(string text, bool trim, string separator) { return SplitCore(text, trim, new string[] { separator }, null); }

		public static string[] S(string text, bool trim, char separator) { return SplitCore(text, trim, null, new char[] { separator }); }

		public static string[] SplitAndTrim(string text, bool trim, char[] separators) { return SplitCore(text, trim, null, separators); }

		/// <summary>
		/// Each character is its own separator: ",;" splits on either one.
		/// </summary>
		public static string[] SplitString(string text, bool trim, string separatorChars) { return SplitAndTrim(text, trim, separatorChars.ToCharArray()); }

		public static string[] kS(string text, string separator) { return O(text, false, separator); }

		public static string[] kA(string text, char separator) { return S(text, false, separator); }

		public static string[] ky(string text, bool trim) { return S(text, trim, ','); }

		public static string[] Split(string text, string separator) { return kS(text, separator); }

		public static string[] Split(string text, char separator) { return kA(text, separator); }

		public static string[] Split(string text, bool trim, string separator) { return O(text, trim, separator); }

		public static string[] SplitByString(string text, string separator) { return kS(text, separator); }

		public static string[] SplitList(string text, char separator) { return kA(text, separator); }

		// --- escaping

		public static string wK(string text) { return SecurityElement.Escape(text); }

		public static string XmlEscape(string text) { return wK(text); }

		public static string wO(string text)
		{
			if (text == null) return null;
			// Only the five XML named entities and numeric references are decoded; any other
			// "&name;" stays as it is.
			return Regex.Replace(text, "&(lt|gt|amp|quot|apos|#[0-9]+|#[xX][0-9a-fA-F]+);", m =>
			{
				string name = m.Groups[1].Value;
				switch (name)
				{
					case "lt": return "<";
					case "gt": return ">";
					case "amp": return "&";
					case "quot": return "\"";
					case "apos": return "'";
				}
				// The group starts with '#'; "&#65;" and "&#x41;" both give "A". A code point out
				// of range makes ConvertFromUtf32 throw.
				return char.ConvertFromUtf32(name[1] == 'x' || name[1] == 'X'
					? int.Parse(name.Substring(2), NumberStyles.HexNumber) : int.Parse(name.Substring(1)));
			});
		}

		// Text of an element cut out of qbXML: decode its entities.
		public static string KeepNull(string text) { return wO(text); }

		/// <summary>
		/// WebUtility.UrlEncode writes a space as '+'.
		/// </summary>
		public static string wh(string text) { return WebUtility.UrlEncode(text); }

		public static string Escape(string text) { return wh(text); }

		// JSON string literal (with its quotes).
		public static string wL(string text)
		{
			StringBuilder result = new StringBuilder("\"");
			foreach (char c in text)
			{
				switch (c)
				{
					case '"': result.Append("\\\""); break;
					case '\\': result.Append("\\\\"); break;
					case '\b': result.Append("\\b"); break;
					case '\f': result.Append("\\f"); break;
					case '\n': result.Append("\\n"); break;
					case '\r': result.Append("\\r"); break;
					case '\t': result.Append("\\t"); break;
					default:
						if (c < ' ') result.Append("\\u").Append(((int)c).ToString("x4"));
						else result.Append(c);
						break;
				}
			}
			return result.Append('"').ToString();
		}

		// Decodes the backslash escapes of a raw JSON token (its quotes are kept).
		public static string wZ(string text)
		{
			// Text without a backslash comes back unchanged.
			if (text == null || text.IndexOf('\\') < 0) return text;
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				// A backslash as the last character is kept as it is.
				if (c != '\\' || i + 1 >= text.Length)
				{
					result.Append(c);
					continue;
				}
				c = text[++i];
				switch (c)
				{
					case 'b': result.Append('\b'); break;
					case 'f': result.Append('\f'); break;
					case 'n': result.Append('\n'); break;
					case 'r': result.Append('\r'); break;
					case 't': result.Append('\t'); break;
					case 'u':
						// The four hex digits sit at i+1 to i+4, so i+4 must still be inside the
						// text; int.Parse throws if they are not hex.
						if (i + 4 < text.Length)
						{
							result.Append((char)int.Parse(text.Substring(i + 1, 4), NumberStyles.HexNumber));
							i += 4;
						}
						break;
					// Covers \", \\ and \/, which stand for the character itself.
					default: result.Append(c); break;
				}
			}
			return result.ToString();
		}

		// --- names

		// A name usable as a column/identifier: every character other than a letter, digit or '_' becomes '_'.
		public static string wy(string name) { return Regex.Replace(name, "[^A-Za-z0-9_]", "_"); }

		public static string wV(string name) { return wy(name); }

		public static string wc(string name) { return name.ToUpperInvariant(); }

		public static string wT(string name) { return name.ToLowerInvariant(); }

		public static string NormalizeKey(string name) { return wT(name); }

		// An input name without a namespace prefix, as the engine keys it.
		public static string QualifyName(string name) { return wT(name); }

		// A column name of a statement as a row key: without its [], "" or `` quotes, lower case if asked.
		public static string kV(string name, bool lowerCase)
		{
			// Strips only a matching pair at both ends: "[Name]" gives "Name". A single "[" or a
			// text of one character stays.
			if (name.Length > 1 && ((name[0] == '[' && name[name.Length - 1] == ']') || (name[0] == '"' && name[name.Length - 1] == '"') || (name[0] == '`' && name[name.Length - 1] == '`')))
			{
				name = name.Substring(1, name.Length - 2);
			}
			return lowerCase ? name.ToLowerInvariant() : name;
		}

		// Value of a connection property as shown in logs: secrets are masked.
		public static string kE(string name, string value)
		{
			string key = name.ToLowerInvariant();
			// A substring test on the lower-cased name, so "AccessToken" and "ClientSecret" are
			// masked too.
			return key.Contains("password") || key.Contains("secret") || key.Contains("token") ? "********" : value;
		}

		// A nested connection string as shown in logs: the values of its secret properties are masked.
		public static string mh(string connectionString)
		{
			// Each name=value pair ends at the next ';'; the name is trimmed only to pick the
			// mask, and the written name keeps its spaces.
			return Regex.Replace(connectionString, "([^;=]+)=([^;]*)", m => m.Groups[1].Value + "=" + kE(m.Groups[1].Value.Trim(), m.Groups[2].Value));
		}

		// Script file of an operation and the operation's name without it.
		public static string D(IDocumentModel session, string operation)
		{
			// An operation without either extension gets ".rsd": "Customers" gives
			// "Customers.rsd".
			return operation.EndsWith(".rsd", StringComparison.OrdinalIgnoreCase) || operation.EndsWith(".mirorel", StringComparison.OrdinalIgnoreCase) ? operation : operation + ".rsd";
		}

		public static string W(IDocumentModel session, string operation)
		{
			// Removes only ".rsd" (4 characters); a ".mirorel" name is returned whole.
			return operation.EndsWith(".rsd", StringComparison.OrdinalIgnoreCase) ? operation.Substring(0, operation.Length - 4) : operation;
		}

		// Java String.hashCode of the text in hex.
		public static string ToHex(string text) { return Checksum.ComputeChecksum(text).ToString("x"); }

		// --- conversions

		public static bool kO(string text, bool defaultValue)
		{
			if (wG(text)) return defaultValue;
			// Case and surrounding spaces are ignored; any other word, such as "maybe", gives the
			// default.
			switch (text.Trim().ToLowerInvariant())
			{
				case "true": case "yes": case "on": case "1": return true;
				case "false": case "no": case "off": case "0": return false;
			}
			return defaultValue;
		}

		public static bool ToBool(string text, bool defaultValue) { return kO(text, defaultValue); }

		public static bool ToBoolean(string text, bool defaultValue) { return kO(text, defaultValue); }

		public static bool ParseBool(string text, bool defaultValue) { return kO(text, defaultValue); }

		public static bool toBool(string text, bool defaultValue) { return kO(text, defaultValue); }

		public static string ToBoolText(string text, bool defaultValue) { return FromBool(kO(text, defaultValue)); }

		public static string ToQBBoolean(string text, bool defaultValue) { return ToBoolText(text, defaultValue); }

		public static string FromBool(bool value) { return value ? "true" : "false"; }

		public static string FormatBool(bool value) { return FromBool(value); }

		public static string ConvertBoolean(bool value) { return FromBool(value); }

		public static string we(bool value) { return FromBool(value); }

		/// <summary>
		/// Throws on an empty or non-numeric text.
		/// </summary>
		public static int wI(string text) { return int.Parse(text.Trim(), CultureInfo.InvariantCulture); }

		public static int ToInt(string text) { return wI(text); }

		public static int t(string text, int defaultValue)
		{
			int result;
			// Whitespace, a malformed number or overflow all give the default.
			return !wG(text) && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static int ToInt(string text, int defaultValue) { return t(text, defaultValue); }

		public static long U(string text, long defaultValue)
		{
			long result;
			return !wG(text) && long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static long GetLongInt(string text, long defaultValue) { return U(text, defaultValue); }

		public static double B(string text, double defaultValue)
		{
			double result;
			return !wG(text) && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static double ToDouble(string text, double defaultValue) { return B(text, defaultValue); }

		public static double parseDouble(string text, double defaultValue) { return B(text, defaultValue); }

		// Parses a number in the given culture (an empty text gives the default); throws on a malformed number.
		public static double R(string text, double defaultValue, CultureInfo culture)
		{
			return wG(text) ? defaultValue : double.Parse(text, NumberStyles.Float, culture);
		}

		// Parses a hexadecimal number; throws on a malformed one.
		public static long mb(string hex) { return long.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture); }

		public static string wX(long value) { return value.ToString(CultureInfo.InvariantCulture); }

		public static string FromInt(int value) { return wX(value); }

		/// <summary>
		/// "R" round-trips, so parsing the text back gives the same double.
		/// </summary>
		public static string wa(double value) { return value.ToString("R", CultureInfo.InvariantCulture); }

		/// <summary>
		/// A null value gives null rather than "".
		/// </summary>
		public static string kg(object value, IFormatProvider culture) { return value == null ? null : Convert.ToString(value, culture); }

		public static string wJ(object value) { return kg(value, CultureInfo.InvariantCulture); }

		public static string ToText(object value) { return wJ(value); }

		public static string AsString(object value) { return wJ(value); }

		public static string ToStringValue(object value) { return wJ(value); }

		public static string FormatDate(DateTime value, string format) { return value.ToString(format, CultureInfo.InvariantCulture); }

		public static long DateDiff(DateTime end, DateTime start, string unit)
		{
			TimeSpan span = end - start;
			// The unit is case-insensitive; an unknown unit gives milliseconds. Values are
			// truncated toward zero: 90 minutes in "hour" gives 1. An end before the start gives a
			// negative result.
			switch (unit.ToLowerInvariant())
			{
				case "second": return (long)span.TotalSeconds;
				case "minute": return (long)span.TotalMinutes;
				case "hour": return (long)span.TotalHours;
				case "day": return (long)span.TotalDays;
			}
			return (long)span.TotalMilliseconds;
		}

		// --- bytes

		private static Encoding GetEncoding(string charset) { return wG(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset); }

		public static byte[] GetBytes(string text, string charset) { return GetEncoding(charset).GetBytes(text); }

		public static string GetString(byte[] data, string charset) { return GetEncoding(charset).GetString(data); }

		public static string kj(byte[] data, string charset) { return GetString(data, charset); }

		public static byte[] ToBytes(string text) { return GetBytes(text, null); }

		public static string BytesToText(byte[] data) { return GetString(data, null); }

		// --- paths and files

		public static string x(string folder, string name) { return wG(folder) ? name : Path.Combine(folder, name); }

		public static string CombinePath(string folder, string name) { return x(folder, name); }

		public static bool Q(string path) { return File.Exists(path) || Directory.Exists(path); }

		public static bool FileExists(string path) { return Q(path); }

		public static bool wD(string path) { return Path.IsPathRooted(path); }

		public static bool wm(string path) { return Directory.Exists(path); }

		// The folder of a location: the location itself when it is a folder, else the folder of the file (null when none).
		public static string wb(string location) { return wG(location) || wm(location) ? location : Path.GetDirectoryName(location); }

		public static string[] p(string folder, string pattern) { return Directory.GetFiles(folder, pattern); }

		public static string G(string path) { return File.ReadAllText(path); }

		public static string ReadFile(string path) { return G(path); }

		public static byte[] ReadFileBytes(IDocumentModel session, string path) { return File.ReadAllBytes(path); }

		public static Stream OpenStream(IDocumentModel session, string path) { return File.OpenRead(path); }

		public static void y(string content, string path) { File.WriteAllText(path, content); }

		public static void s(IDocumentModel session, string content, string path, bool append)
		{
			if (append) File.AppendAllText(path, content);
			else y(content, path);
		}

		public static void ww(string path)
		{
			// An empty path is ignored; File.Delete does not throw for a missing file.
			if (!wG(path)) File.Delete(path);
		}

		public static void J(string path) { ww(path); }

		// Last write time of a file in milliseconds since 1970 (0 if it does not exist).
		public static long S(string path)
		{
			return File.Exists(path) ? TimeConverter.p(File.GetLastWriteTimeUtc(path).Ticks) : 0L;
		}

		// Takes the lock file of a path (path + ".lock", holding the owner text): its name, or "" if another holds it.
		public static string l(string owner, string path)
		{
			string lockPath = path + ".lock";
			try
			{
				// CreateNew throws IOException if the file already exists, so creating the file is
				// the test and the claim in one step.
				using (FileStream stream = new FileStream(lockPath, FileMode.CreateNew, FileAccess.Write))
				{
					byte[] data = Encoding.UTF8.GetBytes(owner ?? "");
					stream.Write(data, 0, data.Length);
				}
				return lockPath;
			}
			catch (IOException)
			{
				// Any other IOException while creating or writing also gives "".
				return "";
			}
		}

		// Waits on the monitor of an object for some milliseconds; an interrupt ends the wait early when ignored.
		public static void N(object monitor, int milliseconds, bool ignoreInterrupt)
		{
			try
			{
				// Monitor.Wait needs the monitor's lock; the wait ends on a Pulse or after the
				// timeout.
				lock (monitor) Monitor.Wait(monitor, milliseconds);
			}
			catch (ThreadInterruptedException)
			{
				if (!ignoreInterrupt) throw;
			}
		}

		// --- rows

		// Copies the values of one row into another; values the target already has stay unless overwrite is set.
		public static void fw(IPropertyMap source, IPropertyMap target, bool overwrite)
		{
			foreach (string name in source.GetNames())
			{
				// Removing first makes the copied values replace the target's values instead of
				// being appended to them.
				if (!overwrite && target.GetCount(name) > 0) continue;
				target.Remove(name);
				foreach (string value in source.GetValues(name)) target.AddValue(name, value);
			}
		}

		// CSV lines of rows (each a list of values): values are quoted when needed, or always if quoteAll is set.
		public static string ff(LineItemList rows, string delimiter, bool quoteAll)
		{
			StringBuilder result = new StringBuilder();
			foreach (LineItemList row in rows)
			{
				string separator = "";
				foreach (object item in row)
				{
					// A null item is written as an empty field.
					string value = item == null ? "" : item.ToString();
					result.Append(separator);
					separator = delimiter;
					// "say "hi"" is written as "say ""hi""". An empty delimiter makes Contains
					// true, so every value is quoted.
					if (quoteAll || value.Contains(delimiter) || value.IndexOfAny(new char[] { '"', '\r', '\n' }) >= 0)
					{
						value = "\"" + value.Replace("\"", "\"\"") + "\"";
					}
					result.Append(value);
				}
				// Every row ends in "\r\n", the last one too.
				result.Append("\r\n");
			}
			return result.ToString();
		}
	}

	/// <summary>
	/// Adds no members to StringUtil.
	/// </summary>
	internal sealed class StringUtil3 : StringUtil
	{
	}
}
