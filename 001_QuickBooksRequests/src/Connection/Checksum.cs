namespace QuickBooksRequests
{
	// The message integrity check (MIC) of the Remote Connector protocol: the X-AcctSyncMIC header of a request
	// and the MIC attribute of an AcctSync export, a 32-bit hash of the qbXML text (h = 31 * h + c).
	internal static class Checksum
	{
		public static int ComputeChecksum(string text)
		{
			int hash = 0;
			foreach (char c in text)
			{
				hash = unchecked(31 * hash + c);
			}
			return hash;
		}

		// Refuses a request whose MIC is missing or does not match its text.
		public static void Verify(string text, string mic)
		{
			int expected;
			if (mic == null || !int.TryParse(mic.Trim(), out expected) || expected != ComputeChecksum(text ?? ""))
			{
				throw new QuickBooksException(699, "The request failed its integrity check (X-AcctSyncMIC).");
			}
		}
	}
}
