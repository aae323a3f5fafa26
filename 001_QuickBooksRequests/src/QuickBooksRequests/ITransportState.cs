/*
 * Outgoing response state: headers added or replaced, status as a code or code with description,
 * content type, buffering, text writes, redirects, clearing, and a committed check.
 */
namespace QuickBooksRequests
{
  internal interface ITransportState
  {
    void AddHeader(string name, string value);

    void SetHeader(string name, string value);

    void Clear();

    void SetStatus(int code, string description);

    bool IsCommitted();

    void SetStatusCode(int code);

    int GetStatusCode();

    void SetContentType(string contentType);

    void Write(string text);

    void Redirect(string url);

    void SetBuffered(bool buffered);

    string GetContentType();

    // = GetStatusCode, SetStatusCode, SetStatus, Clear
    int y();

    void X(int code);

    void N(int code, string description);

    void D();
  }
}
