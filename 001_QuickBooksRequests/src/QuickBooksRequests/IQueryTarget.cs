/*
 * Table-oriented target: prepares a table, updates a column, builds a string from columns with
 * values, an item or a filter, and fetches or stores items by key.
 */
namespace QuickBooksRequests
{
  internal interface IQueryTarget
  {
    void Prepare(string table);

    void Update(string table, string column, string value);

    string Build(string table, string[] columns, string[] values);

    string Build(string table, IPropertyMap item, string[] columns);

    string Build(string table, string filter, string[] columns);

    IPropertyMap Fetch(string key);

    void Store(string key, IPropertyMap item);

    IPropertyMap Yg(string name);
  }
}
