using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Data.CData.QuickBooks;
using QuickBooksRequests;
using Xunit;

namespace BackEnd.Tests {
  // The Remote Connector path: the provider's qbXML components posting to a connector (QbSyncSession with a URL,
  // RemoteConnectorClient), and the connector server (QuickBooksConnectorServer, the Qbconnector component's
  // core) answering them through the QuickBooks stand-in.
  public class RemoteConnectorTests {
    /// <summary>
    /// These are written out at qbXML 6.0, so the X-QBXMLVersion header, checksum and length can be
    /// compared with fixed text.
    /// </summary>
    private const string AccountQuery = "<?xml version=\"1.0\"?><?qbxml version=\"6.0\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><AccountQueryRq/></QBXMLMsgsRq></QBXML>";
    private const string AccountAdd = "<?xml version=\"1.0\"?><?qbxml version=\"6.0\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><AccountAddRq><AccountAdd><Name>Petty Cash</Name><AccountType>Bank</AccountType></AccountAdd></AccountAddRq></QBXMLMsgsRq></QBXML>";
    private const string AccountResponse = "<?xml version=\"1.0\" ?><QBXML><QBXMLMsgsRs><AccountQueryRs statusCode=\"0\" statusSeverity=\"Info\" statusMessage=\"Status OK\"/></QBXMLMsgsRs></QBXML>";

    [Fact]
    public async Task RemoteRequestPostsTheQbxmlWithTheConnectorHeaders() {
      // Listen uses port 0, so the system picks a free port, which Port reads back.
      TcpListener listener = Listen();
      // The reply is HTTP/1.0 with no Content-Length, so the body runs until the close. Its
      // trailing CRLF must not reach the answer, because the assert expects AccountResponse
      // exactly.
      Task<string> received = AnswerOnce(listener, "HTTP/1.0 200 OK\r\nContent-Type: text/plain\r\n\r\n" + AccountResponse + "\r\n");
      // Settings are separated by spaces here. The company path is quoted so it stays one value.
      string answer = SendRawXml("URL=http://127.0.0.1:" + Port(listener) + "/ User=alice Password=secret ApplicationName=Books CompanyFile='C:\\co.qbw'", AccountQuery);
      string request = await received;
      Assert.StartsWith("POST / HTTP/1.1\r\n", request);
      // The checksum covers the exact body. Content-Length equals its character count, which is
      // its byte count for this ASCII text.
      foreach (string header in new[] { "Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("alice:secret")), "X-AcctSyncVersion: 1.0.2",
          "X-AcctSyncInteractionType: 0", "X-AcctSyncApplicationName: Books", "X-AcctSyncCompanyFile: C:\\co.qbw", "X-QBXMLVersion: 6.0",
          "X-AcctSyncMIC: " + Checksum.ComputeChecksum(AccountQuery), "Content-Length: " + AccountQuery.Length }) {
        // The surrounding CRLFs make each match a whole header line, not a prefix of a longer one.
        Assert.Contains("\r\n" + header + "\r\n", request);
      }
      Assert.EndsWith("\r\n\r\n" + AccountQuery, request);
      Assert.Equal(AccountResponse, answer);
    }

    // The connection string's settings reach the session (QbSyncSession) and go out with the request (through the
    // table operation's ConnectionHelper.ApplyConnectionSettings, which takes a URL or a company file, not both).
    [Fact]
    public void ConnectionStringSettingsReachTheSessionsRequest() {
      string request = Sent(url => {
        using (QuickBooksConnection cnn = new QuickBooksConnection("URL=" + url + ";User=alice;Password=secret;ApplicationName=Books;Timeout=20")) {
          cnn.Open();
          new QuickBooksCommand("SELECT * FROM CompanyInfo", cnn).ExecuteReader();
        }
      });
      foreach (string header in new[] { "Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("alice:secret")),
          "X-AcctSyncApplicationName: Books" }) {
        Assert.Contains("\r\n" + header + "\r\n", request);
      }
      Assert.Contains("<HostQueryRq/>", request);
    }

