using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace QuickBooksRequests
{
	// Java-port platform helpers of the socket servers: monitor wait/notify, table access, socket end points.
	internal static class ThreadUtil
	{
		public static void Wait(object monitor, int milliseconds)
		{
			Monitor.Wait(monitor, milliseconds);
		}

		public static void R(object monitor, int milliseconds)
		{
			Wait(monitor, milliseconds);
		}

		public static void Pulse(object monitor)
		{
			Monitor.PulseAll(monitor);
		}

		public static void v(object monitor)
		{
			Pulse(monitor);
		}

		public static void R(Hashtable table, object key, object value)
		{
			table[key] = value;
		}

		public static int y(Hashtable table)
		{
			return table.Count;
		}

		public static IEnumerator Q(Hashtable table)
		{
			return table.Keys.GetEnumerator();
		}

		// The value of the key (null if none).
		public static object D(Hashtable table, object key)
		{
			return table[key];
		}

		public static string I(Socket socket)
		{
			return ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
		}

		public static int l(Socket socket)
		{
			return ((IPEndPoint)socket.RemoteEndPoint).Port;
		}

		public static string S(Socket socket)
		{
			return ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
		}

		public static int J(Socket socket)
		{
			return ((IPEndPoint)socket.LocalEndPoint).Port;
		}

		// Address of the local host (InetAddress.getLocalHost()), the loopback address if the name does not resolve.
		public static string G()
		{
			try
			{
				foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
				{
					if (address.AddressFamily == AddressFamily.InterNetwork)
					{
						return address.ToString();
					}
				}
			}
			catch (SocketException)
			{
			}
			return IPAddress.Loopback.ToString();
		}
	}
}
