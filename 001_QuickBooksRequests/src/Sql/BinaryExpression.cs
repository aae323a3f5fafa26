/*
 * Joins two condition nodes with AND or OR and keeps the node logic for the pair: printing wraps
 * it in parentheses, cloning copies both children, and evaluation folds the two results into a
 * constant where one side decides it.
 */
namespace QuickBooksRequests
{
	/// <summary>
	/// AND/OR node of a WHERE condition. V/Y/C are the obfuscated names of Left/Right/Operator.
	/// </summary>
	internal class BinaryExpression : Binding
	{
		public BinaryOperator Operator;
		public Binding Left;
		public Binding Right;

		public BinaryExpression(BinaryOperator op, Binding left, Binding right)
		{
			this.Operator = op;
			this.Left = left;
			this.Right = right;
		}

		public Binding V
		{
			get { return this.Left; }
			set { this.Left = value; }
		}

		public Binding Y
		{
			get { return this.Right; }
			set { this.Right = value; }
		}

		public BinaryOperator C
		{
			get { return this.Operator; }
			set { this.Operator = value; }
		}

		public override bool IsAlwaysTrue()
		{
			if (this.Operator == BinaryOperator.Or)
			{
				return this.Left.IsAlwaysTrue() || this.Right.IsAlwaysTrue();
			}
			return this.Left.IsAlwaysTrue() && this.Right.IsAlwaysTrue();
		}

		public override Binding Clone()
		{
			return new BinaryExpression(this.Operator, this.Left.Clone(), this.Right.Clone());
		}

		public override void AppendSql(TextBuilder sb, ReplicationMode mode)
		{
			sb.PL("(");
			this.Left.AppendSql(sb, mode);
			sb.PL(this.Operator == BinaryOperator.Or ? " OR " : " AND ");
			this.Right.AppendSql(sb, mode);
			sb.PL(")");
		}

		public override void ApplyRowValue(IEntityLookup lookup)
		{
			this.Left.ApplyRowValue(lookup);
			this.Right.ApplyRowValue(lookup);
		}

		public override object Evaluate(IEntityLookup lookup)
		{
			object left = this.Left.Evaluate(lookup);
			object right = this.Right.Evaluate(lookup);
			bool isOr = this.Operator == BinaryOperator.Or;
			// Both sides are evaluated first. A side equal to the deciding value (true for OR,
			// false for AND) fixes the result; two neutral constants give the neutral value; one
			// neutral constant yields the other side's result; otherwise the node itself stays.
			// Example: AND with left true and right a pending condition returns the right side's
			// result.
			if (left is bool && (bool)left == isOr || right is bool && (bool)right == isOr)
			{
				return isOr;
			}
			if (left is bool && right is bool)
			{
				return !isOr;
			}
			if (left is bool)
			{
				return right;
			}
			if (right is bool)
			{
				return left;
			}
			return this;
		}
	}
}