    /// <summary>
    /// A status with a reason after "Server Error: " must surface as that reason alone. A plain
    /// status like "404 Not Found" surfaces whole.
    /// </summary>
    [Theory]
    [InlineData("517 Server Error: Could not start QuickBooks.", "Could not start QuickBooks.")]
    [InlineData("404 Not Found", "404 Not Found")]
    public async Task RemoteHttpErrorSurfacesAsTheProvidersException(string status, string message) {
      TcpListener listener = Listen();
      Task<string> received = AnswerOnce(listener, "HTTP/1.0 " + status + "\r\nConnection: close\r\n\r\n");
      InteropException error = Assert.Throws<InteropException>(() => SendRawXml("URL=http://127.0.0.1:" + Port(listener) + "/ User=alice Password=secret", AccountQuery));
      Assert.Equal(message, error.Message);
      // This is awaited last, so the listener has taken its request and stopped before the test
      // ends.
      await received;
    }

    [Fact]
    public void ConnectorServerAnswersAnAuthorizedUserThroughQuickBooks() {
      string company = CopyCompany();
      Qbconnector connector = new Qbconnector();
      string events = "";
      // Both handlers append to one string, so the assert also fixes their order: authorization,
      // then response.
      connector.OnAuthorization += (sender, e) => events += "authorization " + e.User + " " + e.Accept + ";";
      connector.OnResponse += (sender, e) => events += "response " + e.UserIndex + " " + e.Response.Contains("statusCode=\"0\"") + ";";
      // The connector is passed as the server's owner, so its events fire.
      QuickBooksConnectorServer server = StartServer(company, null, connector);
      try {
        string answer = SendRawXml(ServerUrl(server, "http", "alice", "secret"), AccountAdd);
        Assert.Contains("<AccountAddRs statusCode=\"0\"", answer);
        // The add must reach the company file on disk, not only the answer.
        Assert.Contains("<Name>Petty Cash</Name>", File.ReadAllText(company));
        // the server fires Response after it has sent the answer
        System.Threading.SpinWait.SpinUntil(() => events.Contains("response"), 5000);
        // UserIndex 0 is the only account StartServer adds.
        Assert.Equal("authorization alice True;response 0 True;", events);
      } finally {
        server.Shutdown();
      }
    }

    [Theory]
    [InlineData("bob", "secret", false, "401 Authorization Required")]
    [InlineData("alice", "wrong", false, "401 Authorization Required")]
    [InlineData("alice", "secret", true, "403 Forbidden")]
    [InlineData("\\rclocaladmin\\", "", false, "401 Authorization Required")]
    public void ConnectorServerRefusesUnauthorizedRequests(string user, string password, bool readOnly, string refusal) {
      string company = CopyCompany();
      QuickBooksConnectorServer server = StartServer(company, null);
      try {
        // ReadOnly[0] applies to that account. A read-only account still authenticates, but its
        // add gets 403; a wrong name or password gets 401.
        server.Config("ReadOnly[0]=" + readOnly);
        InteropException error = Assert.Throws<InteropException>(() => SendRawXml(ServerUrl(server, "http", user, password), AccountAdd));
        Assert.Equal(refusal, error.Message);
        // A refused request must leave the company file unchanged.
        Assert.DoesNotContain("Petty Cash", File.ReadAllText(company));
      } finally {
        server.Shutdown();
      }
    }

    [OpensslTheory]
    [InlineData(CertStoreTypes.cstPEMKeyFile)]
    [InlineData(CertStoreTypes.cstPFXFile)]
    public void ConnectorServerAnswersOverSslWithItsCertificate(CertStoreTypes storeType) {
      string company = CopyCompany();
      Certificate certificate = MakeCertificate(company, storeType);
      QuickBooksConnectorServer server = StartServer(company, certificate);
      try {
        string url = ServerUrl(server, "https", "alice", "secret");
        Assert.Contains("<AccountQueryRs statusCode=\"0\"", SendRawXml(url, AccountQuery, certificate.Encoded));
        // The same URL fails on trust when the certificate is not passed, so success above depends
        // on accepting it explicitly.
        Assert.Contains("TrustFailure", Assert.Throws<InteropException>(() => SendRawXml(url, AccountQuery)).Message);
      } finally {
        server.Shutdown();
      }
    }

