using System.Data.Common;

namespace QuickBooksRequests
{
    /// <summary>
    /// Base class for cached items handed out by CacheProvider
    /// </summary>
    internal abstract class CacheItem
    {
        protected CacheItem()
        {
        }

        /// <summary>
        /// Creates the query processor (the connection's external data source) for the given connection properties
        /// </summary>
        internal abstract DataSourceReader D(KeyedCollection<string, string> properties);
    }

    /// <summary>
    /// Holds the shared list of cached items
    /// </summary>
    internal sealed class CacheProvider
    {
        /// <summary>
        /// Static, so every caller in the process shares this one list.
        /// </summary>
        private static ItemList<CacheItem> queue = new ItemList<CacheItem>();

		/// <summary>
		/// Returns the first cached item, or null when there is none
		/// </summary>
		/// <returns></returns>
        public static CacheItem GetCurrent()
        {	
			// Returns null unless I() is positive, so callers must test for null before use.
			return queue.I() > 0 ? queue.W(0) : null;
        }		
    }
}
