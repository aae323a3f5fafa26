/*
 * Abstracts file storage: read or write streams opened by path and name with a sharing flag,
 * renaming, deleting, directory creation, file names and last-modified values.
 */
using System.IO;

namespace QuickBooksRequests
{
  internal interface IStorageProvider
  {
    Stream OpenRead(string path, string name, bool shared);

    Stream OpenWrite(string path, string name, bool shared);

    void Rename(string source, string target);

    void Delete2(string path);

    void CreateDirectory(string path);

    string GetFileName(string path);

    long GetLastModified(string path);
  }
}
