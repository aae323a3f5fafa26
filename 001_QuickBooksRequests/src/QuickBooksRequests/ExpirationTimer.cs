/*
 * Sweeps a TableCache in the background. Start creates a System.Threading.Timer that fires at once
 * and then every 15000 ms, removing each table whose CacheEntry3 reports expiry. A second Start is
 * ignored, and Stop disposes the timer so a later Start can make a new one.
 */
using System;
using System.Threading;
namespace QuickBooksRequests
{
	internal class ExpirationTimer {
		private TableCache cache;
		private System.Threading.Timer timer = null;
		public ExpirationTimer(TableCache owner) {
			cache = owner;
		}
		public void Start() {
			if(this.timer != null) {
				return;
			}
			this.timer = new System.Threading.Timer((TimerCallback) delegate(Object state) {
				string[] tableNames = this.cache.GetTableNames();
				foreach(string tableName in tableNames) {
					CacheEntry3 entry = this.cache.GetEntry(tableName);
					if(entry.IsExpired()) {
						this.cache.RemoveTable(tableName);
					}
				}
			}, null, 0, 15000);
		}
		public void Stop() {
			if(this.timer != null) {
				this.timer.Dispose();
			}
			this.timer = null;
		}
	}
}
