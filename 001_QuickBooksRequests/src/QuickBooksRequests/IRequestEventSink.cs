/*
 * Change-set notifications: begin and end per key, row insert, change and delete entries, and
 * coded info messages.
 */
namespace QuickBooksRequests
{
  internal interface IRequestEventSink
  {
    void BeginChangeSet(string key, IDataTable table, bool subscript);
    void EndChangeSet(string key, bool subscript);
    void LogRowInsert(string str, IResultSet2 row);
    void LogRowChange(string str, IResultSet2 row);
    void LogDelete(string str, IResultSet2 row);
    void LogInfo(int code, string message);
  }
}
