using nsoftware.Sys.Internal.Public;

namespace QuickBooksRequests
{
  /// <summary>
  /// Exposes source, target and state, each typed as object.
  /// </summary>
  internal interface IObjectProvider
  {
    object GetSource();
    object GetTarget();
    object GetState();
  }
}