    // A connection's SSLAcceptServerCert reaches the table operation (ApplyConnectionSettings hands it on as
    // SSLServerCert), so the connector's answer to the operation's first request (the HostQueryRq) is taken over SSL.
    [OpensslTheory]
    [InlineData(CertStoreTypes.cstPEMKeyFile)]
    public void ConnectionAcceptsTheConnectorsCertificate(CertStoreTypes storeType) {
      string company = CopyCompany();
      Certificate certificate = MakeCertificate(company, storeType);
      Qbconnector connector = new Qbconnector();
      string answers = "";
      connector.OnResponse += (sender, e) => answers += e.Response;
      QuickBooksConnectorServer server = StartServer(company, certificate, connector);
      try {
        using (QuickBooksConnection cnn = new QuickBooksConnection("URL=https://127.0.0.1:" + server.GetLocalPort() + "/;User=alice;Password=secret;Timeout=20;SSLAcceptServerCert='" + certificate.Encoded + "'")) {
          cnn.Open();
          // Any exception is ignored here. The check is the connector's answer, captured through
          // OnResponse.
          Record.Exception(() => new QuickBooksCommand("SELECT * FROM CompanyInfo", cnn).ExecuteReader());
        }
        // Response fires after the answer is sent, so the test waits up to 5 seconds for it.
        System.Threading.SpinWait.SpinUntil(() => answers.Contains("<HostQueryRs statusCode=\"0\""), 5000);
        Assert.Contains("<HostQueryRs statusCode=\"0\"", answers);
      } finally {
        server.Shutdown();
      }
    }

    // A certificate for 127.0.0.1 made by openssl, with its key, beside the company file.
    private static Certificate MakeCertificate(string company, CertStoreTypes storeType) {
      // Key and store files sit beside the company, in that call's own temporary folder.
      string key = company + ".key", store;
      Certificate certificate;
      // The loop makes a new key until the certificate carries its private key; see MonoRefuses.
      do {
        // -nodes leaves the key unencrypted, so the PEM store needs no password to read.
        Openssl("req -x509 -newkey rsa:2048 -nodes -subj /CN=127.0.0.1 -days 1 -keyout \"" + key + "\" -out \"" + (store = company + ".pem") + "\"");
        if (storeType == CertStoreTypes.cstPFXFile) {
          // The PFX is protected with "test", the password passed to Certificate below.
          Openssl("pkcs12 -export -legacy -in \"" + store + "\" -inkey \"" + key + "\" -passout pass:test -out \"" + (store = company + ".pfx") + "\"");
        } else {
          // A PEM key-file store holds the certificate and its key in one file.
          File.AppendAllText(store, File.ReadAllText(key));
        }
        certificate = new Certificate(storeType, store, "test", "*");
      } while (MonoRefuses(certificate));
      return certificate;
    }

    // Mono cannot join to a certificate (CopyWithPrivateKey) an RSA key one of whose private numbers, padded to its length,
    // starts with a zero byte before a byte below 0x80 (it writes the number as a non-minimal DER integer, which its
    // BoringSSL refuses): the PEM certificate comes without its key and the server's handshake fails. Such a key is made again.
    private static bool MonoRefuses(Certificate certificate) {
      return !certificate.Unwrap().ToX509().HasPrivateKey;
    }

