using System.Security.Cryptography.X509Certificates;

namespace QuickBooksRequests
{
  /// <summary>
  /// Writes or removes a string at an integer position.
  /// </summary>
  internal interface IIndexedWriter
  {
    void Write(int index, string value);
    void Remove(int index);
  }
}
