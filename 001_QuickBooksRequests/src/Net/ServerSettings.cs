namespace QuickBooksRequests
{
	// Owner of a managed TCP server that wants its SSL start mode to be automatic (ManagedTcpServer).
	internal interface ServerSettings
	{
	}
}
