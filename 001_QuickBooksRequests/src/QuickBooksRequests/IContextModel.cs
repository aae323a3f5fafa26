namespace QuickBooksRequests
{
  internal interface IContextModel
  {
    string GetId();

    IResponseModel GetRequest();

    ITransportState GetTransport();

    IHeaderCollection GetHeaders();

    string GetName();

    bool IsActive();

    bool HasItem(string name);

    string GetItem(string name);
  }
}
