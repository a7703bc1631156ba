using System;
using System.Net;

namespace cz.GarviZo.Interfaces
{
    /// <summary>
    /// Address and port written as "ip:port", e.g. "127.0.0.1:8081".
    /// </summary>
    public class IPAddressPort
    {
        public IPAddress IPAddress { get; private set; }

        public int Port { get; private set; }

        public IPAddressPort(string ipAddressPort)
        {
            // Takes the last colon, so IPv6 colons stay with the address: "::1:8081" gives "::1"
            // and 8081.
            int separator = ipAddressPort.LastIndexOf(':');
            if (separator < 0)
            {
                throw new FormatException("Address must be given as ip:port: " + ipAddressPort);
            }
            // Bad address or port text throws FormatException from Parse.
            IPAddress = IPAddress.Parse(ipAddressPort.Substring(0, separator));
            Port = int.Parse(ipAddressPort.Substring(separator + 1));
        }
    }
}
