using System;

namespace QuickBooksRequests
{
	// The engine's error: a code (operation, formatter or status such as "500"), a message and an optional detail.
	// ServiceException is the same class (files that name it alias it).
	internal class FileReadException : Exception
	{
		private readonly string code;
		private readonly string detail;

		public FileReadException(string code, string message) : this(code, message, null)
		{
		}

		public FileReadException(string code, string message, string detail) : base(message)
		{
			this.code = code;
			this.detail = detail;
		}

		// The error code.
		public string v()
		{
			return this.code;
		}

		// The message, without the code.
		public string B()
		{
			return this.Message;
		}

		public string J()
		{
			return this.GetDetail();
		}

		// The detail given with the error (e.g. a stack trace), else the message.
		public string GetDetail()
		{
			return this.detail ?? this.Message;
		}
	}
}
