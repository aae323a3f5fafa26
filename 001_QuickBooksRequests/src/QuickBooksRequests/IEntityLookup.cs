/*
 * Evaluates a FunctionCall2 to a string and reports whether it is aggregate.
 */
namespace QuickBooksRequests
{
  internal interface IEntityLookup
  {
    string EvaluateCall(FunctionCall2 call);

    bool IsAggregate(FunctionCall2 call);
  }
}
