/*
 * Holds one cached value with the Clock.c() reading taken when stored, and tests whether that
 * reading has aged past a limit.
 */
namespace QuickBooksRequests {
    /*
     * Class CacheEntry2
     */
    internal sealed class CacheEntry2 {
        public long Timestamp = 0;
        public object Value = null;

        public bool IsExpired(int limit) {
            long timePassed = Clock.c() - Timestamp;
            // The limit is scaled by 1000 in long arithmetic, so a limit of 30 is compared against
            // 30000.
            bool timePassedExceeds = timePassed > ((long) limit * 1000);
            return timePassedExceeds;
        }
    }
}
