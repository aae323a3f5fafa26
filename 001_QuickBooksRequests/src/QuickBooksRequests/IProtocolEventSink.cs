/*
 * Server protocol events layered on the TLS events of ISslEventSink: authorization, connect and
 * disconnect, connection requests, errors, status, requests, responses and headers, most of them
 * keyed by an id.
 */
namespace QuickBooksRequests
{
  internal interface IProtocolEventSink : ISslEventSink
  {
    /// <summary>
    /// Accept lets the handler pass its decision back through the array it shares with the caller.
    /// </summary>
    void FireAuthorization(string Id, int Status, string Description, string Username, bool[] Accept);

    void FireConnected(string ConnectionId, int StatusCode, string Description);

    void FireConnectionRequest(string Address, int Status, bool[] Accept);

    void FireDisconnected(string ConnectionId, int StatusCode, string Description);

    void FireError(string ConnectionId, int ErrorCode, string Description);

    void FireStatus(string Id, string Status);

    void FireRequest(string Id, int Status, string Description);

    void FireResponse(string Id, int Status, string Description);

    void FireHeader(string Id, string Header, string ParsedValue);
  }
}
