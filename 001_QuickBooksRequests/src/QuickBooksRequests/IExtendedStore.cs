/*
 * Storage provider extended with path-and-name operations: write, append, read, existence checks,
 * save and restore, directory lookup, and pattern-based listing that returns path metadata.
 */
namespace QuickBooksRequests
{
  internal interface IExtendedStore : IStorageProvider
  {
    void Write(string path, string name, string content);

    void Save(string path, string name);

    void Restore(string path, string name);

    IPathMetadata[] List(string path, string pattern, string options);

    bool Exists(string path, string name);

    string Read(string path, string name);

    string GetDirectory(string path);

    void Append(string path, string name, string content);

    string E(string path, string name);

    IPathMetadata[] g(string path, string pattern, string options);
  }
}
