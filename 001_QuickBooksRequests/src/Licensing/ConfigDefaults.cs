using System;
using System.Security.Cryptography;
using System.Text;

namespace QuickBooksRequests {
	/// <summary>
	/// The node id of this machine, as the About page and the "NodeID" setting show it.
	/// </summary>
	internal static class ConfigDefaults {
		/// <summary>
		/// Eight hex digits taken from the MD5 hash of the machine name.
		/// </summary>
		public static string GetNodeId() {
			using (MD5 md5 = MD5.Create()) {
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
				return BitConverter.ToString(hash, 0, 4).Replace("-", "");
			}
		}

		public static string R() {
			return GetNodeId();
		}
	}
}
