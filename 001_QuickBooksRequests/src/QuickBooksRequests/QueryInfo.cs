/*
 * Holds a Name and a Value as two internal string fields.
 */
using QuickBooksRequests;

namespace QuickBooksRequests
{
    class QueryInfo
    {
        internal string Name, Value;
    }

}
