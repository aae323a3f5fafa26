/*
 * Markup-parser callbacks: document start and end, elements with prefix, local and qualified names
 * and an empty flag, text, comments, namespaces, entity references, doctype and processing
 * instructions.
 */
namespace QuickBooksRequests
{
  internal interface IFileSystem
  {
    void WriteEscapedText(string str);
    void OnNamespace(string str);
    void EndElement(string prefix, string localName, string qualifiedName, bool isEmpty);
    void OnComment(string str);
    void OnEntityReference(int code, string name);
    void OnDocType(string str, string[] strarr);
    void OnStartDocument(string str);
    void OnEndDocument(string str);
    void OnStartEntity(string str);
    void AppendText(string name, string text);
    void StartElement(string prefix, string localName, string qualifiedName, bool isEmpty);
    void OnProcessingInstruction(string target, string data);
  }
}
