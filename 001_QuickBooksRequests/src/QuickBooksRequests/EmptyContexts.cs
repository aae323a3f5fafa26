/*
 * Supplies a factory whose CreateEmpty always returns null instead of a context.
 */
using QuickBooksRequests;

namespace QuickBooksRequests {
  internal static class EmptyContexts {
    public static IContextModel CreateEmpty() {
      return null;
    }
  }
}
