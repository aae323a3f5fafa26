namespace QuickBooksRequests {
	/// <summary>
	/// Root of the components: the "Name[=Value]" configuration entry point, the
	/// synchronization object and the licence switch.
	/// </summary>
	internal abstract class IConnectorConfig : ProviderBase {
		/// <summary>
		/// Object that callers lock to synchronize access to this component.
		/// </summary>
		internal object SyncRoot = new object();

		/// <summary>
		/// The empty byte string (e.g. a server's default end-of-line: none).
		/// </summary>
		internal static readonly byte[] T = new byte[0];

		/// <summary>
		/// Whether the component is being used by a designer (no connections are made then).
		/// </summary>
		internal bool s {
			get { return System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime; }
		}

		public object GetSyncRoot() {
			return this.SyncRoot;
		}

		public void SetSyncRoot(object value) {
			this.SyncRoot = value;
		}

		/// <summary>
		/// Licence checks are never skipped.
		/// </summary>
		internal static bool SkipLicenseCheck() {
			return false;
		}

		/// <summary>
		/// Reads ("Name") or writes ("Name=Value") a configuration setting.
		/// </summary>
		public string Config(string setting) {
			return this.GetContextValue(new QueryRequest2(setting));
		}

		public string t(string setting) {
			return this.Config(setting);
		}

		public string Transform(string setting) {
			return this.Config(setting);
		}

		public string ReadText(string setting) {
			return this.Config(setting);
		}

		/// <summary>
		/// Handles one configuration setting; components override it for theirs.
		/// Unknown settings read as "".
		/// </summary>
		protected internal virtual string GetContextValue(QueryRequest2 request) {
			return "";
		}

		public int GetTextLength(string text) {
			return text == null ? 0 : text.Length;
		}
	}
}
