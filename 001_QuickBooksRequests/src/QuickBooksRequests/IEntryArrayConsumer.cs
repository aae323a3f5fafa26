/*
 * Receives a batch of property-map entries as one array.
 */
namespace QuickBooksRequests
{
  internal interface IEntryArrayConsumer
  {
    void Consume(IPropertyMap[] entries);
  }
}
