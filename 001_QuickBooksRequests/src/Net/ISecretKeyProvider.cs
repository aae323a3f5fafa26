namespace QuickBooksRequests
{
	// Marker of private keys (RSA, RSA CRT, DSA key interfaces derive from it).
	internal interface ISecretKeyProvider
	{
	}
}
