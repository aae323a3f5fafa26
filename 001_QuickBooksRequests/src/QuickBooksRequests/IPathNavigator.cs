/*
 * Steps to a named child navigator or resolves a name and arity to a TypeBinding.
 */
namespace QuickBooksRequests
{
  internal interface IPathNavigator
  {
    IPathNavigator Navigate(string name);

    TypeBinding Resolve(string name, int arity);

    IPathNavigator Pf(string name);

    TypeBinding Ps(string name, int arity);
  }
}
