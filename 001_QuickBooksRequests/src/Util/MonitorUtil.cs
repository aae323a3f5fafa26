/*
 * Thin wrappers over Activator.CreateInstance, Monitor.Wait and Monitor.PulseAll.
 */
using System;
using System.Threading;

namespace QuickBooksRequests
{
	// Port of Java's Object.wait/notifyAll and Class.newInstance.
	internal static class MonitorUtil
	{
		public static object F(Type type)
		{
			return Activator.CreateInstance(type);
		}

		public static void e(object monitor, int milliseconds)
		{
			// The caller must hold the monitor's lock, or Monitor.Wait throws
			// SynchronizationLockException.
			Monitor.Wait(monitor, milliseconds);
		}

		public static void c(object monitor)
		{
			Monitor.PulseAll(monitor);
		}
	}
}
