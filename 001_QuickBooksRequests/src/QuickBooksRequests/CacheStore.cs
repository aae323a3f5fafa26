/*
 * Caches query results in three separate keyed collections, one holding ItemList<IPropertyMap>
 * slot lists and two holding single IPropertyMap values. Each Set call wraps the value in a
 * CacheEntry2 stamped with Clock.c() under the uppercased key. Each Get call uppercases the key
 * the same way and returns null when no entry comes back or the entry has expired. Expiry is
 * checked against the limit the caller passes at read time, so reading does not discard anything.
 * PruneAll runs PruneExpired over all three collections.
 */
using System;

using QuickBooksRequests;

namespace QuickBooksRequests {
    /*
     * Class CacheStore
     */
    internal sealed class CacheStore {
        /// <summary>
        /// The same uppercased key can exist independently in slotCache, valueCache and altCache.
        /// </summary>
        private KeyedCollection<string, CacheEntry2> slotCache = new KeyedCollection<string, CacheEntry2>();
        private KeyedCollection<string, CacheEntry2> valueCache = new KeyedCollection<string, CacheEntry2>();
        private KeyedCollection<string, CacheEntry2> altCache = new KeyedCollection<string, CacheEntry2>();

        /// <summary>
        /// Walks the keys from W() and calls W(key) for each entry that IsExpired reports against
        /// the given seconds.
        /// </summary>
        private void PruneExpired(KeyedCollection<string, CacheEntry2> _this, int expiryTimeInSeconds) {
            KeyIterator en = _this.W();

            while (en.Pr()) {
                string key = (string) en.Ph();
                CacheEntry2 cacheInfo = (CacheEntry2) _this.c(key);

                // With expiryTimeInSeconds 60, an entry stamped 70000 Clock units earlier is
                // expired, because 70000 exceeds 60000.
                bool expired = cacheInfo.IsExpired(expiryTimeInSeconds);

                if (expired) {
                    _this.W(key);
                }
            }
        }

        /// <summary>
        /// Uppercasing makes "abc" and "ABC" resolve to one entry.
        /// </summary>
        public ItemList<IPropertyMap> GetSlot(string key, int expiryTimeInSeconds) {
            // Lookup the cache
            CacheEntry2 cacheInfo = (CacheEntry2) slotCache.c(key.ToUpper());

            // An expired entry yields null here but stays in slotCache until PruneAll runs.
            if (cacheInfo == null || cacheInfo.IsExpired(expiryTimeInSeconds)) {
                return null;
            } else {
                // A stored null value returns null, the same as a miss.
                return (ItemList<IPropertyMap>) cacheInfo.Value;
            }
        }

        public void SetSlot(string key, ItemList<IPropertyMap> value) {
            // Add the value to cache
            CacheEntry2 newCacheInfo = new CacheEntry2();

            newCacheInfo.Value = value;
            // The stamp is taken when the entry is created, so its age is counted from this call.
            newCacheInfo.Timestamp = Clock.c();

            slotCache.e(key.ToUpper(), newCacheInfo);
        }

        public IPropertyMap GetValue(string key, int expiryTimeInSeconds) {
            // Lookup the cache
            CacheEntry2 cacheInfo = (CacheEntry2) valueCache.c(key.ToUpper());

            if (cacheInfo == null || cacheInfo.IsExpired(expiryTimeInSeconds)) {
                return null;
            } else {
                return (IPropertyMap) cacheInfo.Value;
            }
        }

        public void SetValue(string key, IPropertyMap value) {
            // Add the value to cache
            CacheEntry2 newCacheInfo = new CacheEntry2();

            newCacheInfo.Value = value;
            newCacheInfo.Timestamp = Clock.c();

            valueCache.e(key.ToUpper(), newCacheInfo);
        }

        public IPropertyMap GetAlt(string key, int expiryTimeInSeconds) {
            // Lookup the cache
            CacheEntry2 cacheInfo = (CacheEntry2) altCache.c(key.ToUpper());

            if (cacheInfo == null || cacheInfo.IsExpired(expiryTimeInSeconds)) {
                return null;
            } else {
                return (IPropertyMap) cacheInfo.Value;
            }
        }

        public void SetAlt(string key, IPropertyMap value) {
            // Add the value to cache
            CacheEntry2 newCacheInfo = new CacheEntry2();

            newCacheInfo.Value = value;
            newCacheInfo.Timestamp = Clock.c();

            altCache.e(key.ToUpper(), newCacheInfo);
        }

        /// <summary>
        /// One expiry applies to all three collections.
        /// </summary>
        public void PruneAll(int expiryTimeInSeconds) {
            this.PruneExpired(slotCache, expiryTimeInSeconds);
            this.PruneExpired(this.valueCache, expiryTimeInSeconds);
            this.PruneExpired(altCache, expiryTimeInSeconds);
        }
    }
}
