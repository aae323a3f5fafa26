/*
 * Parses a URL query string into name/value pairs and lets callers read each pair's decoded name
 * and value or match its name regardless of case. O strips one leading "?", splits on the given
 * separator, skips empty pieces and adds one QueryParameter per piece to a LineItemList.
 */
using System;

namespace QuickBooksRequests
{
	// One name=value pair of a URL query string.
	internal sealed class QueryParameter
	{
		private string name;
		private string value;

		/// <summary>
		/// Private, so instances come only from O.
		/// </summary>
		private QueryParameter(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		// Splits a query string ("?a=1&b=2") at the separator into decoded parameters.
		public static LineItemList O(string query, char separator)
		{
			LineItemList result = new LineItemList();
			if (query.StartsWith("?"))
			{
				query = query.Substring(1);
			}
			foreach (string part in query.Split(separator))
			{
				if (part.Length == 0)
				{
					continue;
				}
				// A piece with no "=" becomes a name with an empty value; only the first "="
				// splits, so "a=b=c" gives name "a" and value "b=c".
				int equals = part.IndexOf('=');
				string name = equals < 0 ? part : part.Substring(0, equals);
				string value = equals < 0 ? "" : part.Substring(equals + 1);
				result.Add(new QueryParameter(Uri.UnescapeDataString(name), Uri.UnescapeDataString(value)));
			}
			return result;
		}

		public string GetName()
		{
			return this.name;
		}

		public bool K(string parameterName)
		{
			return string.Equals(this.name, parameterName, StringComparison.OrdinalIgnoreCase);
		}

		public string W()
		{
			return this.value;
		}
	}
}
