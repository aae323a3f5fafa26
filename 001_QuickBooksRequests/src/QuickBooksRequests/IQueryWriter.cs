/*
 * Formats an item's columns and returns text through GetText.
 */
namespace QuickBooksRequests
{
  internal interface IQueryWriter
  {
    string Format(IPropertyMap item, string[] columns);
    string GetText();
  }
}
