namespace QuickBooksRequests
{
	// One "Name" (read) or "Name=Value" (write) setting of the connection's Config() and of the provider's
	// NamedValueStore, over the components' setting parser QueryRequest2.
	internal sealed class ConnectionConfig
	{
		private readonly QueryRequest2 setting;

		public ConnectionConfig(string text)
		{
			this.setting = new QueryRequest2(text);
		}

		// The setting name.
		public string v()
		{
			return this.setting.GetName();
		}

		// Whether the setting has this name (any case).
		public bool a(string name)
		{
			return this.setting.NameIs(name);
		}

		// Whether the setting is read (no value given).
		public bool a()
		{
			return this.setting.IsGet();
		}

		public bool t()
		{
			return this.setting.GetBool();
		}

		public int D()
		{
			return this.setting.GetInt();
		}

		public string J()
		{
			return this.setting.GetValue();
		}
	}
}
