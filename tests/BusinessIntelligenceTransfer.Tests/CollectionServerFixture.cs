using BICollectionServer;
using System;
using System.Net;
using System.Net.Sockets;

namespace BusinessIntelligenceTransfer.Tests
{
    // Starts the stand-in collection server on a free port of 127.0.0.1 and points the uploader at it.
    // BI_DESTINATION is read once, so this runs before the first upload of the test run.
    public sealed class CollectionServerFixture : IDisposable
    {
        public CollectionServerFixture()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string url = "http://127.0.0.1:" + port + "/";
            Server = new CollectionServer(url);
            Server.Start();
            Environment.SetEnvironmentVariable("BI_DESTINATION", url);
            Environment.SetEnvironmentVariable("BI_PUBLIC_KEY", Server.PublicKey);
        }

        public CollectionServer Server { get; }

        public void Dispose()
        {
            Server.Stop();
        }
    }
}
