using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using APICommon;
using Xunit;

namespace Sollavan.Tests
{
    /// <summary>
    /// The stand-in server (stubs/Server) on a free local port for one test class, with the program pointed at
    /// it as the StandInRoot setting does; what it prints is kept.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        public StringWriter Console { get; } = new StringWriter();
        public StubServer.Server Server { get; }

        public StandInFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new StubServer.Server(port, Console);
            Server.Start();
            ApiUtils.SetStandInRoot(Server.Root);
        }

        public void Dispose()
        {
            ApiUtils.SetStandInRoot(null);
            Server.Stop();
        }
    }
}
