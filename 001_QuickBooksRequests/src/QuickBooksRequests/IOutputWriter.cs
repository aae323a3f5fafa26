/*
 * Markup callbacks close to IFileSystem's: document start and end, doctype, comments, entity
 * references, processing instructions, attributes, appended values and decoded bytes, with two
 * element-level calls taking prefix, local and qualified names and an empty flag.
 */
namespace QuickBooksRequests
{
  internal interface IOutputWriter
  {
    void AppendDecodedBytes(byte[] str);

    void OnStartDocument(string str);

    void StoreCapturedValue(string str, string localName, string qualifiedName, bool isEmpty);

    void OnEndDocument(string str);

    void OnEntityReference(int code, string name);

    void OnDocType(string str, string[] strarr);

    void OnComment(string str);

    void OnProcessingInstruction(string str);

    void OnEvdeFen(string str);

    void AppendValue(string name, string value);

    void MatchesPath(string str, string localName, string qualifiedName, bool isEmpty);

    void OnAttribute(string name, string value);
  }
}
