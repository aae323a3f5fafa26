namespace QuickBooksRequests
{
	// Acceptance of the server certificate of an HTTPS request by the connection's SSLServerCert setting: "*" accepts
	// any certificate, otherwise the certificate given (PEM or base64) or its SHA-1 or MD5 thumbprint is accepted
	// besides those the platform trusts.
	internal static class ResponseFilter
	{
		public static bool Apply(IDocumentModel connection, byte[] certificate, bool accept)
		{
			string wanted = connection.GetValue("SSLServerCert");
			if (accept || string.IsNullOrEmpty(wanted))
			{
				return accept;
			}
			if (wanted.Trim() == "*")
			{
				return true;
			}
			NativeCertificate received = new NativeCertificate(certificate);
			string thumbprint = wanted.Replace(":", "").Replace(" ", "").Trim();
			if (TextCodec.sX(thumbprint, received.GetThumbprintSHA1()) || TextCodec.sX(thumbprint, received.GetThumbprintMD5()))
			{
				return true;
			}
			try
			{
				return new NativeCertificate(TextCodec.GetBytes(wanted)).GetThumbprintSHA1() == received.GetThumbprintSHA1();
			}
			catch (SdkException)
			{
				return false;
			}
		}
	}
}
