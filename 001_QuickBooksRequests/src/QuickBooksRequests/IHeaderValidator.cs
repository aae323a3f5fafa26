/*
 * Checks a header string against a channel token and returns a bool.
 */
namespace QuickBooksRequests
{
  internal interface IHeaderValidator
  {
    bool Validate(IChannelToken token, string header);
  }
}
