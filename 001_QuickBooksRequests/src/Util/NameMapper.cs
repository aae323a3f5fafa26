using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;
using System.Xml;

namespace QuickBooksRequests
{
	// Helpers of the script engine: names, paths, script URLs and response options.
	internal static class NameMapper
	{
		public static bool IsEmpty(string text)
		{
			return string.IsNullOrEmpty(text);
		}

		public static bool p(string text)
		{
			return IsEmpty(text);
		}

		// Escapes text for XML content and attribute values.
		public static string J(string text)
		{
			return text == null ? "" : SecurityElement.Escape(text);
		}

		// The current time for atom:updated.
		public static string U()
		{
			return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture);
		}

		// Splits a list (comma-separated unless another separator is given) into trimmed, non-empty items.
		public static LineItemList U(string text, string separator)
		{
			LineItemList items = new LineItemList();
			foreach (string part in text.Split(new string[] { separator ?? "," }, StringSplitOptions.None))
			{
				if (part.Trim().Length > 0)
				{
					items.Add(part.Trim());
				}
			}
			return items;
		}

		// Adds comma-separated format options (e.g. "ex_non_rss") to the response options.
		public static void ApplyFormatOptions(string optionList, ResponseOptions options)
		{
			options.P = p(options.P) ? optionList : options.P + "," + optionList;
		}

