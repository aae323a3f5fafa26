/*
 * Stores a creation time from Clock.c() and reports expiry once the elapsed difference exceeds a
 * number of seconds times 1000.
 */
namespace QuickBooksRequests
{
	internal class CacheEntry3 {
		private long createdAt;
		private int lifetimeSeconds;
		public CacheEntry3(int seconds) {
			this.createdAt = Clock.c();
			lifetimeSeconds = seconds;
		}
		public bool IsExpired() {
			// A lifetime of -1 never expires.
			if(lifetimeSeconds == -1) {
				return false;
			}
			long now = Clock.c();
			return now - this.createdAt > lifetimeSeconds * 1000;
		}
		public bool IsExpiredAfter(int seconds) {
			if(seconds == -1) {
				return false;
			}
			long now = Clock.c();
			return now - this.createdAt > seconds * 1000;
		}
	}
}
