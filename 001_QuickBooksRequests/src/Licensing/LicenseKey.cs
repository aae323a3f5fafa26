using System;
using System.ComponentModel;
using System.Text;

namespace QuickBooksRequests {
	/// <summary>
	/// The licence object that the license providers hand to LicenseManager: the saved
	/// runtime key ("key\0" bytes), or no key.
	/// </summary>
	internal sealed class LicenseKey : SavedKeyLicense {
		public LicenseKey(byte[] keyBytes) : base(keyBytes == null ? null : Encoding.Default.GetString(keyBytes).Split('\0')[0]) {}
	}

	/// <summary>
	/// Base of LicenseKey, which may not declare License's LicenseKey property under its own name.
	/// </summary>
	internal abstract class SavedKeyLicense : License {
		private string key;

		protected SavedKeyLicense(string key) {
			this.key = key;
		}

		public override string LicenseKey {
			get { return this.key; }
		}

		public override void Dispose() {
			this.key = null;
		}
	}
}
