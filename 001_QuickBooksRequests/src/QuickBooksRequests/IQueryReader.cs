/*
 * Formats items as text from chosen columns, formats their keys, and supplies header and footer
 * strings.
 */
namespace QuickBooksRequests
{
  internal interface IQueryReader
  {
    string Format(IPropertyMap item, string[] columns);

    string FormatKey(IPropertyMap item);

    string GetHeader();

    string GetFooter();

    // = Format, FormatKey, GetFooter
    string Z(IPropertyMap item, string[] columns);

    string YX(IPropertyMap item);

    string Yr();
  }
}
