/*
 * Records imports by name, alias and source, and resolves a name plus arity to a TypeBinding.
 */
namespace QuickBooksRequests
{
  internal interface IDirectoryEntry
  {
    void AddImport(string name, string alias, string source);

    TypeBinding Resolve(string name, int arity);
  }
}
