/*
 * Process-wide registry of MetadataCacheConnection objects keyed by string, reached through the
 * instance from GetInstance. Add and Remove take the shared syncRoot lock, and SetMaxConnections
 * changes the cap under that same lock. Add throws a ConnectionException when connections.y() is
 * at or above maxConnections. GetSettings reads without the lock.
 */
using System;
using System.Data.Common;

namespace QuickBooksRequests
{
	internal class ConnectionRegistry {
		static ConnectionRegistry instance = new ConnectionRegistry();
		static KeyedCollection<string, MetadataCacheConnection> connections = new KeyedCollection<string, MetadataCacheConnection>();

		private ConnectionRegistry() {
		}
		public MetadataCacheConnection GetSettings(string key) {
			MetadataCacheConnection connection = null;
			connection = connections.c(key);
			return connection;
		}

		static Object syncRoot = new Object();

		public void Remove(string key) {
			bool locked = false;
			try {
				// The ref flag lets the finally block exit the monitor only if Enter actually took
				// it.
				System.Threading.Monitor.Enter(syncRoot, ref locked);
				connections.W(key);
			} 
			finally {
				if (locked)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}

		/// <summary>
		/// Default cap, read by Add before each insert.
		/// </summary>
		static int maxConnections = 255;

		public void Add(String key, MetadataCacheConnection connection) {
			bool locked = false;
			try {
				System.Threading.Monitor.Enter(syncRoot, ref locked);
				if (connections.y() >= maxConnections) {
					throw MessageFormatter.i("ConnectionException", "Too many open connections. You have configured the provider to have no more than {0} connections open at a time. Ensure that connections are closed after use.", maxConnections);
				}
				connections.e(key, connection);
			} 
			finally {
				if (locked)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}

		public static ConnectionRegistry GetInstance() {
			return instance;
		}

		public static void SetMaxConnections(int value) {
			bool locked = false;
			try {
				System.Threading.Monitor.Enter(syncRoot, ref locked);
				maxConnections = value;
			} 
			finally {
				if (locked)
				{
					System.Threading.Monitor.Exit(syncRoot);
				}
			}
		}
	}
}
