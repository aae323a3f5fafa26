/*
 * HTTP-style client contract: callers add headers, query parameters, cookies and parameters,
 * configure the request through getter and setter pairs, then issue a verb call that returns a
 * string. Each verb comes twice, once without arguments and once taking a URL. Afterwards status
 * code, response headers, redirect target, encoding and body can be read back.
 */
using System.IO;

namespace QuickBooksRequests
{
  internal interface IFieldAccessor
  {
    /// <summary>
    /// Takes an IResponseEventSink, whose members report status, headers, cookies, body data and
    /// transferred bytes.
    /// </summary>
    void SetTransferListener(IResponseEventSink listener);

    void AddHeader(string name, string value);

    void AddQueryParameter(string name, string value);

    void AddCookie(string name, string value);

    string Get();

    string GetUrl(string url);

    string Post();

    string PostTo(string url);

    string Put();

    string PutTo(string url);

    string Delete();

    string DeleteFrom(string url);

    string Head();

    string HeadUrl(string url);

    string UploadTo(string url);

    void Reset();

    string GetResponseHeaders();

    int GetStatusCode();

    string GetRedirectUrl();

    string GetResponseEncoding();

    string ReadResponseString();

    byte[] ReadResponseBytes();

    /// <summary>
    /// Three readers expose the response body in different forms: a string, a byte array or a
    /// Stream.
    /// </summary>
    Stream ReadResponseStream();

    IKeyReference GetFiles();

    IKeyReference GetFormFields();

    string GetDomain();

    string GetPath();

    string GetHttpVersion();

    void SetHttpVersion(string value);

    string GetRequestUrl();

    void SetRequestUrl(string value);

    IKeyReference GetCookies();

    void SetCookies(IKeyReference value);

    string GetContentType();

    void SetContentType(string value);

    string GetAccept();

    void SetAccept(string value);

    string GetHost();

    void SetHost(string value);

    string GetAuthorization();

    void SetAuthorization(string value);

    /// <summary>
    /// Redirect limit is an int; whether redirects are followed at all is a separate flag set
    /// through SetFollowRedirects.
    /// </summary>
    int GetRedirectLimit();

    void SetRedirectLimit(int value);

    string GetBody();

    void SetBody(string value);

    string GetCharset();

    void SetCharset(string value);

    string GetProxyHost();

    void SetProxyHost(string value);

    string GetProxyUser();

    void SetProxyUser(string value);

    void SetCacheMode(string value);

    string GetCacheMode();

    string GetProxyAddress();

    void SetProxyAddress(string value);

    int GetPort();

    void SetPort(int value);

    void SetCertificate(string value);

    string GetCertificate();

    void SetCertPath(string value);

    string GetCertPath();

    string GetPassword();

    void SetPassword(string value);

    IKeyReference GetParameters();

    void SetParameters(IKeyReference value);

    void AddParameter(string str, string value);

    /// <summary>
    /// The timeout is expressed in whole seconds as an int.
    /// </summary>
    int GetTimeoutSeconds();

    void SetTimeoutSeconds(int value);

    string GetUsername();

    void SetUrl(string value);

    string GetFileUrl();

    void SetTargetUrl(string value);

    string GetEffectiveUrl();

    void SetUserAgent(string value);

    string GetCookie();

    bool IsFollowRedirects();

    void SetFollowRedirects(bool value);

    string GetUploadName();

    void SetUploadName(string value);
  }
}
