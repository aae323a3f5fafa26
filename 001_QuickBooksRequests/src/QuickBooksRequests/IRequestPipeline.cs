/*
 * Handles a single document model or a whole list of property maps.
 */
namespace QuickBooksRequests
{
  internal interface IRequestPipeline
  {
    void Handle(IDocumentModel model);

    void HandleAll(ItemList<IPropertyMap> items);
  }
}
