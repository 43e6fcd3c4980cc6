using System;
using System.Net;
using System.Net.Sockets;
using RalriLia;
using Xunit;

// Both parts read the static Constants.server_host, which each test points at its own service.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The ticker data service stand-in, started in-process on a free loopback port, with
    /// Constants.server_host pointed at it.
    /// </summary>
    public sealed class TickerServiceHost : IDisposable
    {
        private readonly TickerService.Service service;

        public TickerServiceHost(int dailyLimit = 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Constants.server_host = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            service = new TickerService.Service(Constants.server_host + "/", "data.json", dailyLimit);
            service.Start();
        }

        public void Dispose()
        {
            service.Stop();
        }
    }
}
