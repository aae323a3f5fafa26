using System.Net;
using System.Net.Sockets;

namespace QuickBooksRequests
{
	// Listen address of a server that has no LocalHost when its first choice of address family failed.
	internal static class AddressProvider
	{
		public static IPAddress R()
		{
			return Socket.OSSupportsIPv4 ? IPAddress.Any : IPAddress.IPv6Any;
		}
	}
}
