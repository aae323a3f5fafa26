namespace QuickBooksRequests
{
	/// <summary>
	/// A column of a parsed statement: a select-list term, an assignment of UPDATE/INSERT or a
	/// parameter of EXEC. FunctionCall2 derives from it. The short fields are the names most
	/// callers use; the properties are the readable names of the parser.
	/// </summary>
	internal class ColumnRef
	{
		/// <summary>Table qualifier.</summary>
		public string K;
		/// <summary>Column (or function) name.</summary>
		public string x;
		/// <summary>Alias.</summary>
		public string f;
		/// <summary>Value token (assignments, constants, EXEC parameters).</summary>
		public SqlToken w;
		/// <summary>Kind of the term.</summary>
		public ColumnKind W = ColumnKind.Column;
		public SqlToken NameToken;

		public ColumnRef(string name)
			: this(name, "", null)
		{
		}

		public ColumnRef(string name, string alias)
			: this(name, alias, null)
		{
		}

		public ColumnRef(string name, string alias, SqlToken value)
		{
			this.x = name;
			this.f = alias;
			this.w = value;
			this.NameToken = new SqlToken(name, ArgumentKind.Identifier);
		}

		public string Name
		{
			get { return this.x; }
			set { this.x = value; }
		}

		public string Alias
		{
			get { return this.f; }
			set { this.f = value; }
		}

		public SqlToken Value
		{
			get { return this.w; }
			set { this.w = value; }
		}

		public ColumnKind Kind
		{
			get { return this.W; }
			set { this.W = value; }
		}

		public string TableAlias
		{
			get { return this.K; }
			set { this.K = value; }
		}

		public virtual ColumnRef Clone()
		{
			ColumnRef copy = new ColumnRef(this.x, this.f, this.w);
			copy.K = this.K;
			copy.W = this.W;
			copy.NameToken = this.NameToken;
			return copy;
		}
	}
}