		// Whether the format option is set.
		public static bool l(string option, ResponseOptions options)
		{
			if (p(options.P))
			{
				return false;
			}
			foreach (string item in options.P.Split(','))
			{
				if (item.Trim().Equals(option, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		public static string NormalizeKey(string name)
		{
			return name.ToLowerInvariant();
		}

		public static string NormalizeItemName(string name)
		{
			return NormalizeKey(name);
		}

		// The prefix of a "prefix:name" key, null if it has none.
		public static string GetNamespacePrefix(string key)
		{
			int colon = key.IndexOf(':');
			return colon > 0 ? key.Substring(0, colon) : null;
		}

		// Parses an attribute key ("prefix:name", a trailing '#' marks a list); null if it is not a valid name.
		public static KeyDescriptor wp(string key)
		{
			string name = key.EndsWith("#") ? key.Substring(0, key.Length - 1) : key;
			string prefix = GetNamespacePrefix(name);
			try
			{
				if (prefix != null)
				{
					XmlConvert.VerifyNCName(prefix);
				}
				XmlConvert.VerifyNCName(name.Substring(name.IndexOf(':') + 1));
			}
			catch (XmlException)
			{
				return null;
			}
			catch (ArgumentException)
			{
				return null;
			}
			KeyDescriptor descriptor = new KeyDescriptor();
			descriptor.a = prefix;
			descriptor.s = name;
			return descriptor;
		}

		// A column name usable as an OData property name.
		public static string we(string name)
		{
			return StringUtil.wy(name);
		}

		public static KeyIterator wX(IKeyReference table)
		{
			return table.G();
		}

		// Bytes as lower-case hex text.
		public static string wf(byte[] data)
		{
			StringBuilder result = new StringBuilder(data.Length * 2);
			foreach (byte b in data)
			{
				result.Append(b.ToString("x2"));
			}
			return result.ToString();
		}

		// The index key of a type or script name: its last segment in lower case (e.g. "MelmeTro.Formatters.dateadd");
		// an operation name "libOperation" names the class Operation of the library libops ("quickbooksadoops.operation").
		public static string D(string name)
		{
			if (name == null)
			{
				return null;
			}
			int upper = name.IndexOfAny("ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray());
			if (upper > 0 && name.IndexOf('.') < 0)
			{
				name = name.Substring(0, upper) + "ops." + name.Substring(upper);
			}
			int dot = name.LastIndexOf('.');
			return name.Substring(0, dot + 1) + name.Substring(dot + 1).ToLowerInvariant();
		}

		public static string D(string name, int kind)
		{
			return D(name);
		}

		// The qualified name of a script (library "." script), as import prefixes resolve it.
		public static string W(string identifier, string category)
		{
			return identifier + "." + category;
		}

		public static string GetFunctionName(ISessionContext function)
		{
			return function.GetType().Name;
		}

		public static string I(ISessionContext operation)
		{
			return GetFunctionName(operation);
		}

		// The error source of a script: its name without folder and extension.
		public static string S(string scriptName)
		{
			return Path.GetFileNameWithoutExtension(scriptName);
		}

		// Splits a script URL "path?name=value&...#part" into the item's values and the parts (path, then the part after '#').
		public static void f(string url, DataRow2 item, string[] parts)
		{
			string path = url;
			string fragment = null;
			int hash = path.IndexOf('#');
			if (hash >= 0)
			{
				fragment = path.Substring(hash + 1);
				path = path.Substring(0, hash);
			}
			int question = path.IndexOf('?');
			if (question >= 0)
			{
				foreach (QueryParameter parameter in QueryParameter.O(path.Substring(question), '&'))
				{
					string name = parameter.GetName();
					item.PutValue(GetNamespacePrefix(name) == null ? StringUtil.QualifyName(name) : name, parameter.W());
				}
				path = path.Substring(0, question);
			}
			if (parts != null)
			{
				parts[0] = path;
				if (parts.Length > 1)
				{
					parts[1] = fragment;
				}
			}
		}

		// The script to run for a name: a script file or resource (resolved against the current script), else an operation.
		public static ISessionStore LoadScript(RequestContext context, string currentName, string name)
		{
			string path = name;
			int question = path.IndexOf('?');
			if (question >= 0)
			{
				path = path.Substring(0, question);
			}
			if (path.IndexOf("://") >= 0)
			{
				return new ScriptResource(name);
			}
			if (Path.HasExtension(path))
			{
				return new ScriptResource(R(context, currentName, name));
			}
			return new ScriptCommand(name);
		}

		// Resolves a path against a folder or the folder of a script file; "~" paths start at the root.
		public static string R(RequestContext context, string baseName, string path)
		{
			if (p(path) || path.IndexOf("://") >= 0 || Path.IsPathRooted(path))
			{
				return path;
			}
			if (path.IndexOf('~') != -1)
			{
				return q(context, path);
			}
			if (p(baseName))
			{
				return path;
			}
			string folder = Path.HasExtension(baseName) && !Directory.Exists(baseName) ? Path.GetDirectoryName(baseName) : baseName;
			return Path.Combine(folder, path);
		}

		// Resolves a "~/..." path against the root folder of the request (the application folder without one).
		public static string q(RequestContext context, string path)
		{
			string root = context != null && context.responseOptions.RootPath != null ? context.responseOptions.RootPath : AppDomain.CurrentDomain.BaseDirectory;
			return Path.Combine(root, path.Substring(path.IndexOf('~') + 1).TrimStart('/', '\\'));
		}

		// The path relative to the application folder, if it lies below it.
		public static string wS(string path)
		{
			string full = Path.GetFullPath(path);
			string root = AppDomain.CurrentDomain.BaseDirectory;
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full.Substring(root.Length) : full;
		}

		public static string t(string folder, string name)
		{
			return Path.Combine(folder, name);
		}

		// The folder of a path.
		public static string a(string path)
		{
			return Path.GetDirectoryName(path);
		}

		// Whether the application is shutting down (no new events are queued then).
		public static bool a()
		{
			return Environment.HasShutdownStarted || AppDomain.CurrentDomain.IsFinalizingForUnload();
		}

		public static string ResolvePath(string path)
		{
			return path == null ? null : Path.GetFullPath(path);
		}

		public static string y(string path)
		{
			return ResolvePath(path);
		}

		// A path in the form used to compare two paths.
		public static string wI(string path)
		{
			return path == null ? null : path.Replace('\\', '/').ToLowerInvariant();
		}

		// A disk-cache path taken from a URL.
		public static string wT(string path)
		{
			return Uri.UnescapeDataString(path);
		}

		// The text of a file.
		public static string x(RequestContext context, string path)
		{
			try
			{
				return File.ReadAllText(path);
			}
			catch (IOException ex)
			{
				throw new FileReadException("mirorel:read_file", "Unable to read the file '" + path + "': " + ex.Message);
			}
		}

		// The text of a script embedded in the provider assembly ("folder/name.rsb" is found as "...folder.name.rsb").
		public static string c(string resourceName)
		{
			Assembly assembly = typeof(NameMapper).Assembly;
			string suffix = resourceName.Replace('/', '.').Replace('\\', '.');
			foreach (string name in assembly.GetManifestResourceNames())
			{
				if (name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
				{
					using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(name)))
					{
						return reader.ReadToEnd();
					}
				}
			}
			throw new FileReadException("mirorel:load_resource", "The resource '" + resourceName + "' could not be found.");
		}

		// A key of the cache entries of this application.
		public static string R()
		{
			return AppDomain.CurrentDomain.FriendlyName;
		}

		// The URL of the running request: without a web server, the application folder.
		public static string GetRequestUrl()
		{
			return new Uri(AppDomain.CurrentDomain.BaseDirectory).AbsoluteUri;
		}

		// A key made of the input item's names and values.
		public static string GetRequestKey(DataRow2 input)
		{
			StringBuilder key = new StringBuilder();
			if (input != null)
			{
				LineItemList names = input.GetKeys();
				for (int i = 0; i < names.U(); i++)
				{
					string name = (string)names.J(i);
					LineItemList values = input.GetValues(name, false);
					for (int j = 0; values != null && j < values.U(); j++)
					{
						key.Append(key.Length == 0 ? "" : "&").Append(name).Append('=').Append((string)values.J(j));
					}
				}
			}
			return key.ToString();
		}
	}
}
