namespace QuickBooksRequests
{
	// Marker of public keys (RSA and DSA public key interfaces derive from it).
	internal interface IKeyHandleProvider
	{
	}
}
