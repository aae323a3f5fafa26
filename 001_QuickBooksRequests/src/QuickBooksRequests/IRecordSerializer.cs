/*
 * Warning sink with added callbacks for errors, server certificate authentication with an accept
 * array, TLS status, status and leveled logs.
 */
namespace QuickBooksRequests
{
  internal interface IRecordSerializer : IWarningSink
  {
    void OnError(int code, string description);
    void OnServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept);
    void OnSslStatus(string message);
    void OnStatus(string message);
    void OnLog(int level, string message);
  }
}
