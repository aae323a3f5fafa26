namespace QuickBooksRequests
{
	/// <summary>
	/// A node of a WHERE condition: a comparison (ComparisonExpression) or an AND/OR of two
	/// nodes (BinaryExpression). A, b and d are the obfuscated names of AppendSql, Evaluate
	/// and ApplyRowValue.
	/// </summary>
	internal abstract class Binding
	{
		/// <summary>Whether the condition holds whatever the row.</summary>
		public abstract bool IsAlwaysTrue();

		public abstract Binding Clone();

		public abstract void AppendSql(TextBuilder sb, ReplicationMode mode);

		/// <summary>Replaces constant function calls by their values.</summary>
		public abstract void ApplyRowValue(IEntityLookup lookup);

		/// <summary>Returns true or false when the condition is constant, else the condition.</summary>
		public abstract object Evaluate(IEntityLookup lookup);

		public void A(TextBuilder sb, ReplicationMode mode)
		{
			this.AppendSql(sb, mode);
		}

		public object b(IEntityLookup lookup)
		{
			return this.Evaluate(lookup);
		}

		public void d(IEntityLookup lookup)
		{
			this.ApplyRowValue(lookup);
		}
	}
}
