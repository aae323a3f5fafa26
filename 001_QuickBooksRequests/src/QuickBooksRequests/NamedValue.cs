/*
 * Carries one named value, with an ordinal and a type name that defaults to "String".
 */
using System;

namespace QuickBooksRequests
{
	internal class NamedValue
	{
		public string Name;

		public object Value;

		public int Ordinal;

		public string TypeName;

		public NamedValue(string name, object value)
		{
			Name = name;
			Value = value;
			TypeName = "String";
		}
	}
}
