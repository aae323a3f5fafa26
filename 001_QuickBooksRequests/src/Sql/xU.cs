namespace QuickBooksRequests
{
	/// <summary>
	/// The parsed connection option statement: RESET [CACHE] clears the table caches (k);
	/// SET MAXCONNECTIONS [=] n sets the connection limit (e).
	/// </summary>
	internal class xU : SelectQuery
	{
		/// <summary>Reset the table caches.</summary>
		public bool k;
		/// <summary>Maximum number of connections, or 0.</summary>
		public int e;

		public xU(SqlTokenizer t, bool reset)
		{
			SqlToken token = t.ReadToken();
			if (reset)
			{
				if (!token.IsEmpty() && !token.MatchesWord("CACHE") && !token.MatchesWord("CACHES"))
				{
					throw t.Fail(MessageFormatter.n("Unexpected '{0}'.", token.Text));
				}
				this.k = true;
				return;
			}
			if (!token.MatchesWord("MAXCONNECTIONS"))
			{
				throw t.Fail(MessageFormatter.n("Unknown option '{0}'.", token.Text));
			}
			token = t.ReadToken();
			if (token.Equals("="))
			{
				token = t.ReadToken();
			}
			if (token.Kind != ArgumentKind.Number)
			{
				throw t.Fail(MessageFormatter.n("Expected a number. Found '{0}'.", token.Text));
			}
			this.e = int.Parse(token.Text);
		}
	}
}
