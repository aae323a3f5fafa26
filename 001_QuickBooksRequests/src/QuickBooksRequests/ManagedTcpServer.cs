/*
 * Keeps the first constructor argument when it is a ServerSettings, then calls z(0) and ignores
 * any SdkException it throws.
 */
using QuickBooksRequests;
using System;
using System.Net.Sockets;
#pragma warning disable 1591

#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 1573

namespace QuickBooksRequests {
internal class ManagedTcpServer : SslTcpServer, IServerEvents {
  private ServerSettings settings;

  public ManagedTcpServer (Object ag, Object aj) : base(ag, aj) {
    if (ag is ServerSettings) {
      settings = (ServerSettings) ag;
      try {
        z(0);
      }
      catch (SdkException) {
      }
    }
  }
}
}
