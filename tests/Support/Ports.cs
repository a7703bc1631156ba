using System.Net;
using System.Net.Sockets;

namespace Backend.Tests.Support
{
    public static class Ports
    {
        /// <summary>
        /// A TCP port on 127.0.0.1 that is free now.
        /// </summary>
        public static int Free()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
