/*
 * Groups an alias, location, key mapping and owning query provider.
 */
namespace QuickBooksRequests
{
    internal class SourceMapping
    {
        public string Alias = null;
        public string Location = null;
        public IKeyReference Mapping = null;
        public QueryProvider Owner = null;
    }
}
