using System;

namespace QuickBooksRequests
{
	// Error of a qbXML operation (bad input, failed request); wraps the exception that caused it when there is one.
	internal sealed class QbxmlException : Exception
	{
		public QbxmlException(string message) : base(message)
		{
		}

		public QbxmlException(Exception cause) : base(cause.Message, cause)
		{
		}
	}
}
