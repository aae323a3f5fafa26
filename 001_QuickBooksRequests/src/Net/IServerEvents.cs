namespace QuickBooksRequests
{
	// The TCP servers that fire their connection events to an owner (ManagedTcpServer); the events themselves
	// are those of IMetaWriter and ISslEventSink.
	internal interface IServerEvents
	{
	}
}
