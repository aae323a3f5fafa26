using System;

namespace QuickBooksRequests
{
	// One configuration request of a component's Config(): "Name" reads a setting, "Name=Value" writes it;
	// the name may carry an index, "Name[Index]".
	internal sealed class QueryRequest2
	{
		private string name;
		private string index;
		private string value;
		private bool isGet;

		public QueryRequest2(string setting)
		{
			int equals = setting.IndexOf('=');
			this.isGet = equals < 0;
			this.name = this.isGet ? setting : setting.Substring(0, equals);
			this.value = this.isGet ? "" : setting.Substring(equals + 1);
			int open = this.name.IndexOf('[');
			if (open >= 0 && this.name.EndsWith("]"))
			{
				this.index = this.name.Substring(open + 1, this.name.Length - open - 2);
				this.name = this.name.Substring(0, open);
			}
		}

		// The setting name without its index.
		public string GetName()
		{
			return this.name;
		}

		public string c()
		{
			return this.GetName();
		}

		public string GetPropertyName()
		{
			return this.GetName();
		}

		public bool NameIs(string settingName)
		{
			return string.Equals(this.name, settingName, StringComparison.OrdinalIgnoreCase);
		}

		public bool v(string settingName)
		{
			return this.NameIs(settingName);
		}

		public bool IsName(string settingName)
		{
			return this.NameIs(settingName);
		}

		public bool Matches(string settingName)
		{
			return this.NameIs(settingName);
		}

		public bool IsProperty(string settingName)
		{
			return this.NameIs(settingName);
		}

		// Whether the setting is read (no value given).
		public bool IsGet()
		{
			return this.isGet;
		}

		public bool D()
		{
			return this.IsGet();
		}

		public bool IsRead()
		{
			return this.IsGet();
		}

		public bool IsWrite()
		{
			return !this.IsGet();
		}

		public string GetValue()
		{
			return this.value;
		}

		public string W()
		{
			return this.GetValue();
		}

		public string GetString()
		{
			return this.GetValue();
		}

		public string GetStringValue()
		{
			return this.GetValue();
		}

		public int GetInt()
		{
			return int.Parse(this.value);
		}

		public int R()
		{
			return this.GetInt();
		}

		public int GetIntValue()
		{
			return this.GetInt();
		}

		public bool GetBool()
		{
			string text = this.value.Trim();
			return text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("1");
		}

		public bool K()
		{
			return this.GetBool();
		}

		public bool GetBoolValue()
		{
			return this.GetBool();
		}

		// The index text between the brackets, null if the name has none.
		public string t()
		{
			return this.index;
		}

		// The index as a number, -1 if the name has none.
		public int GetIndex()
		{
			return this.index == null ? -1 : int.Parse(this.index);
		}

		public int a()
		{
			return this.GetIndex();
		}

		public int GetRowIndex()
		{
			return this.GetIndex();
		}
	}
}
