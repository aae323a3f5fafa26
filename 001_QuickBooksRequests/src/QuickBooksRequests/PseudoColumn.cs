/*
 * Holds one parsed pseudo column entry: name, table filter and kind.
 */
namespace QuickBooksRequests
{
    internal class PseudoColumn
    {
        public string Name = null;
        public string TableName = null;
        public PseudoColumnKind Kind;
    }
}
