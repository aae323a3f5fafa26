using System.ComponentModel;
using System.Runtime.InteropServices;

namespace QuickBooksRequests
{
	internal static class ErrorMessages
	{
		// The text of the error left by the last Win32 call declared with SetLastError (e.g. LogonUser).
		public static string GetLastErrorMessage()
		{
			return new Win32Exception(Marshal.GetLastWin32Error()).Message;
		}
	}
}