    private static void Openssl(string arguments) {
      // Stderr is redirected so a failure's text becomes the assert message.
      using (Process openssl = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true })) {
        // Stderr is read to the end before WaitForExit. Waiting first can block if openssl fills
        // the pipe.
        string errors = openssl.StandardError.ReadToEnd();
        openssl.WaitForExit();
        Assert.True(openssl.ExitCode == 0, errors);
      }
    }

    // Sends raw qbXML as the provider does (QueueBridge over ListRequest), accepting the given server certificate.
    private static string SendRawXml(string connectionString, string xml, string acceptedCertificate = null) {
      QueueBridge bridge = new QueueBridge();
      // Settings are space-separated, so Timeout is joined with a space.
      bridge.SetMiddle(connectionString + " Timeout=20");
      if (acceptedCertificate != null) {
        bridge.TransformText("SSLAcceptServerCert=" + acceptedCertificate);
      }
      return bridge.Lookup(xml);
    }

    // The request that a call sends to a listener on 127.0.0.1 (the call is given its URL), answered with an HTTP error.
    internal static string Sent(Action<string> send) {
      TcpListener listener = Listen();
      Task<string> received = AnswerOnce(listener, "HTTP/1.0 500 Test\r\nConnection: close\r\n\r\n");
      // The call is expected to fail on the 500 answer, and its exception is ignored.
      Record.Exception(() => send("http://127.0.0.1:" + Port(listener) + "/"));
      // If nothing arrives within 20 seconds, stopping the listener ends AnswerOnce's pending
      // accept.
      if (!received.Wait(20000)) {
        listener.Stop();
        Assert.Fail("Nothing was sent.");
      }
      return received.Result;
    }

    // The URL of a port on 127.0.0.1 where nothing listens.
    internal static string ClosedUrl() {
      TcpListener listener = Listen();
      // The port is read after Stop, which frees it, so a connection there is refused.
      listener.Stop();
      return "http://127.0.0.1:" + Port(listener) + "/";
    }

    private static TcpListener Listen() {
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      return listener;
    }

    private static int Port(TcpListener listener) {
      return ((IPEndPoint) listener.LocalEndpoint).Port;
    }

    // Takes one HTTP request, answers it with the reply and returns the request as received.
    private static Task<string> AnswerOnce(TcpListener listener, string reply) {
      return Task.Run(() => {
        try {
          using (TcpClient client = listener.AcceptTcpClient())
          using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8)) {
            StringBuilder request = new StringBuilder();
            int length = 0;
            // Headers end at the first empty line. Content-Length gives the body size to read
            // after it, and stays 0 when the header is absent.
            for (string line = reader.ReadLine(); line.Length > 0; line = reader.ReadLine()) {
              request.Append(line).Append("\r\n");
              if (line.StartsWith("Content-Length:")) {
                // 15 is the length of "Content-Length:". int.Parse accepts the space that follows
                // it.
                length = int.Parse(line.Substring(15));
              }
            }
            // The body is read as characters, which matches the byte count for the ASCII qbXML
            // sent here.
            char[] body = new char[length];
            reader.ReadBlock(body, 0, length);
            byte[] answer = Encoding.ASCII.GetBytes(reply);
            client.GetStream().Write(answer, 0, answer.Length);
            // The request is rebuilt with CRLF line ends and the blank line, so callers can match
            // "\r\n\r\n" + body.
            return request.Append("\r\n").Append(body).ToString();
          }
        } finally {
          // Stopping in finally means each listener serves exactly one request, even when reading
          // fails.
          listener.Stop();
        }
      });
    }

    // A copy of the stand-in's sample company, alone in a new temporary folder.
    internal static string CopyCompany() {
      // Each call gets a new folder, so tests never share a company file or certificate files.
      string folder = Path.Combine(Path.GetTempPath(), "backend-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      string company = Path.Combine(folder, "company.xml");
      // This path is relative to the test binary's folder, five levels up.
      File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/QuickBooksStandIn/SampleCompany.xml"), company);
      return company;
    }

    // The server on 127.0.0.1 (a free port) with the user alice, whose requests go to the company; SSL with a
    // certificate. Its owner, whose events it fires, is a Qbconnector as in the program.
    private static QuickBooksConnectorServer StartServer(string company, Certificate certificate, Qbconnector owner = null) {
      QuickBooksConnectorServer server = new QuickBooksConnectorServer(owner ?? new Qbconnector(), new object());
      server.SetLocalHost("127.0.0.1");
      // Port 0 picks a free port, which GetLocalPort reads back.
      server.SetLocalPort(0);
      if (certificate != null) {
        server.SetPersistentConnection(true);
        server.SetSSLCert(certificate.Unwrap());
      }
      // This single account has index 0, the index that ReadOnly[0] and the Response event's
      // UserIndex refer to.
      server.AddConnectionAccount("alice", "secret", "CompanyFile=\"" + company + "\"", 0);
      server.SetActive(true);
      return server;
    }

    private static string ServerUrl(QuickBooksConnectorServer server, string scheme, string user, string password) {
      return "URL=" + scheme + "://127.0.0.1:" + server.GetLocalPort() + "/ User=" + user + " Password=" + password;
    }
  }

  // A test that needs the openssl command (to make its certificate): skipped where the machine has none.
  public sealed class OpensslTheoryAttribute : TheoryAttribute {
    public OpensslTheoryAttribute() {
      // PATH may be unset. The executable is looked for with and without .exe.
      foreach (string folder in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator)) {
        if (folder.Length > 0 && (File.Exists(Path.Combine(folder, "openssl")) || File.Exists(Path.Combine(folder, "openssl.exe")))) {
          return;
        }
      }
      Skip = "openssl is not on this machine.";
    }
  }
}
