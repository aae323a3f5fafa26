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

    // the response (= GetTransport)
    ITransportState w();

    // the physical path of a virtual ("~/...") path
    string e(string path);

    // makes this the context of the running request
    void Activate();
  }
}
