/*
 * Enumerable collection of property maps with cursor access through MoveTo, Current, First and
 * HasMore, binding to a document model, an error slot, and paging by page size, offset and limit.
 */
using System.Collections.Generic;

namespace QuickBooksRequests
{
  internal interface IEntryCollection : IEnumerable<IPropertyMap>, System.Collections.IEnumerable
  {
    bool IsEmpty();
    bool MoveTo(int index);
    IPropertyMap Current();
    void Bind(IDocumentModel model);
    void Clear();
    void SetError(FileReadException error);
    IPropertyMap First();
    bool HasMore();
    int GetPageSize();
    void SetPageSize(int value);
    int GetOffset();
    void SetOffset(int value);
    int GetLimit();
    void SetLimit(int value);
  }
}
