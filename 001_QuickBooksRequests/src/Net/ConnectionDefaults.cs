namespace QuickBooksRequests
{
	// State that a server shares with all of its accepted connections and their sockets (the TLS session cache of
	// the code's own TLS). The platform TLS (SslStream) keeps its sessions itself, so there is nothing in it.
	internal sealed class ConnectionDefaults
	{
	}
}
