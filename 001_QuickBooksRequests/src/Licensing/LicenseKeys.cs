using System;
using System.ComponentModel;

namespace QuickBooksRequests {
	/// <summary>
	/// Runtime keys of the connection (product 1) and of the Remote Connector (product 14).
	/// No licence is installed and no key is made or accepted: callers get no key and every
	/// runtime key is refused.
	/// </summary>
	internal static class LicenseKeys {
		/// <summary>
		/// Checks a runtime key: refuses every key with the licence error of the type.
		/// </summary>
		public static void Validate(int product, Type type, string runtimeKey, ref int daysLeft) {
			throw new LicenseException(type);
		}

		/// <summary>
		/// The runtime key derived from the installed licence: null, none is installed.
		/// </summary>
		public static string Generate(int product, Type type, ref int daysLeft) {
			return null;
		}

		public static string GetRuntimeKey(int product, Type type, ref int daysLeft) {
			return Generate(product, type, ref daysLeft);
		}

		public static string e(int product, Type type, ref int daysLeft) {
			return Generate(product, type, ref daysLeft);
		}

		/// <summary>
		/// The serial number of the installed licence and its node portion (left 0): null, none is installed.
		/// </summary>
		public static string d(int product, string licence, ref int nodePortion, ref string serial, bool check) {
			return null;
		}
	}
}
