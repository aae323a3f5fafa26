namespace QuickBooksRequests
{
	// Opaque handle of a record (key or certificate entry) opened in a certificate/key store (IResourceManager).
	internal interface IRecordHandle
	{
	}
}
