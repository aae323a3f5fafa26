namespace QuickBooksRequests
{
	// The connector client that QbSyncSession posts QuickBooks POS requests with (ProcessPosRequest).
	internal sealed class LocalConnectorClient : RemoteConnectorClient
	{
		public LocalConnectorClient(object owner, object sync) : base(owner, sync)
		{
		}

		// The content type of the posted data ("": none sent).
		public void Ar(string contentType)
		{
			this.SetContentType(contentType);
		}
	}
}
