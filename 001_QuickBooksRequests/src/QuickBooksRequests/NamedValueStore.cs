/*
 * Keeps ConnectionConfig entries built from text, keyed by the lower-cased string from each
 * entry's v(). Lookups lower-case the requested name too, so names match regardless of case. When
 * a name is absent, the typed getters return a default, which the one-argument forms fix at false,
 * -1 or an empty string. The short-named and alias methods at the end forward to these.
 */
using System;
namespace QuickBooksRequests
{
	internal class NamedValueStore {
		KeyedCollection<string, ConnectionConfig> entries = new KeyedCollection<string, ConnectionConfig>();
		public void Add(String text) {
			ConnectionConfig entry = new ConnectionConfig(text);
			entries.e(entry.v().ToLower(), entry);
		}
		public bool IsTrue(String name) {
			bool result = this.GetBool(name, false);
			return result;
		}
		public bool GetBool(String name, bool defaultValue) {
			ConnectionConfig entry = entries.c(name.ToLower());
			if(entry != null) {
				// A present entry's own t() result is returned; defaultValue applies only when the
				// name is missing.
				return entry.t();
			}
			return defaultValue;
		}
		public int GetInt(String name) {
			int result = this.GetIntOrDefault(name, -1);
			return result;
		}
		public int GetIntOrDefault(String name, int defaultValue) {
			ConnectionConfig entry = entries.c(name.ToLower());
			if(entry != null) {
				return entry.D();
			}
			return defaultValue;
		}
		public string GetString(String name) {
			string result = this.GetStringOrDefault(name, "");
			return result;
		}
		public string GetStringOrDefault(String name, String defaultValue) {
			ConnectionConfig entry = entries.c(name.ToLower());
			if(entry != null) {
				return entry.J();
			}
			return defaultValue;
		}
		/// <summary>
		/// These wrappers add no behavior: each forwards to Add, IsTrue, GetBool, GetString or
		/// GetStringOrDefault.
		/// </summary>
		public void O(String text) { this.Add(text); }
		public bool k(String name) { return this.IsTrue(name); }
		public bool IsEnabled(String name) { return this.IsTrue(name); }
		public bool GetBoolean(String name) { return this.IsTrue(name); }
		public bool R(String name, bool defaultValue) { return this.GetBool(name, defaultValue); }
		public string g(String name) { return this.GetString(name); }
		public string GetValue(String name) { return this.GetString(name); }
		public string I(String name, String defaultValue) { return this.GetStringOrDefault(name, defaultValue); }
		public string GetString(String name, String defaultValue) { return this.GetStringOrDefault(name, defaultValue); }
		public string GetDefaultValue(String name) { return this.GetString(name); }
	}
}
