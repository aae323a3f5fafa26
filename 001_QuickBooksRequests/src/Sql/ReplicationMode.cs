namespace QuickBooksRequests
{
	/// <summary>
	/// SQL dialect used to render statements: how identifiers are quoted and how parameters
	/// are written. Default, Cache and i quote with brackets, f with backticks.
	/// </summary>
	internal class ReplicationMode
	{
		public static readonly ReplicationMode Default = new ReplicationMode("[", "]");
		public static readonly ReplicationMode Cache = new ReplicationMode("[", "]");
		public static readonly ReplicationMode i = new ReplicationMode("[", "]");
		public static readonly ReplicationMode f = new ReplicationMode("`", "`");

		private string openQuote;
		private string closeQuote;
		private bool upperCase;
		private bool lowerCase;

		public ReplicationMode(string openQuote, string closeQuote)
		{
			this.openQuote = openQuote;
			this.closeQuote = closeQuote;
		}

		/// <summary>The identifiers are stored in upper case.</summary>
		public void EnableFlagOne(bool value)
		{
			this.upperCase = value;
		}

		/// <summary>The identifiers are stored in lower case.</summary>
		public void EnableFlagTwo(bool value)
		{
			this.lowerCase = value;
		}

		/// <summary>Quotes an identifier (not the column wildcard *).</summary>
		public string E(string name)
		{
			if (name == "*")
			{
				return name;
			}
			if (this.upperCase)
			{
				name = name.ToUpper();
			}
			else if (this.lowerCase)
			{
				name = name.ToLower();
			}
			return this.openQuote + name.Replace(this.closeQuote, this.closeQuote + this.closeQuote) + this.closeQuote;
		}

		public string QuoteName(string name)
		{
			return this.E(name);
		}

		/// <summary>Prefix of a named parameter.</summary>
		public string H()
		{
			return "@";
		}

		/// <summary>Format string that quotes the identifier {0}.</summary>
		public string J()
		{
			return this.openQuote + "{0}" + this.closeQuote;
		}
	}
}
