/*
 * Path navigator that can also return its result set.
 */
namespace QuickBooksRequests
{
  internal interface IPathWalker : IPathNavigator
  {
    IResultSet GetResults();
  }
}
