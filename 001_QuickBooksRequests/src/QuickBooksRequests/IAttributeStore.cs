/*
 * Loads entries by name either into a consumer or as a returned array.
 */
namespace QuickBooksRequests
{
  internal interface IAttributeStore
  {
    void Load(string name, IPropertyMap item, IEntryArrayConsumer consumer);

    IPropertyMap[] GetEntries(string name, IPropertyMap item);
  }
}
