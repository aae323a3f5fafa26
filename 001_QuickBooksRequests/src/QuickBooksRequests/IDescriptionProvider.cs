/*
 * Supplies descriptive property names and a flag telling whether to serialize.
 */
namespace QuickBooksRequests
{
  internal interface IDescriptionProvider
  {
    string[] GetDescriptiveProps();

    bool GetShouldSerialize();
  }
}
