/*
 * Implements the JSON_SUM, JSON_EXTRACT, JSON_MIN and JSON_MAX SQL scalar functions over a small
 * JSONPath subset, plus XML_EXTRACT over XPath. JsonPathHelper.Select deserializes the document
 * with JavaScriptSerializer and walks the path one step at a time, replacing the current set of
 * nodes with whatever each step picks from it. n flattens the selected nodes into text, Numbers
 * parses that text into doubles, and Evaluate and Extreme fold those numbers. JSON_EXTRACT instead
 * turns the selected nodes back into text with Text, while XML_EXTRACT works on its own with
 * XmlDocument.SelectNodes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Script.Serialization;

namespace QuickBooksRequests
{
	/// <summary>
	/// JSON_SUM(json, jsonpath), and the JSONPath selection of the JSON functions. A path is
	/// [$] followed by .name, ['name'], [n], [x] or [*] (all elements), [a..b], [a..] or [..b]
	/// (elements a to b, inclusive).
	/// </summary>
	internal class JsonPathHelper : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='JSON_SUM(json, jsonpath)' desc='Computes the sum of the numeric values of a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='json' desc='The JSON document to compute.' req='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8], or [1..12] are accepted. [x] selects all nodes.'/><output desc='The sum of the selected values.' xsi:type='string'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			// Only the JSON document is required; without a path, n passes null to Select, which
			// leaves the whole document as the selection.
			if (args.Length < 1)
			{
				throw MessageFormatter.i("JSON_SUM", "You must set at least one parameter.", new object[0]);
			}
			// A null document gives a SQL null before any parsing is attempted.
			if (args[0] == null)
			{
				return null;
			}
			// For {"a":[1,2,3.5]} and path $.a, n expands the array into "1", "2", "3.5" and the
			// sum is 6.5; an empty selection leaves the sum at 0.0 rather than null.
			double sum = 0.0;
			foreach (double value in Numbers(args))
			{
				sum += value;
			}
			return StringUtil.wa(sum);
		}

		/// <summary>The text of the values the path (args[1], or the whole document) selects;
		/// a selected array gives its elements, a JSON null gives null.</summary>
		public static LineItemList n(string[] args)
		{
			// Only one level of arrays is flattened: an array node contributes its elements' text,
			// and an element that is itself an array or object comes out as serialized JSON
			// through Text.
			LineItemList values = new LineItemList();
			foreach (object node in Select(args[0], args.Length > 1 ? args[1] : null))
			{
				if (node is object[])
				{
					foreach (object element in (object[])node)
					{
						values.Add(Text(element));
					}
				}
				else
				{
					// A JSON null gives a null entry here, which Numbers later skips.
					values.Add(Text(node));
				}
			}
			return values;
		}

		/// <summary>The numbers of the selected values.</summary>
		private static ItemList<double> Numbers(string[] args)
		{
			ItemList<double> numbers = new ItemList<double>();
			foreach (object value in n(args))
			{
				// Skipping null entries means JSON nulls count toward neither the sum nor the min
				// and max.
				if (value != null)
				{
					// Any text that StringUtil.B cannot convert, such as a nested object's JSON,
					// is rethrown as a QbxmlException naming the value.
					try
					{
						numbers.Add(StringUtil.B((string)value, 0.0));
					}
					catch (Exception)
					{
						throw new QbxmlException("The value " + value + " is not a numeric.");
					}
				}
			}
			return numbers;
		}

		/// <summary>The least (or greatest) of the selected numbers, or null (JSON_MIN, JSON_MAX).</summary>
		internal static string Extreme(string function, string[] args, bool greatest)
		{
			// Same argument rules as JSON_SUM: the path may be omitted, and a null document yields
			// null.
			if (args.Length < 1)
			{
				throw MessageFormatter.i(function, "You must set at least one parameter.", new object[0]);
			}
			if (args[0] == null)
			{
				return null;
			}
			ItemList<double> numbers = Numbers(args);
			// Unlike JSON_SUM, an empty selection, or one holding only JSON nulls, gives null and
			// not 0.
			if (numbers.Count == 0)
			{
				return null;
			}
			// After sorting, index 0 is read for the least and Count - 1 for the greatest, so
			// [4,-2,9] becomes [-2,4,9]: JSON_MIN gives -2 and JSON_MAX gives 9.
			numbers.Sort();
			return StringUtil.wa(numbers[greatest ? numbers.Count - 1 : 0]);
		}

		/// <summary>The nodes of the JSON document that the path selects.</summary>
		internal static ItemList<object> Select(string json, string path)
		{
			// The working set starts as the deserialized root; JavaScriptSerializer yields
			// IDictionary<string, object> for objects and object[] for arrays, which are the
			// shapes SelectChild and SelectElements test for.
			ItemList<object> nodes = new ItemList<object>();
			nodes.Add(new JavaScriptSerializer().DeserializeObject(json));
			// A null path counts as empty, and an empty path or a lone $ leaves the root as the
			// only node.
			path = (path ?? "").Trim();
			// A leading $ is skipped; without it the path is read from its first character, so a.b
			// and $.a.b select the same nodes.
			int position = path.StartsWith("$") ? 1 : 0;
			while (position < path.Length)
			{
				ItemList<object> next = new ItemList<object>();
				if (path[position] == '[')
				{
					int close = path.IndexOf(']', position);
					if (close < 0)
					{
						throw new QbxmlException("Missing ']' in the JSONPath " + path + ".");
					}
					// The selector is the text up to the first ] after the [, trimmed, and the
					// next step starts just past that ].
					string selector = path.Substring(position + 1, close - position - 1).Trim();
					position = close + 1;
					foreach (object node in nodes)
					{
						// Each current node adds its matches to next; nodes that match nothing add
						// nothing, so once the set is empty it stays empty for the remaining
						// steps.
						SelectElements(node, selector, next);
					}
				}
				else
				{
					// Dotted step: the optional dot is skipped and the name runs to the next . or
					// [, so $.items[0] reads the name items and then the [0] step.
					if (path[position] == '.')
					{
						position++;
					}
					int end = position;
					while (end < path.Length && path[end] != '.' && path[end] != '[')
					{
						end++;
					}
					string name = path.Substring(position, end - position);
					position = end;
					foreach (object node in nodes)
					{
						SelectChild(node, name, next);
					}
				}
				// Each step replaces the set: for {"a":{"b":[10,20]}} and $.a.b[1], the set goes
				// from the root to {"b":[10,20]}, then to [10,20], then to 20.
				nodes = next;
			}
			return nodes;
		}

		private static void SelectChild(object node, string name, ItemList<object> result)
		{
			// Only dictionary nodes have named children; arrays, scalars and absent names add
			// nothing.
			IDictionary<string, object> members = node as IDictionary<string, object>;
			object child;
			if (members != null && members.TryGetValue(name, out child))
			{
				result.Add(child);
			}
		}

		private static void SelectElements(object node, string selector, ItemList<object> result)
		{
			// A quoted selector such as ['total'] is a member name: quotes are stripped from both
			// ends and the lookup goes through SelectChild, so on an array node it matches
			// nothing.
			if (selector.StartsWith("'") || selector.StartsWith("\""))
			{
				SelectChild(node, selector.Trim('\'', '"'), result);
				return;
			}
			object[] elements = node as object[];
			if (elements == null)
			{
				// On a non-array node only x or * applies, selecting all member values of an
				// object; an index or range selects nothing there.
				if ((selector == "x" || selector == "*") && node is IDictionary<string, object>)
				{
					result.AddRange(((IDictionary<string, object>)node).Values);
				}
				return;
			}
			// These defaults span the whole array, which is what x and * keep.
			int first = 0;
			int last = elements.Length - 1;
			// For a..b, a missing start means 0 and a missing end means the last element, and the
			// end is clamped to the array: on 5 elements, [2..] gives indexes 2 to 4 and [..8]
			// gives 0 to 4.
			int range = selector.IndexOf("..");
			if (range >= 0)
			{
				first = range > 0 ? Index(selector.Substring(0, range)) : 0;
				last = range + 2 < selector.Length ? Math.Min(Index(selector.Substring(range + 2)), last) : last;
			}
			else if (selector != "x" && selector != "*")
			{
				// A single index selects one element; with -1 or 10 on 5 elements the loop below
				// selects nothing.
				first = last = Index(selector);
			}
			// A negative start is raised to 0 and the loop stops at the array end, so out-of-range
			// bounds select fewer elements instead of throwing.
			for (int index = Math.Max(first, 0); index <= last && index < elements.Length; index++)
			{
				result.Add(elements[index]);
			}
		}

		private static int Index(string text)
		{
			int index;
			// Only reached for array nodes: an unquoted name such as [abc] on an array raises a
			// QbxmlException instead of selecting nothing.
			if (!int.TryParse(text.Trim(), out index))
			{
				throw new QbxmlException("Invalid array index [" + text + "] in the JSONPath.");
			}
			return index;
		}

		/// <summary>The text of a JSON value: scalars as text, objects and arrays as JSON.</summary>
		internal static string Text(object value)
		{
			if (value == null)
			{
				return null;
			}
			if (value is string)
			{
				return (string)value;
			}
			// Booleans are written in lower case as in JSON, not as the True or False that
			// bool.ToString gives.
			if (value is bool)
			{
				return (bool)value ? "true" : "false";
			}
			// A selected object or array is re-serialized, so a subtree comes back as JSON text.
			if (value is IDictionary<string, object> || value is object[])
			{
				return new JavaScriptSerializer().Serialize(value);
			}
			// Numbers are written with the invariant culture, so 3.5 stays "3.5" whatever the
			// current culture is.
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	internal class JsonExtractFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='JSON_EXTRACT(json, jsonpath)' desc='Selects a JSON object, array or value from the JSON document.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='json' desc='The JSON document.' req='true'/><input name='jsonpath' desc='The JSONPath of the value to select.' req='true'/><output desc='The selected value; a JSON array when the path selects more than one value.' xsi:type='string'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			// Unlike JSON_SUM, the path is required here.
			if (args.Length != 2)
			{
				throw MessageFormatter.i("JSON_EXTRACT", "Two parameters are required.", new object[0]);
			}
			if (args[0] == null)
			{
				return null;
			}
			ItemList<object> nodes = JsonPathHelper.Select(args[0], args[1]);
			if (nodes.Count == 0)
			{
				return null;
			}
			// One match returns its own text, so a string comes back without quotes; several
			// matches are wrapped in one JSON array, e.g. $.a[*] on {"a":[1,2]} gives [1,2].
			return JsonPathHelper.Text(nodes.Count == 1 ? nodes[0] : nodes.ToArray());
		}
	}

	internal class JsonMinFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='JSON_MIN(json, jsonpath)' desc='Returns the minimum numeric value of a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='json' desc='The JSON document to compute.' req='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8], or [1..12] are accepted. [x] selects all nodes.'/><output desc='The minimum of the selected values.' xsi:type='string'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			return JsonPathHelper.Extreme("JSON_MIN", args, false);
		}
	}

	internal class JsonMaxFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='JSON_MAX(json, jsonpath)' desc='Returns the maximum numeric value of a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='json' desc='The JSON document to compute.' req='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8], or [1..12] are accepted. [x] selects all nodes.'/><output desc='The maximum of the selected values.' xsi:type='string'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			// true makes Extreme read the last element of the sorted numbers.
			return JsonPathHelper.Extreme("JSON_MAX", args, true);
		}
	}

	internal class XmlExtractFormatter : ScalarFunction, ITextBuilder
	{
		public string GetText()
		{
			return "<mirorel:info title='XML_EXTRACT(xml, xpath)' desc='Selects nodes of the XML document.'><ns prefix=SqlString         name=http://www.formatlib.example/formatters/string /><input name='xml' desc='The XML document.' req='true'/><input name='xpath' desc='The XPath of the nodes to select.' req='true'/><output desc='The text of the selected node, the XML of a selected element with child elements, or the XML of all selected nodes.' xsi:type='string'/></mirorel:info>";
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 2)
			{
				throw MessageFormatter.i("XML_EXTRACT", "Two parameters are required.", new object[0]);
			}
			if (args[0] == null)
			{
				return null;
			}
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			// LoadXml throws on malformed XML; that exception is not caught here and reaches the
			// caller as is.
			document.LoadXml(args[0]);
			System.Xml.XmlNodeList nodes = document.SelectNodes(args[1]);
			if (nodes.Count == 0)
			{
				return null;
			}
			if (nodes.Count == 1)
			{
				System.Xml.XmlNode node = nodes[0];
				// A single match with no child element gives its text: on <a><b>5</b></a>, /a/b
				// gives 5, while /a gives the XML of <a> because it has a child element.
				return node.SelectSingleNode("*") == null ? node.InnerText : node.OuterXml;
			}
			// Several matches are joined as raw XML, with no enclosing root and no separator.
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			foreach (System.Xml.XmlNode node in nodes)
			{
				result.Append(node.OuterXml);
			}
			return result.ToString();
		}
	}
}
