namespace QuickBooksRequests
{
	// Settings handed to a certificate/key store when it is initialized (IResourceManager.Initialize).
	internal sealed class GPS
	{
	}
}
