using System.Threading;

namespace QuickBooksRequests
{
	// Root of the components and of the provider settings: the cultures of the component (those of the thread that
	// made it, unless handed on, as a server does to its connections; its worker threads take them over), the wait
	// of a caller for the component's worker, and the level constants that ProviderSettings sets.
	internal abstract class ProviderBase
	{
		protected static int f, w, m;

		private string cultureName = Thread.CurrentThread.CurrentCulture.Name;
		private string uiCultureName = Thread.CurrentThread.CurrentUICulture.Name;

		// The culture name ("" for the invariant culture).
		public string K()
		{
			return this.cultureName;
		}

		public void c(string name)
		{
			this.cultureName = name ?? "";
		}

		// The UI culture name.
		public string M()
		{
			return this.uiCultureName;
		}

		public void W(string name)
		{
			this.uiCultureName = name ?? "";
		}

		// Waits up to milliseconds for the component's worker. A caller holding the component's lock (its
		// SyncRoot) lets go of it meanwhile, so that the worker can run and wake it.
		public void gw(int milliseconds)
		{
			object root = this is IConnectorConfig ? ((IConnectorConfig)this).SyncRoot : this;
			if (Monitor.IsEntered(root))
			{
				Monitor.Wait(root, milliseconds);
			}
			else
			{
				Thread.Sleep(milliseconds);
			}
		}
	}
}
