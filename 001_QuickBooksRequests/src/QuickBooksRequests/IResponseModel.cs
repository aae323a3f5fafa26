/*
 * Accessors for an incoming request: method, path, protocol, host, URL, headers, query values,
 * cookies, form fields, files, server variables, parameters, user, body stream and content length;
 * SetPath is the only member that changes it.
 */
namespace QuickBooksRequests
{
  internal interface IResponseModel
  {
    bool IsSecure();
    bool HasHeader(string name);
    string GetMethod();
    string[] GetHeaderNames();
    string GetHeader(string name);
    string GetPath();
    string[] GetQueryNames();
    string GetQueryValue(string name);
    string GetQueryString();
    string GetContentType();
    string GetProtocol();
    string GetCookie(string name);
    string[] GetCookieNames();
    int GetContentLength();
    string GetHost();
    string GetUrl();
    string GetRemoteAddress();
    string GetUserAgent();
    FeedStream GetBody();
    string GetFormValue(string name);
    string[] GetFormNames();
    string[] GetFormValues(string name);
    string GetServerVariable(string name);
    string GetParameter(string name);
    string[] GetFileNames();
    string[] GetParameterNames();
    string GetUser();
    string GetVersion();
    void SetPath(string path);
  }
}
