using System;
using System.Net;

namespace QuickBooksRequests
{
	// The kept-alive HTTP connections of HttpRequestBuilder, pooled by the platform per server under one group name.
	internal static class ConnectionManager
	{
		internal const string GroupName = "QuickBooksRequests";

		// Closes the idle kept-alive connections to a server, named by its URL or "host[:port]".
		public static void close(string connectionId)
		{
			string url = connectionId.IndexOf("://", StringComparison.Ordinal) < 0 ? "http://" + connectionId : connectionId;
			ServicePointManager.FindServicePoint(new Uri(url)).CloseConnectionGroup(GroupName);
		}
	}
}
