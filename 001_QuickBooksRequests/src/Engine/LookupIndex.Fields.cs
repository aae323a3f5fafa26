/*
 * Holds LookupIndex state: one static map of keyed collections shared by every instance, plus each
 * instance's own entries.
 */
namespace QuickBooksRequests
{
    internal partial class LookupIndex
    {
        private static KeyedCollection<string, KeyedCollection<string, string>> sharedMaps;

        private KeyedCollection<string, string> entries = new KeyedCollection<string, string>();

        /// <summary>
        /// Being private, only code inside LookupIndex can create instances.
        /// </summary>
        private LookupIndex()
        {
        }
    }
}
