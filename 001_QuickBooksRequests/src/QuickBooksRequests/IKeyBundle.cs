/*
 * Returns three BigNumber values through first, second and third getters.
 */
namespace QuickBooksRequests
{
  internal interface IKeyBundle
  {
    BigNumber GetFirstValue();

    BigNumber GetSecondValue();

    BigNumber GetThirdValue();
  }
}
