using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Error evaluating an EXPR expression.
	/// </summary>
	internal class ExpressionEvalException : Exception
	{
		public ExpressionEvalException(string message)
			: base(message)
		{
		}
	}
}
