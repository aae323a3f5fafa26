using System;

namespace QuickBooksRequests
{
	// The members of the connection session that QuickBooksConnection and the readers call under their names.
	internal partial class MetadataCacheConnection
	{
		// The external query processor, made by the current CacheProvider when the QueryProcessor setting is on;
		// schema requests and transaction-cached statements go to it.
		internal DataSourceReader td = null;

		// Whether the running command was cancelled; each new reader clears it.
		internal bool Cancelled = false;

		public void ProviderSetting(string name, string value)
		{
			this.SetProperty(name, value);
		}

		public string GetValue(string name)
		{
			return this.GetProperty(name);
		}

		// A connection property, null when it is not set.
		public string GetString(string name)
		{
			return this.GetStringProperty(name, null);
		}

		public bool IsConnected()
		{
			return this.IsOpen();
		}

		// Handles a Config() setting of the connection.
		public string Config(ConnectionConfig setting)
		{
			return this.ResolveOAuthProperty(setting);
		}

		// Sets the isolation level (System.Data.IsolationLevel values) of the transaction to begin.
		public void BeginTransaction(int isolationLevel)
		{
			this.SetIsolationLevel(isolationLevel);
		}

		// Begins the transaction.
		public void ApplyTransaction()
		{
			this.BeginTransaction();
		}

		public void EndTransaction()
		{
			this.CommitTransaction();
		}

		public void CancelTransaction()
		{
			this.RollbackTransaction();
		}

		// Releases an open session from a finalizer: no scripts run and nothing is thrown.
		public void Destroy()
		{
			try
			{
				if (this.opened)
				{
					this.ReleaseSession();
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
